/*
 * Decodes four single bytes at offsets 6 to 9, just after the message ID, into a, b, c and d; the
 * frame needs at least 10 bytes.
 */
namespace TelroVik.Utility.Parser.Binary
{
      public class ReceiverFirmwareVersion : BinaryFormatterBase
      {
            public byte a;
            public byte b;
            public byte c;
            public byte d;

            public override void Decode()
            {
                  base.Decode();
                  int index = _payloadStartPos + 1;
                  a = _messageSentence[index++];
                  b = _messageSentence[index++];
                  c = _messageSentence[index++];
                  d = _messageSentence[index++];
            }
      }
}
