/*
 * Decodes an ephemeris frame into public fields by moving one cursor from offset 6, just past the
 * message ID, through a fixed run of 1-, 2-, 4- and 8-byte values. C# evaluates arguments left to
 * right, so the index++ calls take the bytes in wire order. The fields cover 132 bytes, so the
 * frame must be at least 138 bytes long or the indexing throws IndexOutOfRangeException. The
 * checksum and tail bytes are not part of that count.
 */
namespace TelroVik.Utility.Parser.Binary
{
      public class CurrentEphemeris : BinaryFormatterBase
      {
            public byte packetID;
            public byte endFlag;
            public byte svNum;
            public sbyte svprn;
            public short wn;
            public int tow;
            public float tgd;
            public int aodc;
            public int toc;
            public float af2;
            public float af1;
            public float af0;
            public int aode;
            public float deltan;
            public double m0;
            public double e;
            public double roota;
            public int toe;
            public float cic;
            public float crc;
            public float cis;
            public float crs;
            public float cuc;
            public float cus;
            public double omega0;
            public double omega;
            public double i0;
            public float omegadot;
            public float idot;
            public short accuracy;
            public short health;
            public short fit;

            /// <summary>
            /// The base call fills the payload, version and checksum; the fields below are read
            /// from the frame, not from Payload.
            /// </summary>
            public override void Decode()
            {
                  base.Decode();
                  int index = _payloadStartPos + 1;
                  packetID = _messageSentence[index++];
                  endFlag = _messageSentence[index++];
                  svNum = _messageSentence[index++];
                  // Offset 9 is reinterpreted as signed, so values above 127 become negative.
                  svprn = (sbyte)_messageSentence[index++];
                  // wn comes from offsets 10 and 11; tow, tgd, aodc and toc then take four bytes
                  // each, starting at 12, 16, 20 and 24.
                  wn = MakeShort(_messageSentence[index++], _messageSentence[index++]);
                  tow = MakeInt32(_messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++]);
                  tgd = MakeFloat(_messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++]);
                  aodc = MakeInt32(_messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++]);
                  toc = MakeInt32(_messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++]);
                  // af2, af1 and af0 are floats at 28, 32 and 36; aode follows at 40 and deltan at
                  // 44.
                  af2 = MakeFloat(_messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++]);
                  af1 = MakeFloat(_messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++]);
                  af0 = MakeFloat(_messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++]);
                  aode = MakeInt32(_messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++]);
                  deltan = MakeFloat(_messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++]);
                  // Three eight-byte doubles fill offsets 48 to 71: m0 at 48, e at 56 and roota at
                  // 64.
                  m0 = MakeDouble(_messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++]);
                  e = MakeDouble(_messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++]);
                  roota = MakeDouble(_messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++]);
                  // toe is at 72, then six floats run from 76 to 99.
                  toe = MakeInt32(_messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++]);
                  cic = MakeFloat(_messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++]);
                  crc = MakeFloat(_messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++]);
                  cis = MakeFloat(_messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++]);
                  crs = MakeFloat(_messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++]);
                  cuc = MakeFloat(_messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++]);
                  cus = MakeFloat(_messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++]);
                  // omega0, omega and i0 are doubles at 100, 108 and 116.
                  omega0 = MakeDouble(_messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++]);
                  omega = MakeDouble(_messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++]);
                  i0 = MakeDouble(_messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++]);
                  // omegadot and idot are floats at 124 and 128.
                  omegadot = MakeFloat(_messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++]);
                  idot = MakeFloat(_messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++]);
                  // The last three fields are shorts at 132, 134 and 136, so the last byte read is
                  // at offset 137.
                  accuracy = MakeShort(_messageSentence[index++], _messageSentence[index++]);
                  health = MakeShort(_messageSentence[index++], _messageSentence[index++]);
                  fit = MakeShort(_messageSentence[index++], _messageSentence[index++]);

            }
      }
}
