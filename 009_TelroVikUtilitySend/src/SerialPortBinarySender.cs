using System;

using TelroVik.Utility.Parser.Binary;
using TelroVik.Utility.IO;

namespace TelroVik.Utility.Send
{
    /// <summary>
    /// Serial Port Binary Sender.
    /// </summary>
    public class SerialPortBinarySender : SerialPortDataSender
    {
        /// <summary>
        /// Send factory reset binary data.
        /// </summary>
        protected override void SendFactoryReset()
        {
            ResetConfiguration reset = new ResetConfiguration();
            // The reset modes used by this sender are 0x00 for factory reset, 0x01 for hot start,
            // 0x02 for warm start and 0x03 for cold start.
            reset.ResetMode = 0x00;
            // Encode must run before MessageSentence is read, so that the bytes written reflect
            // ResetMode.
            reset.Encode();
            // MessageSentence is called twice, once for the data and once for the length. Both
            // calls must return the same bytes for the count to be right.
            SerialPortIO.Write(reset.MessageSentence(), 0, reset.MessageSentence().Length);
        }
        /// <summary>
        /// Send cold start binary data.
        /// </summary>
        protected override void SendColdStart()
        {
            ResetConfiguration reset = new ResetConfiguration();
            reset.ResetMode = 0x03;
            reset.Encode();
            SerialPortIO.Write(reset.MessageSentence(), 0, reset.MessageSentence().Length);
        }
        /// <summary>
        /// Send warm start binary data.
        /// </summary>
        protected override void SendWarmStart()
        {
            ResetConfiguration reset = new ResetConfiguration();
            reset.ResetMode = 0x02;
            reset.Encode();
            SerialPortIO.Write(reset.MessageSentence(), 0, reset.MessageSentence().Length);
        }
        /// <summary>
        /// Send hot start binary data.
        /// </summary>
        protected override void SendHotStart()
        {
            ResetConfiguration reset = new ResetConfiguration();
            reset.ResetMode = 0x01;
            reset.Encode();
            SerialPortIO.Write(reset.MessageSentence(), 0, reset.MessageSentence().Length);
        }
        /// <summary>
        /// Send switch to NMEA binary sentence.
        /// </summary>
        protected override void SendSwitchToNMEA()
        {
            SwitchToNMEAProtocol switchToBinary = new SwitchToNMEAProtocol();
            // SwitchMode is set before Encode so that the encoded message carries it.
            switchToBinary.SwitchMode = 0x01;
            switchToBinary.Encode();
            SerialPortIO.Write(switchToBinary.MessageSentence(), 0, switchToBinary.MessageSentence().Length);
        }
        /// <summary>
        /// Not supported, the current protocol is already Binary.
        /// </summary>
        protected override void SendSwitchToBinary()
        {
            // This sender already speaks the binary protocol, so asking to switch to it is
            // rejected with an exception.
            throw new NotSupportedException();
        }
        /// <summary>
        /// Send other formatter.
        /// </summary>
        /// <param name="formatter">Other message formatter.</param>
        protected override void SendOther(object formatter)
        {
            if (formatter == null)
                throw new ArgumentNullException("The additional data must not be null for NavCommandType.Other!");
            if (!(formatter is BinaryFormatterBase))
                throw new NotSupportedException();
            byte[] frame = BinaryParser.Encode((BinaryFormatterBase)formatter);
            SerialPortIO.Write(frame, 0, frame.Length);
        }
    }
}
