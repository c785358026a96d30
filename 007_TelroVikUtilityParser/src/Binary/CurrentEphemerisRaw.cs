/*
 * Decodes a frame into four single bytes and three sets of eight three-byte words, read in order
 * from offset 6, just after the message ID. Bytes 6 to 9 hold the packet ID, end flag, SV count
 * and PRN. The word sets cover 10–33, 34–57 and 58–81, so the frame needs at least 82 bytes or the
 * indexing throws IndexOutOfRangeException.
 */
namespace TelroVik.Utility.Parser.Binary
{
      public class CurrentEphemerisRaw : BinaryFormatterBase
      {
            public byte packetID;
            public byte endFlag;
            public byte svNum;
            public byte prn;
            public byte[][] sf1Wordi_j = new byte[8][];
            public byte[][] sf2Wordi_j = new byte[8][];
            public byte[][] sf3Wordi_j = new byte[8][];

            public override void Decode()
            {
                  base.Decode();
                  int _index = _payloadStartPos + 1;
                  packetID = _messageSentence[_index++];
                  endFlag = _messageSentence[_index++];
                  svNum = _messageSentence[_index++];
                  prn = _messageSentence[_index++];
                  // Each inner three-byte array is created on the first decode and overwritten in
                  // place later, so references handed out earlier see the new bytes.
                  for (int j = 0; j < sf1Wordi_j.Length; j++)
                  {
                        if (sf1Wordi_j[j] == null)
                        {
                              sf1Wordi_j[j] = new byte[3];
                        }
                        sf1Wordi_j[j][0] = _messageSentence[_index++];
                        sf1Wordi_j[j][1] = _messageSentence[_index++];
                        sf1Wordi_j[j][2] = _messageSentence[_index++];
                  }
                  for (int j = 0; j < sf2Wordi_j.Length; j++)
                  {
                        if (sf2Wordi_j[j] == null)
                        {
                              sf2Wordi_j[j] = new byte[3];
                        }
                        sf2Wordi_j[j][0] = _messageSentence[_index++];
                        sf2Wordi_j[j][1] = _messageSentence[_index++];
                        sf2Wordi_j[j][2] = _messageSentence[_index++];
                  }
                  for (int j = 0; j < sf3Wordi_j.Length; j++)
                  {
                        if (sf3Wordi_j[j] == null)
                        {
                              sf3Wordi_j[j] = new byte[3];
                        }
                        sf3Wordi_j[j][0] = _messageSentence[_index++];
                        sf3Wordi_j[j][1] = _messageSentence[_index++];
                        sf3Wordi_j[j][2] = _messageSentence[_index++];
                  }
            }
      }
}
