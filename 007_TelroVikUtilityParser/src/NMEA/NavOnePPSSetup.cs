/*
 * Wraps the PPS setup message on a parent NavNMEAFormatter and exposes field 2 as an int that is
 * parsed once and cached, with -1 meaning not read.
 */
namespace TelroVik.Utility.Parser.NMEA
{
    public class NavOnePPSSetup : NavMessageBase
    {
        private int _oneppsMode = -1;

        public NavOnePPSSetup(NavNMEAFormatter parent)
            : base(parent)
        {
            _parent.ResizeFields(4, "PPS");
        }

        public int PPSMode
        {
            get
            {
                if (_oneppsMode < 0)
                {
                    _oneppsMode = NMEAFormatterBase.ConvertToInt32(Fields()[2]);
                }
                return _oneppsMode;
            }
            set
            {
                _oneppsMode = value;
                // Only 0 and 1 are written to field 2; any other value is cached while the field
                // keeps its old text.
                if (_oneppsMode == 0)
                {
                    Fields()[2] = "0";
                }
                else if (_oneppsMode == 1)
                {
                    Fields()[2] = "1";
                }
            }
        }
    }
}
