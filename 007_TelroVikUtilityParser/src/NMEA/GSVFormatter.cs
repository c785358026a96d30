/*
 * Holds one GSV sentence as text fields: message count at 1, message number at 2, satellites in
 * view at 3, and from 4 onward a group of four fields per satellite. Each group is split into an
 * id_El_Az_SNR object, which keeps the four texts and parses them lazily into ints, with -1
 * meaning not read. The satellite array is built from the fields the first time its length is read
 * and can be extended with Add_id_El_Ax_SNR. Encode writes the array back into a resized field
 * array before calling the base Encode.
 */
using System;

namespace TelroVik.Utility.Parser.NMEA
{
    #region GSV

    public sealed class id_El_Az_SNR
    {
        /// <summary>
        /// Id, elevation, azimuth and SNR text in that order; the ints below cache the parsed
        /// values.
        /// </summary>
        private string[] _fields = new string[4];
        private int _satelliteIDNum = -1;
        private int _elivationDegree = -1;
        private int _azimuthDegree = -1;
        private int _SNR = -1;
        
        /// <summary>
        /// Returns the array itself, not a copy, so AnalyseId_El_Az_SNR and Encode read and write
        /// the entry's text through it.
        /// </summary>
        public string[] Fields()
        {
            return _fields;
        }

        public int SatelliteIDNum
        {
            get
            {
                // A parse that yields a negative number leaves the cache negative, so it is tried
                // again on the next get; the other three getters work the same way.
                if (_satelliteIDNum < 0)
                {
                    _satelliteIDNum = NMEAFormatterBase.ConvertToInt32(_fields[0]);
                }

                return _satelliteIDNum;
            }
            set
            {
                _satelliteIDNum = value;
                // Text and cache change together, so the value set is the one Encode writes.
                _fields[0] = _satelliteIDNum.ToString();
            }
        }

        public int ElivationDegree
        {
            get
            {
                if (_elivationDegree < 0)
                {
                    _elivationDegree = NMEAFormatterBase.ConvertToInt32(_fields[1]);
                }

                return _elivationDegree;
            }
            set
            {
                _elivationDegree = value;
                _fields[1] = _elivationDegree.ToString();
            }
        }

        public int AzimuthDegree
        {
            get
            {
                if (_azimuthDegree < 0)
                {
                    _azimuthDegree = NMEAFormatterBase.ConvertToInt32(_fields[2]);
                }

                return _azimuthDegree;
            }
            set
            {
                _azimuthDegree = value;
                _fields[2] = _azimuthDegree.ToString();
            }
        }

        public int SNR
        {
            get
            {
                if (_SNR < 0)
                {
                    _SNR = NMEAFormatterBase.ConvertToInt32(_fields[3]);
                }

                return _SNR;
            }
            set
            {
                _SNR = value;
                _fields[3] = _SNR.ToString();
            }
        }
    }

    public class GSVFormatter : NMEAFormatterBase
    {
        private int _totalNumOfMessage;
        private int _orderOfMessage;
        private int _totalNumOfSatellitesInView;
        private id_El_Az_SNR[] _idElAzSNR = new id_El_Az_SNR[0];

        public GSVFormatter()
            : base()
        {
            ResizeFields(5, "$GPGSV");
        }


        public string TotalNumOfMessageString
        {
            get { return _fields[1]; }
        }

        /// <summary>
        /// Parsed from field 1 on every get, so the field text always decides the result; the
        /// backing field only records the last value read or set.
        /// </summary>
        public int TotalNumOfMessage
        {
            get
            {
                _totalNumOfMessage = ConvertToInt32(1);
                return _totalNumOfMessage;
            }
            set
            {
                _totalNumOfMessage = value;
                _fields[1] = _totalNumOfMessage.ToString();
            }
        }

        public string OrderOfMessageString
        {
            get { return _fields[2]; }
        }

        public int OrderOfmessage
        {
            get
            {
                _orderOfMessage = ConvertToInt32(2);
                return _orderOfMessage;
            }
            set
            {
                _orderOfMessage = value;
                _fields[2] = _orderOfMessage.ToString();
            }
        }

        public string TotalNumOfSatellitesInViewString
        {
            get { return _fields[3]; }
        }

        public int TotalNumOfSatellitesInView
        {
            get
            {
                _totalNumOfSatellitesInView = ConvertToInt32(3);
                return _totalNumOfSatellitesInView;
            }
            set
            {
                _totalNumOfSatellitesInView = value;
                _fields[3] = _totalNumOfSatellitesInView.ToString();
            }
        }

        /// <summary>
        /// The fields are split only while the array is empty, so after Add_id_El_Ax_SNR on a fresh
        /// object the parsed fields are never loaded.
        /// </summary>
        public int id_E_A_SNR_Lenght
        {
            get
            {
                if (_idElAzSNR.Length <= 0)
                {
                    AnalyseId_El_Az_SNR();
                }

                return _idElAzSNR.Length;
            }
        }

        /// <summary>
        /// Indexes the array without loading it, so on a parsed sentence read id_E_A_SNR_Lenght
        /// first.
        /// </summary>
        public id_El_Az_SNR Get_id_El_Az_SNR(int index)
        {
            return _idElAzSNR[index];
        }

        public void Add_id_El_Ax_SNR(id_El_Az_SNR value)
        {
            // Grows the array by one while keeping the order, then puts the new entry last: with 3
            // entries the array ends with 4, and the new one is at index 3.
            id_El_Az_SNR[] temp = new id_El_Az_SNR[_idElAzSNR.Length + 1];
            Array.Copy(_idElAzSNR, temp, _idElAzSNR.Length);

            _idElAzSNR = new id_El_Az_SNR[_idElAzSNR.Length + 1];
            Array.Copy(temp, _idElAzSNR, temp.Length);

            _idElAzSNR[_idElAzSNR.Length - 1] = value;
        }

        private void AnalyseId_El_Az_SNR()
        {
            int len = _fields.Length;
            // Field i goes to slot (i-4)%4 of the newest entry, and a new entry starts at 4, 8, 12
            // and so on. With 10 fields, entry 0 gets fields 4 to 7 and entry 1 gets fields 8 and
            // 9, leaving its slots 2 and 3 null.
            for (int i = 4; i < len; i++)
            {
                if ((i - 4) % 4 == 0)
                {
                    id_El_Az_SNR temp = new id_El_Az_SNR();
                    
                    id_El_Az_SNR[] idic = new id_El_Az_SNR[_idElAzSNR.Length + 1];
                    Array.Copy(_idElAzSNR, idic, _idElAzSNR.Length);
                    _idElAzSNR = new id_El_Az_SNR[_idElAzSNR.Length + 1];
                    Array.Copy(idic, _idElAzSNR, idic.Length);

                    _idElAzSNR[_idElAzSNR.Length - 1] = temp;
                }

                _idElAzSNR[_idElAzSNR.Length - 1].Fields()[(i - 4) % 4] = _fields[i];
            }
        }

        public override void Encode()
        {
            string[] oldFields = _fields;
            // The header at 0 to 3 is copied from the old array, then four slots per satellite
            // (satellites still in the fields are read first), and satellite i is written at 4+4i.
            _fields = ResizeArray((ushort)(4 + id_E_A_SNR_Lenght * 4), _fields);
            for (int i = 0; i < 4; i++)
            {
                _fields[i] = oldFields[i];
            }

            // Entry i fills indexes 4i+4 to 4i+7, in the same order AnalyseId_El_Az_SNR read them.
            for (int i = 0; i < _idElAzSNR.Length; i++)
            {
                _fields[i * 4 + 4] = _idElAzSNR[i].Fields()[0];
                _fields[i * 4 + 4 + 1] = _idElAzSNR[i].Fields()[1];
                _fields[i * 4 + 4 + 2] = _idElAzSNR[i].Fields()[2];
                _fields[i * 4 + 4 + 3] = _idElAzSNR[i].Fields()[3];
            }

            base.Encode();
        }
    }
    #endregion //GSV
}
