using TelroVik.Utility.Global;

namespace TelroVik.Utility.IO
{
    /// <summary>
    /// Opens a recorded log for TextFile or BinaryFile, as GlobalType.DataType says.
    /// </summary>
    public static class FileIO
    {
        public static void Open(string path)
        {
            switch (GlobalType.DataType)
            {
                case DataType.NMEA:
                    TextFile.Open(path);
                    break;
                case DataType.Binary:
                    BinaryFile.Open(path);
                    break;
            }
        }

        public static void Close()
        {
            TextFile.Close();
            BinaryFile.Close();
        }
    }
}
