/*
 * Shows course over ground as a rotating compass rose over a background image. DataReceived takes
 * the course from NMEA RMC or VTG sentences or from binary position records, depending on
 * GlobalType.DataType. It then calls UpdateView, which repaints only while IsRunning() is true.
 * OnPaint turns the whole rose by the stored course when running, then draws four large and four
 * small needles. Clear puts the course back to zero and redraws.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using TelroVik.Utility.Parser.Binary;
using TelroVik.Utility.Parser.NMEA;
using TelroVik.Utility.Global;
using TelroVik.Utility.Play;
using System.Windows.Forms;


namespace TelroVik.UI.Controls
{
    public class CompassView : BaseView
    {
        private float courceOverGround=0f;

        private System.ComponentModel.IContainer components = null;

        protected override void DataReceived(object data)
        {
           
            PlaybackEventArgs e = data as PlaybackEventArgs;
           
            if(GlobalType.DataType == DataType.NMEA)
            {
                NMEAFormatterBase formatter = e.Data as NMEAFormatterBase;
                if (formatter == null)
                    return;
                if (formatter is RMCFormatter)
                {
                    // Any exception while reading the sentence is swallowed and leaves the
                    // previous course in place.
                    try
                    {
                        RMCFormatter rmc = formatter as RMCFormatter;
                        float angle = rmc.CourceOverGround;
                        
                        // NMEA values repaint only when the course changes; the binary branch
                        // below repaints on every record.
                        if (angle != courceOverGround)
                        {
                            courceOverGround = angle;
                            UpdateView();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (formatter is VTGFormatter)
                {
                    try
                    {
                        VTGFormatter vtg = formatter as VTGFormatter;
                        float angle = vtg.CourseOverGroundT;

                        if (angle != courceOverGround)
                        {
                            courceOverGround = angle;
                            UpdateView();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else if(GlobalType.DataType == DataType.Binary)
            {
                if(e.Data is PositionInformation)
                {
                    PositionInformation positionInformation = e.Data as PositionInformation;
                    courceOverGround = positionInformation._courseOverGround;
                    UpdateView();
                }
            }
            
        }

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
            // CompassView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImage = global::TelroVik.UI.Controls.Properties.Resources.Commpass;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("SimSun", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.Name = "CompassView";
            this.Size = new System.Drawing.Size(128, 128);
            this.ResumeLayout(false);

        }

        public CompassView()
        {
            InitializeComponent();
        }

        protected override void OnPaint(PaintEventArgs e)
        { 
            // Any painting error is swallowed, so a frame can be left partly drawn rather than
            // raising.
            try
            {
                Graphics g = e.Graphics;
                g.SmoothingMode = SmoothingMode;
                InitializeCoordinates(g);
                DrawDial(g);

                // When not running, the rose stays north-up whatever course is stored.
                if (IsRunning())
                    g.RotateTransform(courceOverGround);

                DrawLargePointers(g);
                DrawSmallPointers(g);


            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Left empty because the dial face is the BackgroundImage set in InitializeComponent;
        /// subclasses can draw one here.
        /// </summary>
        virtual protected void DrawDial(Graphics g)
        {
        }

        virtual protected void DrawLargePointers(Graphics g)
        {
            GraphicsState state = g.Save();
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Far;
            // The label box sits just beyond the needle tip, from -1000 to -900 along the needle's
            // axis, and is aligned to its bottom edge nearest the tip.
            Rectangle rect = new Rectangle(-50, -1000, 100, 100);
            Font font = new Font(this.Font.Name, this.Font.Height/g.PageScale, this.Font.Style);
            // Each pass draws one needle pointing up, then turns 90 degrees clockwise. The labels
            // therefore land in order N, E, S, W at the top, right, bottom and left of the
            // unrotated rose.
            for (int i = 0; i < 4; i++)
            {
                SolidBrush s = new SolidBrush(Color.White);
                string str = null;
                switch (i)
                {
                    case 0:
                        str = "N";
                        break;
                    case 1:
                        str = "E";
                        break;
                    case 2:
                        str = "S";
                        break;
                    case 3:
                        str = "W";
                        break;

                }
                g.DrawString(str, font, s, rect, format);
                // Each needle is two triangles, white left of its axis and black right of it, with
                // the black half then outlined in white.
                g.FillPolygon(s, new Point[3] { new Point(0, 0), new Point(0, -900), new Point(-150, -150) });
                SolidBrush s1 = new SolidBrush(Color.Black);
                g.FillPolygon(s1, new Point[3] { new Point(0, 0), new Point(150, -150), new Point(0, -900) });
                Pen p1 = new Pen(s);
                g.DrawPolygon(p1, new Point[3] { new Point(0, 0), new Point(150, -150), new Point(0, -900) });
                g.RotateTransform(90);
                
                p1.Dispose();
                s1.Dispose();
                s.Dispose();
            }
            font.Dispose();
            format.Dispose();
            g.Restore(state);
        }

        virtual protected  void DrawSmallPointers(Graphics g)
        {
            GraphicsState state = g.Save();
            // Starting at 45 degrees puts the four shorter needles, reaching 600, between the
            // large ones.
            g.RotateTransform(45);
            for(int i=0;i<4;i++)
            {
                SolidBrush s = new SolidBrush(Color.White);
                g.FillPolygon(s, new Point[3] { new Point(0, 0), new Point(0, -600), new Point(-150, -150) });

                SolidBrush s1 = new SolidBrush(Color.Black);
                g.FillPolygon(s1, new Point[3] { new Point(0, 0), new Point(150, -150), new Point(0, -600) });
                Pen p1 = new Pen(s);
                g.DrawPolygon(p1, new Point[3] { new Point(0, 0), new Point(150, -150), new Point(0, -600) });
                g.RotateTransform(90);
                p1.Dispose();
                s1.Dispose();
                s.Dispose();
            }
            g.Restore(state);
        }

        protected override void UpdateView()
        {
            if (IsRunning() == true)
            {
                this.Invalidate();
            }
        }

        public override void Clear()
        {
            // Invalidate is called directly because UpdateView only repaints while IsRunning() is
            // true; the inherited _start field is cleared along with the course.
            base.Clear();
            _start = false;
            courceOverGround = 0f;
            this.Invalidate();
        }
    }
}
