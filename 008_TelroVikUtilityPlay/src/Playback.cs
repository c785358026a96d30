/*
 * Runs a two-thread producer and consumer. The decode thread pulls records from a decoder made by
 * EngineCreator, wraps each with a percent and status in a PlaybackEventArgs, and appends it to
 * _decodeBaseList. The read thread removes one entry per SleepTime and raises PlaybackEvent with
 * it. The list is shared under a lock on itself, and both loops end once the locked Cancel flag
 * turns true. InitBackgroundWorkder must run before the threads start, while Stop cancels, signals
 * and joins them.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using TelroVik.Utility.Creator;
using TelroVik.Utility.Decode;
using TelroVik.Utility.Global;
using TelroVik.Utility.IO;
using TelroVik.Utility.Parser;
using Timer = System.Timers.Timer;
namespace TelroVik.Utility.Play
{    
    /// <summary>
    /// Status of each queued entry: Start is posted first by the decode thread, Running for decoded
    /// records and end of data, Pause when a read yields nothing before the end, and Stop when file
    /// decoding finishes and when the read thread ends.
    /// </summary>
    public enum PlaybackStatus
    {
        Start,
        Running,
        Pause,
        Stop
    }
    public abstract class Playback : IDisposable
    {
            /// <summary>
            /// Raised on the read thread, and on the thread that sets SeekValue when MoveForward
            /// skips ahead.
            /// </summary>
            public event EventHandler<PlaybackEventArgs> PlaybackEvent;
            /// <summary>
            /// Raised on the decode thread for each queued entry when IOType is File.
            /// </summary>
            public event EventHandler<LoadFileEventArgs> LoadFileEvent;

            /// <summary>
            /// Queue of decoded entries, locked on itself by the decode thread, the read thread and
            /// MoveForward.
            /// </summary>
            protected List<PlaybackEventArgs> _decodeBaseList = new List<PlaybackEventArgs>();
            
            protected Thread _decodeThread;
            protected Thread _readThread;
            /// <summary>
            /// Passed to ReadAndDecode and set by Stop; after Stop drops it, InitBackgroundWorkder
            /// creates a new one.
            /// </summary>
            protected ManualResetEvent _cancelWaitHandle;

            protected bool _play;
            protected int seekValue;
            protected int currentValue;


            public abstract int SpeedLevel { get; set; }
            public abstract bool IsPlaying { get; }
            public abstract bool IsStop { get; }
            public abstract bool IsPause { get; }
            public abstract int SleepTime { get; }
            public abstract int SeekValue { get; set; }
            public abstract int CurrentValue { get; }
            
            protected object cancelMutex = new object();
            protected bool cancel;
            /// <summary>
            /// Read and written under cancelMutex because both worker threads poll it while Start
            /// and Stop change it.
            /// </summary>
            protected bool Cancel
            {
                get
                {
                    bool result;
                    lock (cancelMutex)
                    {
                        result = cancel;
                    }
                    return result;
                }
                set
                {
                    lock (cancelMutex)
                    {
                        cancel = value;
                    }
                }
            }

            /// <summary>
            /// Holds no cleanup; Stop is what cancels and joins the threads.
            /// </summary>
            public void Dispose()
            {
            }

            /// <summary>
            /// A Thread cannot be started twice, so stopped threads are replaced while unstarted or
            /// running ones are kept; Cancel is cleared last so the new loops run.
            /// </summary>
            protected void InitBackgroundWorkder()
            {
                if (_decodeThread != null && _decodeThread.ThreadState == ThreadState.Stopped)
                {
                    _decodeThread = null; 
                }

                if (_readThread != null && _readThread.ThreadState == ThreadState.Stopped)  
                {
                    _readThread = null;  
                }

                if (_decodeThread == null)
                {
                    _decodeThread = new Thread(decodeThread_DoWork);
                    _decodeThread.Name = "DecodeThread";
                }

                if (_readThread == null)
                {
                    _readThread = new Thread(readThread_DoWork);
                    _readThread.Name = "ReadThread";
                }

                if (_cancelWaitHandle == null)
                {
                    _cancelWaitHandle = new ManualResetEvent(false);
                }

                Cancel = false;
            }

            #region  内部线程逻辑

            /// <summary>
            /// 解码线程
            /// </summary>
            protected void decodeThread_DoWork()
            {
                if (this == null)  
                {
                    return;
                }
                DecoderBase pHandle = EngineCreator.CreateDecoder();

                // The Start entry is queued before the length check, so it is delivered even when
                // the loop never runs because totalLength is zero or less.
                this.decodeThread_ProgressChange(this, new PlaybackEventArgs(null, 0, PlaybackStatus.Start));

                long totalLength = pHandle.GetTotalLength();

                while (!Cancel && totalLength > 0)
                {
                    // Any exception from a read is dropped, and the loop continues after the usual
                    // sleep.
                    try
                    {
                        // While paused it spins at 1 ms without reading, so nothing is decoded
                        // until resume or Cancel.
                        if (IsPause)
                        {
                            Thread.Sleep(1);
                            continue;    
                        }

                        BaseFormatter baseClass = pHandle.ReadAndDecode(GlobalType.DataType, _cancelWaitHandle);
                        
                        // Example: a read length of 250 against a total of 1000 gives 100 * 250 /
                        // 1000 = 25.
                        int percent = (int)(100 * pHandle.GetReadedLength() / totalLength);
                        if (baseClass != null)
                            this.decodeThread_ProgressChange(this, new PlaybackEventArgs(baseClass, percent, PlaybackStatus.Running));
                        else
                        {
                            // A null record at the decoder's end posts a final 100 entry and
                            // leaves the loop; otherwise a Pause entry with the current percent is
                            // queued and reading goes on.
                            if (pHandle.End)
                            {
                                this.decodeThread_ProgressChange(this, new PlaybackEventArgs(null, 100, PlaybackStatus.Running));
                                break;  
                            }
                            else
                            {
                                this.decodeThread_ProgressChange(this, new PlaybackEventArgs(null, percent, PlaybackStatus.Pause));
                            }
                        }
                        
                    }
                    catch (ArgumentNullException) { }
                    catch (Exception) { }

                    // For file input each pass waits SleepTime, the same pause the read thread
                    // takes, plus 10 ms while more than 50 entries are queued, which keeps
                    // decoding near the pace of playback; other input polls every 1 ms.
                    if (GlobalType.IOType == IOType.File)
                    {
                        lock (_decodeBaseList)
                        {
                            if (_decodeBaseList.Count > 50)
                            {
                                Thread.Sleep(10);
                            }
                        }
                        Thread.Sleep(SleepTime);
                    }
                    else
                    {
                        Thread.Sleep(1);
                    }
                }

                // The decoder is closed and disposed on this thread whichever way the loop ended.
                pHandle.Close();
                pHandle.Dispose();
                // For file input a trailing Stop entry with Percent 100 is queued, and delivering
                // it also ends the read thread.
                if (GlobalType.IOType == IOType.File)
                {
                   decodeThread_ProgressChange(this, new PlaybackEventArgs(null, 100, PlaybackStatus.Stop));
                }

                Thread.Sleep(0);
            }

            private void decodeThread_RunWorkerCompleted(object sender)
            {
            }

            /// <summary>
            /// 作为添加新数据包的线程
            /// </summary>
            public void decodeThread_ProgressChange(object sender, object state)
            {

                // Runs on the decode thread; the cast expects state to be a PlaybackEventArgs.
                lock (_decodeBaseList)
                {
                    _decodeBaseList.Add((PlaybackEventArgs)state);
                }

                // Reports the percent of the entry just queued, including 100 for the end and Stop
                // entries.
                if (this.LoadFileEvent != null && GlobalType.IOType == IOType.File)
                {
                    PlaybackEventArgs playbackargs = (PlaybackEventArgs)state;
                    int percent = playbackargs.Percent;
                    this.LoadFileEvent(this, new LoadFileEventArgs(percent));
                }
            }

            /// <summary>
            /// 通过线程，控制播放节拍
            /// </summary>
            private void readThread_DoWork()
            {
                if (this == null)
                {
                    return;
                }

                while (!Cancel)
                {
                    // While paused the loop takes no entries but still sleeps SleepTime, so
                    // resuming waits up to one interval.
                    if (!IsPause)
                    {
                        try
                        {
                            // Only OutOfMemoryException from a handler is caught here.
                            this.readThread_ProgressChange(0);
                        }
                        catch (OutOfMemoryException){ }
                    }
                    
                    System.Threading.Thread.Sleep(SleepTime);

                }

                // Runs once Cancel is true, whether Stop set it or a Percent 100 entry did.
                this.readThread_RunWorkerCompleted(null);

                Thread.Sleep(0);
            }
            private void readThread_RunWorkerCompleted(object sender)
            {
                // The Stop event and the reset of seekValue and currentValue happen only when a
                // PlaybackEvent handler is attached.
                if (this.PlaybackEvent != null)
                {
                    this.PlaybackEvent(this, new PlaybackEventArgs(null, 100, PlaybackStatus.Stop));
                    seekValue = 0;
                    currentValue = 0;
                }

            }

            /// <summary>
            /// 每次取出一个已解码的数据包
            /// </summary>
            public void readThread_ProgressChange(object sender)
            {
                // Cancel is checked on both sides of the dequeue, so an entry removed after
                // cancellation is discarded instead of raised.
                if (Cancel)
                {
                    return;
                }

                PlaybackEventArgs playbackEventArgs = null;
                lock (_decodeBaseList)
                {
                    if (_decodeBaseList.Count > 0)
                    {
                        playbackEventArgs = _decodeBaseList[0];
                        _decodeBaseList.RemoveAt(0);
                    }
                }

                if (Cancel)
                {
                    return;
                }

                if (this.PlaybackEvent != null && playbackEventArgs != null)
                {
                    this.PlaybackEvent(this, playbackEventArgs);
                }





                // Example: for file input the decoder's end entry carries 100, so delivering it
                // sets Cancel and the read loop ends after its sleep.
                if (GlobalType.IOType == IOType.File && playbackEventArgs != null && playbackEventArgs.Percent == 100)
                {
                    Cancel = true;
                }

            }


            #endregion

            public virtual bool Start()
            {
                // Clears the queue and starts both threads; an exception from Thread.Start, such
                // as one on an already started thread, is swallowed and true is still returned.
                InitBackgroundWorkder();

                Cancel = false;
                _decodeBaseList.Clear();
                try
                {
                    if (_decodeThread != null)
                    {
                        _decodeThread.Start();
                    }
                    if (_readThread != null)
                    {
                        _readThread.Start();
                    }
                }
                catch (Exception) { }
                 _play = true;
                
                return true;
            }
            public virtual bool Stop()
            {
                ///结束读取线程
                if (_readThread != null)
                {
                    // Sets Cancel and signals the handle given to ReadAndDecode, then waits
                    // SerialPortIO.ReadTimeOut plus 100 ms before joining.
                    Cancel = true;
                    _cancelWaitHandle.Set();
                    Thread.Sleep(SerialPortIO.ReadTimeOut + 100);
                    try
                    {
                        // The join waits out the thread's sleep of SleepTime, so the thread has
                        // ended before its reference is dropped; one never started throws here.
                        _readThread.Join(SleepTime + 100);
                    }
                    catch (Exception) { }
                    _readThread = null;
                    _cancelWaitHandle = null;
                }
                ///结束解码线程 
                if (_decodeThread != null)
                {
                    // With no read thread, Cancel is set here and the same wait is taken;
                    // otherwise the read thread's stop has already cancelled the decode loop.
                    if (!Cancel)
                    {
                        Cancel = true;
                        Thread.Sleep(SerialPortIO.ReadTimeOut + 100);
                    }
                    try
                    {
                        // The join is bounded by SleepTime plus 100 ms, and the reference is
                        // dropped once it returns.
                        _decodeThread.Join(SleepTime + 100);
                        _decodeThread = null;
                    }
                    catch (Exception) { }
                  
                }
                _play = false;

                // Seek position and progress are reset, so the next run starts from zero.
                seekValue = 0;
                currentValue = 0;

                return true;
            }
            public virtual void Pause()
            {
            }

            public int FormatterObjectCount
            {
                // Read without the list lock, so it is a snapshot that the worker threads may
                // change at any moment.
                get { return _decodeBaseList.Count; }
            }

            /// <summary>
            /// Takes queued entries from the front under the list lock and raises them at once until
            /// one reaches seekValue, so the read thread goes on from there; currentValue follows
            /// their Percent.
            /// </summary>
            protected void MoveForward()
            {
                if (seekValue > currentValue)
                {
                    lock (_decodeBaseList)
                    {
                        // Example: seekValue 40 with currentValue 10 and queued percents 20, 35
                        // and 42 raises all three and stops at currentValue 42; an emptied queue
                        // also ends the loop.
                        while (currentValue < seekValue && _decodeBaseList.Count > 0)
                        {
                            PlaybackEventArgs baseClass = _decodeBaseList[0];
                            _decodeBaseList.RemoveAt(0);
                            if (baseClass != null)
                            {
                                currentValue = baseClass.Percent;
                            }
                            
                            if (this.PlaybackEvent != null && baseClass != null)
                            {
                                this.PlaybackEvent(this, baseClass);
                            }
                        }
                    }
                }
            }
        }
}
