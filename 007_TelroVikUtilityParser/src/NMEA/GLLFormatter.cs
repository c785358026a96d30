/*
 * Wraps one GLL position sentence as an array of text fields: latitude and its N/S letter at 1 and
 * 2, longitude and its E/W letter at 3 and 4, UTC at 5, status at 6 and mode at 7. The string
 * accessors read and write field text directly. Status and ModeIndicator turn the text into enum
 * values and keep a cached copy. Setters update both the text and the cache, so later reads agree,
 * and the getters re-read the text only while the cache still holds its starting value.
 */
namespace TelroVik.Utility.Parser.NMEA
{
    #region GLL

    public class GLLFormatter : NMEAFormatterBase
    {
        private GLLStatus _status = GLLStatus.V;
        /// <summary>
        /// Cached mode; N also serves as the not-read marker, so a sentence whose mode really is N
        /// is parsed again on every get.
        /// </summary>
        private PSModeIndicatorType _modeIndicator = PSModeIndicatorType.N;

        public GLLFormatter() : base()
        {
            // ResizeFields is given 8 and the GLL tag; the accessors below use indexes 1 to 7.
            ResizeFields(8, "$GPGLL");
        }

        /// <summary>
        /// ddmm.mmmmm string.
        /// </summary>
        /// <param name="NS">'N or 'S'.</param>
        /// <returns></returns>
        public string GetLatitude(ref string NS)
        {
            // The hemisphere letter comes back through the ref argument and the coordinate text as
            // the result; nothing is parsed or checked here.
            NS = _fields[2];
            return _fields[1];
        }

        /// <summary>
        /// ddmm.mmmmm string.
        /// </summary>
        public string Latitude
        {
            get { return _fields[1]; }
            set { _fields[1] = value; }
        }

        /// <summary>
        /// ddmm.mmmmm string.
        /// </summary>
        /// <param name="EW">'E or 'W'.</param>
        /// <returns></returns>
        public string GetLongitude(ref string EW)
        {
            EW = _fields[4];
            return _fields[3];
        }

        /// <summary>
        /// ddmm.mmmmm string.
        /// </summary>
        public string Longitude
        {
            get { return _fields[3]; }
            set { _fields[3] = value; }
        }

        public string UTCOfPos
        {
            get { return _fields[5]; }
            set { _fields[5] = value; }
        }

        public string GetStatus()
        {
            return _fields[6];
        }

        /// <summary>
        /// Only "A" and "V" are recognised, and any other text leaves the cache as it was; because
        /// "V" keeps the cache at V, a V sentence is parsed again on each get.
        /// </summary>
        public GLLStatus Status
        {
            get
            {
                // V stands for "not yet read", so the field text is parsed while the cached value
                // is V.
                if (_status == GLLStatus.V)
                {
                    switch (_fields[6])
                    {
                        case "A":
                            _status = GLLStatus.A;
                            break;
                        case "V":
                            _status = GLLStatus.V;
                            break;
                    }
                }

                return _status;
            }
            set
            {
                switch (value)
                {
                    case GLLStatus.A:
                        _fields[6] = "A";
                        break;
                    case GLLStatus.V:
                        _fields[6] = "V";
                        break;
                }

                _status = value;
            }
        }

        public string ModeIndicatorString
        {
            get { return _fields[7]; }
        }

        public PSModeIndicatorType ModeIndicator
        {
            get
            {
                if (_modeIndicator == PSModeIndicatorType.N)
                {
                    string modeIndicator = _fields[7];
                    // A missing or empty mode field returns the cache unchanged, leaving it N so a
                    // later get tries again.
                    if (modeIndicator == null || modeIndicator.Length <= 0)
                    {
                        return _modeIndicator;
                    }

                    // Only the first character is converted, so "AX" is handled the same as "A".
                    _modeIndicator = CharToPSModeIndicatorType(modeIndicator[0]);
                }

                return _modeIndicator;
            }
            set
            {
                // Each of the six listed values gets its letter; any other value leaves field 7
                // unchanged but still becomes the cached value.
                switch (value)
                {
                    case PSModeIndicatorType.A:
                        _fields[7] = "A";
                        break;
                    case PSModeIndicatorType.D:
                        _fields[7] = "D";
                        break;
                    case PSModeIndicatorType.E:
                        _fields[7] = "E";
                        break;
                    case PSModeIndicatorType.M:
                        _fields[7] = "M";
                        break;
                    case PSModeIndicatorType.S:
                        _fields[7] = "S";
                        break;
                    case PSModeIndicatorType.N:
                        _fields[7] = "N";
                        break;
                }

                _modeIndicator = value;
            }
        }
    }
    #endregion //GLL
}
