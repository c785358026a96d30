/*
 * Holds one VTG sentence as text fields in value/unit pairs: true course at 1 and 2, magnetic
 * course at 3 and 4, speed in knots at 5 and 6, speed in km/h at 7 and 8, and mode at 12. The Get
 * methods return a value's text and pass its unit back through a ref argument. The float
 * properties parse lazily into caches, with a negative number marking not read. Setting a float
 * writes the invariant-culture number and also fixes its unit letter: T, M, N or K.
 */
namespace TelroVik.Utility.Parser.NMEA
{
    #region VTG

    public class VTGFormatter : NMEAFormatterBase
    {
        private float _courseOverGroundT = -0.01f;
        private float _courseOverGroundM = -0.01f;
        private float _speedOverGroundN = -0.01f;
        private float _speedOverGroundK = -0.01f;
        private PSModeIndicatorType _modeIndicator = PSModeIndicatorType.N;

        public VTGFormatter()
            : base()
        {
            // ResizeFields is given 13 and the tag; fields 9 to 11 have no accessor here, and mode
            // sits at 12.
            ResizeFields(13, "$GPVTG");
        }

        public string GetCourseOverGroundT(ref string unit)
        {
            unit = _fields[2];
            return _fields[1];
        }

        public float CourseOverGroundT
        {
            get 
            {
                // A negative parsed course keeps the cache negative, so the field is parsed again
                // on the next get; the other three getters work the same way.
                if (_courseOverGroundT < 0)
                {
                    _courseOverGroundT = ConvertToSingle(1);
                }

                return _courseOverGroundT; 
            }
            set 
            { 
                // The unit letter is written with the number, so a set always leaves a matching
                // pair: 45.5 gives "45.5" and "T".
                _fields[2] = "T";
                _courseOverGroundT = value;
                _fields[1] = _courseOverGroundT.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public string GetCourseOverGroundM(ref string unit)
        {
            unit = _fields[4];
            return _fields[3];
        }


        public float CourseOverGroundM
        {
            get
            {
                if (_courseOverGroundM < 0) 
                {
                    _courseOverGroundM = ConvertToSingle(3);
                }

                return _courseOverGroundM;
            }
            set
            {
                _fields[4] = "M";
                _courseOverGroundM = value;
                _fields[3] = _courseOverGroundM.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public string GetSpeedOverGroundN(ref string unit)
        {
            unit = _fields[6];
            return _fields[5];
        }


        public float SpeedOverGroundN
        {
            get
            {
                if (_speedOverGroundN < 0) 
                {
                    _speedOverGroundN = ConvertToSingle(5);
                }

                return _speedOverGroundN;
            }
            set
            {
                _fields[6] = "N";
                _speedOverGroundN = value;
                _fields[5] = _speedOverGroundN.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public string GetSpeedOverGroundK(ref string unit)
        {
            unit = _fields[8];
            return _fields[7];
        }

        public float SpeedOverGroundK
        {
            get
            {
                if (_speedOverGroundK < 0)
                {
                    _speedOverGroundK = ConvertToSingle(7);
                }

                return _speedOverGroundK;
            }
            set
            {
                _fields[8] = "K";
                _speedOverGroundK = value;
                _fields[7] = _speedOverGroundK.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public string ModeIndicatorString
        {
            get { return _fields[12]; }
        }

        public PSModeIndicatorType ModeIndicator
        {
            get
            {
                // Mode N is also the not-read marker, so an N or empty field is checked again on
                // each get, and only its first character is converted.
                if (_modeIndicator == PSModeIndicatorType.N)
                {
                    string modeIndicator = _fields[12];
                    if (modeIndicator == null || modeIndicator.Length <= 0)
                    {
                        return _modeIndicator;
                    }

                    _modeIndicator = CharToPSModeIndicatorType(modeIndicator[0]);
                }

                return _modeIndicator;
            }
            set
            {
                // Values other than the six listed are cached but leave field 12 as it was.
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
    #endregion //VTG
}
