/*
 * Shows the current navigation fix as text labels: UTC time, latitude, longitude, altitude, fix
 * mode, DOP values and a satellites-used count. Each playback item arrives through DataReceived,
 * which checks the global data type to choose between NMEA sentence formatters and binary frames.
 * It writes only the labels that the item carries, so the screen is built up from several sentence
 * types over time. The field _svInUse carries the in-use count from GGA, GSA or a binary position
 * frame forward until a GSV sentence or a binary satellite frame supplies the total to pair it
 * with. Start resets the value labels to "--" before new data is shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TelroVik.Utility.Global;
using TelroVik.Utility.Helper;
using TelroVik.Utility.Parser.Binary;
using TelroVik.Utility.Parser.NMEA;
using TelroVik.Utility.Play;

namespace TelroVik.UI.Controls
{
    /// <summary>
    /// Labels whose names start with "label" hold fixed captions from the resources; the other
    /// labels hold values and are rewritten as data arrives.
    /// </summary>
    public class NavigationView : BaseView
    {
        /// <summary>
        /// Designer container; Dispose releases it together with anything registered in it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label utcTimeLable;
        private System.Windows.Forms.Label latitudeLabel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label utcTimeLabel;
        private System.Windows.Forms.Label lonLable;
        private System.Windows.Forms.Label altLabel;
        private System.Windows.Forms.Label fixModeLabel;
        private System.Windows.Forms.Label threeDAccLabel;
        private System.Windows.Forms.Label twoDAccLabel;
        private System.Windows.Forms.Label PDOPLabel;
        private System.Windows.Forms.Label HDOPLabel;
        private System.Windows.Forms.Label svInUsedLabel;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label VDOPLabel;
        private System.Windows.Forms.Label latLable;
        /// <summary>
        /// Satellites-in-use count from the last GGA, GSA or binary position item. It is not shown
        /// on its own but combined with the next in-view total, e.g. GSA listing 8 IDs followed by
        /// GSV reporting 12 in view gives "8 of 12".
        /// </summary>
        int _svInUse;

        /// <summary>
        /// Disposes the designer container only on an explicit dispose, then lets the base class
        /// release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Text, position and size of every label come from the resource file
        /// through ApplyResources, while colours are set here. Layout is suspended while the
        /// controls are added and then resumed once.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NavigationView));
            this.utcTimeLable = new System.Windows.Forms.Label();
            this.latitudeLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.utcTimeLabel = new System.Windows.Forms.Label();
            this.lonLable = new System.Windows.Forms.Label();
            this.altLabel = new System.Windows.Forms.Label();
            this.fixModeLabel = new System.Windows.Forms.Label();
            this.threeDAccLabel = new System.Windows.Forms.Label();
            this.twoDAccLabel = new System.Windows.Forms.Label();
            this.PDOPLabel = new System.Windows.Forms.Label();
            this.HDOPLabel = new System.Windows.Forms.Label();
            this.svInUsedLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.VDOPLabel = new System.Windows.Forms.Label();
            this.latLable = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // utcTimeLable
            // 
            resources.ApplyResources(this.utcTimeLable, "utcTimeLable");
            this.utcTimeLable.BackColor = System.Drawing.Color.Transparent;
            this.utcTimeLable.ForeColor = System.Drawing.Color.Gray;
            this.utcTimeLable.Name = "utcTimeLable";
            // 
            // latitudeLabel
            // 
            resources.ApplyResources(this.latitudeLabel, "latitudeLabel");
            this.latitudeLabel.BackColor = System.Drawing.Color.Transparent;
            this.latitudeLabel.ForeColor = System.Drawing.Color.Gray;
            this.latitudeLabel.Name = "latitudeLabel";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.ForeColor = System.Drawing.Color.Gray;
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.ForeColor = System.Drawing.Color.Gray;
            this.label1.Name = "label1";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.BackColor = System.Drawing.Color.Transparent;
            this.label4.ForeColor = System.Drawing.Color.Gray;
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.BackColor = System.Drawing.Color.Transparent;
            this.label5.ForeColor = System.Drawing.Color.Gray;
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.BackColor = System.Drawing.Color.Transparent;
            this.label6.ForeColor = System.Drawing.Color.Gray;
            this.label6.Name = "label6";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.BackColor = System.Drawing.Color.Transparent;
            this.label7.ForeColor = System.Drawing.Color.Gray;
            this.label7.Name = "label7";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.BackColor = System.Drawing.Color.Transparent;
            this.label8.ForeColor = System.Drawing.Color.Gray;
            this.label8.Name = "label8";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.BackColor = System.Drawing.Color.Transparent;
            this.label9.ForeColor = System.Drawing.Color.Gray;
            this.label9.Name = "label9";
            // 
            // utcTimeLabel
            // 
            resources.ApplyResources(this.utcTimeLabel, "utcTimeLabel");
            this.utcTimeLabel.BackColor = System.Drawing.Color.Transparent;
            this.utcTimeLabel.Name = "utcTimeLabel";
            // 
            // lonLable
            // 
            resources.ApplyResources(this.lonLable, "lonLable");
            this.lonLable.BackColor = System.Drawing.Color.Transparent;
            this.lonLable.Name = "lonLable";
            // 
            // altLabel
            // 
            resources.ApplyResources(this.altLabel, "altLabel");
            this.altLabel.BackColor = System.Drawing.Color.Transparent;
            this.altLabel.Name = "altLabel";
            // 
            // fixModeLabel
            // 
            resources.ApplyResources(this.fixModeLabel, "fixModeLabel");
            this.fixModeLabel.BackColor = System.Drawing.Color.Transparent;
            this.fixModeLabel.Name = "fixModeLabel";
            // 
            // threeDAccLabel
            // 
            resources.ApplyResources(this.threeDAccLabel, "threeDAccLabel");
            this.threeDAccLabel.BackColor = System.Drawing.Color.Transparent;
            this.threeDAccLabel.Name = "threeDAccLabel";
            // 
            // twoDAccLabel
            // 
            resources.ApplyResources(this.twoDAccLabel, "twoDAccLabel");
            this.twoDAccLabel.BackColor = System.Drawing.Color.Transparent;
            this.twoDAccLabel.Name = "twoDAccLabel";
            // 
            // PDOPLabel
            // 
            resources.ApplyResources(this.PDOPLabel, "PDOPLabel");
            this.PDOPLabel.BackColor = System.Drawing.Color.Transparent;
            this.PDOPLabel.Name = "PDOPLabel";
            // 
            // HDOPLabel
            // 
            resources.ApplyResources(this.HDOPLabel, "HDOPLabel");
            this.HDOPLabel.BackColor = System.Drawing.Color.Transparent;
            this.HDOPLabel.Name = "HDOPLabel";
            // 
            // svInUsedLabel
            // 
            resources.ApplyResources(this.svInUsedLabel, "svInUsedLabel");
            this.svInUsedLabel.BackColor = System.Drawing.Color.Transparent;
            this.svInUsedLabel.Name = "svInUsedLabel";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.ForeColor = System.Drawing.Color.Gray;
            this.label3.Name = "label3";
            // 
            // VDOPLabel
            // 
            resources.ApplyResources(this.VDOPLabel, "VDOPLabel");
            this.VDOPLabel.Name = "VDOPLabel";
            // 
            // latLable
            // 
            resources.ApplyResources(this.latLable, "latLable");
            this.latLable.Name = "latLable";
            // 
            // NavigationView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImage = global::TelroVik.UI.Controls.Properties.Resources.NavigationBk;
            this.Controls.Add(this.latLable);
            this.Controls.Add(this.VDOPLabel);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.svInUsedLabel);
            this.Controls.Add(this.HDOPLabel);
            this.Controls.Add(this.PDOPLabel);
            this.Controls.Add(this.twoDAccLabel);
            this.Controls.Add(this.threeDAccLabel);
            this.Controls.Add(this.fixModeLabel);
            this.Controls.Add(this.altLabel);
            this.Controls.Add(this.lonLable);
            this.Controls.Add(this.utcTimeLabel);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.latitudeLabel);
            this.Controls.Add(this.utcTimeLable);
            this.DoubleBuffered = true;
            this.Name = "NavigationView";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// The labels exist only after InitializeComponent, so it must run before any data or Clear
        /// call touches them.
        /// </summary>
        public NavigationView()
        {
            InitializeComponent();
        }

        string _degreeSymbol = Convert.ToString((int)0xa1e3, 16);

        /// <summary>
        /// Drops all input while the view is stopped, before the base class sees it. After that
        /// only PlaybackEventArgs with a non-null Data payload are handled.
        /// </summary>
        protected override void DataReceived(object data)
        {
            if (!IsRunning())
            return;
            
            base.DataReceived(data);
            if (!(data is PlaybackEventArgs))
                return;
            PlaybackEventArgs e = data as PlaybackEventArgs;
            if (e.Data == null)
                return;
            try
            {
                // The same payload type can come from either stream, so the global data type
                // decides how Data is read.
                switch (GlobalType.DataType)
                {
                    case DataType.NMEA:
                        NMEAFormatterBase nmeaData = e.Data as NMEAFormatterBase;
                        if (nmeaData == null)
                            return;
                        if (nmeaData is GGAFormatter)
                        {
                            GGAFormatter temp = (GGAFormatter)nmeaData;
                            try
                            {
                                // The "s" format gives yyyy-MM-ddTHH:mm:ss, and the text after the
                                // 'T' is kept, e.g. "2000-01-01T12:34:56" becomes "12:34:56". An
                                // ArgumentNullException from the time conversion is ignored and
                                // the previous time stays on screen.
                                DateTime time = NMEAFormatterBase.FormatUTCTime(temp.UTCOfPos);
                                string t = time.ToString("s");
                                utcTimeLabel.Text = t.Substring(t.IndexOf('T') + 1);
                            }
                            catch (ArgumentNullException)
                            { }

                            // The unit string is seeded with "N" and passed by ref so GetLatitude
                            // can replace it. Whatever it holds afterwards is appended to the
                            // number, and "E" plays the same role for longitude.
                            string latUint = "N";
                            string lat = temp.GetLatitude(ref latUint);
                            lat += latUint;

                            string lonUint = "E";
                            string lon = temp.GetLongitude(ref lonUint);
                            lon += lonUint;

                            latLable.Text = lat;
                            lonLable.Text = lon;
                            // Altitude is shown from GeoidString with a metre suffix.
                            altLabel.Text = temp.GeoidString + "m";
                            // GGA and GSA both write HDOP, so the label shows whichever of them
                            // arrived last.
                            HDOPLabel.Text = temp.HorzDilutionOfPrecision.ToString();
                            // GGA's satellite count becomes the in-use figure until another GGA,
                            // GSA or binary frame replaces it.
                            _svInUse = temp.NumberOfSatellites;
                        }
                        else if (nmeaData is GLLFormatter)
                        {
                            // GLL and RMC update only time and position; the other labels keep
                            // their last values.
                            GLLFormatter temp = nmeaData as GLLFormatter;
                            try
                            {
                                DateTime time = NMEAFormatterBase.FormatUTCTime(temp.UTCOfPos);
                                string t = time.ToString("s");
                                utcTimeLabel.Text = t.Substring(t.IndexOf('T') + 1);
                            }
                            catch (ArgumentNullException)
                            { }

                            string latUint = "N";
                            string lat = temp.GetLatitude(ref latUint);
                            lat += latUint;

                            string lonUint = "E";
                            string lon = temp.GetLongitude(ref lonUint);
                            lon += lonUint;

                            latLable.Text = lat;
                            lonLable.Text = lon;
                        }
                        else if (nmeaData is RMCFormatter)
                        {
                            RMCFormatter temp = nmeaData as RMCFormatter;
                            try
                            {
                                DateTime time = NMEAFormatterBase.FormatUTCTime(temp.UTCOfPos);
                                string t = time.ToString("s");
                                utcTimeLabel.Text = t.Substring(t.IndexOf('T') + 1);
                            }
                            catch (ArgumentNullException)
                            { }

                            string latUint = "N";
                            string lat = temp.GetLatitude(ref latUint);
                            lat += latUint;

                            string lonUint = "E";
                            string lon = temp.GetLongitude(ref lonUint);
                            lon += lonUint;

                            latLable.Text = lat;
                            lonLable.Text = lon;
                        }
                        else if (nmeaData is ZDAFormatter)
                        {
                            // ZDA carries only time, so only the time label changes.
                            ZDAFormatter temp = nmeaData as ZDAFormatter;
                            try
                            {
                                string t = NMEAFormatterBase.FormatUTCTime(temp.UTCOfPos).ToString("s");
                                utcTimeLabel.Text = t.Substring(t.IndexOf('T') + 1);
                            }
                            catch (ArgumentNullException)
                            { }
                        }
                        else if (nmeaData is GSAFormatter)
                        {
                            GSAFormatter gsv = (GSAFormatter)nmeaData;
                            string mode = "Not available";
                            // Space 2 shows "2D" and 3 shows "3D". Any other value, including 0 or
                            // 1, shows "Not available".
                            if (gsv.Space == 2)
                                mode = "2D";
                            else if (gsv.Space == 3)
                                mode = "3D";
                            fixModeLabel.Text = mode;
                            HDOPLabel.Text = gsv.HDOPString;
                            PDOPLabel.Text = gsv.PDOPString;
                            VDOPLabel.Text = gsv.VDOPString;
                            // The in-use count here is the number of satellite IDs listed in the
                            // GSA sentence.
                            _svInUse = gsv.SatelliteIDCount;
                        }
                        else if (nmeaData is GSVFormatter)
                        {
                            GSVFormatter temp = (GSVFormatter)nmeaData;
                            string text = string.Empty;
                            // A total of zero or less is shown as "--", e.g. "7 of --", instead of
                            // a misleading "7 of 0".
                            if (temp.TotalNumOfSatellitesInView <= 0)
                                text = string.Format("{0} of {1}", _svInUse, "--");
                            else
                                text = string.Format("{0} of {1}", _svInUse, temp.TotalNumOfSatellitesInView);
                            svInUsedLabel.Text = text;
                        }
                        break;
                    case DataType.Binary:
                        if (e.Data is PositionInformation)
                        {
                            PositionInformation temp = e.Data as PositionInformation;
                            try
                            {
                                // The fixed date 2000-01-01 only carries the clock fields for
                                // formatting. An out-of-range hour, minute or second throws
                                // ArgumentOutOfRangeException, which is traced below, and then
                                // none of this frame's labels are updated.
                                DateTime time = new DateTime(2000, 1, 1, (int)temp._hourOfUTCTime, 
                                    (int)temp._minuteOfUTCTime, (int)temp._secondOfUTCTime);
                                string t = time.ToString("s");
                                utcTimeLabel.Text = t.Substring(t.IndexOf('T') + 1);

                                string ewIndicator = string.Empty;
                                // The hemisphere indicators arrive as numeric fields and are cast
                                // to char, so a stored 'N' or 'E' code is shown as that letter.
                                ewIndicator += (char)temp._EWIndicator;
                                string nsIndicator = string.Empty;
                                nsIndicator += (char)temp._NSIndicator;

                                // The helper's boolean argument is true for latitude and false for
                                // longitude.
                                latLable.Text = LATLONGAndRealLength.
                                    SaveConvertToString(temp._latitude, true) + nsIndicator;
                                lonLable.Text = LATLONGAndRealLength.
                                    SaveConvertToString(temp._longitude, false) + ewIndicator;
                                altLabel.Text = temp._altitude.ToString();
                                // DOP values are divided by 100, e.g. a raw 125 is shown as 1.25.
                                HDOPLabel.Text = (temp._HDOP / 100.0f).ToString();
                                PDOPLabel.Text = (temp._PDOP / 100.0f).ToString();
                                VDOPLabel.Text = (temp._VDOP / 100.0f).ToString();
                                _svInUse = temp._svInFix;
                            }
                            catch (Exception exp)
                            {
                                System.Diagnostics.Trace.Write("Navigation View Exception:");
                                System.Diagnostics.Trace.WriteLine(exp.Message);
                            }

                        }
                        else if (e.Data is SatelliteInformation)
                        {
                            SatelliteInformation temp = e.Data as SatelliteInformation;
                            // The binary satellite frame's numberOfSV is the in-view total paired
                            // with the stored in-use count.
                            string text = string.Format("{0} of {1}", _svInUse, temp.numberOfSV);
                            svInUsedLabel.Text = text;
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Clear runs after base.Start, so each start begins with blank "--" values instead of
        /// figures from the previous run.
        /// </summary>
        public override void Start()
        {
            base.Start();
            Clear();
        }

        /// <summary>
        /// Resets the nine value labels to "--". The caption labels keep their resource text.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            latLable.Text = "--";
            lonLable.Text = "--";
            altLabel.Text = "--";
            fixModeLabel.Text = "--";
            HDOPLabel.Text = "--";
            VDOPLabel.Text = "--";
            PDOPLabel.Text = "--";
            svInUsedLabel.Text = "--";
            utcTimeLabel.Text = "--";
        }
    }
}
