/*
 * Maps proprietary $PNAWS, $PNAWQ and $PNAWR sentences onto typed message objects that read and
 * write slots of one field array. NavNMEAFormatter owns that array and picks a NavMessageBase
 * subclass, either from a NavNMEAType or from the header and second field of a decoded sentence.
 * Each message constructor in this code calls back into the parent's ResizeFields to set the array
 * size and put its ID in slot 1. Typed properties parse their slot lazily and cache the result,
 * and their setters write text back. NavPlayback stands apart: it copies the raw characters of a
 * PBK sentence into a byte buffer.
 */
using System;
using System.Collections.Generic;

namespace TelroVik.Utility.Parser.NMEA
{
    public class NavNMEAVersionSetup : NavMessageBase
    {
        /// <summary>
        /// A value of -1 marks the version as not yet read. Any negative cached value makes the
        /// getter parse slot 2 again.
        /// </summary>
        private int _nmeaVersion = -1;

        public NavNMEAVersionSetup(NavNMEAFormatter parent)
            : base(parent)
        {
            // Sizes the parent's field array to four slots, with slot 0 set to "$PNAWS" and slot 1
            // to "NVS"; slot 2 holds the version.
            _parent.ResizeFields(4, "NVS");
        }

        /// <summary>
        /// The setter caches any value but writes slot 2 only for 0 or 1. Setting 5 makes the
        /// getter return 5 while slot 2 keeps its old text. After the first read, direct edits to
        /// slot 2 are no longer seen.
        /// </summary>
        public int NmeaVersion
        {
            get
            {
                if (_nmeaVersion < 0)
                {
                    _nmeaVersion = NMEAFormatterBase.ConvertToInt32(Fields()[2]);
                }
                return _nmeaVersion;
            }
            set
            {
                _nmeaVersion = value;
                if (_nmeaVersion == 0)
                {
                    Fields()[2] = "0";
                }
                else if (_nmeaVersion == 1)
                {
                    Fields()[2] = "1";
                }
            }
        }
    }

    public class NavQuery : NavMessageBase
    {
        /// <summary>
        /// Unknown doubles as the not-yet-read marker for slot 1.
        /// </summary>
        private QueryType _queryType = QueryType.Unknown;

        public QueryType QueryType
        {
            get
            {
                // Slot 1 text outside the eight listed names leaves the value Unknown, so the slot
                // is parsed again on every read.
                if (_queryType == QueryType.Unknown)
                {
                    string type = Fields()[1];
                    switch (type)
                    {
                        case "GGA": _queryType = QueryType.GGA; break;
                        case "GLL": _queryType = QueryType.GLL; break;
                        case "GSA": _queryType = QueryType.GSA; break;
                        case "GSV": _queryType = QueryType.GSV; break;
                        case "RMC": _queryType = QueryType.RMC; break;
                        case "VTG": _queryType = QueryType.VTG; break;
                        case "ZDA": _queryType = QueryType.ZDA; break;
                        case "FWV": _queryType = QueryType.FWV; break;
                        default: break;
                    }
                }

                return _queryType;
            }

            set
            {
                _queryType = value;
                // Setting Unknown caches it but leaves slot 1 unchanged, so the next read parses
                // the slot again.
                switch (_queryType)
                {
                    case QueryType.GGA: Fields()[1] = "GGA"; break;
                    case QueryType.GLL: Fields()[1] = "GLL"; break;
                    case QueryType.GSA: Fields()[1] = "GSA"; break;
                    case QueryType.GSV: Fields()[1] = "GSV"; break;
                    case QueryType.RMC: Fields()[1] = "RMC"; break;
                    case QueryType.VTG: Fields()[1] = "VTG"; break;
                    case QueryType.ZDA: Fields()[1] = "ZDA"; break;
                    case QueryType.FWV: Fields()[1] = "FWV"; break;
                    default: break;
                }
            }
        }

        public NavQuery(NavNMEAFormatter parent)
            : base(parent)
        {
            // ResizeFields always writes $PNAWS into slot 0, so the $PNAWQ header must be written
            // after it. Slot 1 defaults to GGA.
            _parent.ResizeFields(3, "GGA");
            Fields()[0] = "$PNAWQ";
        }

    }

    public class NavResponser : NavMessageBase
    {
        private ResponserType _responserType = ResponserType.Unknown;

        public ResponserType ResponserType
        {
            get
            {
                if (_responserType == ResponserType.Unknown)
                {
                    string type = Fields()[1];
                    // The text NAK, not NACK, maps to ResponserType.NACK, and the setter writes it
                    // back the same way. Unlisted text leaves Unknown and is re-parsed on the next
                    // read.
                    switch (type)
                    {
                        case "ACK": _responserType = ResponserType.ACK; break;
                        case "NAK": _responserType = ResponserType.NACK; break;
                        case "FWV": _responserType = ResponserType.FWV; break;
                        default: break;
                    }
                }

                return _responserType;
            }

            set
            {
                _responserType = value;
                switch (_responserType)
                {
                    case ResponserType.ACK: Fields()[1] = "ACK"; break;
                    case ResponserType.NACK: Fields()[1] = "NAK"; break;
                    case ResponserType.FWV: Fields()[1] = "FWV"; break;
                    default: break;
                }
            }
        }

        /// <summary>
        /// Returns slot 2 as raw text, with no parsing or caching, whatever the response type is.
        /// </summary>
        public string FirmwareVersion
        {
            get { return Fields()[2]; }
        }

        public NavResponser(NavNMEAFormatter parent)
            : base(parent)
        {
            // Same order as NavQuery: resize first, then replace the $PNAWS header with $PNAWR.
            // The response type defaults to ACK.
            _parent.ResizeFields(4, "ACK");
            Fields()[0] = "$PNAWR";
        }

    }

    /// <summary>
    /// Holds a 0/1 flag in slot 2 and follows the same caching and write rules as
    /// NavNMEAVersionSetup. It is built only from the DEF string ID, because NavNMEAType has no
    /// member for it.
    /// </summary>
    public class NavRestoreDEFData : NavMessageBase
    {
        private int _restoreDef = -1;

        public NavRestoreDEFData(NavNMEAFormatter parent)
            : base(parent)
        {
            _parent.ResizeFields(4, "DEF");
        }

        public int RestoreDef
        {
            get
            {
                if (_restoreDef < 0)
                {
                    _restoreDef = NMEAFormatterBase.ConvertToInt32(Fields()[2]);
                }
                return _restoreDef;
            }
            set
            {
                _restoreDef = value;
                if (_restoreDef == 0)
                {
                    Fields()[2] = "0";
                }
                else if (_restoreDef == 1)
                {
                    Fields()[2] = "1";
                }
            }
        }
    }

    /// <summary>
    /// Has no typed properties, so slots 2 to 4 of its five slots are reached only through
    /// Fields().
    /// </summary>
    public class NavSetElevationMaskConfiguration : NavMessageBase
    {
        public NavSetElevationMaskConfiguration(NavNMEAFormatter parent)
            : base(parent)
        {
            _parent.ResizeFields(5, "ELE");
        }
    }

    /// <summary>
    /// Has no typed properties, so slots 2 to 7 of its eight slots are reached only through
    /// Fields().
    /// </summary>
    public class NavSetDOPMaskConfiguration : NavMessageBase
    {
        public NavSetDOPMaskConfiguration(NavNMEAFormatter parent)
            : base(parent)
        {
            _parent.ResizeFields(8, "DOP");
        }
    }

    /// <summary>
    /// Has no typed properties, so slots 2 to 5 of its six slots are reached only through Fields().
    /// </summary>
    public class NavSetCNOMaskConfiguration : NavMessageBase
    {
        public NavSetCNOMaskConfiguration(NavNMEAFormatter parent)
            : base(parent)
        {
            _parent.ResizeFields(6, "CNO");
        }
    }

    /// <summary>
    /// Has no typed properties, so slots 2 to 6 are reached only through Fields(). NavNMEAType has
    /// no member for it, so it is created only from the NAV ID string.
    /// </summary>
    public class NavSetNavigationMaskConfiguration : NavMessageBase
    {
        public NavSetNavigationMaskConfiguration(NavNMEAFormatter parent)
            : base(parent)
        {
            _parent.ResizeFields(7, "NAV");
        }
    }

    public class NavResponseState : NavMessageBase
    {
        /// <summary>
        /// Holds a 0/1 state in slot 2, with -1 meaning not yet read. The setter writes the slot
        /// only for 0 or 1, as in NavNMEAVersionSetup.
        /// </summary>
        private int _responseState = -1;
        public NavResponseState(NavNMEAFormatter parent)
            : base(parent)
        {
            _parent.ResizeFields(4, "RES");
        }

        public int ResponseState
        {
            get
            {
                if (_responseState < 0)
                {
                    _responseState = NMEAFormatterBase.ConvertToInt32(Fields()[2]);
                }
                return _responseState;
            }
            set
            {
                _responseState = value;
                if (_responseState == 0)
                {
                    Fields()[2] = "0";
                }
                else if (_responseState == 1)
                {
                    Fields()[2] = "1";
                }
            }
        }
    }

    /*$PNAWSPBK,PlayDATA,size,XXXX,data*cs<CR><LF>*/
    public class NavPlayback : NMEAFormatterBase
    {
        /// <summary>
        /// Holds the payload: characters copied by Decode plus any bytes appended through AddByte
        /// and AddBytes, in call order.
        /// </summary>
        List<byte> playbackData = new List<byte>();
        /// <summary>
        /// After the base decode, copies each character from index 13 up to, but not including,
        /// Length - 5, as one byte that keeps only its low eight bits. A 40-character sentence
        /// gives indices 13 to 34, which is 22 bytes. A sentence of 18 characters or fewer adds
        /// nothing.
        /// </summary>
        public override void Decode()
        {
            base.Decode();

            for (int i = 13; i < (Sentence.Length - 5); i++)
                playbackData.Add((byte)Sentence[i]);          
                
        }

        /// <summary>
        /// List.ToArray returns a new array, so changes to it do not reach the buffer.
        /// </summary>
        public byte[] GetPlaybackData()
        {
            return playbackData.ToArray();
        }

        public UInt16 CurrentLen
        {
            get
            {
                // Reports the buffered byte count minus two, so ten buffered bytes give 8.
                return (UInt16)(playbackData.Count - 2);
            }
        }

        public UInt16 GetLength()
        {
            // Reads the first two characters of slot 2 as a little-endian 16-bit value. The two
            // branches order the byte array so that the result is the same on either platform:
            // characters 0x34 then 0x12 give 0x1234. Slot text of two characters or fewer returns
            // 0.
            if (_fields[2].Length > 2)
            {
                if (BitConverter.IsLittleEndian)
                {                    
                    byte[] data = new byte[2];
                    data[0] = (byte)_fields[2][0];
                    data[1] = (byte)_fields[2][1];
                    return BitConverter.ToUInt16(data, 0);
                }
                else
                {
                    byte[] data = new byte[2];
                    data[0] = (byte)_fields[2][1];
                    data[1] = (byte)_fields[2][0];
                    return BitConverter.ToUInt16(data, 0);
                }
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Appended bytes follow any decoded ones and are counted by CurrentLen and returned by
        /// GetPlaybackData.
        /// </summary>
        public void AddByte(byte data)
        {
            playbackData.Add(data);
        }

        public void AddBytes(byte[] data)
        {
            playbackData.AddRange(data);
        }
    }



    public class NavNMEAFormatter : NMEAFormatterBase
    {
        /// <summary>
        /// Stays null for NavNMEAType.Unknown and for the PBK ID; NavMessage retries creation from
        /// the fields while it is null.
        /// </summary>
        private NavMessageBase _navMessageBase;

        public NavNMEAFormatter(NavNMEAType type)
        {
            // Each member except Unknown creates its message here, and that message's constructor
            // immediately sizes and fills this formatter's fields.
            CreateNavMessage(type);
        }

        public NavNMEAFormatter(string header, string msgID)
        {
            // NMEAParser.Decode calls this with the first two split fields, before it calls
            // SetFields.
            CreateNavMessage(header, msgID);
        }

        private void CreateNavMessage(NavNMEAType type)
        {
            switch (type)
            {
                case NavNMEAType.SetSerialPort: _navMessageBase = new NavSetSerialPort(this); break;
                case NavNMEAType.ResetSimba: _navMessageBase = new NavResetSimba(this); break;
                case NavNMEAType.RateControl: _navMessageBase = new NavRateControl(this); break;
                case NavNMEAType.DebugStatus: _navMessageBase = new NavDebug(this); break;
                case NavNMEAType.TestModeSetup: _navMessageBase = new NavTestModeSetup(this); break;
                case NavNMEAType.OnePPSSetup: _navMessageBase = new NavOnePPSSetup(this); break;
                case NavNMEAType.PowerManagementModeSetup: _navMessageBase = new NavPowerManagementModeSetup(this); break;
                case NavNMEAType.FirmwareUpdateSetup: _navMessageBase = new NavFirmwareUpdateSetup(this); break;
                case NavNMEAType.NMEAVersionSetup: _navMessageBase = new NavNMEAVersionSetup(this); break;
                case NavNMEAType.ResponseStatus: _navMessageBase = new NavResponseState(this); break;
                case NavNMEAType.Query: _navMessageBase = new NavQuery(this); break;
                case NavNMEAType.SetDOPMaskConfiguration: _navMessageBase = new NavSetDOPMaskConfiguration(this); break;
                case NavNMEAType.SetElevationMaskConfiguratio: _navMessageBase = new NavSetElevationMaskConfiguration(this); break;
                case NavNMEAType.SetCNOMaskConfiguration: _navMessageBase = new NavSetCNOMaskConfiguration(this); break;
                case NavNMEAType.Response: _navMessageBase = new NavResponser(this); break;
                default: break;
            }
        }

        private void CreateNavMessage(string header, string msgID)
        {
            if (msgID == null || msgID.Length == 0)
            {
                throw new ArgumentException("The message id should not be null or length not 0");
            }

            // Drops everything from the first '*' onward, so a last field such as "RES*xx" still
            // matches RES.
            string[] ids = msgID.Split('*');
            msgID = ids[0];

            // PBK is accepted but creates nothing, and _navMessageBase stays null. Unlisted IDs
            // throw.
            if (msgID == "SSP")
            {
                _navMessageBase = new NavSetSerialPort(this);
            }
            else if (msgID == "RST")
            {
                _navMessageBase = new NavResetSimba(this);
            }
            else if (msgID == "NRT")
            {
                _navMessageBase = new NavRateControl(this);
            }
            else if (msgID == "DBG")
            {
                _navMessageBase = new NavDebug(this);
            }
            else if (msgID == "TST")
            {
                _navMessageBase = new NavTestModeSetup(this);
            }
            else if (msgID == "PPS")
            {
                _navMessageBase = new NavOnePPSSetup(this);
            }
            else if (msgID == "PWR")
            {
                _navMessageBase = new NavPowerManagementModeSetup(this);
            }
            else if (msgID == "FWU")
            {
                _navMessageBase = new NavFirmwareUpdateSetup(this);
            }
            else if (msgID == "NVS")
            {
                _navMessageBase = new NavNMEAVersionSetup(this);
            }
            else if (msgID == "RES")
            {
                _navMessageBase = new NavResponseState(this);
            }
            else if (msgID == "DEF")
            {
                _navMessageBase = new NavRestoreDEFData(this);
            }
            else if (msgID == "ELE")
            {
                _navMessageBase = new NavSetElevationMaskConfiguration(this);
            }
            else if (msgID == "CNO")
            {
                _navMessageBase = new NavSetCNOMaskConfiguration(this);
            }
            else if (msgID == "DOP")
            {
                _navMessageBase = new NavSetDOPMaskConfiguration(this);
            }
            else if (msgID == "NAV")
            {
                _navMessageBase = new NavSetNavigationMaskConfiguration(this);
            }
            else if ((msgID == "GGA" || msgID == "GLL" || msgID == "GSA" || msgID == "GSV" || msgID == "RMC" || msgID == "VTG" || msgID == "ZDA" || msgID == "FWV")
                && header == "$PNAWQ")
            {
                // FWV appears in both this list and the next one, so the header decides.
                // $PNAWQ,FWV builds a NavQuery and $PNAWR,FWV a NavResponser. Any of these IDs
                // under a $PNAWS header falls through to the exception.
                _navMessageBase = new NavQuery(this);
            }
            else if ((msgID == "ACK" || msgID == "NAK" || msgID == "FWV") && header == "$PNAWR")
            {
                _navMessageBase = new NavResponser(this);
            }
            else if(msgID == "PBK")
            {
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Every nav message constructor in this code calls this override, so slot 0 is reset to
        /// $PNAWS and slot 1 receives the ID passed as header. NavQuery and NavResponser then
        /// overwrite slot 0 themselves.
        /// </summary>
        public override void ResizeFields(UInt16 size, string header)
        {
             _fields = ResizeArray(size, _fields);
             _fields[0] = "$PNAWS";
             _fields[1] = header; 
        }


        public NavMessageBase NavMessage 
        { 
            get
            {
                // Created lazily from slots 0 and 1. For PBK nothing is created, so every read
                // repeats the lookup and returns null. An ID the lookup does not list throws
                // NotSupportedException here.
                if (_navMessageBase == null)
                {
                    string msgID = Fields()[1];
                    CreateNavMessage(Fields()[0], msgID);
                }
                return _navMessageBase;
            }
        }

        public override void Encode()
        {
            // Throws NullReferenceException when NavMessage is null, such as for the PBK ID.
            NavMessage.Encode();
        }

    }
}
