/*
 * Plays a file by loading ahead and pacing delivery. PreStart opens the file and starts only the
 * base class's decode thread, which fills the shared queue. Start then starts the read thread,
 * which hands queued entries out one per SleepTime. _play, _pause and _stop track state, and the
 * base threads read IsPause to idle without ending, so pausing and resuming need no thread
 * restart. SpeedLevel sets SleepTime from a table of multipliers, and SeekValue skips forward
 * through the queue via the base MoveForward.
 */
using System.Threading;
using TelroVik.Utility.IO;
using Timer = System.Timers.Timer;

namespace TelroVik.Utility.Play
{
    public class FilePlayback : Playback
    {
        /// <summary>
        /// Sleep in milliseconds at speed 1; the SpeedLevel setter divides it by the chosen
        /// multiplier.
        /// </summary>
        private const int _baseTime = 100;
        private string _file;
        /// <summary>
        /// Set by Pause and cleared by Start or Stop; IsPause exposes it to the base worker
        /// threads.
        /// </summary>
        private bool _pause;
        
        /// <summary>
        /// Returns false with nothing started when File is null; otherwise it opens the file,
        /// clears Cancel and starts the decode thread alone, so data is decoded before playback
        /// begins.
        /// </summary>
        public bool PreStart()
        {
            if (_file == null)
            {
                return false;
            }

            FileIO.Open(_file);

            Cancel = false;
            InitBackgroundWorkder();
            
            if (_decodeThread != null)
            {
                _decodeThread.Start();
            }

            return true;
        }

        public override bool Start()
        {

            // Resuming from Pause only flips the flags: both threads are still running and carry
            // on once IsPause reads false.
            if (_pause)
            {
                _pause = false;
                _play = true;
                _stop = false;
                return true;
            }

            _play = true;
            _pause = false;
            _stop = false;

            // After PreStart (loading ahead) its decode thread runs or is done and its read thread
            // waits unstarted: what it loaded is played, not cleared and loaded again.
            if (_readThread == null || _readThread.ThreadState != ThreadState.Unstarted)
            {
                // Entries left from an earlier run are dropped before a fresh load; a failed
                // PreStart leaves the state stopped.
                _decodeBaseList.Clear();
                if (!PreStart())
                {
                    _play = false;
                    _stop = true;
                    return false;
                }
            }

            // Replaces a read thread that has already stopped; an unstarted one left by PreStart
            // is kept and started below.
            InitBackgroundWorkder();


            if (_readThread != null)
            {
                _readThread.Start();
            }

            _play = true;
            return true;
        }
        public override bool IsPlaying
        {
            get { return _play; }
        }
        public override bool Stop()
        {
            // The flags are set before base.Stop, so both thread loops see a stopped, unpaused
            // state while it cancels and joins them.
            _stop = true;
            _play = false;
            _pause = false;
            return base.Stop();
        }
        public override bool IsStop
        {
            get { return _stop; }
        }

        public override void Pause()
        {
            // base.Pause does nothing; pausing works because the decode loop and the read loop
            // check IsPause and idle while it is true.
            _pause = true;
            _play = false;
            _stop = false;

            base.Pause();
        }
        public override bool IsPause
        {
            get { return _pause; }
        }
        // 1/20 * 100 = 5
        // 1/10 * 100 = 10
        //"5", "10", "20", "40", "60", "80", "100", "200", "400", "800", "1000", "2000", "5000", "10000"
        public static readonly float[] _speedLevels = new float[]{0.05f, 0.1f, 0.2f, 0.4f, 0.6f, 0.8f,1, 2, 4, 8, 10, 20, 50, 100};
        /// <summary>
        /// Index into _speedLevels; the setter clamps values above the last index to that index.
        /// </summary>
        private int _speedLevel = 4;

        private int _pauseTime = 100;
        public override int SpeedLevel
        {
            get
            {
                return _speedLevel;
            }
            set
            {
                _speedLevel = value;
                if (_speedLevel >= _speedLevels.Length)
                {
                    _speedLevel = _speedLevels.Length - 1; 
                }
                // Example: level 4 is 0.6x, giving 100 / 0.6 = 166 ms; level 6 is 1x, giving 100
                // ms; level 13 is 100x, giving 1 ms.
                _pauseTime = (int)(_baseTime / _speedLevels[_speedLevel]);
            }
        }

        public override int SleepTime
        {
            get { return _pauseTime; }
        }

        public override int SeekValue
        {
            get { return seekValue; }
            set
            {
               // Only a forward seek moves anything: MoveForward raises queued entries up to the
               // new value, while a value at or below CurrentValue is just stored.
               if (value == seekValue)
               {
                   return;
               }
               seekValue = value;
               MoveForward();
            }
        }
        public override int CurrentValue
        {
            get { return currentValue; }
        }

        /// <summary>
        /// Starts true, so IsStop reports stopped before the first Start.
        /// </summary>
        private bool _stop = true;
        
        public string File
        {
            get { return _file; }
            set { _file = value; }
        }


    }
}
