using System;
using System.IO.Ports;

namespace TelroVik.Utility.IO
{
    /// <summary>
    /// The one serial port of the program. Reads and writes come from different threads, so every
    /// access to the port takes a lock on it.
    /// </summary>
    public static class SerialPortIO
    {
        #region Self define
        private static SerialPort _port = new SerialPort();
        private static object _lock = new object();

        static SerialPortIO()
        {
            _port.ReadTimeout = 100;
        }
        #endregion

        #region Settings
        /// <summary>
        /// Set before Open; the port must be closed to change it.
        /// </summary>
        public static string PortName
        {
            get { return _port.PortName; }
            set { _port.PortName = value; }
        }

        public static int BaudRate
        {
            get { return _port.BaudRate; }
            set { _port.BaudRate = value; }
        }

        /// <summary>
        /// Read timeout in ms.
        /// </summary>
        public static int ReadTimeOut
        {
            get { return _port.ReadTimeout; }
            set { _port.ReadTimeout = value; }
        }
        #endregion

        #region Function
        /// <summary>
        /// True when the port is open, also when it already was; false when it cannot be opened.
        /// </summary>
        public static bool Open()
        {
            lock (_lock)
            {
                if (_port.IsOpen)
                {
                    return true;
                }
                try
                {
                    _port.Open();
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }
        }

        public static void Close()
        {
            lock (_lock)
            {
                if (_port.IsOpen)
                {
                    _port.Close();
                }
            }
        }

        /// <summary>
        /// Returns 0 on a closed port; throws TimeoutException when nothing arrives in time.
        /// </summary>
        public static int ReadBytes(byte[] buf, int offset, int count)
        {
            lock (_lock)
            {
                if (!_port.IsOpen)
                {
                    return 0;
                }
                return _port.Read(buf, offset, count);
            }
        }

        public static void Write(byte[] buf, int offset, int count)
        {
            lock (_lock)
            {
                _port.Write(buf, offset, count);
            }
        }

        /// <summary>
        /// Writes the text as given; callers end it with CR LF.
        /// </summary>
        public static void WriteLine(string text)
        {
            lock (_lock)
            {
                _port.Write(text);
            }
        }
        #endregion
    }
}
