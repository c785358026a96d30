/*
 * Wraps the RST reset message on a parent NavNMEAFormatter and maps field 2 codes to ResetType: 1
 * hot, 2 warm, 3 cold and 0 reset to factory.
 */
namespace TelroVik.Utility.Parser.NMEA
{
    public class NavResetSimba : NavMessageBase
    {
        private ResetType _resetType; 

        public NavResetSimba(NavNMEAFormatter parent)
            : base(parent)
        {
            _parent.ResizeFields(4, "RST");
        }

        public ResetType Type
        {
            get
            {
                // HotStart also means not read, so while the cache is HotStart the field is parsed
                // on each get; codes other than 0 to 3 leave it HotStart.
                if (_resetType == ResetType.HotStart)
                {
                    int resetType = NMEAFormatterBase.ConvertToInt32(_parent.Fields()[2]);
                    if (resetType == 1)
                    {
                        _resetType = ResetType.HotStart;
                    }
                    else if (resetType == 2)
                    {
                        _resetType = ResetType.WarmStart;
                    }
                    else if (resetType == 3)
                    {
                        _resetType = ResetType.ColdStart;
                    }
                    else if (resetType == 0)
                    {
                        _resetType = ResetType.ResetToFactory;
                    }
                }
                return _resetType;
            }
            set
            {
                _resetType = value;
                // The setter writes the same code the getter maps back, so setting and then
                // getting returns the value set.
                switch (_resetType)
                {
                    case ResetType.HotStart:
                        Fields()[2] = "1";
                        break;
                    case ResetType.WarmStart:
                         Fields()[2] = "2";
                        break;
                    case ResetType.ColdStart:
                        Fields()[2] = "3";
                        break;
                    case ResetType.ResetToFactory:
                        Fields()[2] = "0";
                        break;
                }
            }
        }
    }
}
