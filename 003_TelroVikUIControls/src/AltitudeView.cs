/*
 * Draws an altitude dial from playback data. DataReceived keeps the latest height in geoid and its
 * unit text, taken from NMEA GGA sentences or binary position records depending on
 * GlobalType.DataType. It then calls UpdateView, which widens the scale once the height reaches
 * 1000 and requests a repaint. OnPaint draws the dial, short pointer, long pointer, hub and text
 * in that order, so each later part lies over the earlier ones. Each step that rotates saves and
 * restores the Graphics state around its own rotations.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
using TelroVik.Utility.Parser.NMEA;
using TelroVik.Utility.Parser.Binary;
using TelroVik.Utility.Global;
using TelroVik.Utility.Play;

namespace TelroVik.UI.Controls
{
    public class AltitudeView : BaseView
    {
        public enum AltitudeUnitType
        {
            /// <summary>
            /// 米
            /// </summary>
            Meter,
            /// <summary>
            /// 公里
            /// </summary>
            KiloMeter,
            /// <summary>
            /// 英尺
            /// </summary>
            Feet
        }
        private System.ComponentModel.IContainer components = null;
        private const float deltaDegree = 7.2f;
        protected string unit = "m";
        protected float geoid;
        protected AltitudeUnitType unitType = AltitudeUnitType.Meter;
        protected int _maxHeight = 1000;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // AltitudeView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("宋体", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Margin = new System.Windows.Forms.Padding(8, 9, 8, 9);
            this.Name = "AltitudeView";
            this.Size = new System.Drawing.Size(413, 430);
            this.ResumeLayout(false);

        }
        /// <summary>
        /// 数据接受者
        /// </summary>
        protected override void DataReceived(object data)
        {
            if (data == null)
                return;

            PlaybackEventArgs e = data as PlaybackEventArgs;

            if (e.Data == null)
                return;

            // Only records matching the current data source are used; other NMEA sentences and
            // other binary records are ignored and cause no repaint.
            if (GlobalType.DataType == DataType.NMEA)
            {
                NMEAFormatterBase formatter = e.Data as NMEAFormatterBase;
                if (formatter == null)
                    return;

                if (formatter is GGAFormatter)
                {
                    GGAFormatter gg = formatter as GGAFormatter;
                    geoid = gg.Geoid;
                    unit = gg.GUnit;
                    UpdateView();
                }
            }
            else if (GlobalType.DataType == DataType.Binary)
            {
                if (e.Data is PositionInformation)
                {
                    PositionInformation positionInformation = e.Data as PositionInformation;
                    // Binary records are always taken as metres, so the unit text is fixed here.
                    geoid = positionInformation._altitude;
                    unit = "m";
                    UpdateView();
                }
            }
        }

        public AltitudeUnitType UnitType
        {
            get { return unitType; }
            set
            {
                unitType = value;
                this.Invalidate();
            }
        }

        public AltitudeView()
        {
            InitializeComponent();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode;
            InitializeCoordinates(g);
            DrawDial(g);
            DrawShortPointer(g);
            DrawLongPointer(g);
            DrawAxes(g);
            DrawInfo(g);
        }

        protected virtual void DrawDial(Graphics g)
        {
            GraphicsState gState = g.Save();
            SolidBrush s = new SolidBrush(Color.White);
            Pen p = new Pen(Color.White, 10);
            // The font size is divided by the Graphics PageScale to counter the page scaling in
            // effect while drawing.
            Font font = new Font(this.Font.Name,this.Font.Height/g.PageScale, this.Font.Style);
            Rectangle r = new Rectangle(-50, -990, 90, 100);
            StringFormat f = new StringFormat();
            f.Alignment = StringAlignment.Center;
            int x1 = 0;
            int y1 = -900;
            int x2 = 0;
            int y2 = -700;
            // 50 ticks 7.2 degrees apart cover the full circle. Every fifth tick is long (-900 to
            // -700) and gets a label from 0 to 9; the others run from -800 to -700. The rotation
            // adds up from tick to tick, which is why g.Restore is needed at the end.
            for (int i = 0; i < 50; i++)
            {
                
                if (i % 5 == 0)
                {
                    y1 = -900;
                    g.DrawString((i / 5).ToString(), font, s, r, f);
                }
                else
                {
                    y1 = -800;
                }
                g.DrawLine(p, x1, y1, x2, y2);
                g.RotateTransform(deltaDegree);
            }
            s.Dispose();
            p.Dispose();
            font.Dispose();
            f.Dispose();
            g.Restore(gState);
        }

        protected virtual void DrawShortPointer(Graphics g)
        {
            GraphicsState gState = g.Save();
            float i = geoid;
            // One turn of the short pointer spans _maxHeight; with _maxHeight 1000, a height of
            // 250 gives 90 degrees.
            g.RotateTransform(360.0f * i / _maxHeight);
            Pen p = new Pen(Color.White, 20);
            g.DrawPolygon(p, new Point[4] { new Point(0, 0), new Point(100, 0), new Point(0, -600), new Point(-100, 0) });
            p.Dispose();
            g.Restore(gState);
        }
        protected virtual void DrawLongPointer(Graphics g)
        {
            GraphicsState gState = g.Save();
            float i = geoid;
            // The long pointer turns ten times faster, one turn per _maxHeight / 10 (integer
            // division). A height of 250 at _maxHeight 1000 gives 900 degrees, which shows as 180.
            g.RotateTransform(360.0f * i / (_maxHeight / 10));
            Pen p = new Pen(Color.White, 20);
            g.DrawPolygon(p, new Point[4] { new Point(0, 0), new Point(100, 0), new Point(0, -700), new Point(-100, 0) });
            p.Dispose();
            g.Restore(gState);
        }

        protected virtual void DrawAxes(Graphics g)
        {
            // A white disc of radius 110 covers the pointers' common pivot.
            Rectangle r = new Rectangle(-110, -110, 220, 220);
            GraphicsPath gp = new GraphicsPath();
            gp.AddEllipse(r);
            PathGradientBrush pgb = new PathGradientBrush(gp);
            pgb.CenterColor = Color.White;
            pgb.SurroundColors = new Color[] { Color.White };
            g.FillEllipse(pgb, r);
            pgb.Dispose();
            gp.Dispose();
        }

        protected virtual void DrawInfo(Graphics g)
        {
            SolidBrush s = new SolidBrush(Color.White);
            // One strip along the bottom of the dial is shared by both texts; only the horizontal
            // alignment changes between them.
            Rectangle r = new Rectangle(-1000, 800, 2000, 200);
            Font font = new Font(this.Font.Name, this.Font.Height / g.PageScale, this.Font.Style);
            StringFormat f = new StringFormat();
            f.Alignment = StringAlignment.Near;
            f.LineAlignment = StringAlignment.Far;
            string s1 = geoid.ToString() + unit;

            {   //左下角 画高度的值
                g.DrawString(s1, font, s, r, f);
            }
            f.Alignment = StringAlignment.Far;
            // The multiplier label reads X100 at the default scale and X1000 after UpdateView
            // switches to 10000.
            string s2 = String.Format("X{0}", _maxHeight / 10);

            {   //右下角 画倍数
                g.DrawString(s2, font, s, r, f);
            }
            s.Dispose();
            font.Dispose();
            f.Dispose();
        }
        protected override void UpdateView()
        {
            // The scale only grows: once a height of 1000 or more arrives, this code never sets
            // _maxHeight back to 1000. For example, 1500 then puts the short pointer at 54
            // degrees.
            if(geoid>=1000)
            {
                _maxHeight = 10000;
            }
            this.Invalidate();
        }
    }
}
