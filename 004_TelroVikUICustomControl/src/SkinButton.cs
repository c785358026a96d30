/*
 * A round, image-skinned button that shows one of four caller-supplied bitmaps for the normal,
 * hover, pressed and disabled states. The mouse and enabled-state handlers choose which bitmap
 * goes into _currentBmp and request a repaint, and OnPaint stretches that bitmap over the control.
 * The click area is the ellipse set when NormalBitmap is assigned. While _currentBmp is null, for
 * example before any bitmap is set, the standard button drawing is used instead.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;


namespace TelroVik.UI.CustomControl
{
    /// <summary>
    /// 4个状态的按钮，一圆形有透明度的图片为准
    /// </summary>
    public class SkinButton : Button
    {
        public SkinButton()
        {
            InitializeComponent();
            // Double buffering keeps the fill-then-draw sequence in OnPaint from flickering on
            // each Invalidate.
            this.DoubleBuffered = true;
            this.UseVisualStyleBackColor = false;
        }

        #region 自定义属性
        /// <summary>
        /// The control only keeps references to these bitmaps and does not dispose them; its
        /// Dispose releases only the components container.
        /// </summary>
        Bitmap _normalBmp;
        Bitmap _highlightBmp;
        Bitmap _downBmp;
        Bitmap _grayBmp;
        /// <summary>
        /// 正常状态
        /// </summary>
        public Bitmap NormalBitmap
        {
            get { return _normalBmp; }
            set
            {
                _normalBmp = value;
                // The first normal bitmap becomes the shown image only when nothing is shown yet,
                // so a later assignment does not replace a hover or pressed image that is on
                // screen.
                if (_currentBmp == null)
                {
                    _currentBmp = _normalBmp;
                }
                if (_normalBmp != null)
                {
                    // 生成一个圆形区域
                    GraphicsPath gp = new GraphicsPath();
                    // The ellipse takes the bitmap's pixel size at the origin, not the control's
                    // size, and the Region clips both drawing and mouse hit-testing to it.
                    gp.AddEllipse(new Rectangle(0, 0, _normalBmp.Width, _normalBmp.Height));
                    Region region = new Region(gp);
                    this.Region = region;
                }
            }
        }
        /// <summary>
        /// 鼠标划过状态
        /// </summary>
        public Bitmap HighlightBitmap
        {
            get { return _highlightBmp; }
            set { _highlightBmp = value; }
        }

        /// <summary>
        /// 鼠标按下状态
        /// </summary>
        public Bitmap DownBitmap
        {
            get { return _downBmp; }
            set { _downBmp = value; }
        }


        /// <summary>
        /// 禁用状态
        /// </summary>
        public Bitmap GrayBitmap
        {
            get { return _grayBmp; }
            set { _grayBmp = value; }
        }

        #endregion

        /// <summary>
        /// Holds the image OnPaint draws. The property setter and the mouse and enabled handlers
        /// switch it between the four state bitmaps.
        /// </summary>
        Bitmap _currentBmp;

        protected override void OnPaint(PaintEventArgs pevent)
        {
            if (_currentBmp == null)
            {
                base.OnPaint(pevent);
                return;
            }
            Graphics g = pevent.Graphics;
            // The bitmap is stretched to the whole client area, so its aspect ratio follows the
            // control's size.
            Rectangle rect = new Rectangle(0, 0, this.Width, this.Height);
            using (SolidBrush brush = new SolidBrush(this.BackColor))
            {
                // The BackColor fill goes down first so transparent pixels in the bitmap show that
                // colour instead of whatever was painted before.
                g.FillRectangle(brush, rect);
            }
            g.DrawImage(_currentBmp, rect, 0, 0, _currentBmp.Width, _currentBmp.Height, GraphicsUnit.Pixel);
        }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            base.OnMouseDown(mevent);
            // The Enabled check keeps the gray image in place while the button is disabled.
            if (this.Enabled)
            {
                _currentBmp = _downBmp;
                this.Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            base.OnMouseUp(mevent);
            if (this.Enabled)
            {
                // Released over the button it shows the highlight image, elsewhere the normal one.
                _currentBmp = this.ClientRectangle.Contains(mevent.Location) ? _highlightBmp : _normalBmp;
                this.Invalidate();
            }
        }

        protected override void OnMouseHover(EventArgs e)
        {
            base.OnMouseHover(e);
            if (this.Enabled)
            {
                _currentBmp = _highlightBmp;
                this.Invalidate();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (this.Enabled)
            {
                _currentBmp = _normalBmp;
            }
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            if (this.Enabled)
            {
                // On re-enable, the normal image is restored only if the gray one is showing.
                // Otherwise the current image stays and no repaint is requested.
                if (_currentBmp != _grayBmp)
                {
                    return;
                }
                _currentBmp = _normalBmp;
            }
            else
            {
                // If GrayBitmap is null, _currentBmp becomes null and OnPaint falls back to the
                // base button drawing.
                _currentBmp = _grayBmp;
            }
            this.Invalidate();
        }
        #region 自动生成的代码
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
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
            this.components = new System.ComponentModel.Container();
        }

        IContainer components;
        #endregion
    }
}
