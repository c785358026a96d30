/*
 * Draws an analog clock from bitmaps: a dial and three hands, each painted by filling a rectangle
 * with a texture brush built from its image and a pivot point. Assigning an image or a pivot
 * disposes the previous bitmap or brush and rebuilds that brush at once, so painting never builds
 * brushes. At paint time InitializeCoordinates moves the origin to the control's centre. The dial
 * is drawn centred on that origin, and each hand rotates the Graphics clockwise about it by an
 * angle taken from Time, fills its rectangle, then restores the state.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace TelroVik.UI.Controls
{
    /// <summary>
    /// Offers a Bitmap based time view.
    /// </summary>
    public class BitmapTimeView : TimeView
    {
        /// <summary>
        /// The control owns these bitmaps: assigning a new one through its property disposes the
        /// one held before, so a caller must not keep using a bitmap once it has been replaced.
        /// </summary>
        private Bitmap _dialImage;
        private Bitmap _hourHandImage;
        private Bitmap _minuteHandImage;
        private Bitmap _secondHandImage;
        /// <summary>
        /// One brush per image, rebuilt whenever its image or pivot changes and reused on every
        /// paint.
        /// </summary>
        private TextureBrush _dialBrush;
        private TextureBrush _hourHandBrush;
        private TextureBrush _minuteHandBrush;
        private TextureBrush _secondHandBrush;
        /// <summary>
        /// Pivot of each hand in its own image's pixels; the draw methods use only Y for placement,
        /// while the whole point goes to the brush.
        /// </summary>
        private Point _hourCenterPoint = Point.Empty;
        private Point _minuteCenterPoint = Point.Empty;
        private Point _secondCenterPoint = Point.Empty;

        /// <summary>
        /// Setting an image before its pivot builds that brush with Point.Empty first; the pivot
        /// assignment right after rebuilds it with the real point.
        /// </summary>
        public BitmapTimeView()
        {
            this.BackColor = Color.Transparent;
            this.BackgroundImage = null;
            DialImage = Properties.Resources.Yellow;
            HourHandImage = Properties.Resources.DefaultHourHand;
            MinuteHandImage = Properties.Resources.DefaultMinuteHand;
            SecondHandImage = Properties.Resources.DefaultSecondHand;
            HourHandCenterPoint = new Point(9, 33);
            MinuteHandCenterPoint = new Point(6, 38);
            SecondHandCenterPoint = new Point(4, 51);
        }

        #region public property
        public Bitmap DialImage
        {
            set
            {
                if (_dialImage != null)
                {
                    _dialImage.Dispose();
                    _dialImage = null;
                }
                _dialImage = value;
                CreateDialTextureBrush();
            }
        }

        public Bitmap HourHandImage
        {
            set
            {
                if (_hourHandImage != null)
                {
                    _hourHandImage.Dispose();
                    _hourHandImage = null;
                }
                _hourHandImage = value;
                CreateHourHandTextureBrush();
            }
        }

        public Bitmap MinuteHandImage
        {
            set
            {
                if (_minuteHandImage != null)
                {
                    _minuteHandImage.Dispose();
                    _minuteHandImage = null;
                }
                _minuteHandImage = value;
                CreateMinuteHandTextureBrush();
            }
        }

        public Bitmap SecondHandImage
        {
            set
            {
                if (_secondHandImage != null)
                {
                    _secondHandImage.Dispose();
                    _secondHandImage = null;
                }
                _secondHandImage = value;
                CreateSecondHandTextureBrush();
            }
        }

        public Point HourHandCenterPoint
        {
            set
            {
                _hourCenterPoint = value;
                CreateHourHandTextureBrush();
            }
        }

        public Point MinuteHandCenterPoint
        {
            set
            {
                _minuteCenterPoint = value;
                CreateMinuteHandTextureBrush();
            }
        }

        public Point SecondHandCenterPoint
        {
            set
            {
                _secondCenterPoint = value;
                CreateSecondHandTextureBrush();
            }
        }
        #endregion

        /// <summary>
        /// The dial's brush is centred on the image middle, e.g. a 200×200 dial uses (100, 100);
        /// with no image the previous brush is kept.
        /// </summary>
        private void CreateDialTextureBrush()
        {
            if (_dialImage == null)
                return;
            if (_dialBrush != null)
                _dialBrush.Dispose();
            _dialBrush = CreateTextureBrush(_dialImage, new Point(_dialImage.Width / 2, _dialImage.Height / 2));
        }

        private void CreateHourHandTextureBrush()
        {
           if (_hourHandBrush != null)
               _hourHandBrush.Dispose();
           _hourHandBrush = CreateTextureBrush(_hourHandImage, _hourCenterPoint);
        }

        private void CreateMinuteHandTextureBrush()
        {
            if (_minuteHandBrush != null)
                _minuteHandBrush.Dispose();
            _minuteHandBrush = CreateTextureBrush(_minuteHandImage, _minuteCenterPoint);
        }

        private void CreateSecondHandTextureBrush()
        {
            if (_secondHandBrush != null)
                _secondHandBrush.Dispose();
            _secondHandBrush = CreateTextureBrush(_secondHandImage, _secondCenterPoint);
        }

        #region overriden functions
        /// <summary>
        /// The rectangle runs from minus half to plus half the image size around the origin, so the
        /// dial sits centred on the control once InitializeCoordinates has translated.
        /// </summary>
        protected override void DrawDial(Graphics g)
        {
            if (_dialImage == null)
                return;

            Int32 x = -_dialImage.Width / 2;
            Int32 y = -_dialImage.Height / 2;
            Rectangle rect = new Rectangle(x, y, _dialImage.Width, _dialImage.Height);
            g.FillRectangle(_dialBrush, rect);
        }

        protected override void DrawHourHand(Graphics g)
        {
            if (_hourHandImage == null)
                return;

            GraphicsState gs = g.Save();
            // Worked angle: 3:30 gives 360·3/12 + 30·30/60 = 90 + 15 = 105°, so the hand creeps
            // between hour marks with the minutes; an hour value of 15 gives 450°, which draws the
            // same as 90°.
            g.RotateTransform(360.0f * Time.Hour / 12.0f + 30.0f * Time.Minute / 60.0f);
            // Image row _hourCenterPoint.Y lands on the pivot and the image is centred
            // horizontally, so the hand turns about that row; the other hands use the same layout.
            Rectangle rect = new Rectangle(-_hourHandImage.Width / 2, -_hourCenterPoint.Y, _hourHandImage.Width, _hourHandImage.Height);
            g.FillRectangle(_hourHandBrush, rect);
            // Restoring drops this hand's rotation so the next hand starts from the unrotated,
            // centred origin.
            g.Restore(gs);
        }

        protected override void DrawMinuteHand(Graphics g)
        {
            if (_minuteHandImage == null)
                return;

            GraphicsState gs = g.Save();
            // Minutes move 6° each and seconds add a fraction of that: 10 min 30 s gives 60 + 3 =
            // 63°.
            g.RotateTransform(360.0f * Time.Minute / 60.0f + 6.0f * Time.Second / 60.0f);
            Rectangle rect = new Rectangle(-_minuteHandImage.Width / 2, -_minuteCenterPoint.Y, _minuteHandImage.Width, _minuteHandImage.Height);
            g.FillRectangle(_minuteHandBrush, rect);
            g.Restore(gs);
        }

        protected override void DrawSecondHand(Graphics g)
        {
            if (_secondHandImage == null)
                return;

            GraphicsState gs = g.Save();
            // Seconds only, in whole 6° steps: 15 s gives 90°.
            g.RotateTransform(360.0f * Time.Second / 60.0f);
            Rectangle rect = new Rectangle(-_secondHandImage.Width / 2, -_secondCenterPoint.Y, _secondHandImage.Width, _secondHandImage.Height);
            g.FillRectangle(_secondHandBrush, rect);
            g.Restore(gs);
        }

        protected override void InitializeCoordinates(Graphics g)
        {
            // Moves the origin to the control's centre, which every Draw method treats as the
            // clock's pivot.
            g.TranslateTransform(this.Width / 2.0f, this.Height / 2.0f);
        }
        #endregion
    }
}
