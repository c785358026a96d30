/*
 * Decodes a satellite status frame into a week number, a time of week and an array of
 * per-satellite records. SatelliteInformation.Decode reads the header from offset 6, then builds
 * one SatelliteInformationDetail per counted satellite from a fixed 22-byte block. The converted
 * values go straight into the constructor in wire order. A detail record cannot be changed once
 * built, and it scales the raw range when that value is read.
 */
using System;

namespace TelroVik.Utility.Parser.Binary
{
      public class SatelliteInformationDetail
      {
            private byte prn;
            private byte state;
            private byte usedInPosition;
            private byte health;
            private byte elevation;
            private ushort azimuth;
            private byte cno;        
            private int doppler;
            private uint rawRange;
            private int carrier_phase;
            private Int16 carrier_phase1;

            /// <summary>
            /// Decode uses this full form; the first parameter is stored in prn and read back
            /// through FRN.
            /// </summary>
            public SatelliteInformationDetail(byte frn, byte state, byte usedInPosition, byte health, byte elevation, ushort azimuth, byte cno,
                int doppler, uint rawRange, int carrier_phase, Int16 carrier_phase1)
            {
                  this.prn = frn;
                  this.state = state;
                  this.usedInPosition = usedInPosition;
                  this.health = health;
                  this.elevation = elevation;
                  this.azimuth = azimuth;
                  this.cno = cno;

                  this.doppler = doppler;
                  this.rawRange = rawRange;
                  this.carrier_phase = carrier_phase;
                  this.carrier_phase1 = carrier_phase1;
            }

            /// <summary>
            /// This shorter form leaves doppler, rawRange and both carrier fields at zero.
            /// </summary>
            public SatelliteInformationDetail(byte frn, byte state, byte usedInPosition, byte health, byte elevation, ushort azimuth, byte cno)
            {
                  this.prn = frn;
                  this.state = state;
                  this.usedInPosition = usedInPosition;
                  this.health = health;
                  this.elevation = elevation;
                  this.azimuth = azimuth;
                  this.cno = cno;
            }
            public byte FRN
            {
                  get { return prn; }
            }
            public byte State
            {
                  get { return state; }
            }
            public byte UsedInPosition
            {
                  get { return usedInPosition; }
            }
            public byte Health
            {
                  get { return health; }
            }
            public byte Elevation
            {
                  get { return elevation; }
            }
            public ushort Azimuth
            {
                  get { return azimuth; }
            }
            public byte CNO
            {
                  get { return cno; }
            }
            public int Doppler
            {
                  get { return doppler; }
            }
            /// <summary>
            /// Scales the stored unsigned count by 1e-9; 1,500,000,000 reads back as 1.5.
            /// </summary>
            public double RawRange
            {
                  get { return (double)rawRange * 1.0e-9; }
            }
            public int Carrier_Phase
            {
                  get { return carrier_phase; }
            }
            public Int16 Carrier_phase1
            {
                  get { return carrier_phase1; }
            }
      }
      public class SatelliteInformation : BinaryFormatterBase
      {
            public ushort weekNumber;
            public uint tow;
            public byte numberOfSV;
            public SatelliteInformationDetail[] svInfoDetailArray;

            public override void Decode()
            {
                base.Decode();
                int index = _payloadStartPos + 1;
                // The week is at 6–7, the time of week at 8–11 and the satellite count at 12; the
                // records start at 13.
                weekNumber = MakeUShort(_messageSentence[index++], _messageSentence[index++]);
                tow = MakeUInt(_messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++]);
                numberOfSV = _messageSentence[index++];
                // The array is replaced before the loop, so if a short frame throws partway, the
                // field already holds the new array with only the earlier entries filled. A count
                // of zero gives an empty array.
                svInfoDetailArray = new SatelliteInformationDetail[numberOfSV];
                for (int i = 0; i < numberOfSV; i++)
                {
                    // Each block holds five single bytes, azimuth (2), cno (1), doppler (4,
                    // signed), raw range (4, unsigned), carrier phase (4, signed) and a 2-byte
                    // signed value, 22 bytes in all. Satellite k starts at 13 + 22k, so three
                    // satellites need a frame of at least 79 bytes. Arguments are evaluated left
                    // to right, so the index++ calls stay in order.
                    svInfoDetailArray[i] = new SatelliteInformationDetail(_messageSentence[index++],_messageSentence[index++],_messageSentence[index++],
                        _messageSentence[index++],_messageSentence[index++],MakeUShort(_messageSentence[index++],_messageSentence[index++]),_messageSentence[index++],
                        MakeInt32(_messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++]),
                        MakeUInt(_messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++]),
                        MakeInt32(_messageSentence[index++], _messageSentence[index++], _messageSentence[index++], _messageSentence[index++]),
                        MakeShort(_messageSentence[index++], _messageSentence[index++]));
                }
            }
      }   
}
