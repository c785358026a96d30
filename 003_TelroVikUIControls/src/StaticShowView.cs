/*
 * Plots received positions as crosshairs on three dashed range rings centred on an origin.
 * DataReceived takes GGA sentences in NMEA mode or PositionInformation records in binary mode. It
 * turns their latitude and longitude into "D?M.F\"H" strings, parses them to decimal degrees,
 * projects them with LL2XY and appends them to _positionList. Drawing goes into a cached bitmap:
 * InitBackgroundBitmap redraws the rings and every point, UpdateView adds only the last two
 * points, and OnPaint copies the bitmap to the screen. The origin is either the first point or one
 * set through OriginLat, OriginLon or OriginLatLon, and those setters and the radius setters call
 * Redraw to rebuild the bitmap. Printing draws the rings and points straight onto the page's
 * margin bounds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using System.Diagnostics;

using TelroVik.Utility.Arithmetic;
using TelroVik.Utility.Global;
using TelroVik.Utility.Play;
using TelroVik.Utility.Parser.NMEA;

namespace TelroVik.UI.Controls
{
    public class StaticShowView : BaseView
    {
        /// <summary>
        /// A fixed culture makes "." the decimal separator when GetLatLong parses minutes, whatever
        /// the current culture is.
        /// </summary>
        static System.Globalization.CultureInfo enUSCultureInfo = new System.Globalization.CultureInfo("en-US");

        //Bitmap for background drawing
        private Bitmap backgroundBmp;
        /// <summary>
        /// Draws into backgroundBmp. The two are created and disposed together, and a null bitmap
        /// means it is rebuilt on the next paint or update.
        /// </summary>
        private Graphics backgroundGraphics;

        /// <summary>
        /// Set once, from the first accepted point. Clear only resets its X and Y to -1 and keeps
        /// the object, so a later point never replaces it.
        /// </summary>
        private LATLONGAndRealLength _firstLatLongPoint;
        private double metersEachLat = 111133;
        private double metersEachLon = 111319;

        /// <summary>
        /// Projected points, drawn in list order with the last one also marked in red.
        /// </summary>
        private List<LATLONGAndRealLength> _positionList = new List<LATLONGAndRealLength>();
        /// <summary>
        /// Ring radii. The large value is both the outer ring's label and the plot scale, and the
        /// medium and small values only size and label their rings.
        /// </summary>
        private float _largeRadius = 100;
        private float _mediumRadius = 60;
        private float _smallRadius = 30;

        /// <summary>
        /// Backing value of OriginX; _originLongitude below backs OriginY.
        /// </summary>
        private double _originLatitude = 0;
        private double _originLongitude = 0;
        private LATLONGAndRealLength _originLatLon;
        private bool _firstPointAsOrigin = true;

        public StaticShowView()
        {
            InitializeComponent();

            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// Skips zero-sized client areas, since a zero-sized Bitmap cannot be created, and in that
        /// case keeps any existing bitmap.
        /// </summary>
        void InitBackgroundBitmap()
        {
            // Sanity checks: Don't allow a zero sized bitmap
            if (ClientRectangle.Width != 0 && ClientRectangle.Height != 0)
            {
                //dispose old Bitmaps
                if (backgroundBmp != null)
                {
                    // The Graphics is released before the bitmap it draws on.
                    backgroundGraphics.Dispose();
                    backgroundGraphics = null;
                    backgroundBmp.Dispose();
                    backgroundBmp = null;
                }

                //Initialize new Bitmap with new dimension
                backgroundBmp = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);
                backgroundGraphics = System.Drawing.Graphics.FromImage(backgroundBmp);
                backgroundGraphics.Clear(BackColor);

                // Rings first, so the points are drawn over them.
                DrawRadius(backgroundGraphics, ClientRectangle);
                DrawPoints(backgroundGraphics, ClientRectangle);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (e == null)  return;

            DateTime dt = DateTime.Now;
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.HighSpeed;

            //Initialize when first time run
            if (backgroundBmp == null) InitBackgroundBitmap();

            //Copy Background Image
            g.DrawImage(backgroundBmp,
                ClientRectangle,
                0,
                0,
                backgroundBmp.Width,
                backgroundBmp.Height,
                GraphicsUnit.Pixel);

            // Traces how long the copy took.
            Trace.WriteLine(string.Format("OnPaint: {0}", DateTime.Now - dt));
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // we need to redraw everything now, so the following code should be called
            // reinit the background bitmap
            InitBackgroundBitmap();

            Invalidate();
        }

        int GetLargeRadius(Rectangle rect)
        {
            // Example: a 400x300 area gives 300 * 0.9 = 270, and halving that gives a radius of
            // 135 px.
            int fillRadius = (int)(Math.Min(rect.Width, rect.Height) * 0.9f) / 2;
            return fillRadius;
        }

        protected virtual void DrawRadius(Graphics g, Rectangle rect)
        {
            int diameter = GetLargeRadius(rect) * 2;
            // Inner diameters scale by their share of the large radius. With a 270 px diameter and
            // radii 100/60/30, they come out at 162 and 81 px.
            int mediumDiam = (int)(diameter / (float)_largeRadius * _mediumRadius);
            int smallDiam = (int)(diameter / (float)_largeRadius * _smallRadius);

            Rectangle bigRect = new Rectangle(rect.Left + (rect.Width - diameter) / 2, rect.Top + (rect.Height - diameter) / 2, diameter, diameter);
            Rectangle mediumRect = new Rectangle(rect.Left + (rect.Width - mediumDiam) / 2, rect.Top + (rect.Height - mediumDiam) / 2, mediumDiam, mediumDiam);
            Rectangle smallRect = new Rectangle(rect.Left + (rect.Width - smallDiam) / 2, rect.Top + (rect.Height - smallDiam) / 2, smallDiam, smallDiam);

            // Inverting the background colour keeps the rings visible; a white background gives
            // black rings.
            Pen axisPen = new Pen(Color.FromArgb(255, 255 - BackColor.R, 255 - BackColor.G, 255 - BackColor.B));
            axisPen.DashStyle = DashStyle.Dash;

            g.DrawEllipse(axisPen, bigRect);
            g.DrawEllipse(axisPen, mediumRect);
            g.DrawEllipse(axisPen, smallRect);

            g.DrawLine(axisPen, bigRect.Left, bigRect.Top + bigRect.Height / 2, bigRect.Right, bigRect.Top + bigRect.Height / 2);
            g.DrawLine(axisPen, bigRect.Left + bigRect.Width / 2, bigRect.Top, bigRect.Left + bigRect.Width / 2, bigRect.Bottom);

            //Draw Radius values at the right edge of each circle
            SolidBrush drawBrush = (SolidBrush)axisPen.Brush;
            g.DrawString(_largeRadius.ToString() + "m", Font, drawBrush, new PointF(bigRect.Right, bigRect.Top + bigRect.Height / 2));
            g.DrawString(_mediumRadius.ToString() + "m", Font, drawBrush, new PointF(mediumRect.Right, mediumRect.Top + mediumRect.Height / 2));
            g.DrawString(_smallRadius.ToString() + "m", Font, drawBrush, new PointF(smallRect.Right, smallRect.Top + smallRect.Height / 2));
        }

        /// <summary>
        /// Needs at least two points. The scale puts a point whose offset from the origin equals
        /// _largeRadius on the outer ring.
        /// </summary>
        protected virtual void DrawPoints(Graphics g, Rectangle rect)
        {
            if (g == null)
                return;

            if (_positionList.Count <= 1)
                return;

            GraphicsState state = g.Save();
            // Moves the drawing origin to the center of rect, as DrawRadius centres the rings.
            // Save/Restore keeps this shift out of later drawing on the same Graphics.
            g.TranslateTransform(rect.Left + (float)rect.Width / 2, rect.Top + (float)rect.Height / 2);

            SolidBrush drawBrush = new SolidBrush(Color.Green);

            int fillRadius = GetLargeRadius(rect);
            double curDegreeX = 0;
            double curDegreeY = 0;

            Pen drawPen = new Pen(ForeColor);
            double degreePerMeter = _largeRadius;
            for (int i = 0; i < _positionList.Count; ++i )
            {
                double curRadiusX = _positionList[i].X - OriginX;
                // Negated because screen Y grows downward, so larger projected Y values plot
                // higher up.
                double curRadiusY = -(_positionList[i].Y - OriginY);
                double X = Math.Round(curDegreeX + curRadiusX * fillRadius / degreePerMeter, 3);
                // Example: fillRadius 135, _largeRadius 100 and an X offset of 50 give 50 * 135 /
                // 100 = 67.5 px right of centre. The result is rounded to three decimals.
                double Y = Math.Round(curDegreeY + curRadiusY * fillRadius / degreePerMeter, 3);

                try 
                {
                    g.DrawLine(drawPen, (float)X - 5, (float)Y, (float)X + 5, (float)Y);
                    g.DrawLine(drawPen, (float)X, (float)Y - 5, (float)X, (float)Y + 5);
                    // The newest point gets a red cross drawn over its normal one.
                    if (i == _positionList.Count - 1)
                    {
                        g.DrawLine(new Pen(Color.Red), (float)X - 5, (float)Y, (float)X + 5, (float)Y);
                        g.DrawLine(new Pen(Color.Red), (float)X, (float)Y - 5, (float)X, (float)Y + 5);
                    }
                }
                catch (Exception e)
                {
                    // A failed draw is traced, and the loop goes on with the next point.
                    System.Diagnostics.Trace.WriteLine(e.Message);
                }
            }
            g.Restore(state);
        }

        /// <summary>
        /// Last two points
        /// </summary>
        /// <param name="g"></param>
        /// <param name="rect"></param>
        private void DrawLastPoint(Graphics g, Rectangle rect)
        {
            if (g == null)
                return;

            if (_positionList.Count <= 1)
                return;

            GraphicsState state = g.Save();
            // Translates by width and height only, which matches DrawPoints for the
            // ClientRectangle it is called with, since that rectangle starts at 0,0.
            g.TranslateTransform((float)rect.Width / 2, (float)rect.Height / 2);

            SolidBrush drawBrush = new SolidBrush(Color.Green);

            int fillRadius = GetLargeRadius(rect);
            double curDegreeX = 0;
            double curDegreeY = 0;

            Pen drawPen = new Pen(ForeColor);
            double degreePerMeter = _largeRadius;
            // Redrawing the second-to-last point in ForeColor paints over the red cross it got on
            // the previous update, so only the newest point stays red on the cached bitmap.
            for (int i = _positionList.Count - 2; i < _positionList.Count; ++i )
            {
                double curRadiusX = _positionList[i].X - OriginX;
                double curRadiusY = -(_positionList[i].Y - OriginY);
                double X = Math.Round(curDegreeX + curRadiusX * fillRadius / degreePerMeter, 3);
                double Y = Math.Round(curDegreeY + curRadiusY * fillRadius / degreePerMeter, 3);

                try
                {
                    g.DrawLine(drawPen, (float)X - 5, (float)Y, (float)X + 5, (float)Y);
                    g.DrawLine(drawPen, (float)X, (float)Y - 5, (float)X, (float)Y + 5);
                    if (i == _positionList.Count - 1)
                    {
                        g.DrawLine(new Pen(Color.Red), (float)X - 5, (float)Y, (float)X + 5, (float)Y);
                        g.DrawLine(new Pen(Color.Red), (float)X, (float)Y - 5, (float)X, (float)Y + 5);
                    }
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine(e.Message);
                }
            }
            g.Restore(state);
        }

        protected override void UpdateView()
        {
            // Points keep being collected while the view is not running; only drawing stops.
            if (!IsRunning())
                return;

            DateTime dt = DateTime.Now;

            if (backgroundBmp == null) InitBackgroundBitmap();

            // Draws incrementally onto the cached bitmap rather than rebuilding it. Invalidate
            // then lets OnPaint copy the result to the screen.
            DrawLastPoint(backgroundGraphics, ClientRectangle);

            Trace.WriteLine(string.Format("UpdateView: {0}", DateTime.Now - dt));

            this.Invalidate();
        }

        /// <summary>
        /// Rebuilds the whole bitmap; used after any change to scale or origin.
        /// </summary>
        public void Redraw()
        {
            InitBackgroundBitmap();
            this.Invalidate();
        }

        public override void Clear()
        {
            // The bitmap is disposed and nulled so that the next paint or update rebuilds it
            // without the cleared points.
            _positionList.Clear();
            if (_firstLatLongPoint != null)
            {
                _firstLatLongPoint.X = -1.0f;
                _firstLatLongPoint.Y = -1.0f;
            }

            //dispose old Bitmaps
            if (backgroundBmp != null)
            {
                backgroundGraphics.Dispose();
                backgroundGraphics = null;
                backgroundBmp.Dispose();
                backgroundBmp = null;
            }

            Invalidate();
        }

        protected override void OnPrintPage(object sender, PrintPageEventArgs e)
        {
            base.OnPrintPage(sender, e);

            Graphics g = e.Graphics;
            g.SmoothingMode = this.SmoothingMode;

            // Draws at the page margins straight onto the printer Graphics, without the cached
            // bitmap.
            DrawRadius(g, e.MarginBounds);
            DrawPoints(g, e.MarginBounds);
        }

        public void ZoomIn()
        {
            // A larger _largeRadius maps more distance onto the outer ring, so points move towards
            // the centre; 100 becomes 100.1.
            _largeRadius += 0.1f;
            Redraw();
        }

        public void ZoomOut()
        {
            // Stops once the radius is 0.1 or less, so one more step cannot take it below zero.
            if (_largeRadius <= 0.1)
                return;

            _largeRadius -= 0.1f;
            Redraw();
        }

        private IContainer components;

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
            // 
            // StaticShowView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.DoubleBuffered = true;
            this.Name = "StaticShowView";
            this.ResumeLayout(false);
        }

        protected override void DataReceived(object data)
        {
            // Unlike UpdateView, there is no running check here, so points are stored even while
            // the view is stopped.
            if (data == null)
                return;

            base.DataReceived(data);

            PlaybackEventArgs nmeaData = data as PlaybackEventArgs;

            if (nmeaData.Data == null)
                return;

            // -1 remains when no usable record arrives, and the check after parsing then drops it.
            double lat = -1;
            double lon = -1;
            string nS = "N";
            string wE = "W";
            string strLat = string.Empty;
            string strLon = string.Empty;

            if (GlobalType.DataType == TelroVik.Utility.Global.DataType.NMEA)
            {
                NMEAFormatterBase strNMEA = nmeaData.Data as NMEAFormatterBase;
                if (strNMEA == null)
                    return;

                if (strNMEA is GGAFormatter)
                {
                    GGAFormatter strGGA = strNMEA as GGAFormatter;

                    try
                    {
                        strLat = strGGA.GetLatitude(ref nS);
                        strLon = strGGA.GetLongitude(ref wE);

                        // Example trace: "3112.2848" with N becomes "31?12.2848\"N", which
                        // GetLatLong parses as 31 + 12/60 + 0.2848/60 ≈ 31.20475.
                        strLat = FormatLat(strLat, nS);
                        strLon = FormatLon(strLon, wE);
                        GaussKrugerProjection gp = new GaussKrugerProjection();
                        lat = GetLatLong(strLat, false);
                        lon = GetLatLong(strLon, true);
                        double geoid = strGGA.Geoid;
                    }
                    catch (System.Exception)
                    {
                        // Any failure while reading or parsing the sentence drops the record.
                        return;
                    }
                }

            }
            else if (GlobalType.DataType == TelroVik.Utility.Global.DataType.Binary)
            {
                if (nmeaData.Data is TelroVik.Utility.Parser.Binary.PositionInformation)
                {
                    TelroVik.Utility.Parser.Binary.PositionInformation positionInfo = nmeaData.Data as TelroVik.Utility.Parser.Binary.PositionInformation;

                    strLat = LATLONGAndRealLength.SaveConvertToString(positionInfo._latitude, true);
                    strLon = LATLONGAndRealLength.SaveConvertToString(positionInfo._longitude, false);

                    // The hemisphere indicators are single bytes, turned into one-character
                    // strings.
                    nS = wE = string.Empty;
                    nS += (char)positionInfo._NSIndicator;
                    wE += (char)positionInfo._EWIndicator;

                    strLat = FormatLat(strLat, nS);
                    strLon = FormatLon(strLon, wE);

                    GaussKrugerProjection gp = new GaussKrugerProjection();
                    lat = GetLatLong(strLat, false);
                    lon = GetLatLong(strLon, true);

                    double alt = positionInfo._altitude;
                }
            }

            // Any other negative result, for example from the sign GetLatLong applies, is dropped
            // the same way.
            if (lat < 0 || lon < 0)
                return;

            if (IsLatLonExist(lat, lon))
                return;

            try
            {
                // nS[0] and wE[0] need non-empty hemisphere strings.
                LATLONGAndRealLength latLonData = new LATLONGAndRealLength(strLat, strLon, lat, lon, nS[0], wE[0], 0);
                latLonData.LL2XY();

                if (_firstLatLongPoint == null)
                {
                    _firstLatLongPoint = latLonData;

                    // Assigning OriginLatLon already copies X and Y into the origin. Each of these
                    // setters calls Redraw.
                    if (FirstPointAsOrigin)
                    {
                        OriginLatLon = _firstLatLongPoint;

                        OriginX = _firstLatLongPoint.X;
                        OriginY = _firstLatLongPoint.Y;
                    }
                }

                DateTime dt = DateTime.Now;
                lock (_positionList)
                {
                    _positionList.Add(latLonData);

                    // Caps the list. When it reaches 86,400 points, the oldest 100 are removed,
                    // leaving 86,300.
                    if (_positionList.Count >= 24 * 3600)
                    {
                        _positionList.RemoveRange(0, 100);
                    }
                }

                Trace.WriteLine(string.Format("Position List Add used Time: {0}", DateTime.Now - dt));
            }
            catch (Exception){}

            UpdateView();
        }

        /// <summary>
        /// Parses "D?M.F\"H": whole degrees before "?", whole minutes before ".", and the fraction
        /// digits read as "0.F" minutes, with the text after the quote left as the hemisphere.
        /// "121?34.5563\"E" gives 121 + 34/60 + 0.5563/60 ≈ 121.57594. The result is negated when
        /// the hemisphere is "S" with isLong set, or "W" without it.
        /// </summary>
        public double GetLatLong(string LatorLong, bool isLong)
        {
            double va = System.Convert.ToDouble(LatorLong.Substring(0, LatorLong.IndexOf("?")));
            LatorLong = LatorLong.Substring(LatorLong.IndexOf("?") + 1);
            va += System.Convert.ToDouble(LatorLong.Substring(0, LatorLong.IndexOf(".")), enUSCultureInfo) / 60;
            LatorLong = LatorLong.Substring(LatorLong.IndexOf(".") + 1);
            string temp = LatorLong.Substring(0, LatorLong.IndexOf("\""));
            va += System.Convert.ToDouble(temp.Insert(0, "0."), enUSCultureInfo) / 60;
            LatorLong = LatorLong.Substring(LatorLong.IndexOf("\"") + 1);
            if ((isLong && LatorLong == "S") || (!isLong && LatorLong == "W"))
            {
                va = -va;
            }

            return va;
        }

        bool IsLatLonExist(double lat, double lon)
        {
            // Always false, so DataReceived keeps every parsed point, including repeats.
            return false;
        }

        /// <summary>
        /// Splits at "."; the last two digits before it are minutes, anything earlier is degrees,
        /// and the digits after it are divided by 3600. "3112.30" gives 31 + 12/60 + 30/3600.
        /// </summary>
        double Lat2Degree(string lat)
        {
            double returnVal = 0;

            string[] ss = lat.Split('.');


            returnVal = Convert.ToDouble(ss[0].Substring(0, ss[0].Length - 2));

            returnVal += Convert.ToDouble(ss[0].Substring(ss[0].Length - 2, 2)) / 60;

            returnVal += Convert.ToDouble(ss[1]) / 3600;

            return returnVal;
        }

        double Lat2Degree(double lat)
        {
            // Reads DDMM.mmmm from its absolute value, so the sign is lost. 3112.2849 becomes
            // 31.122849, which splits into 31 and 12.2849 minutes, giving ≈ 31.20475.
            double degree = Math.Abs(lat) / 100;
            double backVal = degree;
            try
            {
                double intPart = (float)Math.Truncate(degree);
                double minute = (degree - intPart) * 100;
                backVal = intPart + minute / 60;
            }
            catch (Exception)
            {
            }
            return backVal;
        }

        /// <summary>
        /// Same split as the string form of Lat2Degree.
        /// </summary>
        double Lon2Degree(string lon)
        {
            double returnVal = 0;

            string[] ss = lon.Split('.');

            returnVal = Convert.ToDouble(ss[0].Substring(0, ss[0].Length - 2));

            returnVal += Convert.ToDouble(ss[0].Substring(ss[0].Length - 2, 2)) / 60;

            returnVal += Convert.ToDouble(ss[1]) / 3600;

            return returnVal;
        }

        double Lon2Degree(double lon)
        {
            // Same DDMM.mmmm conversion as Lat2Degree(double), also without sign.
            double degree = Math.Abs(lon) / 100;
            double backVal = degree;
            try
            {
                double intPart = (double)Math.Truncate(degree);
                double minute = (degree - intPart) * 100;
                backVal = intPart + minute / 60;
            }
            catch (Exception)
            {
            }
            return backVal;
        }

        string FormatLat(string value, string NS)
        {
            string strRet = value;
            // Expects two degree digits first, so the input needs at least two characters.
            strRet = strRet.Insert(2, "?");
            strRet += "\"";
            strRet += NS;
            return strRet;
        }

        string FormatLon(string value, string EW)
        {
            string strRet = value;
            // Longitude has three degree digits, so "?" goes after index 3.
            strRet = strRet.Insert(3, "?");
            strRet += "\"";
            strRet += EW;
            return strRet;
        }

        public float LargeRadius
        {
            get
            {
                return _largeRadius;
            }
            set
            {
                // Changes both the outer ring label and the scale of every plotted point.
                _largeRadius = value;
                Redraw();
            }
        }

        public float MediumRadius
        {
            get
            {
                return _mediumRadius;
            }
            set
            {
                _mediumRadius = value;
                Redraw();
            }
        }

        public float SmallRadius
        {
            get
            {
                return _smallRadius;
            }
            set
            {
                _smallRadius = value;
                Redraw();
            }
        }

        #region Orign Position Coordinates
        /// <summary>
        /// Set the Latitude of point which is going to be used as origin
        /// </summary>
        public string OriginLat
        {
            get
            {
                return OriginLatLon.latStr;
            }
            // The new origin's latitude is parsed here. Assigning OriginLatLon already copies the
            // old X and Y and redraws, before LL2XY recomputes them. The origin is then updated to
            // the projected values. Projection errors are swallowed, which leaves the copied X and
            // Y in place.
            set
            {
                OriginLatLon.latStr = value;
                OriginLatLon = new LATLONGAndRealLength(OriginLatLon);
                OriginLatLon.Latitude = LATLONGAndRealLength.GetLatLong(value, false);

                try
                {
                    OriginLatLon.LL2XY();
                    OriginX = OriginLatLon.X;
                    OriginY = OriginLatLon.Y;

                    Invalidate();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Set the Longitude of point which is going to be used as origin
        /// </summary>
        public string OriginLon
        {
            get
            {
                return OriginLatLon.lonStr;
            }
            // Mirrors OriginLat for the longitude.
            set
            {
                OriginLatLon.lonStr = value;
                OriginLatLon = new LATLONGAndRealLength(OriginLatLon);
                OriginLatLon.Longitude = LATLONGAndRealLength.GetLatLong(value, true);
                
                try
                {
                    OriginLatLon.LL2XY();
                    OriginX = OriginLatLon.X;
                    OriginY = OriginLatLon.Y;

                    Invalidate();
                }
                catch (Exception)
                {
                }
            }
        }

        public double OriginX
        {
            get { return _originLatitude; }
            // Every assignment rebuilds the whole bitmap.
            set { _originLatitude = value; Redraw(); }
        }
        public double OriginY
        {
            get { return _originLongitude; }
            set { _originLongitude = value; Redraw(); }
        }

        /// <summary>
        /// Set the Point which is going to be used as origin
        /// </summary>
        public LATLONGAndRealLength OriginLatLon
        {
            get
            {
                // Created on first read from fixed strings and values, so the origin setters
                // always have an object to work on.
                if (_originLatLon == null)
                {
                    _originLatLon = new LATLONGAndRealLength("31?12.2848\"N", "121?34.5563\"E", 3112.284912109375, 12134.556640625, 'N', 'E', 0);
                }
                return _originLatLon;
            }
            set
            {
                // Copying X and Y makes OriginX and OriginY follow the new point, with two
                // redraws.
                _originLatLon = value;
                OriginX = _originLatLon.X;
                OriginY = _originLatLon.Y;
            }
        }

        /// <summary>
        /// If set to true, the first point will be considered as the point of origin, 
        /// otherwise, the specified position should be set.
        /// </summary>
        public bool FirstPointAsOrigin
        {
            get { return _firstPointAsOrigin; }
            set
            {
                _firstPointAsOrigin = value;

                //Only true is valid, OriginX and OriginY must be set if false
                if (!value)
                    return;

                // Setting true after points have arrived moves the origin to the first point.
                if (_firstPointAsOrigin && _firstLatLongPoint != null)
                {
                    OriginX = _firstLatLongPoint.X;
                    OriginY = _firstLatLongPoint.Y;
                    OriginLatLon = _firstLatLongPoint;

                    Redraw();
                }
            }
        }
        #endregion

    }

}
