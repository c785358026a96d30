/*
 * Holds one ZDA sentence as text fields: UTC at 1, day at 2, month at 3, year at 4, and local zone
 * hours and minutes at 5 and 6. Each int getter parses its field on first use and caches it. Each
 * setter writes the cache and the decimal text together.
 */
namespace TelroVik.Utility.Parser.NMEA
{
    #region ZDA

    public class ZDAFormatter : NMEAFormatterBase
    {
        /// <summary>
        /// -1 marks day, month, year and zone minute as not read, so a parsed negative value counts
        /// as unread and is parsed again.
        /// </summary>
        private int _date = -1;
        private int _month = -1;
        private int _year = -1;
        /// <summary>
        /// Zone hours can be negative, so the marker is -14: any cached value of -13 or more, such
        /// as -5, is kept, and lower values trigger a re-read.
        /// </summary>
        private int _localZoneHour = -14;
        private int _localZoneMinute = -1;

        public ZDAFormatter()
            : base()
        {
            ResizeFields(7, "$GPZDA");
        }

        public string UTCOfPos
        {
            get { return _fields[1]; }
            set { _fields[1] = value; }
        }

        public string DateString
        {
            get { return _fields[2]; }
        }

        public int Date
        {
            get
            {
                if (_date < 0)
                {
                    _date = ConvertToInt32(2);
                }

                return _date;
            }
            set
            {
                _date = value;
                // Written without padding, so 5 becomes "5", not "05".
                _fields[2] = _date.ToString();
            }
        }

        public string MonthString
        {
            get { return _fields[3]; }
        }

        public int Month
        {
            get
            {
                if (_month < 0)
                {
                    _month = ConvertToInt32(3);
                }

                return _month;
            }
            set
            {
                _month = value;
                _fields[3] = _month.ToString();
            }
        }

        public string YearString
        {
            get { return _fields[4]; }
        }

        public int Year
        {
            get
            {
                if (_year < 0)
                {
                    _year = ConvertToInt32(4);
                }

                return _year;
            }
            set
            {
                _year = value;
                _fields[4] = _year.ToString();
            }
        }

        public string LocalZoneHourString
        {
            get { return _fields[5]; }
        }

        public int LocalZoneHour
        {
            get
            {
                if (_localZoneHour < -13)
                {
                    _localZoneHour = ConvertToInt32(5);
                }
                return _localZoneHour;
            }
            set
            {
                _localZoneHour = value;
                _fields[5] = _localZoneHour.ToString();
            }
        }

        public string LocalZoneMinuteString
        {
            get { return _fields[6]; }
        }

        public int LocalZoneMinute
        {
            get
            {
                if (_localZoneMinute < 0)
                {
                    _localZoneMinute = ConvertToInt32(6);
                }

                return _localZoneMinute;
            }
            set
            {
                _localZoneMinute = value;
                _fields[6] = _localZoneMinute.ToString();
            }
        }
    }
    #endregion //ZDA
}
