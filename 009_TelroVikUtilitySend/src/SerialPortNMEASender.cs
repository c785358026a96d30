/*
 * Sends device commands over the serial port as NMEA text lines, reached through
 * SerialPortDataSender.SendCommand, which picks a method by NavCommandType. The reset methods
 * build a NavNMEAFormatter for the ResetSimba type, set its ResetType, encode it with NMEAParser
 * and write formatter.Sentence. Cold, warm and hot start then also write a fixed 12-byte frame.
 * Switching to binary writes a text command passed through NMEAParser.FormatNMEASentence, and
 * switching to NMEA throws. All output goes through the static SerialPortIO, with Open called
 * before every write.
 */
using System;

using TelroVik.Utility.Parser.NMEA;
using TelroVik.Utility.IO;

namespace TelroVik.Utility.Send
{
    /// <summary>
    /// Serial Port NMEA Sender.
    /// </summary>
    public class SerialPortNMEASender : SerialPortDataSender
    {
        /// <summary>
        /// Send factory reset sentence.
        /// </summary>
        protected override void SendFactoryReset()
        {
            NavNMEAFormatter formatter = new NavNMEAFormatter(NavNMEAType.ResetSimba);
            // NavMessage depends on the type given to the constructor. If it is not a
            // NavResetSimba, the reset type cannot be set, so the method throws
            // NotSupportedException before anything is written.
            if (!(formatter.NavMessage is NavResetSimba))
                throw new NotSupportedException();
            NavResetSimba obj = formatter.NavMessage as NavResetSimba;
            obj.Type = ResetType.ResetToFactory;
            // formatter.Sentence is read only after this call, so encoding must come before the
            // write.
            NMEAParser.Encode(formatter);
            SerialPortIO.Open();
            SerialPortIO.WriteLine(formatter.Sentence);
        }
        /// <summary>
        /// Send cold start sentence.
        /// </summary>
        protected override void SendColdStart()
        {
            NavNMEAFormatter formatter = new NavNMEAFormatter(NavNMEAType.ResetSimba);
            if (!(formatter.NavMessage is NavResetSimba))
                throw new NotSupportedException();
            NavResetSimba obj = formatter.NavMessage as NavResetSimba;
            obj.Type = ResetType.ColdStart;
            NMEAParser.Encode(formatter);
            SerialPortIO.Open();
            SerialPortIO.WriteLine(formatter.Sentence);
            // This fixed frame is written raw right after the text sentence. The count of 12
            // passed to Write matches the array length and must change with it.
            byte[] b1 = { 0xB5, 0x62, 0x06, 0x04, 0x04, 0x00, 0xFF, 0xFF, 0x02, 0x00, 0x0E, 0x61 };
            SerialPortIO.Open();
            SerialPortIO.Write(b1, 0, 12);
        }
        /// <summary>
        /// Send warm start sentence.
        /// </summary>
        protected override void SendWarmStart()
        {
            NavNMEAFormatter formatter = new NavNMEAFormatter(NavNMEAType.ResetSimba);
            if (!(formatter.NavMessage is NavResetSimba))
                throw new NotSupportedException();
            NavResetSimba obj = formatter.NavMessage as NavResetSimba;
            obj.Type = ResetType.WarmStart;
            NMEAParser.Encode(formatter);
            SerialPortIO.Open();
            SerialPortIO.WriteLine(formatter.Sentence);
            // As in SendColdStart, a fixed 12-byte frame follows the sentence, and only some of
            // its bytes differ.
            byte[] b1 = { 0xB5, 0x62, 0x06, 0x04, 0x04, 0x00, 0x01, 0x00, 0x02, 0x00, 0x11, 0x6C };
            SerialPortIO.Open();
            SerialPortIO.Write(b1, 0, 12);
        }
        /// <summary>
        /// Send hot start sentence.
        /// </summary>
        protected override void SendHotStart()
        {
            NavNMEAFormatter formatter = new NavNMEAFormatter(NavNMEAType.ResetSimba);
            if (!(formatter.NavMessage is NavResetSimba))
                throw new NotSupportedException();
            NavResetSimba obj = formatter.NavMessage as NavResetSimba;
            obj.Type = ResetType.HotStart;
            NMEAParser.Encode(formatter);
            SerialPortIO.Open();
            SerialPortIO.WriteLine(formatter.Sentence);
            // As in SendColdStart, a fixed 12-byte frame follows the sentence, and only some of
            // its bytes differ.
            byte[] b1 = { 0xB5, 0x62, 0x06, 0x04, 0x04, 0x00, 0x00, 0x00, 0x02, 0x00, 0x10, 0x68 };
            SerialPortIO.Open();
            SerialPortIO.Write(b1, 0, 12);
        }
        /// <summary>
        /// Not supported, the current protocol is already NMEA.
        /// </summary>
        protected override void SendSwitchToNMEA()
        {
            // Unlike SerialPortBinarySender, this throws with a message, so callers can see why
            // the command was refused.
            throw new NotSupportedException("The current protocol is NMEA! No switch!");
        }
        /// <summary>
        /// Switch to Binary output.
        /// </summary>
        protected override void SendSwitchToBinary()
        {
            // The bare command text goes through the same FormatNMEASentence step that SendOther
            // applies to string input.
            string cmd = "$PNAWS,SBP,1";
            cmd = NMEAParser.FormatNMEASentence(cmd);
            SerialPortIO.Open();
            SerialPortIO.WriteLine(cmd);
        }
        /// <summary>
        /// Send other formatter.
        /// </summary>
        /// <param name="formatter">Other message formatter.</param>
        protected override void SendOther(object formatter)
        {
            // Only a NavNMEAFormatter or a string is accepted. Any other type, for example an int,
            // throws NotSupportedException, and nothing is written in either failure case.
            if (formatter == null)
                throw new ArgumentNullException("The additional data must not be null for NavCommandType.Other!");
            string nmea = null;
            if(formatter is NavNMEAFormatter)
            {
                NavNMEAFormatter f = formatter as NavNMEAFormatter;
                // The formatter encodes itself here instead of going through NMEAParser.Encode as
                // the reset methods do. Its Sentence is read only after Encode returns.
                f.Encode();
                nmea = f.Sentence;
            }
            else if(formatter is string)
            {
                // A string is treated as raw command text and formatted the same way as the
                // switch-to-binary command.
                nmea = (string)formatter;
                nmea = NMEAParser.FormatNMEASentence(nmea);
            }
            else
            {
                throw new NotSupportedException();
            }
            SerialPortIO.Open();
            SerialPortIO.WriteLine(nmea);
        }
    }
}
