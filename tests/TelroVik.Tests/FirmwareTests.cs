using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using TelroVik.Utility.FirmwareUpdateEngine;
using TelroVik.Utility.IO;
using Xunit;

namespace TelroVik.Tests
{
    /// <summary>
    /// Firmware.Update on a serial port; the update through the receiver stand-in's loader is
    /// tested through the main window in MainFormTests.
    /// </summary>
    public class FirmwareTests
    {
        [Fact]
        public void Update_NobodyAnswers_ReturnsFalse()
        {
            // /dev/ptmx opens a fresh pty whose other end nobody opens, so no byte ever comes back.
            using (SerialPort port = new SerialPort("/dev/ptmx", 115200) { ReadTimeout = 1 })
            {
                port.Open();
                Assert.False(new Firmware(port).Update(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "play.nmea"), 115200));
            }
        }

        [Fact]
        public void Update_SentencesButNoLoader_ReturnsFalse()
        {
            // Its checksum and text hold every answer byte of stage 2: '$', 'B', 'A', 'E', 'C'.
            string log = Path.GetTempFileName();
            File.WriteAllText(log, "$GPRMC,092749.000,A,5321.6811,N,00630.3372,E,0.02,31.66,280511,,,A*5B\r\n");
            using (new ReceiverStandIn(log, false))
            using (SerialPort port = new SerialPort(SerialPortIO.PortName, 115200) { ReadTimeout = 1000 })
            {
                port.Open();
                Assert.False(new Firmware(port).Update(log, 115200));
            }
        }

        [Fact]
        public void Update_BlockHandshakeRefused_ReturnsFalseAndARetryFlashesFromTheBase()
        {
            // The loader leaves stage 2's '$' 7 (second block's write) and 14 (second block's
            // address, on the retry) unanswered; '$' 8 and 15 are the "$D" that ends each failed run.
            string image = Path.GetTempFileName();
            string file = Path.GetTempFileName();
            byte[] bytes = Enumerable.Range(0, 1024).Select(i => (byte)(i * 7)).ToArray();
            File.WriteAllBytes(file, bytes);
            Environment.SetEnvironmentVariable("TELROVIK_LOADER_REFUSE", "7,14");
            try
            {
                using (new ReceiverStandIn(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "play.nmea"), false, image))
                using (SerialPort port = new SerialPort(SerialPortIO.PortName, 115200) { ReadTimeout = 50 })
                {
                    port.Open();
                    Firmware firmware = new Firmware(port);
                    Func<bool> update = delegate
                    {
                        port.Write("$PNAWS,FWU,1\r\n");
                        Thread.Sleep(500);
                        port.DiscardInBuffer();
                        bool done = firmware.Update(file, 115200);
                        port.Write("$D");
                        return done;
                    };
                    Assert.False(update());
                    Assert.False(update());
                    Assert.True(update());
                    Assert.Equal(bytes, File.ReadAllBytes(image));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("TELROVIK_LOADER_REFUSE", null);
            }
        }
    }
}
