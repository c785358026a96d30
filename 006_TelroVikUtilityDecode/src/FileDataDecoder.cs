/*
 * Decodes messages read from a file. NMEA lines come from TextFile and binary frames from
 * BinaryFile, and GlobalType.DataType picks which source answers the progress and end-of-data
 * queries. Overriding ReadOneByte makes the inherited ReadBytes frame parser pull bytes straight
 * from BinaryFile instead of the base queue.
 */
using TelroVik.Utility.IO;
using TelroVik.Utility.Parser;
using TelroVik.Utility.Parser.NMEA;
using System.Threading;
using TelroVik.Utility.Global;
using TelroVik.Utility.Parser.Binary;

namespace TelroVik.Utility.Decode
{
    public class FileDataDecoder : DecoderBase
    {
        public override void Close()
        {
            FileIO.Close();
        }

        #region Data Reader
        protected override BaseFormatter ReadAndDecodeNMEA(WaitHandle cancelWaitHandle)
        {
            string line = ReadLine(cancelWaitHandle);

            return NMEAParser.Decode(line);
        }

        protected override BaseFormatter ReadAndDecodeBianry(WaitHandle cancelWaitHandle)
        {
            byte[] buf = ReadBytes(cancelWaitHandle);

            return BinaryParser.Decode(buf);
        }

        public override long GetTotalLength()
        {
            switch (GlobalType.DataType)
            {
                case DataType.NMEA:
                     return TextFile.TotalLength;
                case DataType.Binary:
                    return BinaryFile.TotalLength;
                // For any other data type, progress reports a total of 1 with 0 read.
                default:
                    return 1;
            }
        }
        public override long GetReadedLength()
        {
            switch (GlobalType.DataType)
            {
                case DataType.NMEA:
                    return TextFile.ReadedLength;
                case DataType.Binary:
                    return BinaryFile.ReadedLength;
                default:
                    return 0;
            }
        }
        public override bool End
        {
            get
            {
                switch (GlobalType.DataType)
                {
                    case TelroVik.Utility.Global.DataType.NMEA:
                        return TextFile.End;
                    case TelroVik.Utility.Global.DataType.Binary:
                        return BinaryFile.End;
                    default:
                        return false;
                }
            }
        }
        #endregion

        #region Private Function
        /// <summary>
        /// Each call takes the next line from TextFile rather than assembling it from bytes.
        /// </summary>
        protected override string ReadLine(WaitHandle cancelWaitHandle)
        {
            return TextFile.ReadLine();
        }

        /// <summary>
        /// The peek flag is passed through, so the base frame parser's peek-then-consume logic
        /// depends on BinaryFile honouring it.
        /// </summary>
        protected override byte ReadOneByte(bool peek)
        {
             return BinaryFile.ReadByte(peek);
        }
        #endregion
    }
}
