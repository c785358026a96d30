using System.IO;

namespace TelroVik.Utility.IO
{
    /// <summary>
    /// A binary log read byte by byte or in blocks.
    /// </summary>
    public static class BinaryFile
    {
        #region Self define
        private static FileStream _stream;
        #endregion

        #region Function
        internal static void Open(string path)
        {
            Close();
            _stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

        internal static void Close()
        {
            if (_stream != null)
            {
                _stream.Close();
                _stream = null;
            }
        }

        public static long TotalLength
        {
            get { return _stream == null ? 0 : _stream.Length; }
        }

        public static long ReadedLength
        {
            get { return _stream == null ? 0 : _stream.Position; }
        }

        public static bool End
        {
            get { return _stream == null || _stream.Position >= _stream.Length; }
        }

        /// <summary>
        /// The next byte, 0 at the end; a peek leaves the position where it was.
        /// </summary>
        public static byte ReadByte(bool peek)
        {
            if (End)
            {
                return 0;
            }
            int b = _stream.ReadByte();
            if (peek)
            {
                _stream.Position--;
            }
            return (byte)b;
        }

        /// <summary>
        /// Fills buf from the file and returns the count read, less than its length at the end.
        /// </summary>
        public static int ReadBytes(byte[] buf)
        {
            return _stream.Read(buf, 0, buf.Length);
        }
        #endregion
    }
}
