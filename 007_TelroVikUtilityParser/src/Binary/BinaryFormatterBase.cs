/*
 * Frames and unframes binary messages held in one byte array. To read a frame, a caller stores it
 * with SetMessageSentence, calls Decode to fill content length, payload, version and stored
 * checksum, then calls IsValid to compare that checksum with one recomputed over the payload. To
 * send one, a caller fills the payload and calls Encode, which builds a new frame around it.
 * Subclasses call the base Decode first, then read their fields straight from the frame starting
 * one byte past the payload start. BitConverter does all multi-byte conversion, so byte order
 * follows the running machine both ways.
 */
using System;
using System.Text;

namespace TelroVik.Utility.Parser.Binary
{
    public abstract class BinaryFormatterBase : BaseFormatter
    {
        protected BinaryFormatterBase()
        {
            
        }

        #region True messagesentence formormatter

        /// <summary>
        /// Frame layout is two head bytes, two length bytes, a version byte, the payload, two
        /// checksum bytes and two tail bytes; SetMessageSentence and Encode both replace the whole
        /// array.
        /// </summary>
        protected byte[] _messageSentence = new byte[0];
        public byte[] MessageSentence()
        {
            return _messageSentence;
        }

        public void SetMessageSentence(byte[] value)
        {
            _messageSentence = value;
        }



        /// <summary>
        /// Fixed offsets from the start of the frame; the checksum and tail bytes are found from
        /// the end instead.
        /// </summary>
        public const ushort _headStartPos = 0;
        public const ushort _lengthStartPos = 2;
        public const ushort _versionStartPos = 4;
        public const ushort _payloadStartPos = 5;
        public const ushort _checkSumLength = 2;

        private ushort _contentLength;
        public ushort ContentLength
        {
            get { return _contentLength; }
            set { _contentLength = value; }
        }
        private byte _version;
        public byte Version
        {
            get { return _version; }
            set { _version = value; }
        }

        /// <summary>
        /// Reads the first payload byte from the frame rather than from _payload, so the frame must
        /// be at least six bytes long.
        /// </summary>
        public byte MessageID
        {
            get { return _messageSentence[_payloadStartPos]; }
        }

        protected byte[] _payload = new byte[0];
        public byte[] Payload()
        {
            return _payload;
        }



        private ushort _checkSum;
        public ushort CheckSum
        {
            get { return _checkSum; }
            set { _checkSum = value; }
        }

        private bool _valid;
        public bool Valid
        {
            get { return _valid; }
        }

        /// <summary>
        /// Reads offsets 2 to 4 and the bytes four and three from the end without checks, so a
        /// frame shorter than five bytes throws IndexOutOfRangeException; the head and tail bytes
        /// are never compared.
        /// </summary>
        public override void Decode()
        {
            _contentLength = MakeUShort(_messageSentence[_lengthStartPos], _messageSentence[_lengthStartPos + 1]);   //_contentLengthhas contains the byte space of the checksum , so the payload length can be got directly from content length after subtracting 1.(2 - 2 + 1)
            // Example: a content length of 3 gives a 2-byte payload. A content length of zero
            // gives an empty payload, and a length larger than the bytes after offset 5 is cut to
            // what is there.
            int payloadLength = _contentLength - 1;
            int availableLength = Math.Max(_messageSentence.Length - _payloadStartPos, 0);
            if (payloadLength < 0)
            {
                payloadLength = 0;
            }
            if (payloadLength > availableLength)
            {
                payloadLength = availableLength;
            }
            _payload = new byte[payloadLength];
            Array.Copy(_messageSentence, _payloadStartPos, _payload, 0, _payload.Length);
            // Stored only in _version; Encode writes ProtocolVersion.Version instead.
            _version = _messageSentence[_versionStartPos];
            _checkSum = MakeUShort(_messageSentence[_messageSentence.Length - 4], _messageSentence[_messageSentence.Length - 3]);
        }

        /// <summary>
        /// The frame is the payload length plus nine bytes. Example: payload {0x10} gives a 10-byte
        /// frame with the payload at 5, the checksum at 6 and 7, and the tail at 8 and 9.
        /// </summary>
        public override void Encode()
        {
            ushort sentenceLength = (ushort)(_payloadStartPos + _payload.Length + _checkSumLength + 1 + 1);
            _messageSentence = new byte[sentenceLength];
            _messageSentence[0] = 0xe0;
            _messageSentence[1] = 0xe2;
            _contentLength = Convert.ToUInt16(_payload.Length + 1);    //It must plus 1 for the included checksum length
            byte[] tempArray = BitConverter.GetBytes(_contentLength);
            _messageSentence[2] = tempArray[0];
            _messageSentence[3] = tempArray[1];
            // Comes from the shared static ProtocolVersion, not from this instance's Version
            // property.
            _messageSentence[4] = ProtocolVersion.Version;
            Array.Copy(_payload, 0, _messageSentence, _payloadStartPos, _payload.Length);
            ushort checkSum = ComputeCheckSum();
            byte[] checkSumBytes = BitConverter.GetBytes(checkSum);
            _messageSentence[_messageSentence.Length - 4] = checkSumBytes[0];
            _messageSentence[_messageSentence.Length - 3] = checkSumBytes[1];
            _messageSentence[_messageSentence.Length - 2] = 0xf0;
            _messageSentence[_messageSentence.Length - 1] = 0xf3;
        }

        /// <summary>
        /// The helpers pass the wire bytes to BitConverter with the first byte at the lowest index.
        /// The overloads that catch exceptions return -1, 0 or -1.0 when the conversion throws, and
        /// MakeInt32 has no such guard.
        /// </summary>
        protected static short MakeShort(byte l, byte h)
        {
            byte[] bytes = { l, h };

            return MakeShort(bytes);
        }
        protected static short MakeShort(byte[] bytes)
        {
            short value = -1;
            try
            {
                value = BitConverter.ToInt16(bytes, 0);
            }
            catch (Exception)
            {
            }
            return value;
        }

        protected static ushort MakeUShort(byte l, byte h)
        {
            byte[] bytes = { l, h };

            return MakeUShort(bytes);
        }
        protected static ushort MakeUShort(byte[] bytes)
        {
            ushort value = 0;
            try
            {
                value = BitConverter.ToUInt16(bytes, 0);
            }
            catch (Exception)
            {
            }
            return value;
        }

        protected static uint MakeUInt(byte b1, byte b2, byte b3, byte b4)
        {
            byte[] bytes = { b1, b2, b3, b4 };

            return MakeUInt(bytes);
        }
        protected static uint MakeUInt(byte[] bytes)
        {
            uint value = 0;
            try
            {
                value = BitConverter.ToUInt32(bytes, 0);
            }
            catch (Exception)
            {
            }
            return value;
        }

        protected static Int32 MakeInt32(byte b1, byte b2, byte b3, byte b4)
        {
            byte[] b = { b1, b2, b3, b4 };

            return BitConverter.ToInt32(b, 0);
        }

        protected static double MakeDouble(byte b1, byte b2, byte b3, byte b4, byte b5, byte b6, byte b7, byte b8)
        {
            byte[] bytes = { b1, b2, b3, b4, b5, b6, b7, b8 };

            return MakeDouble(bytes);
        }
        protected static double MakeDouble(byte[] bytes)
        {
            double value = -1.0;
            try
            {
                value = BitConverter.ToDouble(bytes, 0);
            }
            catch (Exception)
            {
            }
            return value;
        }

        protected static float MakeFloat(byte b1, byte b2, byte b3, byte b4)
        {
            byte[] bytes = { b1, b2, b3, b4 };

            return MakeFloat(bytes);
        }
        protected static float MakeFloat(byte[] bytes)
        {
            float value = -1.0f;
            try
            {
                value = BitConverter.ToSingle(bytes, 0);
            }
            catch (Exception)
            {
            }
            return value;
        }

        /// <summary>
        /// Sums the payload as 16-bit words made from consecutive byte pairs and pads an odd last
        /// byte with zero. It then folds everything above bit 15 back into the low half once, with
        /// ushort wrap-around. Example: payload {0x10} on a little-endian machine returns 0x0010,
        /// and a sum of 0x1FFFF becomes 0xFFFF + 1, which wraps to 0.
        /// </summary>
        protected ushort ComputeCheckSum()
        { 
            uint uiCheckSum = 0x0;
            int len = _payload.Length;
            int len1 = 0;
            if (len % 2 == 0)
            {
                  len1 = len;
            }
            else
            {
                  len1 = len - 1;
            }

            // Compute with the payload.
            for (int i = 0; i < len1; i++)
            {
                uint item = MakeUShort(_payload[i], _payload[i + 1]);
                // Skips the second byte of the pair just used, so each pass moves two bytes.
                i++;
                uiCheckSum += item;
            }

            if (len % 2 != 0)
            {
                uiCheckSum += MakeUShort(_payload[_payload.Length - 1], (byte)(0));
            }

            ushort uiCheckSum1;
            ushort uiCheckSum2;
            uiCheckSum1 = (ushort)(uiCheckSum >> 0x10);
            uiCheckSum2 = (ushort)uiCheckSum;

            uiCheckSum2 += uiCheckSum1;
            return uiCheckSum2;
        }

        /// <summary>
        /// Compares against the checksum that Decode read, so Decode must run first; on a fresh
        /// instance both values are zero and the result is true. The result is also cached in
        /// Valid.
        /// </summary>
        public bool IsValid()
        {
            if (ComputeCheckSum() == _checkSum)
            {
                _valid = true;
                return true;
            }
            _valid = false;
            return false;
        }


        #endregion

        // Callers must verify that array size.
        protected void ResizePayload(int size)
        {
            byte[] temp = new byte[size];
            Array.Copy(_payload, temp, _payload.Length);
            _payload = new byte[size];
            Array.Copy(temp, _payload, temp.Length);
        }
    }
}
