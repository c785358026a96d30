/*
 * Decodes NMEA text or framed binary packets from a byte source into parser results. ReadAndDecode
 * stores the caller's cancel handle and, for serial I/O, starts one background reader thread; it
 * then hands off to the subclass's NMEA or binary decode method. The reader thread pushes raw
 * bytes into dataQueue under a lock, and ReadOneByte and ReadBytes take them out on the calling
 * thread, so that queue is the only state the two threads share. ReadBytes rebuilds one binary
 * frame that opens with E0 E2, carries a two-byte length and closes with F0 F3. Every read loop
 * stops when the shared wait handle is signalled or its time limit passes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using TelroVik.Utility.IO;
using TelroVik.Utility.Parser;
using TelroVik.Utility.Parser.Binary;
using TelroVik.Utility.Parser.NMEA;
using TelroVik.Utility.Global;

namespace TelroVik.Utility.Decode
{
    public abstract class DecoderBase : IDisposable
    {
        #region Constructor
        protected DecoderBase()
        {
        }
        #endregion

        #region Self define
        /// <summary>
        /// Filled by Read_DoWork and drained by ReadOneByte. Every access shown locks on the queue
        /// itself, which is also the monitor ReadOneByte waits on.
        /// </summary>
        protected Queue<byte> dataQueue = new Queue<byte>();

        /// <summary>
        /// The five-argument TimeSpan constructor takes days, hours, minutes, seconds and
        /// milliseconds. The value is write-only from outside; the serial decoder's ReadLine
        /// compares elapsed time against it.
        /// </summary>
        protected TimeSpan timeOutSpan = new TimeSpan(0, 0, 0, 00, 100); //100ms
        public TimeSpan TimeOutSpan
        {
            set
            {
                timeOutSpan = value;
            }
        }

        /// <summary>
        /// A binary frame opens with E0 E2 and closes with F0 F3; CR LF ends an NMEA sentence.
        /// </summary>
        protected const byte F0 = 0xF0;
        protected const byte F3 = 0xF3;
        protected const byte E0 = 0xE0;
        protected const byte E2 = 0xE2;
        protected const byte CR = 0x0D;
        protected const byte LF = 0x0A;

        /// <summary>
        /// Created at most once, on the first serial-mode ReadAndDecode. The shown code never sets
        /// it back to null, so later calls reuse the running thread.
        /// </summary>
        protected Thread readThread;
        protected bool readFinished = false;
        /// <summary>
        /// Polled by the reader thread and by every read loop. It must be assigned before
        /// Read_DoWork starts.
        /// </summary>
        protected WaitHandle cancelWaitHandle;
        #endregion

        #region Function
        public abstract void Close();
        public void Dispose()
        {
        }
        #endregion

        #region Data Reader
        /// <summary>
        /// Decodes at most one message per call. It returns null without reading when no handle is
        /// given, and any DataType other than NMEA or Binary throws NotSupportedException.
        /// </summary>
        public BaseFormatter ReadAndDecode(DataType type, WaitHandle cancelWaitHandle)
        {
            if (cancelWaitHandle == null)
            {
                return null;
            }
            // Assigned before the thread starts because Read_DoWork polls this field from its
            // first iteration.
            this.cancelWaitHandle = cancelWaitHandle;

            switch (type)
            {
                case DataType.NMEA:
                    if (readThread == null && GlobalType.IOType == IOType.SerialPort)
                    {
                        // Stale bytes from an earlier session are dropped before the new reader
                        // begins filling the queue.
                        dataQueue.Clear();
                        readThread = new Thread(Read_DoWork);
                        readThread.Name = "ReadSerialPortDataThread";
                        readThread.Start();
                    }
                    return ReadAndDecodeNMEA(cancelWaitHandle);

                case DataType.Binary:
                    if (readThread == null && GlobalType.IOType == IOType.SerialPort)
                    {
                        dataQueue.Clear();
                        readThread = new Thread(Read_DoWork);
                        readThread.Name = "ReadSerialPortDataThread";
                        readThread.Start();
                    }                
                    return ReadAndDecodeBianry(cancelWaitHandle);

                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Loops until the cancel handle is signalled, reading up to 4096 bytes per pass. In file
        /// mode it pauses 100 ms after a full read. Read timeouts are ignored, and an IOException
        /// in serial mode closes the port while the loop keeps going.
        /// </summary>
        private void Read_DoWork()
        {
            byte[] readBuf = new byte[4096];
            while (!cancelWaitHandle.WaitOne(1, false))
            {
                try
                {
                    int length = 0;
                    if (GlobalType.IOType == IOType.File)
                    {
                        length = BinaryFile.ReadBytes(readBuf);
                    }
                    else
                    {
                        length = SerialPortIO.ReadBytes(readBuf, 0, 4096);
                    }
                    // The lock keeps these enqueues from interleaving with the consumer's Dequeue
                    // or Peek.
                    lock (dataQueue)
                    {
                        for (int i = 0; i < length; i++)
                        {
                            dataQueue.Enqueue(readBuf[i]);
                        }
                    }

                    if (GlobalType.IOType == IOType.File)
                    {
                        // A short read is treated as end of file. For example, a 10,000-byte file
                        // yields 4096, 4096 and then 1808; the thread ends only after that last
                        // chunk is queued.
                        if (length < readBuf.Length)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                    }
                }
                catch (TimeoutException)
                {
                }
                catch (System.IO.IOException)
                {
                    if (GlobalType.IOType == IOType.SerialPort)
                    {
                        SerialPortIO.Close();
                    }
                }
                Thread.Sleep(2);
            }
        }

        protected abstract BaseFormatter ReadAndDecodeNMEA(WaitHandle cancelWaitHandle);
        protected abstract BaseFormatter ReadAndDecodeBianry(WaitHandle cancelWaitHandle);
        public abstract long GetTotalLength();
        public abstract long GetReadedLength();
        public abstract bool End
        {
            get;
        }

        #region Private Function
        /// <summary>
        /// Scans for the E0 E2 header, then reads the length, the body and a 2-byte checksum, and
        /// finally expects F0 F3. For a length of 16 the returned array holds 2 + 2 + 18 + 2 = 24
        /// bytes. It returns null on cancel or when two seconds pass from the call's start.
        /// </summary>
        protected virtual byte[] ReadBytes(WaitHandle cancelWaitHandle)
        {
            DateTime dtNow = DateTime.Now;
            List<byte> readedBuf = new List<byte>();
            short packLen = -1;
            while (!cancelWaitHandle.WaitOne(0, false))
            {
                try
                {
                    byte c = ReadOneByte(false);
                    // The count is 2 only right after a header was stored, so c here is the first
                    // length byte.
                    if (readedBuf.Count == 2)  // read the length
                    {
                        byte len = this.ReadOneByte(false);
                        // Both branches put c in the low byte, so the length field is
                        // little-endian on either host. For example, 0x10 0x00 gives 16.
                        if (BitConverter.IsLittleEndian)
                        {
                            byte[] bytetemp = { c, len };
                            packLen = BitConverter.ToInt16(bytetemp, 0);
                        }
                        else
                        {
                            byte[] bytetemp = { len, c };
                            packLen = BitConverter.ToInt16(bytetemp, 0);
                        }
                        // For example, a length of 16 becomes 18, so 18 more bytes are read.
                        packLen += 2;    // Hardware Checksum, 2 bytes
                        readedBuf.Add(c);
                        readedBuf.Add(len);

                        // Read the message body plus Hardware Checksum
                        for (int i = 0; i < packLen; ++i)
                        {
                            c = ReadOneByte(false);
                            readedBuf.Add(c);
                        }

                        // Read F0F3
                        c = ReadOneByte(true);
                        // The trailer byte is peeked first. A wrong byte therefore stays queued
                        // for the next header scan, and the partial frame is discarded.
                        if (c == F0)
                        {
                            readedBuf.Add(ReadOneByte(false));
                        }
                        else
                        {
                            Thread.Sleep(1);
                            readedBuf.Clear();
                            continue;
                        }
                        c = ReadOneByte(true);
                        if (c == F3)
                        {
                            readedBuf.Add(ReadOneByte(false));
                        }
                        else
                        {
                            Thread.Sleep(1);
                            readedBuf.Clear();
                            continue;
                        }
                        Thread.Sleep(1);
                        return readedBuf.ToArray();    // Read the packet over
                    }
                    else     // Start a new packet on E0 E2
                    {
                        // E2 is only peeked, so in E0 E0 E2 the second E0 stays queued and still
                        // starts a header on the next pass. A found header resets the buffer,
                        // dropping any earlier partial frame.
                        if (c == E0)
                        {
                            c = ReadOneByte(true);
                            if (c == E2)
                            {
                                ReadOneByte(false);
                                readedBuf.Clear();
                                readedBuf.Add(E0);
                                readedBuf.Add(E2);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

                // Time out
                if (DateTime.Now - dtNow >= new TimeSpan(0, 0, 0, 2, 0))
                {
                    // The two seconds are measured from entry, across the whole frame rather than
                    // per byte.
                    break;
                }
                Thread.Sleep(1);
            }
            return null;
        }

        /// <summary>
        /// Blocks until a byte is queued, the handle is signalled, or two seconds pass with an
        /// empty queue; the last two cases return 0. A peek leaves the byte at the head of the
        /// queue for the next call.
        /// </summary>
        protected virtual byte ReadOneByte(bool peek)
        {
            DateTime dtNow = DateTime.Now;

            while (!cancelWaitHandle.WaitOne(0, false))
            {
                try
                {
                    lock (dataQueue)
                    {
                        if (dataQueue.Count == 0)
                        {
                            // Waiting on the queue releases the lock for those 5 ms, so the
                            // background reader can fill the queue meanwhile.
                            if (DateTime.Now - dtNow >= new TimeSpan(0, 0, 0, 2, 0))
                            {
                                // After two seconds of an empty queue, it waits one last time and
                                // then leaves the loop, returning 0.
                                Monitor.Wait(dataQueue, 5);
                                break;
                            }
                            else
                            {
                                Monitor.Wait(dataQueue, 5);
                                continue;
                            }
                        }
                        if (!peek)
                        {
                            byte t;
                            t = dataQueue.Dequeue();
                            return t;
                        }
                        else
                        {
                            byte t;
                            t = dataQueue.Peek();
                            return t;
                        }
                    }
                }
                catch (Exception)
                {
                }

                // Time out
                if (DateTime.Now - dtNow >= new TimeSpan(0, 0, 0, 2, 0))
                {
                    break;
                }
            }
            // The caller cannot tell this 0 apart from a real 0x00 data byte.
            return 0;
        }

        protected abstract string ReadLine(WaitHandle cancelWaitHandle);
        #endregion
        #endregion
    }
}
