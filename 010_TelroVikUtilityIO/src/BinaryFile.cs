namespace TelroVik.Utility.IO
{
    /// <summary>
    /// A binary log read byte by byte or in blocks.
    /// </summary>
    public static class BinaryFile
    {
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
        /// The next byte, 0 at the end; a peek leaves the position where it was.
        /// </summary>
        public static byte ReadByte(bool peek)
        {
            if (End)
            {
                return 0;
            }
            int b = FileIO.Stream.ReadByte();
            if (peek)
            {
                FileIO.Stream.Position--;
            }
            return (byte)b;
        }

        /// <summary>
        /// Fills buf from the file and returns the count read, less than its length at the end.
        /// </summary>
        public static int ReadBytes(byte[] buf)
        {
            return FileIO.Stream.Read(buf, 0, buf.Length);
        }
        #endregion
    }
}
