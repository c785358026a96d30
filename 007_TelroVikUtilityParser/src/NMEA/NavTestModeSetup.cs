/*
 * Wraps the TST setup message on a parent NavNMEAFormatter and exposes field 2 as an int that is
 * parsed once and cached, with -1 meaning not read.
 */
namespace TelroVik.Utility.Parser.NMEA
{
    public class NavTestModeSetup : NavMessageBase
    {
        private int _testMode = -1;

        public NavTestModeSetup(NavNMEAFormatter parent)
            : base(parent)
        {
            _parent.ResizeFields(4, "TST");
        }

        public int TestMode
        {
            get {
                if (_testMode < 0)
                {
                    _testMode = NMEAFormatterBase.ConvertToInt32(Fields()[2]) ;
                }
                return _testMode;
            }
            set
            {
                _testMode = value;
                // Only 0 and 1 are written to field 2; other values are cached while the field
                // keeps its old text.
                if (_testMode == 0)
                {
                    Fields()[2] = "0";
                }
                else if(_testMode == 1)
                {
                    Fields()[2] = "1";
                }
            }
        }
    }
}
