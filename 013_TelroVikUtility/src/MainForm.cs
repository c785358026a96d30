/*
 * Feeds one data source at a time to every view: either a recorded log through FilePlayback,
 * driven by the playback bar and load progress, or the receiver's output through
 * SerialPortPlayback. The current source sits in _playback and SetPlayback hands it to every view.
 * CloseSource must end one source before the next is set up, because the log file and the serial
 * port are shared static resources. While logging, each item the serial playback raises is also
 * written to _logStream, under a lock shared with StopLog. Commands and firmware updates need the
 * serial connection and restart reading when a protocol changes.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;
using TelroVik.UI.Controls;
using TelroVik.UI.CustomControl;
using TelroVik.Utility.Creator;
using TelroVik.Utility.FirmwareUpdateEngine;
using TelroVik.Utility.Global;
using TelroVik.Utility.IO;
using TelroVik.Utility.Parser.Binary;
using TelroVik.Utility.Parser.NMEA;
using TelroVik.Utility.Play;
using TelroVik.Utility.Send;

namespace TelroVik.Utility
{
    /// <summary>
    /// The main window: every view on its own tab, the playback bar and the load progress below,
    /// and a menu for the jobs. Each job is a method that takes its input as arguments and throws
    /// on a wrong entry; the menu handlers only gather the input and show the error.
    /// </summary>
    public class MainForm : BaseSkinForm
    {
        #region Self define
        /// <summary>
        /// Null when no source is open; CheckConnected tests its type to tell a serial connection
        /// from a file.
        /// </summary>
        private Playback _playback;
        /// <summary>
        /// Non-null only between StartLog and StopLog; the playback event handler reads it once
        /// into a local.
        /// </summary>
        private FileStream _logStream;

        private TabControl _tabs;
        /// <summary>
        /// Every view receives the same playback and the same Start, Pause and Stop calls, and the
        /// array order is the tab order.
        /// </summary>
        private BaseView[] _views;
        private PlayBackBar _playBackBar;
        private LoadFileProgress _loadFileProgress;
        private LogFileStatusView _logFileStatusView;
        private DynamicShowView _dynamicShowView;
        private StaticShowView _staticShowView;
        private ToolStripProgressBar _firmwareProgress;
        private StatusStrip _statusStrip;
        #endregion

        #region Constructor
        public MainForm()
        {
            Text = "TelroVik GPS";
            Size = new System.Drawing.Size(1000, 760);

            _playBackBar = new PlayBackBar();
            _loadFileProgress = new LoadFileProgress();
            _logFileStatusView = new LogFileStatusView();
            _dynamicShowView = new DynamicShowView();
            _staticShowView = new StaticShowView();
            _views = new BaseView[] { new SkyView(), new CNoSignalView(), new SignalView(), new SatelliteInfoView(),
                new NavigationView(), new BitmapSpeedView(), new AltitudeView(), new NumericAltitudeView(),
                new CompassView(), new BitmapCompassView(), new TimeView(), new BitmapTimeView(),
                new NMEAOutputView(), new BinaryOutputView(), new DebugInformationView(), new NavDebugView(),
                _dynamicShowView, _staticShowView, new ChatView(), _logFileStatusView };

            _tabs = new TabControl();
            _tabs.Dock = DockStyle.Fill;
            foreach (BaseView view in _views)
            {
                // The tab caption is the view's class name, and the view is the page's only
                // control, which CurrentView relies on.
                TabPage page = new TabPage(view.GetType().Name);
                view.Dock = DockStyle.Fill;
                page.Controls.Add(view);
                _tabs.TabPages.Add(page);
            }

            _playBackBar.Dock = DockStyle.Bottom;
            // Stays disabled until OpenLog gives it a file playback; CloseSource disables it
            // again.
            _playBackBar.Enabled = false;
            _playBackBar.PlaybackStatusEvent += playBackBar_PlaybackStatusEvent;
            _loadFileProgress.Dock = DockStyle.Bottom;
            _loadFileProgress.CancelEvent += delegate { _playBackBar.Stop(); };

            _firmwareProgress = new ToolStripProgressBar();
            _statusStrip = new StatusStrip();
            _statusStrip.Items.Add(_firmwareProgress);

            // WinForms docks controls in reverse order of adding, so the menu and the bottom
            // strips claim their edges first and the tabs, added first, fill what is left.
            Controls.Add(_tabs);
            Controls.Add(_playBackBar);
            Controls.Add(_loadFileProgress);
            Controls.Add(_statusStrip);
            Controls.Add(CreateMenu());
        }

        /// <summary>
        /// Stops the reading and the views, which closes the log and the debug data files.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disconnect runs first, so the log file is closed and the source stopped before
                // each view's Stop.
                Disconnect();
                foreach (BaseView view in _views)
                {
                    view.Stop();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Menu
        private MenuStrip CreateMenu()
        {
            MenuStrip menu = new MenuStrip();
            // Items that take a path go through OpenFile or SaveFile, which run the job inside
            // Run; Exit and the zoom items call straight through without Run.
            menu.Items.Add(CreateMenuItem("&File",
                CreateMenuItem("Open &NMEA log...", delegate { OpenFile(delegate(string f) { OpenLog(f, DataType.NMEA); }); }),
                CreateMenuItem("Open &binary log...", delegate { OpenFile(delegate(string f) { OpenLog(f, DataType.Binary); }); }),
                CreateMenuItem("&Save image of the view...", delegate { SaveFile(SnapshotCurrentView); }),
                CreateMenuItem("&Print the view...", delegate { Run(PrintCurrentView); }),
                CreateMenuItem("E&xit", delegate { Close(); })));
            menu.Items.Add(CreateMenuItem("&Receiver",
                CreateMenuItem("&Connect...", delegate { Run(ShowConnectDialog); }),
                CreateMenuItem("&Disconnect", delegate { Run(Disconnect); }),
                CreateMenuItem("Start &logging...", delegate { SaveFile(StartLog); }),
                CreateMenuItem("S&top logging", delegate { Run(StopLog); }),
                CreateMenuItem("&Update firmware...", delegate { OpenFile(ShowFirmwareUpdate); })));
            menu.Items.Add(CreateMenuItem("&Commands",
                CreateCommandItem("&Factory reset", NavCommandType.FactoryReset),
                CreateCommandItem("&Cold start", NavCommandType.ColdStart),
                CreateCommandItem("&Warm start", NavCommandType.WarmStart),
                CreateCommandItem("&Hot start", NavCommandType.HotStart),
                CreateCommandItem("Switch to &NMEA", NavCommandType.SwitchToNMEA),
                CreateCommandItem("Switch to &binary", NavCommandType.SwitchToBinary),
                CreateMenuItem("Send NMEA co&mmand...", delegate { Run(ShowNMEACommandDialog); }),
                CreateMenuItem("Upload &almanac...", delegate { OpenFile(delegate(string f) { SendCommand(NavCommandType.Other, UploadAlmanac.CreateFromFile(f)); }); }),
                CreateMenuItem("Upload &ephemeris...", delegate { OpenFile(delegate(string f) { SendCommand(NavCommandType.Other, UploadEphemeris.CreateFromFile(f)); }); })));
            menu.Items.Add(CreateMenuItem("&Map",
                CreateMenuItem("&Save track...", delegate { SaveFile(_dynamicShowView.SaveData); }),
                CreateMenuItem("&Load track...", delegate { OpenFile(LoadTrack); }),
                CreateMenuItem("Load &terrain keys...", delegate { OpenFile(_dynamicShowView.LoadAccelerateKeyForTerrain); }),
                CreateMenuItem("Zoom the scatter &in", delegate { _staticShowView.ZoomIn(); }),
                CreateMenuItem("Zoom the scatter &out", delegate { _staticShowView.ZoomOut(); })));
            return menu;
        }

        private static ToolStripMenuItem CreateMenuItem(string text, params ToolStripItem[] items)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text);
            item.DropDownItems.AddRange(items);
            return item;
        }

        private static ToolStripMenuItem CreateMenuItem(string text, EventHandler click)
        {
            return new ToolStripMenuItem(text, null, click);
        }

        private ToolStripMenuItem CreateCommandItem(string text, NavCommandType type)
        {
            // Each item captures its own command type and calls SendCommand inside Run, so a
            // missing connection is shown as a message.
            return CreateMenuItem(text, delegate { Run(delegate { SendCommand(type, null); }); });
        }

        /// <summary>
        /// Runs a job; a wrong entry is shown in a message box and the program goes on.
        /// </summary>
        private void Run(Action job)
        {
            // Any exception ends only the job; whatever the job did before the throw stays done,
            // and the message is shown.
            try
            {
                job();
            }
            catch (Exception exp)
            {
                MessageBox.Show(this, exp.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void OpenFile(Action<string> job)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // The dialog is still alive inside the using block when FileName is read;
                    // cancelling runs nothing.
                    Run(delegate { job(dialog.FileName); });
                }
            }
        }

        private void SaveFile(Action<string> job)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    Run(delegate { job(dialog.FileName); });
                }
            }
        }

        private void ShowConnectDialog()
        {
            using (ConnectDialog dialog = new ConnectDialog())
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // Only OK connects, and any exception from Connect goes to the Run that called
                    // this method.
                    Connect(dialog.PortName, dialog.BaudRate, dialog.DataType);
                }
            }
        }

        private void ShowNMEACommandDialog()
        {
            using (RemarkDlg dialog = new RemarkDlg())
            {
                dialog.Text = "NMEA command";
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // The trimmed text goes out as a command of type Other, the same path the
                    // almanac and ephemeris uploads take.
                    SendCommand(NavCommandType.Other, dialog.remarkTextBox.Text.Trim());
                }
            }
        }

        private void ShowFirmwareUpdate(string file)
        {
            // Exceptions from UpdateFirmware skip this message box and reach the Run inside
            // OpenFile; a false return is reported as a failed update.
            bool success = UpdateFirmware(file);
            MessageBox.Show(this, success ? "The firmware is updated." : "The firmware update failed.", Text);
        }
        #endregion

        #region Jobs
        /// <summary>
        /// The view on the selected tab.
        /// </summary>
        public BaseView CurrentView
        {
            // Each tab page holds exactly one control, the view the constructor added.
            get { return (BaseView)_tabs.SelectedTab.Controls[0]; }
        }

        /// <summary>
        /// Opens a recorded log and loads it ahead; the playback bar plays it.
        /// </summary>
        public void OpenLog(string file, DataType dataType)
        {
            // Disconnect first ends any logging and the previous source, including the wait for a
            // previous file to close.
            Disconnect();
            // Both global types are set before the playback is made, because the file readers
            // choose text or binary by GlobalType.DataType.
            GlobalType.IOType = IOType.File;
            GlobalType.DataType = dataType;
            FilePlayback playback = new FilePlayback();
            playback.File = file;
            SetPlayback(playback);
            _playBackBar.Playback = playback;
            _playBackBar.Enabled = true;
            _loadFileProgress.Playback = playback;
            _loadFileProgress.FileName = file;
            // The views are not started here; playBackBar_PlaybackStatusEvent starts or pauses
            // them as the bar changes status.
            _loadFileProgress.Start();
        }

        /// <summary>
        /// Opens the serial port and reads the receiver's output in the given protocol.
        /// </summary>
        public void Connect(string portName, int baudRate, DataType dataType)
        {
            // This is checked before CloseSource, so a blank port name leaves the current source
            // running.
            if (string.IsNullOrEmpty(portName))
            {
                throw new ArgumentException("Enter the name of the serial port.");
            }
            // The port name can only change while the port is closed, and CloseSource closes it.
            CloseSource();
            GlobalType.IOType = IOType.SerialPort;
            SerialPortIO.PortName = portName;
            SerialPortIO.BaudRate = baudRate;
            StartReading(dataType);
        }

        public void Disconnect()
        {
            // Logging requires a serial connection, so it ends together with the connection.
            StopLog();
            CloseSource();
        }

        /// <summary>
        /// Sends a command to the connected receiver; after a protocol switch the output is read
        /// in the new protocol.
        /// </summary>
        public void SendCommand(NavCommandType type, object other)
        {
            // Throws unless the source is a serial playback, so this method never sends while a
            // file plays.
            CheckConnected();
            SerialPortDataSender sender = EngineCreator.CreateSerialPortSender();
            sender.SendCommand(type, other);
            if (type == NavCommandType.SwitchToNMEA || type == NavCommandType.SwitchToBinary)
            {
                // CloseSource pauses the views and closes the port, and StartReading reopens it
                // with the new data type and a new playback. An open log stays open and is fed by
                // the new playback's events.
                CloseSource();
                StartReading(type == NavCommandType.SwitchToNMEA ? DataType.NMEA : DataType.Binary);
            }
        }

        /// <summary>
        /// Flashes the file through the receiver's loader on the connected port, then reads on.
        /// </summary>
        public bool UpdateFirmware(string file)
        {
            CheckConnected();
            // This is the protocol in use before the update; StartReading restores it after the
            // loader finishes.
            DataType dataType = GlobalType.DataType;
            // Step 1: the firmware-update command in the connected protocol starts the loader.
            NavNMEAFormatter nmea = new NavNMEAFormatter(NavNMEAType.FirmwareUpdateSetup);
            ((NavFirmwareUpdateSetup)nmea.NavMessage).FirmwareUpdate = 1;
            Parser.Binary.FirmwareUpdate binary = new Parser.Binary.FirmwareUpdate();
            binary.FirmWareUpdateMode = 1;
            // Only the message for the current protocol is sent, and the cast to object lets the
            // conditional operator choose between the two types.
            SendCommand(NavCommandType.Other, dataType == DataType.NMEA ? (object)nmea : binary);
            // Releases the shared port so that a separate SerialPort can open the same name and
            // rate for the loader.
            CloseSource();
            bool success;
            using (SerialPort port = new SerialPort(SerialPortIO.PortName, SerialPortIO.BaudRate))
            {
                port.ReadTimeout = 1000;
                port.Open();
                // Drops bytes already buffered so that Update starts from what arrives next.
                port.DiscardInBuffer();
                Firmware firmware = new Firmware(port);
                firmware.FirmwareUpdateProgressChanged += firmware_FirmwareUpdateProgressChanged;
                // Update runs on this UI thread, so progress events arrive synchronously. If it
                // throws, the using block still closes the port and the exception reaches Run.
                success = firmware.Update(file, SerialPortIO.BaudRate);
            }
            StartReading(dataType);
            return success;
        }

        /// <summary>
        /// Writes each sentence or frame received from the receiver to the file.
        /// </summary>
        public void StartLog(string file)
        {
            // Logging is only allowed on a serial connection, and any running log is closed before
            // a new file is created.
            CheckConnected();
            StopLog();
            // FileMode.Create empties an existing file, and FileShare.Read lets other readers open
            // the log while it is being written.
            _logStream = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.Read);
            _logFileStatusView.Playback = _playback;
            _logFileStatusView.PathName = Path.GetFullPath(file);
            _logFileStatusView.FileStream = _logStream;
            _logFileStatusView.Start();
        }

        public void StopLog()
        {
            if (_logStream == null)
            {
                return;
            }
            // The status view stops before the stream closes. The lock waits for any write in
            // playback_PlaybackEvent to finish, and the field is cleared only afterwards.
            _logFileStatusView.Stop();
            lock (_logStream)
            {
                _logStream.Close();
            }
            _logStream = null;
        }

        public void SnapshotCurrentView(string file)
        {
            CurrentView.Snapshot(file);
        }

        public void PrintCurrentView()
        {
            using (PrintDialog dialog = new PrintDialog())
            {
                // The current view supplies its own print document, and printing happens only when
                // the dialog is accepted.
                dialog.Document = CurrentView.PrintDocument;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    dialog.Document.Print();
                }
            }
        }

        /// <summary>
        /// Loads a saved track into the map view and starts the view, which scrolls to the track.
        /// </summary>
        public void LoadTrack(string file)
        {
            _dynamicShowView.LoadData(file);
            _dynamicShowView.Start();
        }

        public DynamicShowView DynamicShowView
        {
            get { return _dynamicShowView; }
        }
        #endregion

        #region Private Function
        private void CheckConnected()
        {
            if (!(_playback is SerialPortPlayback))
            {
                throw new InvalidOperationException("Connect to the receiver first.");
            }
        }

        private void StartReading(DataType dataType)
        {
            GlobalType.DataType = dataType;
            // A port that cannot open throws before any new playback is created or handed to the
            // views.
            if (!SerialPortIO.Open())
            {
                throw new IOException("The serial port " + SerialPortIO.PortName + " can not be opened.");
            }
            SerialPortPlayback playback = new SerialPortPlayback();
            // Subscribed before Start so that logging sees the first item the playback raises.
            playback.PlaybackEvent += playback_PlaybackEvent;
            SetPlayback(playback);
            // The views start before the playback so they are running when its first data arrives.
            foreach (BaseView view in _views)
            {
                view.Start();
            }
            playback.Start();
        }

        private void SetPlayback(Playback playback)
        {
            _playback = playback;
            foreach (BaseView view in _views)
            {
                view.Playback = playback;
            }
        }

        /// <summary>
        /// Stops the file playback or the serial reading and closes the port.
        /// </summary>
        private void CloseSource()
        {
            if (_playback == null)
            {
                return;
            }
            _loadFileProgress.Stop();
            if (_playback is FilePlayback)
            {
                // The bar stops the file playback and returns to Play. The playback's decoder
                // closes the log when its thread ends, which may first wait for this thread (the
                // load progress) or the playback pause: wait for it, or it would close the next log.
                _playBackBar.Stop();
                _playBackBar.Playback = null;
                _playBackBar.Enabled = false;
                // Waits at most 500 rounds of 10 ms, about 5 s plus message handling, for
                // FileIO.IsOpen to turn false; after that limit the method goes on regardless.
                for (int i = 0; i < 500 && FileIO.IsOpen; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
            }
            else
            {
                // A serial playback is stopped directly, since the bar only drives file playback.
                _playback.Stop();
            }
            foreach (BaseView view in _views)
            {
                // The views are paused rather than stopped, so the next source can start them
                // again.
                view.Pause();
            }
            _playback = null;
            // After a file playback this call does nothing, as SerialPortIO.Close checks IsOpen.
            SerialPortIO.Close();
        }

        private void playBackBar_PlaybackStatusEvent(object sender, PlaybackStatusEventArgs e)
        {
            foreach (BaseView view in _views)
            {
                if (e.PlaybackStatus == PlaybackStatus.Start)
                {
                    view.Start();
                }
                else
                {
                    view.Pause();
                }
            }
        }

        private void playback_PlaybackEvent(object sender, PlaybackEventArgs e)
        {
            // Read once into a local, so StopLog clearing the field cannot make it null between
            // the check and the write.
            FileStream stream = _logStream;
            if (stream == null || e.Data == null)
            {
                return;
            }
            BinaryFormatterBase frame = e.Data as BinaryFormatterBase;
            // A binary frame is written as its message bytes. An NMEA sentence is encoded with
            // code page 28591 (ISO-8859-1), which turns each char 0–255 into one byte, the same
            // one-to-one mapping TextFile uses when reading.
            byte[] data = frame != null ? frame.MessageSentence() : Encoding.GetEncoding(28591).GetBytes(((NMEAFormatterBase)e.Data).Sentence);
            lock (stream)
            {
                // Once StopLog has closed the stream, CanWrite is false, so a late event writes
                // nothing.
                if (stream.CanWrite)
                {
                    stream.Write(data, 0, data.Length);
                    // Flushed after each item so the file on disk stays current for other readers.
                    stream.Flush();
                }
            }
        }

        private void firmware_FirmwareUpdateProgressChanged(object sender, FirmwareUpdateProgressArgs e)
        {
            // Capped at 100, the progress bar's default maximum, since a larger Value throws.
            _firmwareProgress.Value = Math.Min(e.Percent, 100);
            // Repaints at once, because the UI thread is busy in Firmware.Update and would not
            // paint otherwise.
            _statusStrip.Refresh();
        }
        #endregion
    }
}
