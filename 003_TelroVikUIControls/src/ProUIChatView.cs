/*
 * Plots speed over time as a scrolling chart. NMEA GGA sentences set the current local time, and
 * each VTG sentence adds a point holding that time and its speed in km/h, raising maxSpeed when
 * exceeded. While running, UpdateView widens the scroll area by 6 pixels per point and scrolls to
 * the newest end. OnPaint draws only the points near the visible window, scaling heights to
 * maxSpeed, with dashed time lines every 20 points and quarter-speed lines, plus a mouse crosshair
 * that reads out the speed of the point under it. Start and Clear empty the points and reset
 * maxSpeed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using TelroVik.Utility.Parser.NMEA;
using TelroVik.Utility.Global;
using TelroVik.Utility.Play;

namespace TelroVik.UI.Controls
{
    public class ChatView : BaseView
    {
        private System.ComponentModel.IContainer components;

        public ChatView()
        {
            InitializeComponent();
            this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            this.DoubleBuffered = true;
        }

        List<ChatViewPointInfo> pointInfoList = new List<ChatViewPointInfo>();
        /// <summary>
        /// Horizontal pixels between neighbouring points.
        /// </summary>
        private const int panWidth = 6;
        /// <summary>
        /// A dashed vertical line with a time label is drawn at every 20th point index.
        /// </summary>
        private const int timesEachPan = 20;
        DateTime currentLocalDT = DateTime.Now;
        const int pointRadius = 2;
        /// <summary>
        /// Highest speed since the last Start or Clear; it sets the top of the vertical scale and
        /// is not lowered otherwise.
        /// </summary>
        float maxSpeed = 0;

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(this.BackColor);
            if (ClientRectangle.Width == 0 || ClientRectangle.Height == 0) return;

            SizeF fontSize = g.MeasureString("0123456789:", Font);
            // AutoScrollPosition.X is 0 or negative, so its absolute value over 6 gives the first
            // visible point, and the loop also walks 20 points before and about 40 after the
            // window. With scroll X -600 and width 300, i runs from 80 to 170; negative indexes
            // get no point.
            int beginPan = Math.Abs(AutoScrollPosition.X) / panWidth - 20;
            int maxPan = ClientRectangle.Width / panWidth + 40;

            Pen penDash = new Pen(Color.FromArgb(128, 128, 128));
            penDash.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            penDash.DashPattern = new float[] { 4, 3 };
            int index = beginPan;
            ChatViewPointInfo currentInfo = null;

            List<Point> locationList = new List<Point>();
            for (int i = beginPan; i <= beginPan + maxPan; i++)
            {
                ChatViewPointInfo info = null;
                if (pointInfoList.Count > i && i >= 0)
                 info  = pointInfoList[i];
                    
                int posX = this.AutoScrollPosition.X + i * panWidth;
                if (index % timesEachPan == 0)
                {
                    g.DrawLine(penDash, new Point(posX, 0), new Point(posX, ClientRectangle.Height));
                    if (info != null)
                    {
                         g.DrawString(info.X.ToString("T"), Font, Brushes.White, new PointF(posX,
ClientRectangle.Bottom - fontSize.Height - 2));
                    }
                }
                index++;
                if (info != null&&this.maxSpeed>0)
                {
                    
                    // Speed maps so that maxSpeed is at the top and 0 at the bottom. Height 400,
                    // maxSpeed 80 and speed 20 give 400 - 100 = 300.
                    int postY = ClientRectangle.Height-(int)(this.ClientRectangle.Height * info.Y / this.maxSpeed);
                    Rectangle point = new Rectangle(posX - pointRadius, postY - pointRadius,
                        pointRadius * 2, pointRadius * 2);
                    g.FillRectangle(Brushes.Lime, point);
                    locationList.Add(new Point(posX,postY));
                    // The point whose 4-by-4 square holds the mouse becomes the one whose speed is
                    // shown beside the crosshair.
                    if (point.Contains(currentPoint))
                        currentInfo = info;
                }
            }
            // DrawLines needs at least two points.
            if (locationList.Count >= 2)
                g.DrawLines(Pens.LightGray, locationList.ToArray());
            string speed = string.Format("{0}km/h", Math.Round(maxSpeed * 4 / 4,3));
            g.DrawString(speed, Font, Brushes.White, new PointF(0, 0));
            speed = string.Format("{0}km/h", Math.Round(this.maxSpeed * 3 / 4, 3));
            // Dashed lines at a quarter, half and three quarters of the height are labelled with
            // 3/4, 1/2 and 1/4 of maxSpeed.
            int posVert = this.ClientRectangle.Height / 4;
            g.DrawLine(penDash, new Point(0, posVert), new Point(this.ClientRectangle.Width, posVert));
            g.DrawString(speed, Font, Brushes.White, new PointF(0, posVert ));

            speed = string.Format("{0}km/h", Math.Round(maxSpeed * 2 / 4, 3));
            posVert = this.ClientRectangle.Height *2/ 4;
            g.DrawLine(penDash, new Point(0, posVert), new Point(this.ClientRectangle.Width, posVert));
            g.DrawString(speed, Font, Brushes.White, new PointF(0, posVert));

            speed = string.Format("{0}km/h", Math.Round(maxSpeed / 4, 3));
            posVert = this.ClientRectangle.Height * 3 / 4;
            g.DrawLine(penDash, new Point(0, posVert), new Point(this.ClientRectangle.Width, posVert));
            g.DrawString(speed, Font, Brushes.White, new PointF(0, posVert));


            // Point.Empty means the mouse has left the control, as set by OnMouseLeave.
            if (currentPoint != Point.Empty)
            {
                g.DrawLine(Pens.White, new Point(currentPoint.X, 0), new Point(currentPoint.X, this.ClientRectangle.Bottom));
                g.DrawLine(Pens.White, new Point(0, currentPoint.Y), new Point(this.ClientRectangle.Right, currentPoint.Y));
                if (currentInfo != null)
                {
                    g.DrawString(string.Format("{0}km/h", Math.Round(currentInfo.Y * 4 / 4, 3)), Font, Brushes.White,
                    new Point(currentPoint.X + 10, currentPoint.Y));
                }
            }
            penDash.Dispose();
            
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnScroll(ScrollEventArgs se)
        {
            base.OnScroll(se);
            this.Invalidate();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            this.Invalidate();
        }
        Point currentPoint = Point.Empty;
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            currentPoint = new Point(e.X, e.Y);
            this.Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            currentPoint = Point.Empty;
            this.Invalidate();
        }

        protected override void DataReceived(object data)
        {
            if (data == null) return;
            base.DataReceived(data);
            PlaybackEventArgs args = data as PlaybackEventArgs;
            if (GlobalType.DataType == DataType.NMEA)
            {
                NMEAFormatterBase formatterBase = args.Data as NMEAFormatterBase;
                if (formatterBase == null)
                    return;
                if (formatterBase is GGAFormatter)
                {
                    GGAFormatter ggaFormatter = (GGAFormatter)formatterBase;
                    try
                    {
                        // If the time cannot be formatted, the previous time is kept and used for
                        // later points.
                        currentLocalDT = NMEAFormatterBase.FormatUTCTime(ggaFormatter.UTCOfPos).ToLocalTime();
                    }
                    catch (ArgumentNullException) { }
                }
                else if (formatterBase is VTGFormatter)
                {
                    // Past 86,400 points the oldest 100 are dropped, so the list stays near that
                    // size.
                    if (pointInfoList.Count > 60 * 60 * 24)
                        pointInfoList.RemoveRange(0, 100);
                    VTGFormatter vtgFormatter = formatterBase as VTGFormatter;
                    float speed = vtgFormatter.SpeedOverGroundK;
                    if (speed > this.maxSpeed) this.maxSpeed = speed;
                    ChatViewPointInfo info = new ChatViewPointInfo(currentLocalDT, speed);
                    pointInfoList.Add(info);
                    
                    this.UpdateView();
                }
            }
        }

        protected override void UpdateView()
        {
            if (this.IsRunning())
            {
                // The extra half client width lets a full scroll to the right leave the newest
                // point near mid-window. Setting AutoScrollPosition to the total width scrolls as
                // far right as allowed.
                int maxWidth = pointInfoList.Count * panWidth + this.ClientRectangle.Width / 2;
                this.AutoScrollMinSize = new Size(maxWidth, 0);
                this.AutoScrollPosition = new Point(maxWidth, 0);
                this.Invalidate();
            }

        }

        public override void Start()
        {
            pointInfoList.Clear();
            this.maxSpeed = 0;
            base.Start();
        }

        public override void Clear()
        {
           
            pointInfoList.Clear();
            this.maxSpeed = 0;
            base.Clear();
            UpdateView();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.Name = "ChatView";
            this.Size = new System.Drawing.Size(613, 392);
            this.ResumeLayout(false);
        }
    }
    /// <summary>
    /// Immutable pair of local time (X) and speed in km/h (Y) for one chart point.
    /// </summary>
    public class ChatViewPointInfo
    {
        public ChatViewPointInfo(DateTime x, float y)
        {
            this.x = x;
            this.y = y;
        }
        DateTime x;

        public DateTime X
        {
            get { return x; }
        }
        float y;

        public float Y
        {
            get { return y; }
        }
    }
}
