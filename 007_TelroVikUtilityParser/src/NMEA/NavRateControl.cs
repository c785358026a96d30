/*
 * Wraps the NRT rate-control message on a parent NavNMEAFormatter: field 2 holds a sentence type
 * code and field 3 a rate. RateCtrl maps codes 0 to 6 to GGA, GLL, GSA, GSV, RMC, VTG and ZDA in
 * both directions. Rate is only stored and written, never read back from the fields.
 */
namespace TelroVik.Utility.Parser.NMEA
{
    public class NavRateControl : NavMessageBase
    {
        private RateCtrlType _rateCtrlType;
        private short _rate = 1;

        public NavRateControl(NavNMEAFormatter parent)
            : base(parent)
        {
            _parent.ResizeFields(5, "NRT");
        }

        public RateCtrlType RateCtrl
        {
            get
            {
                // GGA also means not read, so the field is parsed again while the cache is GGA;
                // code 0 and codes outside 0 to 6 leave it GGA.
                if (_rateCtrlType == RateCtrlType.GGA)
                {
                    int rateCrtl = NMEAFormatterBase.ConvertToInt32(_parent.Fields()[2]);
                    if (rateCrtl == 0)
                    {
                        _rateCtrlType = RateCtrlType.GGA;
                    }
                    else if (rateCrtl == 1)
                    {
                        _rateCtrlType = RateCtrlType.GLL;
                    }
                    else if (rateCrtl == 2)
                    {
                        _rateCtrlType = RateCtrlType.GSA;
                    }
                    else if (rateCrtl == 3)
                    {
                        _rateCtrlType = RateCtrlType.GSV;
                    }
                    else if (rateCrtl == 4)
                    {
                        _rateCtrlType = RateCtrlType.RMC;
                    }
                    else if (rateCrtl == 5)
                    {
                        _rateCtrlType = RateCtrlType.VTG;
                    }
                    else if (rateCrtl == 6)
                    {
                        _rateCtrlType = RateCtrlType.ZDA;
                    }
                }
                return _rateCtrlType;
            }
            set
            {
                _rateCtrlType = value;
                // Codes are written with two digits, so GSV becomes "03"; the getter reads them
                // back as numbers through ConvertToInt32.
                switch (_rateCtrlType)
                {
                    case RateCtrlType.GGA:
                        Fields()[2] = "00";
                        break;
                    case RateCtrlType.GLL:
                        Fields()[2] = "01";
                        break;
                    case RateCtrlType.GSA:
                        Fields()[2] = "02";
                        break;
                    case RateCtrlType.GSV:
                        Fields()[2] = "03";
                        break;
                    case RateCtrlType.RMC:
                        Fields()[2] = "04";
                        break;
                    case RateCtrlType.VTG:
                        Fields()[2] = "05";
                        break;
                    case RateCtrlType.ZDA:
                        Fields()[2] = "06";
                        break;
                }
            }
        }

        /// <summary>
        /// The getter returns the cache, 1 by default, and ignores field 3. The setter writes only
        /// 0 or 1, so a rate of 5 is cached while field 3 keeps its old text.
        /// </summary>
        public short Rate
        {
            get { return _rate; }
            set
            {
                _rate = value;
                if (_rate == 0)
                {
                    Fields()[3] = "0";
                }
                else if (_rate == 1)
                {
                    Fields()[3] = "1";
                }
            }
        }
    }
}
