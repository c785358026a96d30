/*
 * Reads a DBG debug message from the shared fields of a NavNMEAFormatter: time at 2, a packed hex
 * code at 3 and free-form data from 4 on. Module, trace level, task and error number are taken
 * from the hex code with Convert from base 16. Each parsed getter caches its result, with zero or
 * empty marking a value not read yet. A conversion failure is swallowed and leaves that value at
 * zero or empty.
 */
namespace TelroVik.Utility.Parser.NMEA
{
    public class NavDebug : NavMessageBase
    {
        private string time = string.Empty;
        private byte moduleId = 0;
        private byte trcLevel = 0;
        private byte taskId = 0;
        private ushort errNo = 0;
        private string otherInformation = string.Empty;

        public NavDebug(NavNMEAFormatter parent)
            : base(parent)
        {
            // Shapes the parent's field array for DBG; every accessor here reads the parent's
            // array, not a copy.
            _parent.ResizeFields(5, "DBG");
        }

        public string Time
        {
            get { return _parent.Fields()[2]; }
        }

        /// <summary>
        /// Characters 0 and 1 of field 3 are read as hex, so "0A37..." gives 10. A real value of 0
        /// is parsed again on each get, and a field shorter than 2 characters throws inside the try
        /// and returns 0.
        /// </summary>
        public byte ModuleId
        {
            get
            {
                if (moduleId == 0)
                {
                    try
                    {
                        moduleId = System.Convert.ToByte(_parent.Fields()[3].Substring(0, 2), 16);
                    }
                    catch (System.Exception)
                    { }
                }
                return moduleId;
            }
        }

        /// <summary>
        /// Low nibble of the byte in characters 2 and 3: "37" is 0x37, so the level is 7.
        /// </summary>
        public byte TrcLevel
        {
            get
            {
                if (trcLevel == 0)
                {
                    try
                    {
                        byte trcId = System.Convert.ToByte(_parent.Fields()[3].Substring(2, 2), 16);
                        trcLevel = (byte)(trcId & 0x0f);
                    }
                    catch (System.Exception)
                    { }
                }
                return trcLevel;
            }
        }

        /// <summary>
        /// High nibble of the same byte: "37" gives task 3.
        /// </summary>
        public byte TaskId
        {
            get
            {
                if (taskId == 0)
                {
                    try
                    {
                        byte trcId = System.Convert.ToByte(_parent.Fields()[3].Substring(2, 2), 16);
                        taskId = (byte)((trcId & 0xf0) >> 4);
                    }
                    catch (System.Exception)
                    { }
                }
                return taskId;
            }
        }

        public ushort ErrorNo
        {
            get 
            {
                if (errNo == 0)
                {
                    try
                    {
                        string errNoStr = _parent.Fields()[3];
                        // The text is padded with zeros to 8 characters, and then characters 6 to
                        // 7 come before characters 4 to 5. For "0102ABCD" the result is CDAB.
                        if (errNoStr.Length < 8)
                        {
                            // Zeros go on the left, so a four-character "ABCD" becomes "0000ABCD"
                            // and yields 0xCDAB.
                            int addCount = 8 - errNoStr.Length;
                            for (int i = 0; i < addCount; i++)
                            {
                                errNoStr = errNoStr.Insert(0, "0");
                            }
                        }
                        errNoStr = errNoStr.Substring(6, 2) + errNoStr.Substring(4, 2);
                        errNo = System.Convert.ToUInt16(errNoStr, 16);
                    }
                    catch (System.Exception)
                    { }
                }
                return errNo; 
            }
        }

        /// <summary>
        /// Joins fields 4 onward with commas, so "x" and "y" give "x,y". With no field from 4 on,
        /// Substring gets length -1 and throws; the catch leaves the text empty, so it is rebuilt
        /// on each get.
        /// </summary>
        public string OtherInformation
        {
            get
            {
                if (otherInformation == string.Empty)
                {
                    try
                    {
                        for (int i = 4; i < _parent.Fields().Length; i++)
                        {
                            otherInformation += _parent.Fields()[i];
                            otherInformation += ",";
                        }
                        otherInformation = otherInformation.Substring(0, otherInformation.Length - 1); // remove the last ","
                    }
                    catch (System.Exception)
                    { }
                }
                return otherInformation;
            }
        }
    }
}
