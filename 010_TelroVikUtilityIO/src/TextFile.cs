using System.IO;
using System.Text;

namespace TelroVik.Utility.IO
{
    /// <summary>
    /// An NMEA log read sentence by sentence, bytes to chars one to one.
    /// </summary>
    public static class TextFile
    {
        #region Self define
        private const string PBK = "$PNAWR,PBK,";
        #endregion

        #region Function
        public static long TotalLength
        {
            get { return FileIO.TotalLength; }
        }

        public static long ReadedLength
        {
            get { return FileIO.ReadedLength; }
        }

        public static bool End
        {
            get { return FileIO.End; }
        }

        /// <summary>
        /// One sentence with its CR LF, or an empty string at the end. A $PNAWR,PBK, sentence
        /// carries a binary body whose two-byte little-endian length follows the header; it is
        /// read whole: the length, the body and 5 more bytes (checksum and CR LF).
        /// </summary>
        public static string ReadLine()
        {
            StringBuilder line = new StringBuilder();
            int b;
            while (!End && (b = FileIO.Stream.ReadByte()) >= 0)
            {
                line.Append((char)b);
                if (b == '\n')
                {
                    break;
                }
                if (line.Length == PBK.Length && line.ToString() == PBK)
                {
                    int first = FileIO.Stream.ReadByte();
                    int second = FileIO.Stream.ReadByte();
                    line.Append((char)first);
                    line.Append((char)second);
                    int bodyLen = first | (second << 8);
                    for (int i = 0; i < bodyLen + 5 && (b = FileIO.Stream.ReadByte()) >= 0; ++i)
                    {
                        line.Append((char)b);
                    }
                    break;
                }
            }
            return line.ToString();
        }
        #endregion
    }
}
