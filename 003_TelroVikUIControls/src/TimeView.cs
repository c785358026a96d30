/*
 * Draws an analogue clock face with hour, minute and second hands, and keeps it in step with the
 * UTC time carried by incoming NMEA or binary position messages. DataReceived uses
 * GlobalType.DataType to choose which message types to read, takes the time from the message,
 * subtracts timeOffset minutes, and passes the result to the Time setter, which stores it and
 * requests a repaint only while IsRunning() is true. OnPaint sets up the coordinate space first,
 * then draws the dial and the three hands in that order. Each hand is rotated about the origin
 * inside its own saved graphics state, and hand colours and widths are read from the properties at
 * each paint.
 */
namespace TelroVik.UI.Controls
{
    using TelroVik.Utility.Parser.Binary;
    using TelroVik.Utility.Parser.NMEA;
    using TelroVik.Utility.Play;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;
    using TelroVik.Utility.Global;

    /// <summary>
    ///  this view is used to display analogue clocks for UTC time
    /// </summary>
    public class TimeView : BaseView
    {
        #region member variables

        Color _textColor = Color.White;

        /// <summary>
        /// the color of hour hand
        /// </summary>
        Color _hourPointerLineColor = Color.Gray;

        /// <summary>
        /// the color of minute hand
        /// </summary>
        Color _minutePointerLineColor = Color.GreenYellow;

        /// <summary>
        /// the color of second hand
        /// </summary>
        Color _secondPointerLineColor = Color.IndianRed;

        /// <summary>
        /// the width of hour hand
        /// </summary>
        int _hourPointerLineWidth = 20;

        /// <summary>
        /// the width of minute hand
        /// </summary>
        int _minutePointerLineWidth = 15;

        /// <summary>
        /// the width of second hand
        /// </summary>
        int _secondPointerLineWidth = 5;

        /// <summary>
        /// the time data
        /// </summary>
        DateTime _time = DateTime.Now;
        /// <summary>
        /// Minutes subtracted from every received time before it is shown; it defaults to 0, and
        /// changing it only affects times taken after the change.
        /// </summary>
        private int timeOffset;
        /// <summary>
        /// Container created in InitializeComponent and disposed in Dispose.
        /// </summary>
        private IContainer components;

        #endregion

        #region Properities

        /// <summary>
        /// gets or sets the text color
        /// </summary>
        public Color TextColor
        {
            get
            {
                return _textColor;
            }

            set
            {
                _textColor = value;
            }
        }

        /// <summary>
        /// gets or sets the hour hand color
        /// </summary>
        public Color HourPointerLineColor
        {
            get
            {
                return _hourPointerLineColor;
            }

            set
            {
                _hourPointerLineColor = value;
            }
        }

        /// <summary>
        /// gets or sets the minute hand color
        /// </summary>
        public Color MinutePointerLineColor
        {
            get
            {
                return _minutePointerLineColor;
            }

            set
            {
                _minutePointerLineColor = value;
            }
        }

        /// <summary>
        /// gets or sets the second hand color
        /// </summary>
        public Color SecondPointerLineColor
        {
            get
            {
                return _secondPointerLineColor;
            }

            set
            {
                _secondPointerLineColor = value;
            }
        }

        /// <summary>
        /// gets or sets the hour hand width
        /// </summary>
        public int HourPointerLineWidth
        {
            get
            {
                return _hourPointerLineWidth;
            }

            set
            {
                _hourPointerLineWidth = value;
            }
        }

        /// <summary>
        /// gets or sets the minute hand width
        /// </summary>
        public int MinutePointerLineWidth
        {
            get
            {
                return _minutePointerLineWidth;
            }

            set
            {
                _minutePointerLineWidth = value;
            }
        }

        /// <summary>
        /// gets or sets the second hand width
        /// </summary>
        public int SecondPointerLineWidth
        {
            get
            {
                return _secondPointerLineWidth;
            }

            set
            {
                _secondPointerLineWidth = value;
            }
        }

        #endregion

        #region constructing method

        /// <summary>
        /// consturcting method
        /// </summary>
        public TimeView()
        {
            InitializeComponent();
        }

        #endregion

        #region public property

        /// <summary>
        /// gets or sets time 
        /// </summary>
        public DateTime Time
        {
            get
            {
                return _time;
            }

            set
            {
                // A value set while IsRunning() is false is dropped without notice, so the clock
                // keeps showing the last accepted time.
                if (IsRunning())
                {
                    _time = value;
                    // Only marks the control for repaint; the hands are drawn later, in OnPaint.
                    Invalidate();
                }
            }
        }

        #endregion

        #region OnPaint

        /// <summary>
        /// the overide  OnPaint method
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Start time for the paint-duration trace written at the end.
            DateTime start = DateTime.Now;
            Graphics graph = e.Graphics;
            // Must run before any drawing, because the dial and every hand are drawn around (0,0)
            // in the transformed space, with dial marks 900 units from the centre.
            this.InitializeCoordinates(graph);

            DrawDial(graph);

            // The hands are drawn after the dial so they appear on top of it, each starting from
            // the transform that DrawDial leaves behind.
            DrawHourHand(graph);

            DrawMinuteHand(graph);

            DrawSecondHand(graph);

            Trace.Write("TimeView Drawing Speed:");
            Trace.WriteLine(DateTime.Now - start);
        }

        /// <summary>
        /// draw dial
        /// </summary>
        /// <param name="g"></param>
        protected virtual void DrawDial(Graphics g)
        {
            SolidBrush brush = new SolidBrush(Color.White);

            for (int i = 0; i < 60; i++)
            {
                // Every fifth mark, one per hour position, gets a diameter of 100; the others get
                // 30.
                int circle_radius = i % 5 == 0 ? 100 : 30;
                // Each ellipse is centred on (0,-900), so the current rotation alone decides where
                // the mark appears on the ring.
                g.FillEllipse(brush, -(circle_radius / 2), -900 - (circle_radius / 2), circle_radius, circle_radius);
                // 60 turns of 6 degrees add up to 360, so the dial ends back at its starting
                // orientation without a Save/Restore, and the hands are measured from 12 o'clock.
                g.RotateTransform(6);
            }
            brush.Dispose();
        }

        /// <summary>
        /// draw hour hand
        /// </summary>
        /// <param name="g"></param>
        protected virtual void DrawHourHand(Graphics g)
        {
            // Saving the state lets this rotation be undone, so the minute and second hands start
            // again from 12 o'clock.
            System.Drawing.Drawing2D.GraphicsState gs = g.Save();

            // sets the angle for rotate
            g.RotateTransform(360 * Time.Hour / 12 + 30f * Time.Minute / 60);

            // draws the hour hand
            Pen p = new Pen(this.HourPointerLineColor, HourPointerLineWidth);

            // A diamond reaching 600 units towards the dial and 150 behind the centre, 100 units
            // to each side; it is shorter and wider than the minute hand.
            Point[] points = new Point[4];
            points[0] = new Point(0, 150);
            points[1] = new Point(100, 0);
            points[2] = new Point(0, -600);
            points[3] = new Point(-100, 0);
            g.DrawPolygon(p, points);
            p.Dispose();

            g.Restore(gs);
        }

        /// <summary>
        /// draw minute hand
        /// </summary>
        /// <param name="g"></param>
        protected virtual void DrawMinuteHand(Graphics g)
        {
            // Rotation here is 6 degrees per minute plus 0.1 degrees per second. For example, 45
            // min 30 s gives 270 + 3 = 273 degrees.
            System.Drawing.Drawing2D.GraphicsState gs = g.Save();

            // sets the angle for rotate the picture
            g.RotateTransform(360 * Time.Minute / 60 + 6f * Time.Second / 60);

            // draws the minute hand
            Pen p = new Pen(this.MinutePointerLineColor, MinutePointerLineWidth);

            // A narrower diamond, 50 units each side, reaching 700 units out, so the minute hand
            // is longer than the hour hand but stays inside the 900-unit dial.
            Point[] points = new Point[4];
            points[0] = new Point(0, 200);
            points[1] = new Point(50, 0);
            points[2] = new Point(0, -700);
            points[3] = new Point(-50, 0);
            g.DrawPolygon(p, points);
            p.Dispose();

            g.Restore(gs);
        }

        /// <summary>
        /// draw second hand
        /// </summary>
        /// <param name="g"></param>
        protected virtual void DrawSecondHand(Graphics g)
        {
            System.Drawing.Drawing2D.GraphicsState gs = g.Save();
            // Integer steps of 6 degrees per second, with no sub-second movement. For example, 15
            // s gives 90 degrees, pointing to 3 o'clock.
            g.RotateTransform(360 * Time.Second / 60);

            // draws the second hand
            Pen p = new Pen(this.SecondPointerLineColor, SecondPointerLineWidth);

            g.DrawLine(p, 0, 0, 0, -800);
            p.Dispose();
            g.Restore(gs);
        }
        #endregion

        #region update view

        /// <summary>
        /// the child class should overide the method
        /// </summary>
        protected override void UpdateView()
        {
            // Only requests a repaint; DataReceived calls this after it sets a new time.
            Invalidate();
        }

        /// <summary>
        /// occurs when the timer tick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timer1_Tick(object sender, EventArgs e)
        {
            // nothing to do
        }

        #endregion

        #region public method

        /// <summary>
        /// clears all resources
        /// </summary>
        public override void Clear()
        {
            // Only the base state is reset; the shown time and timeOffset are kept.
            base.Clear();
        }

        #endregion

        #region public virtual method

        /// <summary>
        /// sets time offsets
        /// </summary>
        public int TimeOffset
        {
            set
            {
                timeOffset = value;
                // Repaints right away, but the current _time was taken with the old offset, so the
                // clock shows the new offset only once another message arrives.
                Invalidate();
            }
        }

        /// <summary>
        /// occurs when  data arrived
        /// </summary>
        /// <param name="data"></param>
        protected override void DataReceived(object data)
        {
            // nothing to do
            if (data == null)
            {
                return;
            }

            base.DataReceived(data);

            PlaybackEventArgs args = data as PlaybackEventArgs;

            if (args.Data == null)
            {
                return;
            }

            // NMEA mode reads four sentence types, GGA, GLL, RMC and ZDA, and ignores any other
            // type.
            if (GlobalType.DataType == DataType.NMEA)
            {
                NMEAFormatterBase nmeaFormatterBase = args.Data as NMEAFormatterBase;

                if (nmeaFormatterBase == null)
                {
                    return;
                }

                if (nmeaFormatterBase is GGAFormatter)
                {
                    GGAFormatter formatter = nmeaFormatterBase as GGAFormatter;

                    try
                    {
                        // The time string becomes a DateTime and is shifted back by the offset.
                        // For example, a UTC of 08:15 with timeOffset 480 gives 00:15.
                        DateTime newTime = NMEAFormatterBase.FormatUTCTime(formatter.UTCOfPos).AddMinutes(
                            timeOffset * -1);

                        // Skips the repaint when the second has not changed, as happens when
                        // several sentences in one cycle carry the same UTC.
                        if (_time != newTime)
                        {
                            Time = newTime;
                            UpdateView();
                        }
                    }
                    catch (Exception ex1)
                    {
                        // A time string that cannot be parsed is traced and ignored, so the clock
                        // keeps its previous time.
                        Trace.Write("FormatUTCTime Exception in TimeView:");
                        Trace.WriteLine(ex1.Message);
                    }
                }
                else if (nmeaFormatterBase is GLLFormatter)
                {
                    GLLFormatter formatter = nmeaFormatterBase as GLLFormatter;

                    try
                    {
                        DateTime newTime = NMEAFormatterBase.FormatUTCTime(formatter.UTCOfPos).AddMinutes(
                            timeOffset * -1);

                        if (_time != newTime)
                        {
                            Time = newTime;
                            UpdateView();
                        }
                    }
                    catch (Exception ex1)
                    {
                        Trace.Write("FormatUTCTime Exception in TimeView:");
                        Trace.WriteLine(ex1.Message);
                    }
                }
                else if (nmeaFormatterBase is RMCFormatter)
                {
                    RMCFormatter formatter = nmeaFormatterBase as RMCFormatter;

                    try
                    {
                        DateTime newTime = NMEAFormatterBase.FormatUTCTime(formatter.UTCOfPos).AddMinutes(
                            timeOffset * -1);

                        if (_time != newTime)
                        {
                            Time = newTime;
                            UpdateView();
                        }
                    }
                    catch (Exception ex1)
                    {
                        Trace.Write("FormatUTCTime Exception in TimeView:");
                        Trace.WriteLine(ex1.Message);
                    }
                }
                else if (nmeaFormatterBase is ZDAFormatter)
                {
                    ZDAFormatter formatter = nmeaFormatterBase as ZDAFormatter;

                    try
                    {
                        DateTime newTime = NMEAFormatterBase.FormatUTCTime(formatter.UTCOfPos).AddMinutes(
                            timeOffset * -1);

                        if (_time != newTime)
                        {
                            Time = newTime;
                            UpdateView();
                        }
                    }
                    catch (Exception ex1)
                    {
                        Trace.Write("FormatUTCTime Exception in TimeView:");
                        Trace.WriteLine(ex1.Message);
                    }
                }
            }
            else if (GlobalType.DataType == DataType.Binary)
            {
                // In binary mode only PositionInformation carries a time; every other message type
                // leaves the clock alone.
                if (args.Data is PositionInformation)
                {
                    PositionInformation positionInformation = args.Data as PositionInformation;

                    try
                    {
                        // The date is fixed because only hour, minute and second are drawn. The
                        // cast drops the fractional seconds, so 12.7 becomes 12. Values out of
                        // range make the constructor throw, and the catch below handles that.
                        _time = new DateTime(
                            2000,
                            1, 
                            1,
                            positionInformation._hourOfUTCTime, 
                            positionInformation._minuteOfUTCTime,
                            (int)positionInformation._secondOfUTCTime);

                        // This assigns the field directly, so the step above ignores IsRunning().
                        // The offset is then applied through the setter, which keeps the value
                        // only while running. Crossing midnight, for example 03:00 minus 480
                        // minutes, moves the date back a day, which has no effect on the drawing.
                        Time = Time.AddMinutes(timeOffset * -1);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.Message);
                    }

                    // Runs even when the time could not be built, so the view repaints with
                    // whatever _time now holds.
                    UpdateView();
                }
            }
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// releases the unmanaged resources and optionally releases the managed resources
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Components are disposed only when disposing is true, so they are not touched on the
            // finalizer path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// required method for designer support - do not modify
        /// the contents of this method with the code editor
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();

            this.SuspendLayout();

            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;

            this.BackColor = Color.Transparent;
            this.DoubleBuffered = true;
            this.Margin = new Padding(2);
            this.Name = "TimeView";
            this.Size = new Size(128, 128);

            this.ResumeLayout(false);
        }

        #endregion
    }
}
