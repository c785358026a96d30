/*
 * Implements a file-playback control bar with play, pause and stop buttons, a progress slider and
 * a speed slider that drive the inherited _playBack object and report each button action through
 * PlaybackStatusEvent. Button clicks call _playBack directly and swap which of the play and pause
 * buttons is shown. Playback updates arrive through DataReceived, which stores the status and
 * percent and lets UpdateView redraw. DataReceived, pausing, seeking and the load-time sync act
 * only while GlobalType.IOType is File, and pressing play switches it to File. On load the bar
 * copies the state, speed and position of _playBack, so it matches playback that is already
 * running.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using TelroVik.Utility.Arithmetic;
using TelroVik.Utility.Global;
using TelroVik.Utility.Play;
using TelroVik.UI.CustomControl;
using TelroVik.UI.Controls.Properties;
using Resource = TelroVik.UI.Controls.Properties.Resource;

namespace TelroVik.UI.Controls
{
    public class PlayBackBar : BaseView
    {
        #region param

        /// <summary>
        /// Holds the last status from DataReceived, which UpdateView reads; starting at Stop
        /// matches the ready-to-play button layout set in the constructor.
        /// </summary>
        private PlaybackStatus _status = PlaybackStatus.Stop;

        /// <summary>
        /// Backing delegate for PlaybackStatusEvent, raised with Start, Pause or Stop by the button
        /// handlers and Stop().
        /// </summary>
        private event EventHandler<PlaybackStatusEventArgs> playbackStatusEvent;

        /// <summary>
        /// Last reported progress on the 0 to 100 slider scale; it lets the progress handler tell a
        /// user drag from an update pushed by UpdateView.
        /// </summary>
        private int _percent;

        #region components param

        private IContainer components;
        private SkinButton btnPlay;
        private SkinButton btnStop;
        private SkinTrackBar trackProgress;
        private SkinTrackBar trackSpeed;
        private SkinButton btnPause;
        private Label label1;

        #endregion
        
        #region override

        /// <summary>
        /// Releases designer components only on an explicit dispose, then lets BaseView clean up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the child controls, taking layout from the resource file and skins from project
        /// resources; the progress slider runs from 0 to 100 to match the percent scale.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof (PlayBackBar));
            trackProgress = new SkinTrackBar();
            btnPlay = new SkinButton();
            btnStop = new SkinButton();
            trackSpeed = new SkinTrackBar();
            btnPause = new SkinButton();
            label1 = new Label();
            SuspendLayout();
            // 
            // trackProgress
            // 
            resources.ApplyResources(trackProgress, "trackProgress");
            trackProgress.BackColor = Color.Transparent;
            trackProgress.Maximum = 100;
            trackProgress.Minimum = 0;
            trackProgress.Name = "trackProgress";
            trackProgress.TrackBarBkImage = Properties.Resources.TrackBarBk;
            trackProgress.TrackBarThumbImage = Properties.Resources.TrackBarThumb;
            trackProgress.Value = 0;
            // 
            // btnPlay
            // 
            resources.ApplyResources(btnPlay, "btnPlay");
            btnPlay.BackColor = Color.Transparent;
            btnPlay.DownBitmap = Properties.Resources.PlayBtn_Down;
            btnPlay.GrayBitmap = Properties.Resources.PlayBtn_Gray;
            btnPlay.HighlightBitmap = Properties.Resources.PlayBtn_Highlight;
            btnPlay.Name = "btnPlay";
            btnPlay.NormalBitmap = Properties.Resources.PlayBtn_normal;
            btnPlay.UseVisualStyleBackColor = false;
            btnPlay.Click += new EventHandler(btnPlay_Click);
            // 
            // btnStop
            // 
            resources.ApplyResources(btnStop, "btnStop");
            btnStop.BackColor = Color.Transparent;
            btnStop.DownBitmap = Properties.Resources.StopBtn_Down;
            btnStop.GrayBitmap = Properties.Resources.StopBtn_Gray;
            btnStop.HighlightBitmap = Properties.Resources.StopBtn_Highlight;
            btnStop.Name = "btnStop";
            btnStop.NormalBitmap = Properties.Resources.StopBtn_Normal;
            btnStop.UseVisualStyleBackColor = false;
            btnStop.Click += new EventHandler(btnStop_Click);
            // 
            // trackSpeed
            // 
            resources.ApplyResources(trackSpeed, "trackSpeed");
            trackSpeed.BackColor = Color.Transparent;
            trackSpeed.Maximum = 8;
            trackSpeed.Minimum = 0;
            trackSpeed.Name = "trackSpeed";
            trackSpeed.TrackBarBkImage = Properties.Resources.TrackBarBk;
            trackSpeed.TrackBarThumbImage = Properties.Resources.TrackBarThumb;
            trackSpeed.Value = 0;
            // 
            // btnPause
            // 
            resources.ApplyResources(btnPause, "btnPause");
            btnPause.DownBitmap = Properties.Resources.PauseBtn_Down;
            btnPause.GrayBitmap = Properties.Resources.PauseBtn_Gray;
            btnPause.HighlightBitmap = Properties.Resources.PauseBtn_Highlight;
            btnPause.Name = "btnPause";
            btnPause.NormalBitmap = Properties.Resources.PauseBtn_normal;
            btnPause.UseVisualStyleBackColor = true;
            btnPause.Click += new EventHandler(paustBtn_Click);
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.ForeColor = Color.FromArgb(65, 99, 181);
            label1.Name = "label1";
            // 
            // PlayBackBar
            // 
            AutoScaleMode = AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            BackColor = Color.Transparent;
            Controls.Add(label1);
            Controls.Add(btnPause);
            Controls.Add(trackSpeed);
            Controls.Add(trackProgress);
            Controls.Add(btnStop);
            Controls.Add(btnPlay);
            DoubleBuffered = true;
            Name = "PlayBackBar";
            Load += new EventHandler(PlayBackBar_Load);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        /// <summary>
        ///  發生媒體控制按鈕事件。
        /// </summary>
        public event EventHandler<PlaybackStatusEventArgs> PlaybackStatusEvent
        {
            // Synchronized locks on this instance, so subscribe and unsubscribe calls made at the
            // same time on different threads cannot lose a handler.
            [MethodImpl(MethodImplOptions.Synchronized)] //lock methods
            add { playbackStatusEvent += value; }

            [MethodImpl(MethodImplOptions.Synchronized)] //lock methods
            remove { playbackStatusEvent -= value; }
        }

        /// <summary>
        /// 接收數據後調用
        /// </summary>
        /// <param name="data"></param>
        protected override void DataReceived(object data)
        {
            // Updates are dropped in any mode other than file and when the payload is null, before
            // the base class sees them.
            if (GlobalType.IOType != IOType.File) return;

            if (data == null) return;

            base.DataReceived(data);

            var playbackArgs = data as PlaybackEventArgs;
            _status = playbackArgs.Status;
            _percent = playbackArgs.Percent;
            UpdateView();
        }

        #endregion

        #region event

        #region 回調

        /// <summary>
        /// 構造函數
        /// </summary>
        public PlayBackBar()
        {
            InitializeComponent();

            //准备播放界面
            btnPlay.Enabled = true;
            btnPlay.Visible = true;

            btnPause.Visible = false;
            btnPause.Enabled = false;

            btnStop.Enabled = false;

            // The speed slider is set to level 6 while its designer maximum is still 8, and then
            // its range is cut to the indices of FilePlayback._speedLevels. Handlers are attached
            // last, so these setup values push no speed change or seek to _playBack.
            trackSpeed.Value = 6;
            trackSpeed.Maximum = FilePlayback._speedLevels.Length - 1;
            trackSpeed.ValueChanged += trackSpeed_ValueChanged;
            trackProgress.ValueChanged += trackProgress_ValueChanged;
        }

        #endregion

        #region ui事件

        /// <summary>
        /// 播放按鈕
        /// </summary>
        /// <param name="sender">觸發對象</param>
        /// <param name="e">事件參數</param>
        private void btnPlay_Click(object sender, EventArgs e)
        {
            btnStop.Enabled = true;

            if (GlobalType.IOType != IOType.File)
            {
                GlobalType.IOType = IOType.File;
            }
            trackProgress.Maximum = 100;
            // The chosen speed is applied before Start, because trackSpeed_ValueChanged forwards
            // only later changes.
            _playBack.SpeedLevel = trackSpeed.Value;
            _playBack.Start();
            btnPlay.Visible = false;
            btnPlay.Enabled = false;

            btnPause.Visible = true;
            btnPause.Enabled = true;

            if (playbackStatusEvent != null)
            {
                playbackStatusEvent(this, new PlaybackStatusEventArgs(PlaybackStatus.Start));
            }

        }

        /// <summary>
        /// 暫停按鈕
        /// </summary>
        /// <param name="sender">觸發對象</param>
        /// <param name="e">事件參數</param>
        private void paustBtn_Click(object sender, EventArgs e)
        {
            if (GlobalType.IOType == IOType.File)
            {
                // Only a source that is actually playing is paused and reported, but the buttons
                // below swap back to play in every case, even outside file mode.
                if (_playBack != null)
                {
                    if (_playBack.IsPlaying)
                    {
                        _playBack.Pause();
                        btnPlay.Text = Resource.Play;

                        if (playbackStatusEvent != null)
                        {
                            playbackStatusEvent(this, new PlaybackStatusEventArgs(PlaybackStatus.Pause));
                        }
                    }
                }

            }

            btnPlay.Visible = true;
            btnPlay.Enabled = true;


            btnPause.Visible = false;
            btnPause.Enabled = false;

        }

        /// <summary>
        /// 停止按鈕
        /// </summary>
        /// <param name="sender">觸發對象</param>
        /// <param name="e">事件參數</param>
        private void btnStop_Click(object sender, EventArgs e)
        {
            Stop();
        }

        #endregion

        protected override void UpdateView()
        {
            if (GlobalType.IOType == IOType.File)
            {
                // A Stop status resets the bar to its ready-to-play layout and rewinds the slider,
                // skipping the percent update below.
                if (_status == PlaybackStatus.Stop)
                {
                    //設置當前播放界面
                    btnPlay.Visible = true;
                    btnPlay.Enabled = true;

                    btnPause.Visible = false;
                    btnPause.Enabled = false;

                    btnStop.Enabled = false;//停止線

                    trackProgress.Value = 0;
                    return;
                }
            }

            // Progress is clamped to the slider maximum: with _percent at 120 and a maximum of
            // 100, the slider shows 100.
            if (_percent > trackProgress.Maximum)
            {
                trackProgress.Value = trackProgress.Maximum;
            }
            else
            {
                trackProgress.Value = _percent;
            }
        }

        private void trackSpeed_ValueChanged(object sender, EventArgs e)
        {
            if (_playBack != null)
                _playBack.SpeedLevel = trackSpeed.Value;
        }

        private void trackProgress_ValueChanged(object sender, EventArgs e)
        {
            // UpdateView never sets the slider past _percent, so only a drag ahead seeks.
            if (GlobalType.IOType == IOType.File && _playBack != null && _playBack.IsPlaying && trackProgress.Value > _percent)
                _playBack.SeekValue = trackProgress.Value;
        }

        #endregion

        public override void Stop()
        {
            // Without a playback object there is nothing to stop, so the buttons are left as they
            // are.
            if (_playBack == null)
                return;
            _start = false;
            btnPlay.Enabled = true;
            btnPlay.Visible = true;

            btnPause.Visible = false;
            btnPause.Enabled = false;

            _playBack.Stop();
            btnStop.Enabled = false;

            if (playbackStatusEvent != null)
            {
                playbackStatusEvent(this, new PlaybackStatusEventArgs(PlaybackStatus.Stop));
            }
            // _status is not changed here, so UpdateView rewinds the slider only if the last
            // DataReceived already reported Stop; otherwise it reapplies _percent.
            UpdateView();
        }


        private void PlayBackBar_Load(object sender, EventArgs e)
        {
            // Rebuilds the buttons from the live playback state. Playing shows pause, paused shows
            // play with stop enabled, and stopped shows play with stop disabled.
            if (GlobalType.IOType == IOType.File)
            {
                if (_playBack != null)
                {
                    //根據程序當前的狀態，保持控制條的狀態
                    if (_playBack.IsPlaying)
                    {
                        //此時應該是暫停界面

                        btnPlay.Enabled = false;
                        btnPlay.Visible = false;

                        btnPause.Visible = true;
                        btnPause.Enabled = true;
                        btnPlay.Text = Resource.Pause;
                        btnStop.Enabled = true;
                    }
                    else if (_playBack.IsPause)
                    {
                        //此時應該是播放界面
                        btnPlay.Enabled = true;
                        btnPlay.Visible = true;

                        btnPause.Visible = false;
                        btnPause.Enabled = false;
                        btnPlay.Text = Resource.Play;
                        btnStop.Enabled = true;
                    }
                    else if (_playBack.IsStop)
                    {
                        //當前狀態是停止
                        //此時只能夠播放，完全停止界面
                        btnPlay.Enabled = true;
                        btnPlay.Visible = true;

                        btnPause.Visible = false;
                        btnPause.Enabled = false;
                        btnPlay.Text = Resource.Play;
                        btnStop.Enabled = false;

                    }

                    // Speed and position are copied after the branches, so they apply whichever
                    // state the source is in.
                    trackSpeed.Value = _playBack.SpeedLevel;
                    trackProgress.Value = _playBack.CurrentValue;
                }
            }
        }
    }

}
