/*
 * Wraps the FWU setup message on a parent NavNMEAFormatter and exposes field 2 as an int that is
 * parsed once and cached, with -1 meaning not read.
 */
namespace TelroVik.Utility.Parser.NMEA
{
    public class NavFirmwareUpdateSetup : NavMessageBase
    {
        private int _firmwareUpdate = -1;

        public NavFirmwareUpdateSetup(NavNMEAFormatter parent)
            : base(parent)
        {
            _parent.ResizeFields(4, "FWU");
        }

        public int FirmwareUpdate
        {
            get
            {
                if (_firmwareUpdate < 0)
                {
                    _firmwareUpdate = NMEAFormatterBase.ConvertToInt32(Fields()[2]);
                }
                return _firmwareUpdate;
            }
            set
            {
                _firmwareUpdate = value;
                // Only 0 and 1 are written to field 2; any other value is cached but the field
                // keeps its old text.
                if (_firmwareUpdate == 0)
                {
                    Fields()[2] = "0";
                }
                else if (_firmwareUpdate == 1)
                {
                    Fields()[2] = "1";
                }
            }
        }
    }
}
