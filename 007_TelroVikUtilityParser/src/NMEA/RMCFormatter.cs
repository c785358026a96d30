/*
 * Holds one RMC sentence as text fields. UTC is at 1, status at 2, latitude and its N/S letter at
 * 3 and 4, and longitude and its E/W letter at 5 and 6. Speed is at 7, course at 8, field 9 is
 * reached through Data, magnetic variation and its E/W letter are at 10 and 11, and mode is at 12.
 * Text accessors pass field strings straight through, and the Set methods fill the direction
 * letters. Numeric and enum getters parse into cached values, with a negative number or N marking
 * not read, and setters write text and cache together.
 */
namespace TelroVik.Utility.Parser.NMEA
{
    #region RMC

    public class RMCFormatter : NMEAFormatterBase
    {
        /// <summary>
        /// N until a status is read or set; this value is also returned when field 2 is empty.
        /// </summary>
        private RMCStatus _status = RMCStatus.N;
        private float _speed = -0.01f;
        private float _courseOverGround = -0.01f;
        private float _magneticVar = -0.01f;
        private PSModeIndicatorType _modeIndicator = PSModeIndicatorType.N;

        public RMCFormatter()
            : base()
        {
            ResizeFields(13, "$GPRMC");
        }

        public string UTCOfPos
        {
            get { return _fields[1]; }
            set { _fields[1] = value; }
        }

        public string StatusString
        {
            get { return _fields[2]; }
        }

        /// <summary>
        /// Parsed on every get when field 2 has text: "A" gives A, and any other text, such as "V",
        /// gives N.
        /// </summary>
        public RMCStatus Status
        {
            get
            {
                string statusStr = StatusString;
                if (statusStr == null || statusStr.Length <= 0)
                {
                    return _status;
                }

                if (statusStr == "A")
                {
                    _status = RMCStatus.A;
                }
                else
                {
                    _status = RMCStatus.N;
                }

                return _status;
            }
            set
            {
                switch (value)
                {
                    case RMCStatus.A:
                        _fields[2] = "A";
                        break;
                    case RMCStatus.N:
                        _fields[2] = "N";
                        break;
                }

                _status = value;
            }
        }

        /// <summary>
        /// Returns the latitude text and puts field 4's letter into NS; SetNS writes that letter.
        /// </summary>
        public string GetLatitude(ref string NS)
        {
            NS = _fields[4];
            return _fields[3];
        }

        /// <summary>
        /// ddmm.mmmmm string.
        /// </summary>
        public string Latitude
        {
            get { return _fields[3]; }
            set { _fields[3] = value; }
        }

        public void SetNS(string NS)
        {
            _fields[4] = NS;
        }

        public string GetLongitude(ref string EW)
        {
            EW = _fields[6];
            return _fields[5];
        }

        /// <summary>
        /// dddmm.mmmmm string.
        /// </summary>
        public string Longitude
        {
            get { return _fields[5]; }
            set { _fields[5] = value; }
        }

        public void SetEW(string EW)
        {
            _fields[6] = EW;
        }

        public string SpeedString
        {
            get { return _fields[7]; }
        }

        public float Speed
        {
            get 
            {
                // A parsed negative number keeps the cache negative, so the field is parsed again
                // on the next get.
                if (_speed < 0)
                {
                    _speed = ConvertToSingle(7);
                }
                return _speed; 
            }
            set 
            { 
                _speed = value;
                // Invariant culture keeps '.' as the decimal mark, so 12.5 becomes "12.5".
                _fields[7] = _speed.ToString(System.Globalization.CultureInfo.InvariantCulture);
            } 
        }

        public string CourceOverGroundString
        {
            get { return _fields[8]; }
        }

        /// <summary>
        /// Course Over Ground(degree).
        /// </summary>
        public float CourceOverGround
        {
            get 
            {
                if (_courseOverGround < 0)
                {
                    _courseOverGround = ConvertToSingle(8);
                }
                return _courseOverGround; 
            }
            set 
            { 
                _courseOverGround = value;
                _fields[8] = _courseOverGround.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public string Data
        {
            get { return _fields[9]; }
            set { _fields[9] = value; }
        }

        /// <summary>
        /// Returns field 10's text with the direction letter from field 11; MagneticVar parses the
        /// same number.
        /// </summary>
        public string GetMagneticVar(ref string EW)
        {
            EW = _fields[11];
            return _fields[10];
        }

        public float MagneticVar
        {
            get 
            {
                // Any negative result, such as -3.1, keeps the cache negative, so field 10 is
                // parsed again on each get.
                if (_magneticVar < 0)
                {
                    _magneticVar = ConvertToSingle(10);
                }

                return _magneticVar; 
            }
            set 
            { 
                _magneticVar = value; 
                _fields[10] = _magneticVar.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public void SetMagneticVarEW(string EW)
        {
            _fields[11] = EW;
        }

        public string ModeIndicatorString
        {
            get { return _fields[12]; }
        }

        public PSModeIndicatorType ModeIndicator
        {
            get
            {
                // N also marks not read: a sentence with mode N is parsed again on each get, and
                // an empty field 12 returns N.
                if (_modeIndicator == PSModeIndicatorType.N)
                {
                    string modeIndicator = _fields[12];
                    if (modeIndicator == null || modeIndicator.Length <= 0)
                    {
                        return _modeIndicator;
                    }

                    // Only the first character is used, so "AX" converts the same as "A".
                    _modeIndicator = CharToPSModeIndicatorType(modeIndicator[0]);
                }

                return _modeIndicator;
            }
            set
            {
                // Values other than the six listed leave field 12 unchanged but are still cached.
                switch (value)
                {
                    case PSModeIndicatorType.A:
                        _fields[12] = "A";
                        break;
                    case PSModeIndicatorType.D:
                        _fields[12] = "D";
                        break;
                    case PSModeIndicatorType.E:
                        _fields[12] = "E";
                        break;
                    case PSModeIndicatorType.M:
                        _fields[12] = "M";
                        break;
                    case PSModeIndicatorType.S:
                        _fields[12] = "S";
                        break;
                    case PSModeIndicatorType.N:
                        _fields[12] = "N";
                        break;
                }

                _modeIndicator = value;
            }
        }
    }
    #endregion //RMC
}
