/*
 * Drives FilePlayback and SerialPortPlayback end to end and records each PlaybackEventArgs through
 * Record into a list guarded by a lock, because the test thread reads the list while playback adds
 * to it. Delivered rebuilds the raw bytes from the delivered formatters, so a test can compare
 * them with the source file byte for byte. WaitFor polls a condition for about ten seconds. The
 * static GlobalType.IOType and GlobalType.DataType are set before each playback object is created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using TelroVik.Utility.Global;
using TelroVik.Utility.IO;
using TelroVik.Utility.Parser.Binary;
using TelroVik.Utility.Parser.NMEA;
using TelroVik.Utility.Play;
using Xunit;

namespace TelroVik.Tests
{
    /// <summary>
    /// File playback and live reading through the Playback classes, as the program runs them.
    /// play.nmea: GGA, GSA, GSV, RMC, a $PNAWR,PBK, sentence whose binary body holds LF and CR,
    /// VTG. play.bin: position, firmware version, acknowledgement, position frames.
    /// </summary>
    public class PlaybackTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test starts with an empty list.
        /// </summary>
        private readonly List<PlaybackEventArgs> _events = new List<PlaybackEventArgs>();

        private static string DataFile(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name);
        }

        private void Record(object sender, PlaybackEventArgs e)
        {
            lock (_events)
            {
                _events.Add(e);
            }
        }

        /// <summary>
        /// The raw bytes of the formatters delivered so far, in order.
        /// </summary>
        private byte[] Delivered()
        {
            List<byte> bytes = new List<byte>();
            lock (_events)
            {
                // Events without Data carry only a status, such as the final Stop event, and add
                // no bytes.
                foreach (PlaybackEventArgs e in _events.Where(e => e.Data != null))
                {
                    if (e.Data is NMEAFormatterBase)
                    {
                        // Code page 28591 (ISO-8859-1) maps each character 0–255 to one byte, so
                        // the binary body of the PBK sentence, including its LF and CR, comes back
                        // unchanged.
                        bytes.AddRange(Encoding.GetEncoding(28591).GetBytes(((NMEAFormatterBase)e.Data).Sentence));
                    }
                    else
                    {
                        bytes.AddRange(((BinaryFormatterBase)e.Data).MessageSentence());
                    }
                }
            }
            return bytes.ToArray();
        }

        private bool WaitFor(Func<bool> done)
        {
            // Up to 200 checks 50 ms apart. The final done() call reports the result whether the
            // loop ended on success or on timeout.
            for (int i = 0; i < 200 && !done(); i++)
            {
                Thread.Sleep(50);
            }
            return done();
        }

        private bool Stopped()
        {
            lock (_events)
            {
                return _events.Any(e => e.Status == PlaybackStatus.Stop);
            }
        }

        private FilePlayback NewFilePlayback(string file, DataType type)
        {
            GlobalType.IOType = IOType.File;
            GlobalType.DataType = type;
            FilePlayback playback = new FilePlayback();
            playback.File = DataFile(file);
            playback.PlaybackEvent += Record;
            return playback;
        }

        [Theory]
        [InlineData("play.nmea", DataType.NMEA, 6)]
        [InlineData("play.bin", DataType.Binary, 4)]
        public void FilePlayback_DeliversFileInOrder_PercentTo100_StopLast(string file, DataType type, int count)
        {
            FilePlayback playback = NewFilePlayback(file, type);
            // The last index of _speedLevels is the fastest level, so the whole file plays in
            // little time.
            playback.SpeedLevel = FilePlayback._speedLevels.Length - 1;
            try
            {
                playback.Start();
                Assert.True(WaitFor(Stopped));
                Assert.Equal(File.ReadAllBytes(DataFile(file)), Delivered());
                // There is one percent value per delivered entry: 6 sentences or 4 frames. The
                // values must never decrease and must end at 100.
                int[] percents = _events.Where(e => e.Data != null).Select(e => e.Percent).ToArray();
                Assert.Equal(count, percents.Length);
                Assert.Equal(percents.OrderBy(p => p), percents);
                Assert.Equal(100, percents.Last());
                // The Stop status must be the last event raised, after all data.
                Assert.Equal(PlaybackStatus.Stop, _events.Last().Status);
            }
            finally
            {
                playback.Stop();
            }
        }

        [Fact]
        public void FilePlayback_PauseHoldsDelivery_StartResumes()
        {
            FilePlayback playback = NewFilePlayback("play.nmea", DataType.NMEA);
            try
            {
                playback.Start();
                Assert.True(WaitFor(() => _events.Count(e => e.Data != null) >= 2));
                playback.Pause();
                // The 150 ms pause lets any delivery already under way finish. After that, no
                // event may arrive during the next 500 ms.
                Thread.Sleep(150);
                int held = _events.Count;
                Thread.Sleep(500);
                Assert.Equal(held, _events.Count);
                Assert.False(Stopped());

                // Start after Pause resumes rather than restarting, because the total delivered
                // must still equal the file exactly once.
                playback.Start();
                Assert.True(WaitFor(Stopped));
                Assert.Equal(File.ReadAllBytes(DataFile("play.nmea")), Delivered());
            }
            finally
            {
                playback.Stop();
            }
        }

        /// <summary>
        /// Stop at one entry a second, then Start: Stop ends the first run's threads, which sleep a
        /// second between entries, so they do not play along with the second run.
        /// </summary>
        [Fact]
        public void FilePlayback_StopThenStartAtASlowSpeed_PlaysFileOnce()
        {
            FilePlayback playback = NewFilePlayback("play.nmea", DataType.NMEA);
            // Level 1 plays one entry a second, which leaves the first run's threads sleeping when
            // Stop is called.
            playback.SpeedLevel = 1;
            try
            {
                playback.Start();
                Assert.True(WaitFor(() => _events.Count(e => e.Data != null) >= 1));
                playback.Stop();
                lock (_events)
                {
                    _events.Clear();
                }

                playback.SpeedLevel = FilePlayback._speedLevels.Length - 1;
                playback.Start();
                Assert.True(WaitFor(Stopped));
                // The 1.5 s wait outlasts those threads' one-second sleep, so any leftover
                // delivery would show up as extra bytes or a second Stop event.
                Thread.Sleep(1500);
                Assert.Equal(File.ReadAllBytes(DataFile("play.nmea")), Delivered());
                Assert.Single(_events, e => e.Status == PlaybackStatus.Stop);
            }
            finally
            {
                playback.Stop();
            }
        }

        /// <summary>
        /// LoadFileProgress loads ahead with PreStart; the Play button then calls Start.
        /// </summary>
        [Fact]
        public void FilePlayback_PreStartThenStart_PlaysFileOnce()
        {
            FilePlayback playback = NewFilePlayback("play.nmea", DataType.NMEA);
            try
            {
                // Both calls must return true; Start after PreStart must use the entries already
                // loaded instead of playing them twice.
                Assert.True(playback.PreStart());
                Assert.True(playback.Start());
                Assert.True(WaitFor(Stopped));
                Assert.Equal(File.ReadAllBytes(DataFile("play.nmea")), Delivered());
            }
            finally
            {
                playback.Stop();
            }
        }

        [Theory]
        [InlineData("play.nmea", DataType.NMEA)]
        [InlineData("play.bin", DataType.Binary)]
        public void SerialPortPlayback_DeliversWhatTheReceiverSends(string file, DataType type)
        {
            byte[] log = File.ReadAllBytes(DataFile(file));
            // ReceiverStandIn sets SerialPortIO's port name and baud rate, so it has to be
            // constructed before SerialPortIO.Open is called.
            using (new ReceiverStandIn(DataFile(file), type == DataType.Binary))
            {
                GlobalType.IOType = IOType.SerialPort;
                GlobalType.DataType = type;
                Assert.True(SerialPortIO.Open());
                SerialPortPlayback playback = new SerialPortPlayback();
                playback.PlaybackEvent += Record;
                try
                {
                    playback.Start();
                    // The receiver loops the log, so one whole pass in order shows up somewhere.
                    Assert.True(WaitFor(() => Contains(Delivered(), log)));
                }
                finally
                {
                    playback.Stop();
                }
            }
        }

        /// <summary>
        /// Brute-force search for part as a contiguous run inside data, trying each start offset in
        /// turn.
        /// </summary>
        private static bool Contains(byte[] data, byte[] part)
        {
            for (int i = 0; i + part.Length <= data.Length; i++)
            {
                if (data.Skip(i).Take(part.Length).SequenceEqual(part))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
