/*
 * Wraps the PWR setup message on a parent NavNMEAFormatter and exposes field 2 as an int that is
 * parsed once and cached, with -1 meaning not read.
 */
namespace TelroVik.Utility.Parser.NMEA
{
    public class NavPowerManagementModeSetup : NavMessageBase
    {
        private int _powerMode = -1;

        public NavPowerManagementModeSetup(NavNMEAFormatter parent)
            : base(parent)
        {
            _parent.ResizeFields(4, "PWR");
        }

        public int PowerMode
        {
            get
            {
                if (_powerMode < 0)
                {
                    _powerMode = NMEAFormatterBase.ConvertToInt32(Fields()[2]);
                }
                return _powerMode;
            }
            set
            {
                _powerMode = value;
                // Only 0 and 1 are written to field 2; any other value is cached while the field
                // keeps its old text.
                if (_powerMode == 0)
                {
                    Fields()[2] = "0";
                }
                else if (_powerMode == 1)
                {
                    Fields()[2] = "1";
                }
            }
        }
    }
}
