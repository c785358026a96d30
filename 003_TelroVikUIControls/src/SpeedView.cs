/*
 * SpeedView keeps the latest ground speed in km/h and repaints through three drawing hooks, which
 * BitmapSpeedView fills with bitmap artwork. DataReceived reads speed from NMEA VTG sentences
 * (already km/h), RMC sentences (knots, converted) or binary position records, as chosen by
 * GlobalType.DataType. It then calls UpdateView, which invalidates only while IsRunning() is true.
 * OnPaint runs InitializeCoordinates, DrawDial, DrawPointer and DrawText in that order.
 * BitmapSpeedView centres the origin, draws the dial bitmap, rotates a pointer bitmap by the speed
 * and prints the speed in the unit chosen by UnitType.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.ComponentModel;
using TelroVik.Utility.Arithmetic;
using TelroVik.Utility.Global;
using TelroVik.Utility.Helper;
using System.Drawing.Imaging;
using TelroVik.Utility.Parser.Binary;
using TelroVik.Utility.Parser.NMEA;
using TelroVik.Utility.Play;
using TelroVik.Utility.Parser;
using System.Windows.Forms.VisualStyles;
using System.Windows.Forms;
namespace TelroVik.UI.Controls
{
    public class SpeedView : BaseView
    {
        /// <summary>
        /// 速度视图的单位样式
        /// </summary>
        public enum SpeedUnitType
        {
            /// <summary>
            /// 公里每小时
            /// </summary>
            KmEachHour,
            /// <summary>
            /// 米每秒
            /// </summary>
            MEachSecond,
            /// <summary>
            /// 英尺每秒
            /// </summary>
            FeatEachSecond,
            /// <summary>
            /// 节
            /// </summary>
            Knots
        }
        protected SpeedUnitType unitType = SpeedUnitType.KmEachHour;

        private System.ComponentModel.IContainer components = null;
 
        public SpeedUnitType UnitType
        {
            get { return unitType; }
            set
            {
                // The unit only affects the label text, and the setter repaints even when not
                // running.
                unitType = value;
                this.Invalidate();
            }
        }

        public SpeedView()
        {
            InitializeComponent();
        }

 
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;            
            InitializeCoordinates( g );
            DrawDial( g );
            DrawPointer( g );
            DrawText( g );
        }

        /// <summary>
        /// These three hooks draw nothing here; BitmapSpeedView supplies the artwork.
        /// </summary>
        protected virtual void DrawDial( Graphics g )
        {
        }

        protected virtual void DrawPointer( Graphics g )
        {
        }

        protected virtual void DrawText( Graphics g )
        {
        }
 
        protected override void UpdateView()
        {
            if( IsRunning() )
            {
                this.Invalidate();
            }
        }

        /// <summary>
        /// Held in km/h, as DrawText assumes; binary values are stored without conversion.
        /// </summary>
        protected float _speed;
  

        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }
        #region 组件设计器生成的代码


        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SpeedView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ForeColor = System.Drawing.Color.White;
            this.Name = "SpeedView";
            this.Size = new System.Drawing.Size(175, 188);
            this.ResumeLayout(false);
        }
        #endregion

        protected override void DataReceived(object data)
        {
            if (data == null)
                return;

             PlaybackEventArgs e = data as PlaybackEventArgs;

            if (e.Data == null)
                return;
            if(GlobalType.DataType==DataType.NMEA)
            {
            
            NMEAFormatterBase formatter = e.Data as NMEAFormatterBase;
            if (formatter == null)
                return;

            if (formatter is VTGFormatter)
            {
                VTGFormatter vtg = formatter as VTGFormatter;
                float speed = vtg.SpeedOverGroundK; //km/h

                // On the NMEA path only a changed speed triggers a repaint; the binary path
                // repaints on every record.
                if (speed != _speed)
                {
                    _speed = speed;
                    UpdateView();
                }
            }

            if (formatter is RMCFormatter)
            {
                RMCFormatter rmc = formatter as RMCFormatter;
                float speed = rmc.Speed; //knots

                // Converts knots to km/h, so 10 knots becomes 18.52 km/h.
                speed *= 1.852f;

                if (speed != _speed)
                {
                    _speed = speed;
                    UpdateView();
                }
            }
            }
            else if(GlobalType.DataType==DataType.Binary)
            {
                if(e.Data is PositionInformation)
                {
                    PositionInformation positionInformation =e.Data as PositionInformation;
                    _speed = positionInformation._speedOverGround;
                    UpdateView();
                }
            }
        }
    }

    /// <summary>
    /// Speed gauge drawn from two bitmaps, a dial and a pointer. Both are loaded from resources by
    /// default and can be replaced through the write-only properties.
    /// </summary>
    public class BitmapSpeedView : SpeedView
    {
        Bitmap _dialBmp;
        Bitmap _pointerBmp;
        TextureBrush _dialBrush;
        TextureBrush _pointerBrush;
        Point _pointerCenterPoint = Point.Empty;
        Rectangle _textRectangle = Rectangle.Empty;
        /// <summary>
        /// Degrees the pointer turns per 20 km/h step in DrawPointer.
        /// </summary>
        float _eachPaneDegree = 18.5F;
        public Bitmap DialBitmap
        {
            set
            {
                // The old bitmap is disposed, so the control owns each bitmap assigned. The new
                // value must not be null, because its size is read at once to anchor the brush at
                // its centre.
                if (_dialBmp != null)
                {
                    _dialBmp.Dispose();
                    _dialBmp = null;
                }

                _dialBmp = value;
                _dialBrush = CreateTextureBrush(_dialBmp,
                                                new Point(_dialBmp.Width / 2, _dialBmp.Height / 2));
            }
        }
        public Bitmap PointerBitmap
        {
            set
            {
                if (_pointerBmp != null)
                {
                    _pointerBmp.Dispose();
                    _pointerBmp = null;
                }

                _pointerBmp = value;
                // The brush uses the current pivot, which stays Point.Empty until
                // PointerCenterPoint is set; setting the pivot later rebuilds the brush.
                _pointerBrush = CreateTextureBrush(_pointerBmp, _pointerCenterPoint);
            }
        }

        public Point PointerCenterPoint
        {
            set
            {
                _pointerCenterPoint = value;
                _pointerBrush = CreateTextureBrush(_pointerBmp, _pointerCenterPoint);
            }
        }
        public Rectangle TextRectangle
        {
            set { _textRectangle = value; }
        }
        public BitmapSpeedView()
        {
            this.BackColor = Color.Transparent;
            this.DoubleBuffered = true;
            //DefaultSpeedDial
            DialBitmap = global::TelroVik.UI.Controls.Properties.Resources.DefaultSpeedDial;
            PointerBitmap = global::TelroVik.UI.Controls.Properties.Resources.DefaultSpeedPointer;
            // Puts the pivot at the pointer bitmap's horizontal centre, 70 pixels down from its
            // top. This reads _pointerBmp, so PointerBitmap must be set first.
            PointerCenterPoint = new Point(_pointerBmp.Width / 2, 70);
            // Given in dial-bitmap pixels; DrawText shifts it by half the dial size into centred
            // coordinates.
            TextRectangle = new Rectangle(45, 103, 60, 28);
            if (_dialBmp != null)
            {
                this.Width = _dialBmp.Width;
                this.Height = _dialBmp.Height;
            }
        }
        protected override void InitializeCoordinates(Graphics g)
        {
            // Puts the origin at the control's centre with no other transform, so the bitmaps are
            // drawn at pixel size.
            g.TranslateTransform(this.Width / 2, this.Height / 2);
        }

        protected override void DrawDial(Graphics g)
        {
            if (_dialBmp == null)
                return;

            Rectangle rect = new Rectangle();
            // The rectangle is centred on the origin, so the dial's middle sits at the control's
            // centre.
            rect.X = -_dialBmp.Width / 2;
            rect.Y = -_dialBmp.Height / 2;
            rect.Width = _dialBmp.Width;
            rect.Height = _dialBmp.Height;

            g.FillRectangle(_dialBrush,rect);
        }

        protected override void DrawPointer(Graphics g)
        {
            if (_pointerBmp == null)
                return;

            GraphicsState gState = g.Save();

            // At 120 km/h the pointer stays upright, and each 20 km/h turns it 18.5 degrees (0.925
            // per km/h). So 0 gives -111, 60 gives -55.5 and 240 gives +111 degrees.
            float angle = (_speed-120) * 6 * _eachPaneDegree/120; 
            g.RotateTransform(angle);

            Rectangle rect = new Rectangle();
            rect.X = -_pointerBmp.Width / 2;
            // Shifting the top up by the pivot's Y puts the pivot on the origin, so the rotation
            // spins the pointer about that point.
            rect.Y = -_pointerCenterPoint.Y;
            rect.Width = _pointerBmp.Width;
            rect.Height = _pointerBmp.Height;

            g.FillRectangle(_pointerBrush,rect);

            g.Restore(gState);
        }

        protected override void DrawText(Graphics g)
        {
            if (_dialBmp == null)
                return;

            String speed = String.Empty;

            // Converts from km/h: 36 km/h shows as 10.00m /s, 32.81ft/s or 19.44knots. {0:F} uses
            // the current culture's default number of decimals.
            switch (unitType)
            {
                case SpeedUnitType.KmEachHour:
                    speed = String.Format("{0:F}km/h", _speed);
                    break;

                case SpeedUnitType.MEachSecond:
                    speed = String.Format("{0:F}m /s", _speed * 1000 / 3600);
                    break;

                case SpeedUnitType.FeatEachSecond:
                    speed = String.Format("{0:F}ft/s", _speed * 1000 / 3600 / 0.3048f);
                    break;

                case SpeedUnitType.Knots:
                    speed = String.Format("{0:F}knots", _speed / 1.852f);
                    break;
            }

            StringFormat stringFormat = new StringFormat();
            stringFormat.LineAlignment = StringAlignment.Center;
            stringFormat.Alignment = StringAlignment.Center;

            RectangleF rect = new RectangleF();
            // Converts from dial-bitmap pixels to centred coordinates; for example, left 45 on a
            // 150-pixel-wide dial becomes -30.
            rect.X = _textRectangle.Left - _dialBmp.Width / 2;
            rect.Y = _textRectangle.Top - _dialBmp.Height / 2;
            rect.Width = _textRectangle.Width;
            rect.Height = _textRectangle.Height;

            g.DrawString(speed, Font, new SolidBrush(ForeColor), rect, stringFormat);
        }
    }
}
