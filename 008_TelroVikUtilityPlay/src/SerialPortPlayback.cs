/*
 * Plays live serial input through the unchanged base threads. Start and Stop go straight to
 * Playback. IsPause always reads false, so neither loop idles, and a SleepTime of 1 lets the read
 * thread poll the queue every millisecond.
 */
namespace TelroVik.Utility.Play
{
    public class SerialPortPlayback : Playback
    {
        public override bool Start()
        {

            return base.Start();
        }
        public override bool Stop()
        {

           return base.Stop();
        }

        public override void Pause()
        {
           throw new System.Exception("The method or operation is not implemented.");
        }
        public override int SpeedLevel
        {
           
            get
            {
                throw new System.Exception("The method or operation is not implemented.");  
            }
            set
            {
                 throw new System.Exception("The method or operation is not implemented.");  
            }
        }

        public override bool IsPlaying
        {
            get { return _play; }
        }

        public override bool IsStop
        {
            // Derived from _play, so it reads true both before Start and after Stop.
            get { return !_play; }
        }

        public override bool IsPause
        {
            get { return false; }
          
        }

        public override int SleepTime
        {
            // Sets the read thread's interval and makes each of Stop's joins wait 101 ms; the
            // decode thread sleeps 1 ms for non-file input regardless.
            get { return 1; }
        }

        public override int SeekValue
        {
            get
            {
                throw new System.Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new System.Exception("The method or operation is not implemented.");
            }
        }

        public override int CurrentValue
        {
            get { throw new System.Exception("The method or operation is not implemented."); }
        }

    }
}
