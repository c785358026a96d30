/*
 * Holds a process-wide version byte, 1 by default and settable, that every Encode writes at offset
 * 4.
 */
using System;

namespace TelroVik.Utility.Parser.Binary
{
      public static class ProtocolVersion
      {
            private static byte version = 1;
            public static byte Version
            {
                  set { version = value; }
                  get { return version; }
            }
      }
}
