/*
 * Decodes DebuggingInformation frames with the same layout as DebugDataInformation. It also
 * declares two acknowledgement classes whose Decode does only the base framing work, leaving their
 * content in Payload.
 */
using System;

namespace TelroVik.Utility.Parser.Binary
{
    public class DebuggingInformation:BinaryFormatterBase
    {
        public byte hour;
        public byte minute;
        public byte second;
        public byte moduleId;
        public byte trcLevel;
        public byte taskId;
        public ushort errNo;

        public string debugString = string.Empty;
        public override void Decode()
        {
            base.Decode();

            int index = _payloadStartPos + 1;
            hour = _messageSentence[index++];
            minute = _messageSentence[index++];
            second = _messageSentence[index++];
            moduleId = _messageSentence[index++];
            // Both nibbles come from offset 10, and the index moves on only after the second read.
            trcLevel = (byte)(_messageSentence[index] & 0x0f);
            taskId = (byte)((_messageSentence[index++] & 0xf0) >> 4);
            errNo = MakeUShort(_messageSentence[index++], _messageSentence[index++]);

            debugString = string.Empty;
            // Stops four bytes before the end so the checksum and tail stay out of the text. A
            // frame of 13 to 17 bytes gives an empty string.
            for (int i = index; i < _messageSentence.Length - 4; i++)
            {
                  debugString += Convert.ToChar(_messageSentence[i]);
            }
        }
    }
    
    public class CommandAcknowledgementInformation:BinaryFormatterBase
    {
        public override void Decode()
        {
            base.Decode();
        }
    }
    public class CommandNacknowledgementInformation: BinaryFormatterBase
    {
        public override void Decode()
        {
            base.Decode();
        }
    }
}
