using System;
using System.IO;
using System.Linq;
using TelroVik.Utility.Creator;
using TelroVik.Utility.Global;
using TelroVik.Utility.IO;
using TelroVik.Utility.Parser.Binary;
using TelroVik.Utility.Send;
using Xunit;

namespace TelroVik.Tests
{
    /// <summary>
    /// Commands from the sender that EngineCreator gives, as they arrive at the receiver stand-in.
    /// </summary>
    public class SenderTests
    {
        private static SerialPortDataSender NewSender(DataType type)
        {
            GlobalType.IOType = IOType.SerialPort;
            GlobalType.DataType = type;
            return EngineCreator.CreateSerialPortSender();
        }

        private static byte[] Hex(string hex)
        {
            return hex.Split(' ').Select(h => Convert.ToByte(h, 16)).ToArray();
        }

        [Theory]
        // The NMEA cold start and switch to binary are sent through the main window in MainFormTests.
        // Reset configuration (ID 138), mode 3.
        [InlineData(DataType.Binary, NavCommandType.ColdStart, "E0 E2 03 00 01 8A 03 8A 03 F0 F3")]
        // Switch to NMEA (ID 129), mode 1.
        [InlineData(DataType.Binary, NavCommandType.SwitchToNMEA, "E0 E2 03 00 01 81 01 81 01 F0 F3")]
        // "$PNAWQ,VER" gets *34 and CR LF.
        [InlineData(DataType.NMEA, NavCommandType.Other, "24 50 4E 41 57 51 2C 56 45 52 2A 33 34 0D 0A")]
        // A query formatter (ID 0x13) gets its frame.
        [InlineData(DataType.Binary, NavCommandType.Other, "E0 E2 02 00 01 13 13 00 F0 F3")]
        public void SendCommand_ReceiverGetsTheCommand(DataType type, NavCommandType command, string expected)
        {
            SerialPortDataSender sender = NewSender(type);
            object other = type == DataType.NMEA ? (object)"$PNAWQ,VER" : new BinaryQuery(0x13);
            using (ReceiverStandIn receiver = new ReceiverStandIn(
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "play.nmea"), false))
            {
                Assert.True(SerialPortIO.Open());
                sender.SendCommand(command, other);
                Assert.Equal(Hex(expected), receiver.Received(Hex(expected).Length));
            }
        }

        [Theory]
        [InlineData(DataType.NMEA)]
        [InlineData(DataType.Binary)]
        public void SendOther_Null_Throws(DataType type)
        {
            Assert.Throws<ArgumentNullException>(() => NewSender(type).SendCommand(NavCommandType.Other, null));
        }
    }
}
