/*
 * Decodes a position frame into public fields by moving a cursor from offset 6, just past the
 * message ID. Each multi-byte value is copied into its own array and converted with the base
 * helpers, and array initialisers evaluate left to right, so the index++ reads stay in wire order.
 * The fields cover offsets 6 to 107, so a full decode needs a frame of at least 108 bytes. A
 * shorter frame throws IndexOutOfRangeException, which is swallowed: fields read before the
 * failure are updated and the rest keep their earlier values.
 */
using System;

namespace TelroVik.Utility.Parser.Binary
{
      public class PositionInformation : BinaryFormatterBase
      {
        /// <summary>
        /// Each Decode overwrites these public fields in place; none is cleared first.
        /// </summary>
        public ushort _gpsWeek;
        public uint _gpsTimeOfPos;
        public double _ECEF_X;
        public double _ECEF_Y;
        public double _ECEF_Z;
        public float _clockOffset;
        public float _velocityInECEF_X;
        public float _velocityInECEF_Y;
        public float _velocityInECEF_Z;
        public float _clockDrift;
        public ushort _GDOP;
        public ushort _PDOP;
        public ushort _HDOP;
        public ushort _VDOP;
        public ushort _TDOP;
        public byte _svInFix;
        public ushort _year;
        public byte _month;
        public byte _day;
        public byte _hourOfUTCTime;
        public byte _minuteOfUTCTime;
        public float _secondOfUTCTime;
        public double _longitude;
        public byte _EWIndicator;
        public double _latitude;       
        public byte _NSIndicator;
        public float _altitude;
        public byte _fixMode;
        public float _courseOverGround;
        public float _speedOverGround;

        public override void Decode()
        {
            // This call sits outside the try, so exceptions from the base framing reach the
            // caller.
            base.Decode();
            try
            {

                int _index = _payloadStartPos + 1;
                // The GPS week is at 6–7 and the time of position at 8–11, both unsigned.
                _gpsWeek = MakeUShort(_messageSentence[_index++], _messageSentence[_index++]);
                _gpsTimeOfPos = MakeUInt(_messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++]);
                // ECEF X, Y and Z are doubles at 12, 20 and 28. The clock offset and the three
                // velocities are floats at 36, 40, 44 and 48, and the clock drift is at 52.
                byte[] _ECEF_Xbytes = { _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++] };
                _ECEF_X = MakeDouble(_ECEF_Xbytes);
                byte[] _ECEF_Ybytes = { _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++] };
                _ECEF_Y = MakeDouble(_ECEF_Ybytes);
                byte[] _ECEF_Zbytes = { _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++] };
                _ECEF_Z = MakeDouble(_ECEF_Zbytes);
                byte[] _clockOffsetbytes = { _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++] };
                _clockOffset = MakeFloat(_clockOffsetbytes);
                byte[] _velocityInECEF_Xbytes = { _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++] };
                _velocityInECEF_X = MakeFloat(_velocityInECEF_Xbytes);
                byte[] _velocityInECEF_Ybytes = { _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++] };
                _velocityInECEF_Y = MakeFloat(_velocityInECEF_Ybytes);
                byte[] _velocityInECEF_Zbytes = { _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++] };
                _velocityInECEF_Z = MakeFloat(_velocityInECEF_Zbytes);
                byte[] _clockDriftbytes = { _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++] };
                _clockDrift = MakeFloat(_clockDriftbytes);
                // Five 16-bit DOP values sit at 56 to 65 and are stored as read, with no scaling.
                byte[] _GDOPbytes = { _messageSentence[_index++], _messageSentence[_index++] };
                _GDOP = MakeUShort(_GDOPbytes);
                byte[] _PDOPbytes = { _messageSentence[_index++], _messageSentence[_index++] };
                _PDOP = MakeUShort(_PDOPbytes);
                byte[] _HDOPbytes = { _messageSentence[_index++], _messageSentence[_index++] };
                _HDOP = MakeUShort(_HDOPbytes);
                byte[] _VDOPbytes = { _messageSentence[_index++], _messageSentence[_index++] };
                _VDOP = MakeUShort(_VDOPbytes);
                byte[] _TDOPbytes = { _messageSentence[_index++], _messageSentence[_index++] };
                _TDOP = MakeUShort(_TDOPbytes);
                // The SV count is at 66, the year at 67–68, and month, day, hour and minute are
                // single bytes at 69 to 72.
                _svInFix = _messageSentence[_index++];
                byte[] _yearbytes = { _messageSentence[_index++], _messageSentence[_index++] };
                _year = MakeUShort(_yearbytes);
                _month = _messageSentence[_index++];
                _day = _messageSentence[_index++];
                _hourOfUTCTime = _messageSentence[_index++];
                _minuteOfUTCTime = _messageSentence[_index++];
                // Seconds are a float at 73–76, so fractions of a second are kept.
                byte[] _secondOfUTCTimebytes = { _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++] };
                _secondOfUTCTime = MakeFloat(_secondOfUTCTimebytes);
                // Longitude is a double at 77 with its indicator byte at 85; latitude is a double
                // at 86 with its indicator at 94. The indicators are kept as raw bytes.
                byte[] _longitudebytes = { _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++] };
                _longitude = MakeDouble(_longitudebytes);
                _EWIndicator = _messageSentence[_index++];
                byte[] _latitudebytes = { _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++] };
                _latitude = MakeDouble(_latitudebytes);
                _NSIndicator = _messageSentence[_index++];
                // Altitude is a float at 95 and the fix mode a byte at 99; course and speed are
                // floats at 100 and 104, ending at offset 107.
                byte[] _altitudebytes = { _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++] };
                _altitude = MakeFloat(_altitudebytes);
                _fixMode = _messageSentence[_index++];
                byte[] _courseOverGroundbytes = { _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++] };
                _courseOverGround = MakeFloat(_courseOverGroundbytes);
                byte[] _speedOverGroundbytes = { _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++], _messageSentence[_index++] };
                _speedOverGround = MakeFloat(_speedOverGroundbytes);

            }
            catch (System.IndexOutOfRangeException)
            {
            }
        }

      }
}
