/*
 * Builds query frames whose one-byte payload is the message ID. Only IDs 0x10 through 0x17 are
 * accepted, and the constructor encodes at once so MessageSentence is ready; any other ID throws
 * NotSupportedException.
 */
using System;

namespace TelroVik.Utility.Parser.Binary
{
      public class BinaryQuery : BinaryFormatterBase
      {
            public BinaryQuery(byte msgID)
            {
                  if (msgID >= 0x10 && msgID <= 0x17)
                  {
                        _payload = new byte[] { msgID };
                        this.Encode();
                  }
                  else
                  {
                        throw new NotSupportedException("The Message id is not query message id!");
                  }
            }

            public override void Encode()
            {
                  base.Encode();
            }
      }

      /// <summary>
      /// Two byte values, 0x00 and 0x01, kept in static fields that are not read-only.
      /// </summary>
      public static class SwitchMode
      {
            public static byte off = 0x00;
            public static byte on = 0x01;
      }
}
