/*
 * Event arguments carrying one PlaybackStatus. The constructor always overwrites the field's Stop
 * default, and the value is read-only afterwards.
 */
using System;
using TelroVik.Utility.Play;

namespace TelroVik.UI.Controls
{
    public class PlaybackStatusEventArgs : EventArgs
    {
        private PlaybackStatus _playbackStatus = PlaybackStatus.Stop;
        public PlaybackStatusEventArgs(PlaybackStatus status)
        {
            _playbackStatus = status;
        }

        public PlaybackStatus PlaybackStatus
        {
            get { return _playbackStatus; }
        }
    }
}
