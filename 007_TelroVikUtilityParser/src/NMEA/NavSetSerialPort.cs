/*
 * Wraps the SSP serial port message on a parent NavNMEAFormatter: baud rate at field 2, data bits
 * at 3, stop bits at 4 and parity at 5. Each getter parses its field once and caches it, and each
 * setter writes the cache and the field text together.
 */
namespace TelroVik.Utility.Parser.NMEA
{
    public class NavSetSerialPort : NavMessageBase
    {
        private int _baudRate;
        private int _dataBits;
        private int _stopBits = -1;
        private ParityType _parity;

        public NavSetSerialPort(NavNMEAFormatter parent)
            : base(parent)
        {
            _parent.ResizeFields(8, "SSP");
        }

        public int BaudRate
        {
            get 
            {
                // Zero marks not read, so a parsed 0 is parsed again on each get; DataBits works
                // the same way.
                if (_baudRate == 0)
                {
                    _baudRate = NMEAFormatterBase.ConvertToInt32(_parent.Fields()[2]);
                }
                return _baudRate; 
            }
            set 
            { 
                _baudRate = value;
                // Written as plain decimal text, so 9600 becomes "9600".
                Fields()[2] = _baudRate.ToString();
            }
        }

        public int DataBits
        {
            
            get
            {
                if (_dataBits == 0)
                {
                    _dataBits = NMEAFormatterBase.ConvertToInt32(_parent.Fields()[3]);
                }
                return _dataBits; 
            }
            set 
            { 
                _dataBits = value;
                Fields()[3] = _dataBits.ToString();
            }
        }

        public int StopBits
        {
            get
            {
                // Stop bits use -1 as the marker, so a value of 0 stays cached.
                if (_stopBits < 0)
                {
                    _stopBits = NMEAFormatterBase.ConvertToInt32(_parent.Fields()[4]);
                }
                return _stopBits;
            }
            set
            {
                _stopBits = value;
                Fields()[4] = _stopBits.ToString();
            }
        }

        public ParityType Parity
        {
            get
            {
                // None also marks not read; "N", "O" and "E" are recognised, and any other text
                // keeps None.
                if (_parity == ParityType.None)
                {
                    if (Fields()[5] == "N")
                    {
                        _parity = ParityType.None;
                    }
                    else if (Fields()[5] == "O")
                    {
                        _parity = ParityType.Odd;
                    }
                    else if (Fields()[5] == "E")
                    {
                        _parity = ParityType.Event;
                    }
                }
                return _parity;
            }
            set
            {
                _parity = value;
                // Values other than the three listed are cached but leave field 5 unchanged.
                switch (_parity)
                {
                    case ParityType.None:
                        Fields()[5] = "N";
                        break;
                    case ParityType.Odd:
                        Fields()[5] = "O";
                        break;
                    case ParityType.Event:
                        Fields()[5] = "E";
                        break;
                }
            }
        }
    }
}
