using System.IO;

namespace TelroVik.Utility.IO
{
    /// <summary>
    /// The recorded log, open from its start; TextFile reads it as NMEA sentences and BinaryFile
    /// as binary frames, as GlobalType.DataType says.
    /// </summary>
    public static class FileIO
    {
        #region Self define
        private static FileStream _stream;
        #endregion

        #region Function
        public static void Open(string path)
        {
            Close();
            _stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

        public static void Close()
        {
            if (_stream != null)
            {
                _stream.Close();
                _stream = null;
            }
        }

        /// <summary>
        /// Whether a log is open; a file playback's decoder closes it when its thread ends.
        /// </summary>
        public static bool IsOpen
        {
            get { return _stream != null; }
        }

        internal static FileStream Stream
        {
            get { return _stream; }
        }

        internal static long TotalLength
        {
            get { return _stream == null ? 0 : _stream.Length; }
        }

        internal static long ReadedLength
        {
            get { return _stream == null ? 0 : _stream.Position; }
        }

        internal static bool End
        {
            get { return _stream == null || _stream.Position >= _stream.Length; }
        }
        #endregion
    }
}
