/*
 * A horizontal slider drawn from two bitmaps: a background stretched across the width and a thumb
 * image positioned by Value. The Value setter clamps to Minimum..Maximum, calls CalThumbRect to
 * recompute _rcThumb, repaints and raises ValueChanged. _rcThumb is the state shared by
 * CalThumbRect, OnPaint and OnMouseDown. A drag runs from a left press inside the thumb, through
 * mouse moves that turn the cursor x into Value, to the left button's release.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace TelroVik.UI.CustomControl
{
    /// <summary>
    /// 滚动条，只包括灰色的点
    /// </summary>
    public class SkinTrackBar : UserControl
    {
        #region 自定义的属性和事件
        /// <summary>
        /// 进度的背景图
        /// </summary>
        public Bitmap TrackBarBkImage
        {
            get { return _trackBarBkImage; }
            set { _trackBarBkImage = value; }
        }
        /// <summary>
        /// 进度上的滑块，水晶点
        /// </summary>
        public Bitmap TrackBarThumbImage
        {
            get { return _trackBarThumbImage; }
            set
            {
                _trackBarThumbImage = value;
                // Setting the thumb image positions the thumb right away, but does not repaint.
                CalThumbRect();
            }
        }

        int _maximum = 100;
        /// <summary>
        /// 最大值
        /// </summary>
        public int Maximum
        {
            get { return _maximum; }
            set
            {
                _maximum = value;
                // Changing Maximum repositions the thumb, but it does not re-clamp the current
                // value.
                CalThumbRect();
                this.Invalidate();
            }
        }

        int _minimum = 0;
        /// <summary>
        /// 最小值
        /// </summary>
        public int Minimum
        {
            get { return _minimum; }
            // Minimum serves as the lower clamp bound and as the offset in both position mappings.
            // Setting it neither re-clamps Value nor moves the thumb.
            set { _minimum = value; }
        }

        int _pos = 0;
        /// <summary>
        /// 值
        /// </summary>
        public int Value
        {
            get { return _pos; }
            set
            {
                _pos = value;
                if (_pos < Minimum)
                {
                    _pos = Minimum;
                }
                // The upper check runs last, so if Minimum exceeds Maximum the value ends at
                // Maximum. For example, a value of 150 with range 0..100 becomes 100.
                if (_pos > Maximum)
                {
                    _pos = Maximum;
                }
                CalThumbRect();
                this.Invalidate();
                // The event fires on every assignment, even when the clamped value is unchanged,
                // and it fires after the repaint has been requested.
                if (ValueChanged != null)
                {
                    ValueChanged(this, new EventArgs());
                }
            }
        }
        /// <summary>
        /// ValueChanged is a public delegate field rather than an event, so handlers are assigned
        /// or combined on it directly.
        /// </summary>
        public EventHandler<EventArgs> ValueChanged;
        #endregion

        public SkinTrackBar()
        {
            InitializeComponent();
            this.DoubleBuffered = true;
        }

        Bitmap _trackBarBkImage;
        Bitmap _trackBarThumbImage;






        protected override void OnPaint(PaintEventArgs e)
        {
            // Both images must be set; until then the default UserControl painting is used.
            if (_trackBarBkImage == null || _trackBarThumbImage == null)
            {
                base.OnPaint(e);
                return;
            }
            Graphics g = e.Graphics;
            // The background keeps its native height, is centred vertically and is stretched to
            // the full width. For example, a control 29 high with a 9-pixel image gives y = 10.
            Rectangle rect = new Rectangle(0, (this.Height - _trackBarBkImage.Height) / 2, this.Width,
                _trackBarBkImage.Height);
            g.DrawImage(_trackBarBkImage, rect, 0, 0, _trackBarBkImage.Width, _trackBarBkImage.Height,
                GraphicsUnit.Pixel);
            g.DrawImage(_trackBarThumbImage, _rcThumb, 0, 0, _trackBarThumbImage.Width, _trackBarThumbImage.Height,
                GraphicsUnit.Pixel);
        }

        bool _dragThumb;
        int _point2Left;
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                // _dragThumb is set only when the left press lands inside the thumb. An empty
                // _rcThumb contains no point, so no drag can start before a thumb image exists.
                Point pt = new Point(e.X, e.Y);
                if (_rcThumb.Contains(pt))
                {
                    _dragThumb = true;
                    // The cursor's offset from the thumb's left edge is also subtracted in
                    // CalThumbRect. For example, a thumb at 120 clicked at x 125 gives 5.
                    _point2Left = e.X - _rcThumb.Left;
                }
            }
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button == MouseButtons.Left)
            {
                if (_dragThumb)
                {
                    // Maps the cursor x to a value from Minimum; e.g. width 249, range 0..100,
                    // x 124 gives 124*100/249 = 49 by integer division.
                    Value = (e.X) * (Maximum - Minimum) / this.Width + Minimum;
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left)
            {
                // Ending the drag leaves _point2Left at its last value.
                _dragThumb = false;
            }
        }

        /// <summary>
        /// 计时滑块的位置
        /// </summary>
        void CalThumbRect()
        {
            // Without a thumb image, _rcThumb keeps its previous value.
            if (_trackBarThumbImage == null)
            {
                return;
            }
            int imageWidth = _trackBarThumbImage.Width;
            int imageHeight = _trackBarThumbImage.Height;

            // E.g. value 50, width 249, range 0..100 gives left 50*249/100 = 124; an empty range
            // leaves the thumb at the left.
            int left = Maximum == Minimum ? 0 : (_pos - Minimum) * this.Width / (Maximum - Minimum);
            left -= _point2Left; // 图片的位置考虑到指针是在最左边的，不太准确
            if (left < 0)
            {
                left = 0;
            }
            // The clamp keeps the whole thumb inside the control. For example, width 249 with a
            // 15-wide thumb turns a left of 240 into 234.
            if (left + imageWidth > this.Width)
            {
                left = this.Width - imageWidth;
            }
            // The thumb is centred vertically, the same way as the background.
            _rcThumb = new Rectangle(left, (this.Height - imageHeight) / 2, imageWidth, imageHeight);
        }


        Rectangle _rcThumb = Rectangle.Empty;

        #region 自动生成的代码
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here; the bitmaps assigned through the
            // properties are not.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SkinTrackBar
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Name = "SkinTrackBar";
            this.Size = new System.Drawing.Size(249, 29);
            this.ResumeLayout(false);
        }

        IContainer components;
        #endregion
    }
}
