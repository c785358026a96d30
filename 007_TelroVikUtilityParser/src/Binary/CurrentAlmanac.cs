/*
 * Decodes a frame into a packet ID, end flag, week, SV count, PRN and eight three-byte words, read
 * in order from offset 6, just after the message ID. The frame must hold at least 35 bytes, or the
 * indexing throws IndexOutOfRangeException. The word arrays are created on the first decode and
 * refilled in place after that.
 */
namespace TelroVik.Utility.Parser.Binary
{
      public class CurrentAlmanac : BinaryFormatterBase
      {
            private byte packetID;
            private byte endFlag;
            private byte week;
            private byte svNum;
            private byte prn;
            private byte[][] wordi_j = new byte[8][];

            public override void Decode()
            {
                  base.Decode();
                  int index = _payloadStartPos + 1;
                  packetID = _messageSentence[index++];
                  endFlag = _messageSentence[index++];
                  week = _messageSentence[index++];
                  svNum = _messageSentence[index++];
                  prn = _messageSentence[index++];

                  for (int j = 0; j < wordi_j.Length; j++)
                  {
                        if (wordi_j[j] == null)
                        {
                              wordi_j[j] = new byte[3];
                        }
                        wordi_j[j][0] = _messageSentence[index++];
                        wordi_j[j][1] = _messageSentence[index++];
                        wordi_j[j][2] = _messageSentence[index++];
                  }
            }
      }
}
