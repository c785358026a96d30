/*
 * Draws a compass from two bitmaps on top of CompassView: a dial centred on the control, and a
 * pointer that pivots about a chosen row of its bitmap. Each bitmap setter disposes the bitmap it
 * replaces, so the view owns what it is given. The dial and pointer setters also rebuild a
 * TextureBrush whose tiling is shifted to line up with the rectangle the matching Draw method
 * fills. InitializeCoordinates moves the origin to the control centre, and both Draw methods fill
 * rectangles placed around that origin.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TelroVik.UI.Controls
{
    public class BitmapCompassView : CompassView
    {
        #region Properties
        public Bitmap DialMask
        {
            set { 
                if (_dialMask != null)
                {
                    _dialMask.Dispose();
                    _dialMask = null;
                }
               _dialMask= value; }
        }

        public Bitmap DialBitmap
        {
            set { if (_dialBmp != null)
            {
                _dialBmp.Dispose();
                _dialBmp = null;
            }
                _dialBmp = value;
            if (_dialBrush != null)
            {
                _dialBrush.Dispose();
                _dialBrush = null;
            }
            if (_dialBmp == null)
                return;
            _dialBrush = new TextureBrush(_dialBmp);
            // Shifting the texture by half the bitmap size makes a tile start at the dial
            // rectangle's top-left corner (-Width/2, -Height/2) for even sizes, since the texture
            // repeats every Width by Height pixels.
            _dialBrush.TranslateTransform((float)_dialBmp.Width / 2.0f,
                  (float)_dialBmp.Height / 2.0f);
            }
        }

        public Bitmap PointerBitmap
        {
            set { 
                  if (_pointerBmp != null)
                  {
                      _pointerBmp.Dispose();
                      _pointerBmp = null;
                  }
                  _pointerBmp = value;
                  CreatePointerTextureBrush();
            }
        }

        private int _vertCenterPoint = 49;
        public int VertCenterPoint
        {
            // Setting the row rebuilds the pointer brush, so the texture offset follows the new
            // pivot.
            set { _vertCenterPoint = value; CreatePointerTextureBrush(); }
        }

        private void CreatePointerTextureBrush()
        {
            if (_pointerBrush != null)
            {
                _pointerBrush.Dispose();
                _pointerBrush = null;
            }
            if (_pointerBmp == null)
                return;
            _pointerBrush = new TextureBrush(_pointerBmp);
            // An offset of Height minus the centre row is one tile period away from
            // -VertCenterPoint, where DrawLargePointers puts the rectangle top. With Height 100
            // and VertCenterPoint 49 the offset is 51, which tiles the same as -49, so bitmap row
            // 49 lands on the origin.
            float offset =(float)_pointerBmp.Height- (float)_vertCenterPoint ;
            _pointerBrush.TranslateTransform((float)_pointerBmp.Width / 2.0f,
                  offset);
        }

        #endregion

        #region Fields

        private Bitmap _dialMask;
        private Bitmap _dialBmp;
        private Bitmap _pointerBmp;

        private TextureBrush _dialBrush;
        private TextureBrush _pointerBrush;

        #endregion

        #region Constructor & Initialize


        public BitmapCompassView()
        {
            this.BackgroundImage = null;
            this.BackColor = Color.Transparent;
            PointerBitmap = TelroVik.UI.Controls.Properties.Resources.CompassPointer;
            DialBitmap = TelroVik.UI.Controls.Properties.Resources.Commpass;
            // Runs after PointerBitmap, so the brush is built again with this row; the field
            // already defaults to 49.
            VertCenterPoint = 49;
        }

        protected override void InitializeCoordinates(Graphics g)
        {
            g.TranslateTransform((float)this.Width / 2, (float)this.Height / 2);
        }

        #endregion

        #region Drawing
        protected override void DrawDial(Graphics g)
        {
            if (_dialBmp == null)
                return;

            int x = -_dialBmp.Width / 2;
            int y = -_dialBmp.Height / 2;
            Rectangle rect = new Rectangle(x, y,
             _dialBmp.Width, _dialBmp.Height);
            g.FillRectangle(_dialBrush,rect);
        }


        protected override void DrawLargePointers(Graphics g)
        {
            if (_pointerBmp == null)
                return;

            // The rectangle top is -VertCenterPoint, which puts that row of the pointer bitmap on
            // the rotation origin.
            Rectangle rect = new Rectangle(
               -_pointerBmp.Width / 2,
                -_vertCenterPoint,
                 _pointerBmp.Width,
                 _pointerBmp.Height);
            g.FillRectangle(_pointerBrush, rect);
        }


        protected override void DrawSmallPointers(Graphics g)
        {
        }
        #endregion
    }
}
