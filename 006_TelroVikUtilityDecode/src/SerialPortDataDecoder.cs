/*
 * Decodes NMEA sentences and binary frames arriving on the serial port. Bytes reach it through the
 * base queue, which the background reader started by ReadAndDecode fills. ReadLine keeps calling
 * ReadOneNMEA until it gets a non-empty string or timeOutSpan passes. ReadOneNMEA rebuilds one
 * sentence from '$' to CR LF, restarts when a new '$' interrupts it, and reads $PNAWR,PBK,
 * sentences as a length-prefixed binary body. A live port has no total length or end, so the
 * progress members return fixed values.
 */
using System;
using TelroVik.Utility.IO;
using TelroVik.Utility.Parser;
using TelroVik.Utility.Parser.NMEA;
using System.Threading;
using TelroVik.Utility.Parser.Binary;

namespace TelroVik.Utility.Decode
{
    public class SerialPortDataDecoder : DecoderBase
    {
        public override void Close()
        {
            // The lock is needed because the reader thread may be enqueuing at the same time.
            lock (dataQueue)
            {
                dataQueue.Clear();
            }
            SerialPortIO.Close();
        }

        #region Data Reader
        protected override BaseFormatter ReadAndDecodeNMEA(WaitHandle cancelWaitHandle)
        {
            string line = ReadLine(cancelWaitHandle);
            
            NMEAFormatterBase message = (NMEAFormatterBase)NMEAParser.Decode(line);
            return message;
        }

        protected override BaseFormatter ReadAndDecodeBianry(WaitHandle cancelWaitHandle)
        {            
            // Binary decoding only proceeds once the port reports open; otherwise the result is
            // null.
            if (!SerialPortIO.Open())
            {
                return null;
            }

            byte[] buf = ReadBytes(cancelWaitHandle);
             return BinaryParser.Decode(buf);
        }

        public override long GetTotalLength()
        {
            return 1;
        }
        public override long GetReadedLength()
        {
            return 0;
        }
        public override bool End
        {
            get
            {
                return false;
            }
        }

        

        #region Private Function
        /// <summary>
        /// Polls the cancel field set by ReadAndDecode. It returns string.Empty when nothing
        /// arrives within timeOutSpan (100 ms by default).
        /// </summary>
        protected override string ReadLine(WaitHandle cancelWaitHandle)
        {
            DateTime dtNow = DateTime.Now;
            int cnt = 0;
            string line = string.Empty;
            while (!this.cancelWaitHandle.WaitOne(1, false))
            {
                line = ReadOneNMEA(false);
                if (line != string.Empty)
                {
                    return line;
                }

                // Time out
                if (DateTime.Now - dtNow >= this.timeOutSpan)
                {
                    Thread.Sleep(1);
                    break;
                }

                // Every tenth empty attempt sleeps 1 ms, and the rest only yield with Sleep(0),
                // keeping latency low while still giving the reader thread time.
                cnt++;
                if (cnt >= 10)
                {
                    Thread.Sleep(1);
                    cnt = 0;
                }
                Thread.Sleep(0);
            }
            return line;
        }

        /// <summary>
        /// When dollarExist is true, the caller has already consumed '$', so the first byte read
        /// here follows it. Either way the header comes out as six characters, such as "$GPGGA".
        /// </summary>
        private string ReadOneNMEA(bool dollarExist)
        {
            string sentence = string.Empty;
            string options = string.Empty;

            try
            {
                byte c = ReadOneByte(false);
                if (c == '$' || dollarExist)
                {
                    sentence = "$";
                    if (dollarExist)
                    {
                        sentence += (char)c;
                    }
                    int len = 5;
                    if (dollarExist)
                    {
                        len = 4;
                    }
                    for (int i = 0; i < len; ++i)
                    {
                        sentence += (char)ReadOneByte(false);
                    }

                    // sentence with a binary body of given length
                    if (sentence == "$PNAWR")
                    {
                        // These five more characters make the 11-character prefix "$PNAWR,PBK,".
                        for (int i = 0; i < 5; ++i)
                        {
                            sentence += (char)ReadOneByte(false);
                        }
                        if (sentence == "$PNAWR,PBK,")
                        {
                            byte first = ReadOneByte(false);
                            byte second = ReadOneByte(false);
                            // Little-endian, as in the base frame length. Casting each byte to
                            // char keeps the binary body byte-for-byte inside the string.
                            ushort bodyLen = 0;
                            if (BitConverter.IsLittleEndian)
                            {
                                byte[] bytetemp = { first, second };
                                bodyLen = BitConverter.ToUInt16(bytetemp, 0);
                            }
                            else
                            {
                                byte[] bytetemp = { second, first };
                                bodyLen = BitConverter.ToUInt16(bytetemp, 0);
                            }
                            sentence += (char)first;
                            sentence += (char)second;
                            // For example, a bodyLen of 20 reads 25 more bytes, and the last two
                            // of these are checked against CR LF below.
                            for (int i = 0; i < bodyLen + 5; ++i)
                            {
                                sentence += (char)ReadOneByte(false);
                            }
                            // When the tail is not CR LF, the port is closed, but the sentence
                            // read so far is still returned.
                            if (sentence.Substring(sentence.Length - 2, 2) != "\r\n")
                            {
                                Thread.Sleep(5);
                                SerialPortIO.Close();
                            }
                            Thread.Sleep(5);
                            return sentence;
                        }
                    }

                    // read the NMEA until the CR LF
                    while (!cancelWaitHandle.WaitOne(0, false))
                    {
                        // A 1 ms pause every 50 characters lets the reader thread refill the queue
                        // during long sentences.
                        if (sentence.Length % 50 == 0)
                        {
                            Thread.Sleep(1);
                        }
                        c = ReadOneByte(false);
                        // A CR not followed by LF or '$' is kept in the sentence along with the
                        // byte after it.
                        if (c == CR)
                        {
                            c = ReadOneByte(false);
                            if (c == LF)
                            {
                                sentence += '\r';
                                sentence += '\n';
                                Thread.Sleep(5);
                                return sentence;
                            }
                            else if (c == '$')
                            {
                                // A '$' after CR starts a new sentence: the partial one is
                                // discarded and the recursive call reads the new header.
                                sentence = ReadOneNMEA(true);
                                return sentence;
                            }
                            else
                            {
                                sentence += '\r';
                                sentence += (char)c;
                            }
                        }
                        else if (c == '$')
                        {
                            sentence = ReadOneNMEA(true);
                            return sentence;
                        }
                        else
                        {
                            sentence += (char)c;
                        }
                    }
                }
                else
                {
                    // Bytes before any '$' are gathered into options, except CR and LF.
                    if (c != CR && c != LF)
                    {
                        options += (char)c;
                    }
                    // Time out
                    if (options.Length >= 50)
                    {
                        Thread.Sleep(5);
                        return options;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception yields an empty string, which ReadLine treats as no sentence yet.
                sentence = string.Empty;
            }
            return sentence;
        }
        #endregion
        #endregion
    }
}
