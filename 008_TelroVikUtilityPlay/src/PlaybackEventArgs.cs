/*
 * Carries one queued playback item: the decoded record in Data, or null for status-only entries,
 * along with the decode percent when it was queued and its PlaybackStatus.
 */
using System;

namespace TelroVik.Utility.Play
{
    public class PlaybackEventArgs:EventArgs
    {
        private object _data;
        private int _percent;

        private PlaybackStatus _status = PlaybackStatus.Stop;
        public PlaybackEventArgs(object data, int percent, PlaybackStatus status)
        {
            _data = data;
            _percent = percent;
            _status = status;            
        }

        public object Data
        {
            get { return _data; }
        }

        public int Percent
        {
            get { return _percent; ; }
            set { _percent = value; }
        }

        public PlaybackStatus Status
        {
            get { return _status;  }
        }
    }
    

}
