/*
 * Draws a polar sky plot of satellites as a Windows Forms control. A cached background bitmap
 * holds azimuth lines every 15 degrees and nine elevation rings. While IsRunning holds, each paint
 * draws the satellites over that bitmap from their latest azimuth and elevation, with earlier
 * positions drawn as a track. Data arrives through DataReceived as NMEA GSV and GSA messages or as
 * binary SatelliteInformation records, depending on GlobalType.DataType; both paths drop
 * satellites that are no longer reported and append one entry per satellite to satellitePoints
 * through AddPoint. Redraw and OnSizeChanged dispose the bitmap and recompute the radius, so the
 * next OnPaint rebuilds the background to match, and a left click hit-tests the latest positions
 * to show their values in a tooltip.
 */
namespace TelroVik.UI.Controls
{
    #region Using Directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Windows.Forms;

    using TelroVik.Utility.Global;
    using TelroVik.Utility.Play;
    using NMEA = TelroVik.Utility.Parser.NMEA;
    using TelroVik.Utility.Parser.Binary;

    #endregion

    /// <summary>
    /// Overrides DataReceived, UpdateView, Clear and OnPrintPage of BaseView and calls its
    /// IsRunning; all points computed here are in pixels of the rectangle being drawn, with the
    /// plot centered in it.
    /// </summary>
    public class SkyView : BaseView
    {
        #region Fields

        /// <summary>
        /// This field stores the nmea GSA formatter.
        /// </summary>
        NMEA.GSAFormatter gsaFormatter;

        /// <summary>
        /// This field stores the nmea GSV formatter.
        /// </summary>
        List<NMEA.GSVFormatter> gsvFormatter = new List<NMEA.GSVFormatter>();

        /// <summary>
        /// This field stores the positions of satellites.
        /// </summary>
        private Hashtable satellitePoints = new Hashtable();

        /// <summary>
        /// This field stores the latest binary satellite information.
        /// </summary>
        private SatelliteInformation satelliteInformation;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Radius in pixels of the outermost ring, which is elevation 0, while elevation 90 maps to
        /// the center; set by CalculateRadius and read by every drawing and coordinate method.
        /// </summary>
        protected int _outSideCircleRadius;

        /// <summary>
        /// Width of "W" and height of "j" in the control font, used as a cell for placing labels
        /// and as the label margin in CalculateRadius.
        /// </summary>
        protected SizeF _sizeChar;

        protected Bitmap _backgroundBmp;

        protected ToolTip _toolTip;

        /// <summary>
        /// Fifteen degrees in radians: the spacing of the azimuth lines in DrawAzLines and the
        /// slope used to shift the elevation labels in DrawElLines.
        /// </summary>
        protected double _deltaAngle = 0.2617993877991494; // (15.0 / 180.0 * Math.PI);

        private Color textColor = Color.White;
        private Color azLineColor = Color.LightGray;
        private Color elLineColor = Color.LightGray;
        private int lineWidth = 1;
        private Color navSatelliteColor = Color.GreenYellow;
        private Color notNavSatelliteColor1 = Color.LightBlue;
        private Color notNavSatelliteColor2 = Color.Red;
        private Color otherSatelliteColor = Color.Red;
        private int satelliteRadius = 10;
        private bool showAzValue = true;
        private bool showElValue = true;
        private bool showSatellite = true;
        private bool showTrack = true;
        #endregion

        #region AzElCNo Class
        /// <summary>
        /// One stored sample for a satellite: azimuth and elevation in degrees, the C/No value
        /// shown in the tooltip, and whether it counts as used, which picks the marker color in
        /// DrawSatellites.
        /// </summary>
        class AzElCNo
        {
            #region Fields
            public int az;
            public int el;
            public int cno;
            public bool inUsed;
            #endregion

            #region Public Methods
            public AzElCNo(int az, int el, int cno, bool inUsed)
            {
                this.az = az;
                this.el = el;
                this.cno = cno;
                this.inUsed = inUsed;
            }
            #endregion
        }
        #endregion

        #region Constructors

        #region Public Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="SkyView"/> class.
        /// </summary>
        public SkyView()
        {
            // InitializeComponent sets a size of 323 by 268, which raises OnSizeChanged before the
            // font has been measured, so the radius computed then has no label margin until
            // SkyView_Load recalculates it.
            this.InitializeComponent();
            AutoScaleMode = AutoScaleMode.Font;
            Margin = new Padding(2);
            // Together with the empty OnPaintBackground, each frame is composed in a buffer from
            // the cached bitmap plus the satellites before reaching the screen.
            DoubleBuffered = true;
            // SkyView_Load measures the font and creates _toolTip; ShowToolTip and OnLostFocus use
            // that tooltip, so they depend on Load having run first.
            this.Load += new EventHandler(this.SkyView_Load);
        }

        #endregion

        #endregion

        #region Properties

        public Color TextColor
        {
            get { return textColor; }
            set
            {
                textColor = value;
                Invalidate();
            }
        }

        public Color AzLineColor
        {
            get { return azLineColor; }
            set
            {
                azLineColor = value;
                Invalidate();
            }
        }

        public Color ElLineColor
        {
            get { return elLineColor; }
            set
            {
                elLineColor = value;
                Invalidate();
            }
        }

        public int LineWidth
        {
            get { return lineWidth; }
            set
            {
                lineWidth = value;
                Invalidate();
            }
        }

        /// <summary>
        /// This color and the two NotNavSatelliteColor values are read by DrawSatellites on each
        /// paint, so Invalidate is enough for a change to show.
        /// </summary>
        public Color NavSatelliteColor
        {
            get { return navSatelliteColor; }
            set
            {
                navSatelliteColor = value;
                Invalidate();
            }
        }

        public Color NotNavSatelliteColor1
        {
            get { return notNavSatelliteColor1; }
            set
            {
                notNavSatelliteColor1 = value;
                Invalidate();
            }
        }

        public Color NotNavSatelliteColor2
        {
            get { return notNavSatelliteColor2; }
            set
            {
                notNavSatelliteColor2 = value;
                Invalidate();
            }
        }

        public Color OtherSatelliteColor
        {
            get { return otherSatelliteColor; }
            set
            {
                otherSatelliteColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Serves both as the side of the square or circle marker and as the size of the hit box in
        /// GetSatelliteRect; half of it is subtracted so the marker is centered on the computed
        /// point.
        /// </summary>
        public int SatelliteRadius
        {
            get { return satelliteRadius; }
            set
            {
                satelliteRadius = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Azimuth labels are drawn into the cached background bitmap, so the setter calls Redraw
        /// to discard it; Invalidate alone would repaint the old labels.
        /// </summary>
        public bool ShowAzValue
        {
            get { return showAzValue; }
            set
            {
                showAzValue = value;
                Redraw();
            }
        }

        /// <summary>
        /// Elevation labels also live in the cached bitmap, so the bitmap has to be rebuilt for the
        /// change to appear.
        /// </summary>
        public bool ShowElValue
        {
            get { return showElValue; }
            set
            {
                showElValue = value;
                Redraw();
            }
        }

        public bool ShowSatellite
        {
            get { return showSatellite; }
            set
            {
                showSatellite = value;
                Redraw();
            }
        }

        public bool ShowTrack
        {
            get { return showTrack; }
            set
            {
                showTrack = value;
                Redraw();
            }
        }

        #endregion

        #region Methods

        #region Methode

        #region Public Methods

        /// <summary>
        /// Discards the cached background and repaints the control.
        /// </summary>
        public void Redraw()
        {
            // Disposing and nulling the bitmap makes the next OnPaint rebuild it through
            // CreateSkyMap with the current settings and size.
            if (_backgroundBmp != null)
            {
                _backgroundBmp.Dispose();
                _backgroundBmp = null;
            }
            // The radius is recomputed before Invalidate so the rebuilt background and the
            // satellite positions use the same value.
            this.CalculateRadius(this.Width, this.Height);
            Invalidate();
        }

        #endregion

        #region Non-Public Methods

        /// <summary>
        /// Converts degrees to radians.
        /// </summary>
        protected double ToRadians(double degree)
        {
            return degree * Math.PI / 180.0;
        }

        /// <summary>
        /// Recalculates the points of the satellites on the sky map.
        /// </summary>
        private void ReCalculatePoints()
        {
            if (ShowSatellite)
            {
                foreach (NMEA.GSVFormatter tempformatter in this.gsvFormatter)
                {
                    if (tempformatter != null)
                    {
                        for (int i = 0; i < tempformatter.id_E_A_SNR_Lenght; i++)
                        {
                            NMEA.id_El_Az_SNR satelliteInfo = tempformatter.Get_id_El_Az_SNR(i);
                            int sID = satelliteInfo.SatelliteIDNum;

                            List<AzElCNo> list = this.GetPointList(sID);
                            if (list.Count > 1)
                            {
                                for (int j = 0; j < list.Count; j++)
                                    this.AzEl2Point(list[j].az, list[j].el, new Rectangle(0, 0, this.Width, this.Height));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the cached background: CreateBackgroungBitmap fills a new bitmap with BackColor
        /// only when none exists, then the azimuth lines and elevation rings are drawn onto it with
        /// the current _outSideCircleRadius. Character size is measured first because both line
        /// methods place their labels by it.
        /// </summary>
        protected void CreateSkyMap(Rectangle rect)
        {
            this.CreateBackgroungBitmap(rect.Width, rect.Height);
            Graphics g = Graphics.FromImage(this._backgroundBmp);
            g.SmoothingMode = SmoothingMode;
            this.CalculateCharSize(g);
            this.DrawAzLines(g, rect);
            this.DrawElLines(g, rect);
            g.Dispose();
        }

        protected Font GetFont()
        {
            Font font = Font;
            return font;
        }

        protected void CalculateCharSize(Graphics g)
        {
            Font f = this.GetFont();
            // Measured only once: after the first successful call the size is kept even if Font
            // changes later.
            if (this._sizeChar.IsEmpty)
            {
                SizeF tempSize = g.MeasureString("W", f);
                this._sizeChar = g.MeasureString("j", f);
                this._sizeChar.Width = tempSize.Width;
            }
        }

        protected void CalculateRadius(int width, int height)
        {
            // The radius is half the smaller side less two character cells of margin for labels.
            // Example: 323 by 268 with a 12-pixel character height gives 268 / 2 - 24 = 110.
            // Before the font is measured the margin is zero.
            if (width > height)
                this._outSideCircleRadius = height / 2 - (int)this._sizeChar.Height * 2;
            else
                this._outSideCircleRadius = width / 2 - (int)this._sizeChar.Width * 2;
        }

        /// <summary>
        /// Leaves an existing bitmap as it is, so a new size only takes effect after the caller
        /// disposes and nulls it; if construction fails, for example for a size the Bitmap
        /// constructor rejects, the field stays null.
        /// </summary>
        protected virtual void CreateBackgroungBitmap(int width, int height)
        {
            try
            {
                if (this._backgroundBmp == null)
                {
                    this._backgroundBmp = new Bitmap(width, height);
                    Graphics g = Graphics.FromImage(this._backgroundBmp);
                    Rectangle rect = new Rectangle(0, 0, width, height);
                    g.FillRectangle(new SolidBrush(this.BackColor), rect);
                    g.Dispose();
                }
            }
            catch (Exception)
            {
                this._backgroundBmp = null;
            }
        }

        /// <summary>
        /// Draws twelve diameters, one every 15 degrees, with north up and east to the right: the
        /// vertical and horizontal axes with N, S, W and E, then five mirrored pairs of diagonals.
        /// Azimuth follows the compass, so the outer point at angle a sits at center x + sin(a) * R
        /// and center y - cos(a) * R.
        /// </summary>
        protected virtual void DrawAzLines(Graphics g, Rectangle rect)
        {
            int pos_x = rect.Left + rect.Width / 2;
            int pos_y = rect.Top + rect.Height / 2;
            Pen pen = new Pen(this.ForeColor, LineWidth);
            SolidBrush brush = new SolidBrush(this.ForeColor);
            Font font = this.GetFont();
            int x1 = pos_x, y1 = rect.Top + rect.Height / 2 - this._outSideCircleRadius;
            int x2 = pos_x, y2 = y1 + this._outSideCircleRadius * 2;
            g.DrawLine(pen, x1, y1, x2, y2);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            // The 60-pixel box is centered on the top end of the axis and sits one character
            // height above it; S goes directly below the bottom end.
            RectangleF rectText = new RectangleF(x1 - 30, y1 - this._sizeChar.Height, 60, this._sizeChar.Height);
            g.DrawString("N", font, brush, rectText, format);
            RectangleF rectTextS = new RectangleF(rectText.X, y2, 60, this._sizeChar.Height);
            g.DrawString("S", font, brush, rectTextS, format);

            x1 = rect.Left + rect.Width / 2 - this._outSideCircleRadius;
            y1 = pos_y;
            x2 = x1 + this._outSideCircleRadius * 2;
            y2 = pos_y;
            g.DrawLine(pen, x1, y1, x2, y2);
            // W takes one character cell left of the axis end and E one cell right of the other
            // end, both vertically centered on the line.
            RectangleF rectTextW = new RectangleF(x1 - this._sizeChar.Width,
                                              y1 - this._sizeChar.Height / 2,
                                              this._sizeChar.Width,
                                              this._sizeChar.Height);
            g.DrawString("W", font, brush, rectTextW);
            RectangleF rectTextE = new RectangleF(x2, rectTextW.Y, rectTextW.Width, rectTextW.Height);
            g.DrawString("E", font, brush, rectTextE);

            StringFormat sformat = new StringFormat();
            sformat.Alignment = StringAlignment.Far;

            for (int i = 0; i < 5; i++)
            {
                // The loop runs i from 0 to 4, covering 15 to 75 degrees. For i = 0 and R = 100,
                // dx = (int)(0.2588 * 100) = 25 and dy = (int)(0.9659 * 100) = 96.
                int dx = ((int)(Math.Sin(this._deltaAngle * (i + 1)) * this._outSideCircleRadius));
                int dy = ((int)(Math.Cos(this._deltaAngle * (i + 1)) * this._outSideCircleRadius));
                x1 = pos_x + dx;
                // This simplifies to center y minus dy, so (x1, y1) is the outer point at azimuth
                // (i + 1) * 15 and (x2, y2) is its opposite across the center.
                y1 = rect.Top + rect.Height / 2 - this._outSideCircleRadius + (this._outSideCircleRadius - dy);
                x2 = pos_x - dx;
                y2 = y1 + dy * 2;
                g.DrawLine(pen, x1, y1, x2, y2);

                if (ShowAzValue)
                {
                    // Labels the upper end with (i + 1) * 15 and the lower end with that plus 180,
                    // for example 15 and 195; the lower label is right-aligned in a box that ends
                    // at x2.
                    string s = ((i + 1) * 15).ToString();
                    RectangleF rectText1 = new RectangleF(x1,
                                                     y1 - this._sizeChar.Height,
                                                     this._sizeChar.Width * s.Length,
                                                     this._sizeChar.Height);
                    g.DrawString(s, font, brush, rectText1);

                    string s2 = ((i + 1) * 15 + 180).ToString();
                    RectangleF rectText2 = new RectangleF(x2 - s2.Length * this._sizeChar.Width,
                                                          y2,
                                                          s2.Length * this._sizeChar.Width,
                                                          this._sizeChar.Height);
                    g.DrawString(s2, font, brush, rectText2, sformat);
                }

                // The mirrored line runs from upper left to lower right, through azimuths 360 - (i
                // + 1) * 15 and 180 - (i + 1) * 15.
                x1 = pos_x - dx;
                x2 = pos_x + dx;
                g.DrawLine(pen, x1, y1, x2, y2);

                if (ShowAzValue)
                {
                    // (5 - i) * 15 + 270 equals 360 - (i + 1) * 15, e.g. 345 for i = 0, and (5 -
                    // i) * 15 + 90 gives the opposite end, 165.
                    string s = ((5 - i) * 15 + 270).ToString();
                    RectangleF rectText1 = new RectangleF(x1 - s.Length * this._sizeChar.Width,
                                                     y1 - this._sizeChar.Height,
                                                     this._sizeChar.Width * s.Length,
                                                     this._sizeChar.Height);
                    g.DrawString(s, font, brush, rectText1, sformat);

                    string s2 = ((5 - i) * 15 + 90).ToString();
                    RectangleF rectText2 = new RectangleF(x2,
                                                          y2,
                                                          s2.Length * this._sizeChar.Width,
                                                          this._sizeChar.Height);
                    g.DrawString(s2, font, brush, rectText2);
                }
            }
        }

        /// <summary>
        /// Nine circles step inward by R / 9 pixels, integer-divided, so circle i has radius R - i
        /// * step and the label i * 10. Example: R = 110 gives a step of 12 and radii 110, 98, down
        /// to 14, labelled 0 to 80; no ring is drawn for 90.
        /// </summary>
        protected virtual void DrawElLines(Graphics g, Rectangle rect)
        {
            Pen pen = new Pen(this.ForeColor, LineWidth);
            int tempWidth = this._outSideCircleRadius / 9;
            int pos_x = rect.Left + rect.Width / 2 - this._outSideCircleRadius;
            int pos_y = rect.Top + rect.Height / 2 - this._outSideCircleRadius;
            int width = this._outSideCircleRadius * 2;
            Font font = this.GetFont();
            SolidBrush brush = new SolidBrush(this.ForeColor);
            int centerX = rect.Left + rect.Width / 2;
            int centerY = rect.Top + rect.Height / 2;
            for (int i = 0; i < 9; i++)
            {
                // pos_x, pos_y and width are the bounding box of the current circle; after
                // drawing, the box shrinks by one step on each side for the next circle.
                g.DrawEllipse(pen, pos_x, pos_y, width, width);
                pos_x += tempWidth;
                pos_y += tempWidth;
                width -= tempWidth * 2;
                if (ShowElValue)
                {
                    string s = (i * 10).ToString();
                    SizeF sizeF = g.MeasureString(s, font);
                    Point pt = new Point();
                    // The label sits just above the top of circle i, shifted right of the vertical
                    // axis by half of tan(15 degrees) times that circle's radius, then centered on
                    // that spot. Example: radius 110 gives an offset of about 0.268 * 110 / 2 =
                    // 14.7 pixels before half the text width is subtracted.
                    pt.X = centerX + (int)((Math.Tan(this._deltaAngle) * (this._outSideCircleRadius - i * tempWidth) / 2) - sizeF.Width / 2);
                    pt.Y = centerY - (this._outSideCircleRadius - i * tempWidth) - (int)sizeF.Height;
                    g.DrawString(s, font, brush, pt.X, pt.Y);
                }
            }
        }

        /// <summary>
        /// Maps azimuth and elevation in degrees to a pixel: the distance from the center is R *
        /// (90 - el) / 90, truncated, so el 90 is the center and el 0 the outer ring. Sine and
        /// cosine are taken as absolute values and the quadrant sets the signs. Example: R = 100,
        /// az = 135, el = 45 gives distance 50 and offsets of 35.36 each, and the branch for 90
        /// &lt; az &lt;= 180 places the point right of and below the center.
        /// </summary>
        private Point AzEl2PointF(int az, int el, Rectangle rect)
        {
            int ht = (int)((float)this._outSideCircleRadius * ((float)90 - el) / 90);
            float x = (float)ht * ((float)Math.Abs(Math.Sin(ToRadians((float)az))));
            float y = (float)ht * ((float)Math.Abs(Math.Cos(ToRadians((float)az))));
            float centerX = rect.Left + rect.Width / 2f;
            float centerY = rect.Top + rect.Height / 2f;
            if (az >= 0 && az <= 90)
            {
                x = centerX + x;
                y = centerY - y;
            }
            else if (az > 90 && az <= 180)
            {
                x = centerX + x;
                y = centerY + y;
            }
            else if (az > 180 && az <= 270)
            {
                x = centerX - x;
                y = centerY + y;
            }
            else
            {
                x = centerX - x;
                y = centerY - y;
            }

            // Coordinates are truncated to whole pixels, so the returned point may sit up to one
            // pixel left of or above the exact position.
            return new Point((int)x, (int)y);
        }

        private Point AzEl2Point(int az, int el, Rectangle rect)
        {
            Point pt = AzEl2PointF(az, el, rect);
            return new Point(pt.X, pt.Y);
        }

        /// <summary>
        /// Draws each satellite from the last entry of its list, and only when the list holds at
        /// least two entries; its track, marker and id label all share one brush color.
        /// </summary>
        protected virtual void DrawSatellites(Graphics g, Rectangle rect)
        {
            SolidBrush brush = new SolidBrush(this.NavSatelliteColor);
            SolidBrush uBrush = new SolidBrush(this.NotNavSatelliteColor1);
            SolidBrush nBrush = new SolidBrush(this.NotNavSatelliteColor2);
            Font font = this.GetFont();
            if (this.ShowSatellite)
            {
                ICollection sdk = satellitePoints.Keys;
                foreach (int sID in sdk)
                {
                    List<AzElCNo> pt = this.satellitePoints[sID] as List<AzElCNo>;
                    if (pt != null && pt.Count > 1)
                    {
                        AzElCNo s = pt[pt.Count - 1];
                        int az = s.az;
                        int el = s.el;
                        int cno = s.cno;
                        Point ptSign = this.AzEl2PointF(az, el, rect);
                        // Moves the top left corner by half the marker size so the marker is
                        // centered on the satellite position.
                        ptSign.X -= this.SatelliteRadius / 2;
                        ptSign.Y -= this.SatelliteRadius / 2;
                        bool used = s.inUsed;

                        // Used with cno above 0 takes NavSatelliteColor; used with cno 0, or
                        // unused with cno above 0, takes NotNavSatelliteColor1; unused with cno 0
                        // takes NotNavSatelliteColor2.
                        SolidBrush sBrush = brush;
                        if (!used)
                        {
                            if (cno > 0)
                                sBrush = uBrush;
                            else
                                sBrush = nBrush;
                        }
                        else
                        {
                            if (cno > 0)
                                sBrush = brush;
                            else
                                sBrush = uBrush;
                        }

                        Rectangle r = Rectangle.Empty;

                        // Ids above 32 are drawn as filled squares and all others as filled
                        // circles of the same size.
                        if (sID > 32)
                        {
                            r = new Rectangle(ptSign.X, ptSign.Y, SatelliteRadius, SatelliteRadius);
                            g.FillRectangle(sBrush, r);
                        }
                        else
                        {
                            r = new Rectangle(ptSign.X, ptSign.Y, SatelliteRadius, SatelliteRadius);
                            g.FillEllipse(sBrush, r);
                        }
                        
                        // The track joins the stored positions in arrival order, so it ends at the
                        // current marker.
                        if (this.ShowTrack)
                        {
                            List<AzElCNo> list = this.GetPointList(sID);
                            Pen linePen = new Pen(sBrush.Color);
                            if (list != null && list.Count > 1)
                            {
                                List<Point> pList = new List<Point>();
                                for (int i = 0; i < list.Count; i++)
                                {
                                    // Leading points at az 0 and el 0, as AddPoint stores
                                    // negative angles, are skipped; from the first point with an
                                    // angle above zero on, every point is added.
                                    if (pList.Count > 0 || list[i].az > 0 || list[i].el > 0)
                                    {
                                        pList.Add(this.AzEl2Point(list[i].az, list[i].el, rect));
                                    }
                                }
                                if (pList.Count > 1)
                                {
                                    g.DrawLines(linePen, pList.ToArray());
                                }
                            }
                        }

                        string text = Convert.ToString(sID);
                        // The id is written in the marker color, starting at the marker's top
                        // right corner.
                        Point ptString = new Point(r.X + r.Width, r.Y);
                        g.DrawString(text, font, sBrush,
                                     ptString.X,
                                     ptString.Y);
                    }
                }
            }
        }

        /// <summary>
        /// Hit box for a satellite in control coordinates, built like the marker in DrawSatellites
        /// when painting the whole client area.
        /// </summary>
        private RectangleF GetSatelliteRect(int az, int el)
        {
            Point ptSign = this.AzEl2PointF(az, el, new Rectangle(0, 0, this.Width, this.Height));
            ptSign.X -= this.SatelliteRadius / 2;
            ptSign.Y -= this.SatelliteRadius / 2;
            return new RectangleF(ptSign.X, ptSign.Y, SatelliteRadius, SatelliteRadius);
        }

        /// <summary>
        /// Shows a tooltip for the first satellite whose marker box contains pt, with edges counted
        /// as inside, and otherwise hides it. In NMEA mode the last entry of each stored list is
        /// tested; in binary mode the entries of the latest SatelliteInformation are tested
        /// directly, using FRN as the id.
        /// </summary>
        private void ShowToolTip(Point pt)
        {
            bool shown = false;
            _toolTip.RemoveAll();

            if (ShowSatellite)
            {
                if (GlobalType.DataType == DataType.NMEA)
                {
                    ICollection sddk = satellitePoints.Keys;
                    foreach (int sID in sddk)
                    {
                        List<AzElCNo> lt = this.satellitePoints[sID] as List<AzElCNo>;
                        if (lt != null && lt.Count > 0)
                        {
                            AzElCNo temp = lt[lt.Count - 1];
                            int az = temp.az;
                            int el = temp.el;
                            int cno = temp.cno;
                            RectangleF sRect = this.GetSatelliteRect(az, el);
                            if (pt.X >= sRect.Left && pt.X <= sRect.Right && pt.Y >= sRect.Top && pt.Y <= sRect.Bottom)
                            {
                                string text = "SV id: ";
                                text += sID.ToString();
                                text += "\n";
                                text += "Azimuth: ";
                                text += az.ToString();
                                text += "\n";
                                text += "Elevation: ";
                                text += el.ToString();
                                text += "\n";
                                text += "C/No: ";
                                if (cno >= 0)
                                    text += cno.ToString();
                                _toolTip.Active = true;
                                _toolTip.Show(text, this, pt.X, pt.Y);
                                shown = true;
                                // Stops at the first hit in Hashtable key order, so where markers
                                // overlap only one satellite is shown.
                                break;
                            }
                        }
                    }
                } 
                else if (GlobalType.DataType == DataType.Binary)
                {
                    if (satelliteInformation == null)
                        return;
                    foreach(SatelliteInformationDetail detail in satelliteInformation.svInfoDetailArray)
                    {
                        RectangleF sRect = this.GetSatelliteRect(detail.Azimuth, detail.Elevation);
                        if (pt.X >= sRect.Left && pt.X <= sRect.Right && pt.Y >= sRect.Top && pt.Y <= sRect.Bottom)
                        {
                            string text = "SV id: ";
                            text += detail.FRN.ToString();
                            text += "\n";
                            text += "Azimuth: ";
                            text += detail.Azimuth.ToString();
                            text += "\n";
                            text += "Elevation: ";
                            text += detail.Elevation.ToString();
                            text += "\n";
                            text += "SNR: ";
                            if (detail.CNO >= 0)
                                text += detail.CNO.ToString();
                            _toolTip.Active = true;
                            _toolTip.Show(text, this, pt.X, pt.Y);
                            shown = true;
                            // Stops at the first hit in array order.
                            break;
                        }
                    }
                }
            }
            if (!shown)
            {
                _toolTip.Active = false;
                _toolTip.Hide(this);
            }
        }

        /// <summary>
        /// Only a left click hit-tests; other buttons just reach the base handler.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (e.Button != MouseButtons.Left)
                return;

            this.ShowToolTip(new Point(e.X, e.Y));
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            _toolTip.Hide(this);
            _toolTip.Active = false;
        }

        /// <summary>
        /// Called after data updates; repainting only while IsRunning holds matches OnPaint, which
        /// draws satellites only then.
        /// </summary>
        protected override void UpdateView()
        {
            if (this.IsRunning())
            {
                Invalidate();
            }
        }

        #region Public
        /// <summary>
        /// Clears this instance.
        /// </summary>
        public override void Clear()
        {
            // Drops buffered GSV parts, all tracks and the last binary record; the background
            // bitmap stays, since it holds no satellite data.
            gsvFormatter.Clear();
            satellitePoints.Clear();
            this.satelliteInformation = null;
            Invalidate();
        }
        #endregion

        #region Event Handler
        private void SkyView_Load(object sender, EventArgs e)
        {
            // Measures the font and then the radius with it, replacing the radius computed without
            // label margin during construction.
            Graphics g = this.CreateGraphics();
            this.CalculateCharSize(g);
            this.CalculateRadius(this.Width, this.Height);
            g.Dispose();

            _toolTip = new ToolTip();
            _toolTip.SetToolTip(this, null);
            _toolTip.Active = false;
            // ShowAlways lets the tooltip appear even when the containing form is not active.
            _toolTip.ShowAlways = true;
            _toolTip.IsBalloon = false;
            _toolTip.ReshowDelay = 20;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = this.SmoothingMode;
            Rectangle rect = new Rectangle(0, 0, Width, Height);

            // A control without width or height has nothing to draw. This check also avoids
            // creating a bitmap of zero width or height, which fails.
            if (rect.Width == 0 || rect.Height == 0)
                return;

            // The bitmap is null after construction, Redraw or a size change, and is rebuilt here
            // at the current size.
            if (this._backgroundBmp == null)
            {
                this.CreateSkyMap(rect);
            }
            // Draw the backgroud of the skyview control.
            g.DrawImage(this._backgroundBmp, rect, 
                        new Rectangle(0, 0, this.Width, this.Height), 
                        GraphicsUnit.Pixel);
           

            // Satellites are drawn over the background only while IsRunning holds; otherwise only
            // the empty plot appears.
            if (this.IsRunning())
            {
                this.DrawSatellites(g, rect);
            }
        }

        /// <summary>
        /// Left empty because OnPaint covers the whole client area with the background bitmap.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // do nothing
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // The old bitmap has the old size, so it is disposed and the next paint rebuilds it at
            // the new size.
            if (this._backgroundBmp != null)
            {
                this._backgroundBmp.Dispose();
                this._backgroundBmp = null;
            }
            // The radius is updated before the base handler runs and before the repaint, so
            // drawing uses the new size.
            this.CalculateRadius(this.Width, this.Height);
            base.OnSizeChanged(e);
            Invalidate();
        }

        /// <summary>
        /// Prints the whole plot into the page margins, drawing the satellites whether or not
        /// IsRunning holds. The screen radius is saved, replaced by one computed for the page
        /// rectangle and restored at the end, so on-screen drawing is unaffected.
        /// </summary>
        protected override void OnPrintPage(object sender, PrintPageEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode;
            Rectangle rect = e.MarginBounds;

            g.FillRectangle(new SolidBrush(BackColor), rect);

            int temp = this._outSideCircleRadius;
            this.CalculateRadius(rect.Width, rect.Height);

            // Once the character size is known this does not remeasure, so the screen font size is
            // kept for page labels.
            this.CalculateCharSize(g);
            this.DrawAzLines(g, rect);
            this.DrawElLines(g, rect);
            this.DrawSatellites(g, rect);

            this._outSideCircleRadius = temp;
        }

        #endregion

        #region protected override
        /// <summary>
        /// Releases the resources used by the control.
        /// </summary>
        /// <param name="disposing">True to release managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes the component.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SkyView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.BackColor = System.Drawing.Color.White;
            this.Name = "SkyView";
            this.Size = new System.Drawing.Size(323, 268);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Routes playback data by GlobalType.DataType. NMEA GSV parts are buffered until the part
        /// whose order equals the total arrives, and then that whole set updates what is shown. A
        /// stored GSA message marks the ids it lists as used while a set is applied and is dropped
        /// afterwards, so it only affects the next completed set. A binary SatelliteInformation
        /// record updates what is shown at once.
        /// </summary>
        protected override void DataReceived(object data)
        {
            base.DataReceived(data);

            PlaybackEventArgs args = data as PlaybackEventArgs;

            if (GlobalType.DataType == DataType.NMEA)
            {
                NMEA.NMEAFormatterBase nmeaData = args.Data as NMEA.NMEAFormatterBase;
                if (nmeaData == null)
                    return;

                if (nmeaData is NMEA.GSVFormatter)
                {
                    try
                    {
                        NMEA.GSVFormatter gsvData = (NMEA.GSVFormatter)nmeaData;
                        gsvFormatter.Add(gsvData);
                        // Example: a set of three parts completes when part 3 arrives; if part 1
                        // was missed, the buffer holds two parts, the count check below fails and
                        // everything, including all tracks, is cleared.
                        if (gsvData.TotalNumOfMessage == gsvData.OrderOfmessage)
                        {
                            if (this.gsvFormatter.Count != gsvData.TotalNumOfMessage)
                            {
                                this.gsvFormatter.Clear();
                                this.gsaFormatter = null;
                                this.Clear();
                                return;
                            }
                            // Keys are copied into a list first because removing entries from a
                            // Hashtable while enumerating its key collection throws.
                            ICollection sDict = satellitePoints.Keys;

                            List<int> removeList = new List<int>();
                            foreach (int sID in sDict)
                            {
                                removeList.Add(sID);

                                // Once more than 43200 ids are listed, the first 50 are dropped
                                // and are then not checked for removal.
                                if (removeList.Count > 43200)
                                    removeList.RemoveRange(0, 50);
                            }

                            // Satellites absent from the completed set lose their whole track.
                            foreach (int i in removeList)
                            {
                                if (!FindSatelliteID(i))
                                    RemoveFromPointList(i);
                            }

                            removeList.Clear();

                            foreach (NMEA.GSVFormatter formatter in this.gsvFormatter)
                            {
                                int index = 0;
                                for (int i = 0; i < formatter.id_E_A_SNR_Lenght; i++)
                                {
                                    NMEA.id_El_Az_SNR satelliteInfo = formatter.Get_id_El_Az_SNR(i);
                                    int sID = satelliteInfo.SatelliteIDNum;
                                    int az = satelliteInfo.AzimuthDegree;
                                    int el = satelliteInfo.ElivationDegree;
                                    int snr = satelliteInfo.SNR;
                                    // Every satellite in the set gets one new entry; AddPoint may
                                    // still mark it used from the stored GSA message.
                                    AddPoint(sID, az, el, snr, false);

                                    // Ids of 200 or more that appear among the first 12 entries of
                                    // CNoSignalView.NotGPSSA get a second entry marked used, so
                                    // their last entry counts as used. The scan ends at the first
                                    // null or empty entry.
                                    if (sID >= 200)
                                    {
                                        index = 0;
                                        while (index < 12 && CNoSignalView.NotGPSSA[index] != null && CNoSignalView.NotGPSSA[index].Length > 0)
                                        {
                                            if (sID == Convert.ToInt32(CNoSignalView.NotGPSSA[index]))
                                            {
                                                AddPoint(sID, az, el, snr, true);
                                                break;
                                            }
                                            ++index;
                                        }
                                    }
                                }
                            }
                            // Clearing the buffer starts the next set, and dropping the GSA means
                            // a new GSA must arrive before ids of the next set are marked used.
                            this.gsvFormatter.Clear();
                            this.gsaFormatter = null;
                        }

                        // Runs after every GSV part, including incomplete sets.
                        this.UpdateView();
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (nmeaData is NMEA.GSAFormatter)
                {
                    string[] fields = nmeaData.Fields();
                    // Only GSA messages whose field at index 2 is 3 and whose field at index 3 is
                    // a number below 200 are kept; any other GSA leaves the previous one in place.
                    if(Convert.ToInt32(fields[2]) == 3 && fields[3].Length > 0 && Convert.ToInt32(fields[3]) < 200)
                    {
                        gsaFormatter = nmeaData as NMEA.GSAFormatter;
                    }
                }
            }
            else if (GlobalType.DataType == DataType.Binary)
            {
                // Each binary record is complete, so stale ids are removed and new entries are
                // added at once, with used set when UsedInPosition is above zero.
                if(args.Data is SatelliteInformation)
                {
                    satelliteInformation = args.Data as SatelliteInformation;

                    ICollection sDict = satellitePoints.Keys;

                    List<int> removeList = new List<int>();
                    foreach (int sID in sDict)
                    {
                        removeList.Add(sID);

                        if (removeList.Count > 43200)
                            removeList.RemoveRange(0, 50);
                    }

                    foreach (int i in removeList)
                    {
                        bool found = false;
                        // Only the first numberOfSV entries of svInfoDetailArray are searched, and
                        // null entries are skipped.
                        for(int svno = 0; svno < satelliteInformation.numberOfSV; svno++)
                        {
                            SatelliteInformationDetail detail = satelliteInformation.svInfoDetailArray[svno];
                            if(detail != null)
                            {
                                int sID = detail.FRN;
                                if(sID == i)
                                {
                                    found = true;
                                    break;
                                }
                            }
                        }
                        if (found == false)
                            RemoveFromPointList(i);
                    }

                    removeList.Clear();

                    for (int svno = 0; svno < satelliteInformation.numberOfSV; svno++)
                    {
                        SatelliteInformationDetail detail = satelliteInformation.svInfoDetailArray[svno];
                        if (detail != null)
                        {
                            int sID = detail.FRN;
                            int az = detail.Azimuth;
                            int el = detail.Elevation;
                            int cno = detail.CNO;
                            bool used = false;
                            if (detail.UsedInPosition > 0)
                                used = true;
                            AddPoint(sID, az, el, cno, used);
                        }
                    }
                    this.UpdateView();
                }
            }
        }

        /// <summary>
        /// Linear search for an id across all buffered GSV parts; DataReceived uses it to decide
        /// which stored satellites are still reported.
        /// </summary>
        bool FindSatelliteID(int sID)
        {
            foreach (NMEA.GSVFormatter tempformatter in this.gsvFormatter)
            {
                if (tempformatter != null)
                {
                    for (int i = 0; i < tempformatter.id_E_A_SNR_Lenght; i++)
                    {
                        NMEA.id_El_Az_SNR satelliteInfo = tempformatter.Get_id_El_Az_SNR(i);
                        int id = satelliteInfo.SatelliteIDNum;
                        if (id == sID)
                            return true;
                    }
                }
            }
            return false;
        }

        void RemoveFromPointList(int sID)
        {
            satellitePoints.Remove(sID);
        }

        void ClearPointList()
        {
            satellitePoints.Clear();
        }

        /// <summary>
        /// Appends one sample for sID. Ids of zero or below are ignored. A negative azimuth or
        /// elevation sets both to 0, and a negative cno becomes 0.
        /// </summary>
        void AddPoint(int sID, int az, int el, int cno, bool used)
        {
            if (sID <= 0)
                return;
            if (az < 0 || el < 0)
            {
                az = 0;
                el = 0;
            }
            if (cno < 0)
                cno = 0;
            bool tempUsed = used;

            
            // In NMEA mode a stored GSA message that lists the id forces used to true, whatever
            // the caller passed.
            if (GlobalType.DataType == DataType.NMEA && gsaFormatter != null)
            {
                for (int index = 0; index < this.gsaFormatter.SatelliteIDCount; index++)
                {
                    if (sID == this.gsaFormatter.GetSatelliteID(index))
                    {
                        tempUsed = true;
                        break;
                    }
                }
            }

            // The list grows by one entry on each call; it shrinks only when the id is removed or
            // the view is cleared.
            if (satellitePoints.ContainsKey(sID))
            {
                List<AzElCNo> list = satellitePoints[sID] as List<AzElCNo>;
                if (list != null)
                {
                    list.Add(new AzElCNo(az, el, cno, tempUsed));
                }
                else
                {
                    List<AzElCNo> tempList = new List<AzElCNo>();
                    tempList.Add(new AzElCNo(az, el, cno, tempUsed));
                    satellitePoints.Add(sID, tempList);
                }
            }
            else
            {
                List<AzElCNo> tempList = new List<AzElCNo>();
                tempList.Add(new AzElCNo(az, el, cno, tempUsed));
                satellitePoints.Add(sID, tempList);
            }
        }

        List<AzElCNo> GetPointList(int sID)
        {
            // The Hashtable indexer returns null for a missing key, so an unknown id yields null
            // instead of throwing.
            return this.satellitePoints[sID] as List<AzElCNo>;
        }
        #endregion
        #endregion
        #endregion

        #endregion
    }
}
