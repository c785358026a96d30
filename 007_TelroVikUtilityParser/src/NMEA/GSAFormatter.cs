/*
 * Holds one GSA sentence as text fields: mode at 1, fix type at 2, a variable run of satellite IDs
 * from 3, and PDOP, HDOP and VDOP in the last three slots. Values are parsed lazily from the text
 * into cached fields, and a negative DOP value or an empty ID list marks data not read yet. Encode
 * rebuilds the array with exactly one slot per ID in the list, then hands off to the base Encode.
 * To read IDs from a parsed sentence, SatelliteIDCount must run before GetSatelliteID, because
 * only it loads the list.
 */
using System;
using System.Collections.Generic;

namespace TelroVik.Utility.Parser.NMEA
{
    #region GSA
    public class GSAFormatter : NMEAFormatterBase
    {
        /// <summary>
        /// Holds the enum default until a field of "M" or "A" is read or a value is set.
        /// </summary>
        private GSAModeType _GSAMode;
        /// <summary>
        /// Last fix type parsed; it is 1 until field 2 parses and is kept when parsing fails.
        /// </summary>
        private int _space = 1;
        /// <summary>
        /// Filled from the fields on demand or by SetSatelliteID; Encode writes it back in list
        /// order.
        /// </summary>
        private List<int> _satelliteIDs = new List<int>();
        /// <summary>
        /// -0.01 marks a DOP value as not read; each DOP getter parses while its cache is negative.
        /// </summary>
        private float _PDOP = -0.01f;
        private float _HDOP = -0.01f;
        private float _VDOP = -0.01f;

        public GSAFormatter()
            : base()
        {
            ResizeFields(6, "$GPGSA");
        }

        public string GSAModeString
        {
            get { return _fields[1]; }
        }

        public GSAModeType GSAMode
        {
            // The mode is parsed again on every get; text other than "M" or "A" keeps the previous
            // value.
            get
            {
                string modeStr = _fields[1];
                if (modeStr == null || modeStr.Length <= 0)
                {
                    return _GSAMode;
                }

                switch (modeStr)
                {
                    case "M":
                        _GSAMode = GSAModeType.M;
                        break;
                    case "A":
                        _GSAMode = GSAModeType.A;
                        break;
                }

                return _GSAMode;
            }
            set
            {
                switch (value)
                {
                    case GSAModeType.M:
                        _fields[1] = "M";
                        break;
                    case GSAModeType.A:
                        _fields[1] = "A";
                        break;
                }

                _GSAMode = value;
            }
        }

        public string SpaceString
        {
            get { return _fields[2]; }
        }

        /// <summary>
        /// 1: no fix;2: 2D fix; 3: 3D fix.
        /// </summary>
        public int Space
        {
            get
            {
                string spaceStr = _fields[2];
                if (spaceStr == null || spaceStr.Length <= 0)
                {
                    return _space;
                }

                // Convert.ToInt32 throws on text such as "2D" or on an out-of-range number; the
                // catch keeps the previous value, for example 1 before any successful parse.
                try
                {
                    _space = System.Convert.ToInt32(spaceStr);
                }
                catch (Exception)
                {
                }

                return _space;
            }
        }

        /// <summary>
        /// IDs are loaded from the fields only while the list is empty. A sentence with no IDs is
        /// therefore scanned again on each call. IDs added with SetSatelliteID beforehand stop the
        /// fields from being loaded at all.
        /// </summary>
        public int SatelliteIDCount
        {
            get
            {
                if (_satelliteIDs.Count <= 0)
                {
                    FillSatelliteIDs();
                }

                return _satelliteIDs.Count;
            }
        }

        /// <summary>
        /// Indexes the list without loading it, so on a parsed sentence it throws until
        /// SatelliteIDCount has filled the list.
        /// </summary>
        public int GetSatelliteID(int index)
        {
            return _satelliteIDs[index];
        }

        /// <summary>
        /// Appends after any IDs already loaded; Encode writes them in this order.
        /// </summary>
        public void SetSatelliteID(int id)
        {
            _satelliteIDs.Add(id);
        }

        private void FillSatelliteIDs()
        {
            // Scans the slots between the fix field and the three DOP fields: with 18 fields that
            // is indexes 3 to 14, twelve slots. Empty slots are skipped, so only filled ones add
            // IDs.
            int endIndex = _fields.Length - 3;
            for (int i = 3; i < endIndex; i++)
            {
                if (_fields[i] != null && _fields[i] != "")
                {
                    _satelliteIDs.Add(ConvertToInt32(_fields[i]));
                }
            }
        }

        public string PDOPString
        {
            get { return _fields[_fields.Length - 3]; }
        }

        /// <summary>
        /// Position Dilution Of Precision(0.0 ~ 99.9).
        /// </summary>
        public float PDOP
        {
            get 
            {
                // A parsed negative value keeps the cache negative, so the field is parsed again
                // on the next get.
                if (_PDOP < 0)
                {
                    _PDOP = ConvertToSingle(_fields.Length - 3);
                }
                
                return _PDOP; 
            }
            set 
            { 
                _PDOP = value;
                // Invariant culture keeps '.' as the decimal mark, so 1.5 becomes "1.5" on any
                // machine.
                _fields[_fields.Length - 3] = _PDOP.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public string HDOPString
        {
            get { return _fields[_fields.Length - 2]; }
        }

        /// <summary>
        /// Horizontal Dilution Of Precision(0.0 ~ 99.9).
        /// </summary>
        public float HDOP
        {
            get
            {
                if (_HDOP < 0)
                {
                    _HDOP = ConvertToSingle(_fields.Length - 2);
                }

                return _HDOP;
            }
            set
            {
                _HDOP = value;
                _fields[_fields.Length - 2] = _HDOP.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public float VDOP
        {
            get
            {
                if (_VDOP < 0)
                {
                    _VDOP = ConvertToSingle(_fields.Length - 1);
                }

                return _VDOP;
            }
            set
            {
                _VDOP = value;
                _fields[_fields.Length - 1] = _VDOP.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public string VDOPString
        {
            get { return _fields[_fields.Length - 1]; }
        }


        public override void Encode()
        {
            // oldFields is the same array as _fields, so this copy does nothing; the resize must
            // not change the array oldFields points to, because the last loop reads the DOP values
            // back from its last three fields.
            string[] oldFields = _fields;
            _fields.CopyTo(oldFields, 0);
            // The header, mode, fix and three DOP fields plus one slot per ID; with 4 IDs it
            // becomes 10, and the IDs go at indexes 3 to 6. IDs still in the fields are read first.
            _fields = ResizeArray((ushort)(6 + SatelliteIDCount), _fields);
            for (int i = 0; i < 3; i++)
            {
                _fields[i] = oldFields[i];
            }

            // The list holds the IDs counted for the resize, so they fill exactly index 3 up to
            // the first DOP slot.
            for (int i = 0; i < _satelliteIDs.Count; i++)
            {
                _fields[3 + i] = _satelliteIDs[i].ToString();
            }

            // The DOP text comes from the end of the old array whatever its length, so DOP values
            // set before Encode survive the resize.
            for (int i = 0; i < 3; i++)
            {
                _fields[_fields.Length - 3 + i] = oldFields[oldFields.Length - 3 + i];
            }

            base.Encode();
        }
    }
    #endregion //GSA
}
