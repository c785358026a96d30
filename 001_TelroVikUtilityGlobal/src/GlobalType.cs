/*
 * Keeps two process-wide settings, the data format and the I/O source, as static properties that
 * any code can read and overwrite. The static constructor seeds them with NMEA and SerialPort
 * before first access.
 */
namespace TelroVik.Utility.Global
{
    public enum DataType
    {
        Unknown,
        NMEA,
        Binary
    }

    public enum IOType
    {
        Unknown,
        SerialPort,
        File,
    }

    public static class GlobalType
    {
        /// <summary>
        /// Initial DataType is NMEA and IOType is SerialPort; both settings are process-wide and unsynchronized.
        /// </summary>
        static GlobalType()
        {
            _dataType = DataType.NMEA;
            _ioType = IOType.SerialPort;

            CheckDataType();
        }

        static void CheckDataType()
        {
            // Any value other than NMEA or Binary becomes Unknown, including an integer cast
            // outside the enum. With the NMEA seed, the value stays NMEA.
            if (_dataType != DataType.NMEA && _dataType != DataType.Binary)
            {
                _dataType = DataType.Unknown;
            }
        }

        private static DataType _dataType;
        public static DataType DataType
        {
            get
            {
                return _dataType;
            }
            set
            {
                _dataType = value;
            }
        }

        private static IOType _ioType;
        public static IOType IOType
        {
            get
            {
                return _ioType;
            }
            set
            {
                _ioType = value;
            }
        }
    }
}
