using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using TelroVik.UI.CustomControl;
using Xunit;

namespace TelroVik.Tests
{
    /// <summary>
    /// The skinned track bar and button of 004 on a shown form, driven by the mouse handlers.
    /// </summary>
    public class CustomControlTests
    {
        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        static void Mouse(Control c, string handler, MouseButtons button, int x, int y)
        {
            c.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(c, new object[] { new MouseEventArgs(button, 1, x, y, 0) });
        }

        [Fact]
        public void SkinTrackBarPlacesAndDragsTheThumbWithinANonZeroMinimum()
        {
            SkinTrackBar bar = new SkinTrackBar();
            using (Form form = new Form())
            {
                form.Controls.Add(bar);
                form.Show();
                bar.Width = 200;
                bar.TrackBarThumbImage = new Bitmap(10, 16);
                bar.Maximum = 100;
                bar.Minimum = 50;
                // The lowest value puts the thumb at the left end.
                bar.Value = 50;
                Assert.Equal(0, Field<Rectangle>(bar, "_rcThumb").Left);

                // Dragging the thumb to the middle gives the middle of the range.
                Mouse(bar, "OnMouseDown", MouseButtons.Left, 2, 8);
                Mouse(bar, "OnMouseMove", MouseButtons.Left, 100, 8);
                Mouse(bar, "OnMouseUp", MouseButtons.Left, 100, 8);
                Assert.Equal(75, bar.Value);

                // An empty range, such as a maximum of 0 with the default minimum, keeps the thumb left.
                bar.Minimum = 0;
                bar.Maximum = 0;
                Assert.Equal(0, Field<Rectangle>(bar, "_rcThumb").Left);
            }
        }

        [Fact]
        public void SkinButtonLeavesThePressedImageOnRelease()
        {
            SkinButton button = new SkinButton();
            Bitmap normal = new Bitmap(32, 32), down = new Bitmap(32, 32), highlight = new Bitmap(32, 32);
            using (Form form = new Form())
            {
                form.Controls.Add(button);
                form.Show();
                button.Size = new Size(32, 32);
                button.NormalBitmap = normal;
                button.DownBitmap = down;
                button.HighlightBitmap = highlight;
                Mouse(button, "OnMouseDown", MouseButtons.Left, 16, 16);
                Assert.Same(down, Field<Bitmap>(button, "_currentBmp"));
                // Released over the button: the highlight, as while the mouse rests on it.
                Mouse(button, "OnMouseUp", MouseButtons.Left, 16, 16);
                Assert.Same(highlight, Field<Bitmap>(button, "_currentBmp"));
            }
        }
    }
}
