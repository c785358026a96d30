/*
 * Shows the progress of a log file being written: its name, its current length scaled to bytes,
 * KB, MB or GB, the time since the stream was handed over, and the free space left on its drive.
 * PathName must be set before any figure can appear, since it fixes both the label text and the
 * drive that is measured. The FileStream setter starts the clock, and Stop clears the stream
 * through that same setter. While the view runs, each parsed record of the active data type that
 * arrives refreshes the three figures from the shared stream.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using TelroVik.Utility.Global;
using TelroVik.Utility.Play;
using TelroVik.Utility.Parser.Binary;
using TelroVik.Utility.Parser.NMEA;
namespace TelroVik.UI.Controls
{
    /// <summary>
    /// Summary description for LogFileStatusView.
    /// </summary>
    public class LogFileStatusView : BaseView
    {
        #region Constants
        /// <summary>
        /// Binary unit sizes used both as the upper bound of each size band and as the divisor that
        /// scales the value shown in that band.
        /// </summary>
        private const double _oneKB = 1024.0;
        private const double _oneMB = 1024.0 * 1024.0;
        private const double _oneGB = 1024.0 * 1024.0 * 1024.0;
        #endregion
        #region Fields
        private string _pathName = null;
        /// <summary>
        /// Stream whose Length is sampled. Updates stop while it is null, and it doubles as the
        /// lock object for the refresh.
        /// </summary>
        private FileStream _fileStream = null;
        /// <summary>
        /// Time the current stream was assigned, which is the zero point of the elapsed-time label.
        /// </summary>
        private DateTime _startDateTime;
        /// <summary>
        /// Assigned in the PathName setter together with _pathName, so it is non-null whenever
        /// DataReceived gets past its path check.
        /// </summary>
        private DriveInfo _driveInfo;
        #endregion
        #region Components
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label loggedSizeLabel;
        private System.Windows.Forms.Label freeSpaceLabel;
        private System.Windows.Forms.Label filenameLabel;
        private System.Windows.Forms.Label elapsedTimeLabel;
        private System.Windows.Forms.Label label5;
        #endregion
        #region Constructors and destructors
        public LogFileStatusView()
        {
            InitializeComponent();
        }
        #endregion
        #region Propreties

        /// <summary>
        /// Setup the file name to monitor.
        /// </summary>
        public string PathName
        {
            get { return _pathName; }
            set 
            { 
                // A null path is ignored, and the earlier path, label and drive stay in effect.
                if (value == null)
                {
                    return;
                }
                _pathName = value;
                filenameLabel.Text = Properties.Resources.FileName + value;
                // The root of the path ("C:\" on Windows, "/" under Mono) names the drive whose
                // free space is shown.
                _driveInfo = new DriveInfo(Path.GetPathRoot(value));
            }
        }

        /// <summary>
        /// Snapshot the FileStream for the file specified by PathName property.
        /// </summary>
        public FileStream FileStream
        {
            set
            {
                _fileStream = value;
                // Assigning a stream, or null, resets the start time, so the elapsed time counts
                // from each new stream.
                _startDateTime = DateTime.Now;
            }
        }
        #endregion
        #region BaseView
        public override void Stop()
        {
            base.Stop();
            
            // Goes through the property setter, so the stream reference is dropped and the start
            // time is reset in one step.
            FileStream = null;
        }

        public override void Clear()
        {
            base.Clear();

            // Only the measured figures are reset. The file name label keeps showing the last
            // path.
            freeSpaceLabel.Text = "--";
            elapsedTimeLabel.Text = "--";
            loggedSizeLabel.Text = "--";
        }

        /// <summary>
        /// Calculate and display the logged size and elaped time of the tracking.
        /// </summary>
        /// <param name="data"></param>
        protected override void DataReceived(Object data)
        {
            // Checked before the base call, so a stopped view does no work at all for incoming
            // data.
            if (!IsRunning())
            {
                return;
            }
            base.DataReceived(data);

            // The path and the stream are both needed: the path supplies _driveInfo and the stream
            // supplies the size.
            if (_pathName == null || _pathName == String.Empty || _fileStream == null)
                return;

            lock (_fileStream)
            {
                PlaybackEventArgs e = data as PlaybackEventArgs;
                if (e.Data == null)
                    return;

                // Only a record that matches the global data type triggers a refresh, for example
                // an NMEA formatter while the type is NMEA. Any other data type ends the update
                // with no change.
                if (GlobalType.DataType == DataType.NMEA)
                {
                    NMEAFormatterBase obj = e.Data as NMEAFormatterBase;
                    if (obj == null)
                    {
                        return;
                    }
                }
                else if (GlobalType.DataType == DataType.Binary)
                {
                    BinaryFormatterBase obj = e.Data as BinaryFormatterBase;
                    if (obj == null)
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
                        #region 11

                        try
                        {
                            long size = _fileStream.Length;
                            // Each band is bounded by the next unit. For example, 1536 bytes is
                            // above 1024 and at most 1048576, so it shows as 1536 / 1024 = 1.50KB.
                            if (size <= _oneKB)
                            {
                                loggedSizeLabel.Text = size.ToString() + "bytes";
                            }
                            else if (size <= _oneMB)
                            {
                                loggedSizeLabel.Text = ((double)size / _oneKB).ToString("F") + "KB";
                            }
                            else if (size <= _oneGB)
                            {
                                loggedSizeLabel.Text = ((double)size / _oneMB).ToString("F") + "MB";
                            }
                            else
                            {
                                loggedSizeLabel.Text = ((double)size / _oneGB).ToString("F") + "GB";
                            }

                            // TimeSpan text has the form "00:01:05.1234567". Cutting at the last
                            // '.' removes the fractional seconds and leaves "00:01:05".
                            TimeSpan timespan = DateTime.Now - _startDateTime;
                            string strLen = timespan.ToString();
                            int dotIndex = strLen.LastIndexOf('.');
                            elapsedTimeLabel.Text = strLen.Substring(0, dotIndex);
                            // Free space is always given in GB, whatever band the logged size
                            // falls in.
                            freeSpaceLabel.Text = ((double)_driveInfo.TotalFreeSpace / _oneGB).ToString("F") + "GB";
                        }
                        catch (Exception ex)
                        {
                            // A failure in this block is only traced, and the labels keep the
                            // values they had before.
                            System.Diagnostics.Trace.WriteLine(ex.Message);
                        }
                        #endregion
                    
            }
        }
        #endregion
        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases the designer component container when the control is disposed, then lets
            // the base class do its own cleanup.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogFileStatusView));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.loggedSizeLabel = new System.Windows.Forms.Label();
            this.freeSpaceLabel = new System.Windows.Forms.Label();
            this.filenameLabel = new System.Windows.Forms.Label();
            this.elapsedTimeLabel = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Name = "label2";
            // 
            // loggedSizeLabel
            // 
            resources.ApplyResources(this.loggedSizeLabel, "loggedSizeLabel");
            this.loggedSizeLabel.BackColor = System.Drawing.Color.Transparent;
            this.loggedSizeLabel.Name = "loggedSizeLabel";
            // 
            // freeSpaceLabel
            // 
            resources.ApplyResources(this.freeSpaceLabel, "freeSpaceLabel");
            this.freeSpaceLabel.BackColor = System.Drawing.Color.Transparent;
            this.freeSpaceLabel.Name = "freeSpaceLabel";
            // 
            // filenameLabel
            // 
            this.filenameLabel.AutoEllipsis = true;
            resources.ApplyResources(this.filenameLabel, "filenameLabel");
            this.filenameLabel.Name = "filenameLabel";
            // 
            // elapsedTimeLabel
            // 
            resources.ApplyResources(this.elapsedTimeLabel, "elapsedTimeLabel");
            this.elapsedTimeLabel.BackColor = System.Drawing.Color.Transparent;
            this.elapsedTimeLabel.Name = "elapsedTimeLabel";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.BackColor = System.Drawing.Color.Transparent;
            this.label5.Name = "label5";
            // 
            // LogFileStatusView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.elapsedTimeLabel);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.filenameLabel);
            this.Controls.Add(this.freeSpaceLabel);
            this.Controls.Add(this.loggedSizeLabel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "LogFileStatusView";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #endregion
    }
}
