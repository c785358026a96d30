/*
 * A Windows Forms control that paints a header strip above a stack of equally tall rows. Each row
 * shows integer column values, then a strip of CNO history bars scaled against 55. MeasureItem
 * sets the row heights by splitting the client height below the header by ItemsPerPage, and
 * OnSizeChanged and the ItemsPerPage setter rerun it and drop the cached value font. OnPaint calls
 * ValueTextFont to rebuild that font and clamp column widths, draws the header, then calls
 * OnDrawItem per row, which hands off to DrawListItem. Printing repeats the row pass on copies of
 * the items sized to the page margins, and Snapshot saves the on-screen rendering to a file.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Diagnostics;
namespace TelroVik.UI.Controls
{
    public class SignalListBox : System.Windows.Forms.UserControl
    {
        #region fields
        /// <summary>
        /// Height in pixels of the header strip; MeasureItem subtracts it before dividing the rest
        /// among rows, and OnPaint starts the first row below it.
        /// </summary>
        private int _headerheight = 24;
        private System.ComponentModel.IContainer components;
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit Dispose, not from a
            // finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Drawing.Printing.PrintDocument printDocument;

        /// <summary>
        /// Each column's stored Width is in screen pixels of this control; drawing scales it by the
        /// target width over the control's Width, and ValueTextFont may overwrite it.
        /// </summary>
        private SignalListBoxColumnCollection _columns = new SignalListBoxColumnCollection();

        /// <summary>
        /// Number of rows that share the client height; the ItemsPerPage setter keeps it at 12 or
        /// more.
        /// </summary>
        private int itemsPerPage = 12;
        private Color _itemBackgroundColor1 = Color.FromArgb(255, 214, 227, 188);
        private Color _itemBackgroundColor2 = Color.FromArgb(255, 234, 241, 221);

        private Bitmap _headerBackgroundImage = Properties.Resources.ListBoxHeaderBk;
		private Color _headerSpliteColor = Color.FromArgb(255, 158, 182, 206);
        /// <summary>
        /// Number of CNO history slots a row's bar strip is split into, and the count of time
        /// labels in the header minus one.
        /// </summary>
        private int _cnoHistoryTime = 10;
        private int _itemHeight = 20;

		private Brush _navgationSatelliteBrush = new SolidBrush(Color.Green);
		private Brush _capturedSatellliteBrush = new SolidBrush(Color.Blue);
		private Brush _notUsedSatelliteBrush = new SolidBrush(Color.Red);
        /// <summary>
        /// Row collection, created in the constructor with this control as its owner.
        /// </summary>
        private SignalListBoxItem _items;
        #endregion

        public SignalListBox()
        {
            InitializeComponent();
            // Every paint redraws the whole surface, so buffering plus skipping the separate
            // background erase keeps repeated repaints from flickering.
            base.DoubleBuffered = true;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			_items = new SignalListBoxItem(this);
        }

        /// <summary>
        /// Cached font for row values, built lazily by ValueTextFont and set back to null whenever
        /// row heights or the drawing target change, so the next pass rebuilds it.
        /// </summary>
        private System.Drawing.Font valueTextFont;
        private readonly object _fontLock = new object();
        #region override function

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Row heights depend only on the new control height, so every row is remeasured here
            // rather than in paint.
            Graphics g = this.CreateGraphics();
            int itemIndex = 0;
            foreach (SignalListBoxitemData itemData in Items)
            {
                MeasureItemEventArgs measureE = new MeasureItemEventArgs(g, itemIndex);
                this.MeasureItem(this, measureE, this.Height);
                itemData.ItemHeight = measureE.ItemHeight;
                itemIndex++;
            }

            // The cached font was sized for the old row height; clearing it makes the next OnPaint
            // size a new one.
            if (valueTextFont != null)
            {
                valueTextFont.Dispose();
                valueTextFont = null;
            }
            g.Dispose();
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            DateTime startTime = System.DateTime.Now;
            int itemIndex = 0;
            int top = 0;
            // Must run before any row is drawn: DrawListItem uses valueTextFont directly, and this
            // call may also shrink column widths that DrawHeader reads.
            ValueTextFont(e.Graphics, ClientRectangle);
            // The header always gets the top _headerheight pixels; rows are then stacked downward
            // using each item's measured height.
            DrawHeader(e.Graphics, new Rectangle(ClientRectangle.Left, top, Width, _headerheight));
            top += _headerheight;
            foreach (SignalListBoxitemData itemData in Items)
            {
                DrawItemEventArgs drawE = new DrawItemEventArgs(e.Graphics, this.Font,
                    new Rectangle(ClientRectangle.Left, top, Width, itemData.ItemHeight),
                    itemIndex,
                    DrawItemState.Default);
                this.OnDrawItem(drawE);
                itemIndex++;
                top += itemData.ItemHeight;
            }
            // Logs how long the full repaint took, for timing only; nothing reads it back.
            Trace.Write("Signal View OnPaint Spend time:");
            Trace.WriteLine(System.DateTime.Now - startTime);
        }

        #endregion

        /// <summary>
        /// Example: height 264 with the 24-pixel header and 12 rows per page gives (264 - 24) / 12
        /// = 20. Integer division drops any remainder, so a few pixels may stay blank at the
        /// bottom. A height of zero or less leaves e.ItemHeight as it was.
        /// </summary>
        public void MeasureItem(object sender, MeasureItemEventArgs e, int height)
        {
            if (height > 0)
            {
                e.ItemHeight = (height - _headerheight) / ItemsPerPage;
            }
        }

        protected virtual void OnDrawItem(DrawItemEventArgs e)
        {
            Graphics g = e.Graphics;
            // Zero-sized rows occur when the control is very short; nothing is drawn for them.
            if (e.Bounds.Width <= 0 || e.Bounds.Height <= 0)
            {
                return;
            }
            // Rows alternate between the two background colours by index parity, starting with
            // _itemBackgroundColor2 at index 0.
            bool isOdd = (e.Index % 2) != 0;
            Color backgroundColor = _itemBackgroundColor1;
            if (isOdd)
            {
                backgroundColor = _itemBackgroundColor1;
            }
            else
            {
                backgroundColor = _itemBackgroundColor2;
            }
            g.FillRectangle(new SolidBrush(backgroundColor), e.Bounds);

            // Focus drawing 
            if (e.State == DrawItemState.Selected)
            {
                e.DrawFocusRectangle();
            }

            if (e.Index >= 0)
            {
                // A negative index skips all content drawing and leaves only the background fill.
                object item = Items[e.Index];
                if (item == null || !(item is SignalListBoxitemData))
                {
                    return;
                }
                SignalListBoxitemData itemData = Items[e.Index];
                if (itemData == null)
                {
                    return;
                }
                DrawListItem(g, e.Bounds, itemData);
            }
        }


        private void DrawHeader(Graphics g, Rectangle headerRect)
        {
            if (_headerBackgroundImage != null)
            {
                ImageAttributes imgAttr = new ImageAttributes();
                // Flipped tiling lets a small header bitmap stretch across the full header width.
                imgAttr.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipX);
                g.DrawImage(_headerBackgroundImage,
                    headerRect,
                    0, 0, _headerBackgroundImage.Width, _headerBackgroundImage.Height,
                    GraphicsUnit.Pixel, imgAttr);
            }
            System.Drawing.Pen _headerPen = new Pen(_headerSpliteColor);
			System.Drawing.SolidBrush brush = new SolidBrush(this.ForeColor);
			System.Drawing.StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Center;
			sf.FormatFlags = System.Drawing.StringFormatFlags.LineLimit;
            int left = headerRect.Left;
            int width = 0;
            // Each column's text is centred horizontally; the column's Alignment sets
            // LineAlignment, which places the text Near, Center or Far vertically within the
            // header.
            for (int i = 0; i < Columns.Count; i++)
            {
                SignalListBoxColumnData column = Columns[i];
                if (column != null)
                {
                    // On screen headerRect.Width equals Width, so this is the stored width. On
                    // another target it is scaled, e.g. 40 * 650 / 400 = 65.
                    int columnWidth = column.Width * headerRect.Width / Width;
                    Rectangle columnRect = new Rectangle(left, headerRect.Top, columnWidth, headerRect.Height);
                    switch (column.Alignment)
                    {
                        case TelroVik.UI.Controls.SignalListBoxColumnData.TextAlignment.Left:
                            sf.LineAlignment = StringAlignment.Near;
                            break;
                        case TelroVik.UI.Controls.SignalListBoxColumnData.TextAlignment.Center:
                            sf.LineAlignment = StringAlignment.Center;
                            break;
                        case TelroVik.UI.Controls.SignalListBoxColumnData.TextAlignment.Right:
                            sf.LineAlignment = StringAlignment.Far;
                            break;
                    }
                    g.DrawString(column.Name, this.Font, brush, columnRect, sf);
                    g.DrawLine(_headerPen, columnRect.Right, columnRect.Top, columnRect.Right, columnRect.Bottom);
                    left += columnWidth;
                    width += columnWidth;
                }
            }

            SizeF cnoNumberSize = g.MeasureString("55", this.Font);
            // The CNO area takes what the columns leave, minus room for a "55" label on the right.
            // Example: 330 pixels left and a 30-pixel label give a width of 300.
            Rectangle cnoRect = new Rectangle(left, headerRect.Top, headerRect.Width - width - (int)cnoNumberSize.Width, headerRect.Height);
            StringFormat cnoSF = new StringFormat();
            cnoSF.Alignment = StringAlignment.Near;
            cnoSF.LineAlignment = StringAlignment.Center;
            cnoSF.FormatFlags = System.Drawing.StringFormatFlags.LineLimit;
            // Continuing the example, 300 / 10 gives 30-pixel slots.
            int rectWidth = cnoRect.Width / _cnoHistoryTime;
            // The loop is inclusive, so with 10 slots it writes 11 labels, "-10" through "0". The
            // last label starts at the slot area's right edge, in the space kept for "55".
            for (int i = 0; i <= _cnoHistoryTime; i++)
            {
                string timeStr = string.Format("{0}", i - _cnoHistoryTime);
                g.DrawString(timeStr, this.Font, brush, new Rectangle(cnoRect.Left + i * rectWidth, cnoRect.Top, rectWidth, cnoRect.Height), cnoSF);
            }
        }

        private void DrawListItem(Graphics g, Rectangle itemRect, SignalListBoxitemData itemData)
        {
			System.Drawing.StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Center;
			sf.LineAlignment = StringAlignment.Center;

			System.Drawing.SolidBrush brush = new SolidBrush(this.ForeColor);

            int left = itemRect.Left;
            int width = 0;
            for (int i = 0; i < Columns.Count; i++)
            {
                SignalListBoxColumnData column = Columns[i];
                if (column != null)
                {
                    int columnWidth = column.Width * itemRect.Width / Width;
                    Rectangle columnRect = new Rectangle(left, itemRect.Top, columnWidth, itemRect.Height);
                    switch (column.Alignment)
                    {
                        case TelroVik.UI.Controls.SignalListBoxColumnData.TextAlignment.Left:
                            sf.LineAlignment = StringAlignment.Near;
                            break;
                        case TelroVik.UI.Controls.SignalListBoxColumnData.TextAlignment.Center:
                            sf.LineAlignment = StringAlignment.Center;
                            break;
                        case TelroVik.UI.Controls.SignalListBoxColumnData.TextAlignment.Right:
                            sf.LineAlignment = StringAlignment.Far;
                            break;
                    }
                    // A negative value leaves the cell empty, while its width is still counted so
                    // later columns stay aligned.
                    int valueInt = itemData[i];
                    if (valueInt >= 0)
                    {
                        g.DrawString(itemData[i].ToString(), valueTextFont, itemData.TextBrush, columnRect, sf);
                    }
                    left += columnWidth;
                    width += columnWidth;
                }
            }

            // 绘制 CNO
            System.Drawing.Pen _headerPen = new Pen(this.ForeColor);
            SizeF cnoNumberSize = g.MeasureString("55", this.Font);
            // The bar area is inset by 2 pixels top and bottom so adjacent rows' bars do not
            // touch.
            Rectangle cnoRect = new Rectangle(left, itemRect.Top + 2, itemRect.Width - width - (int)cnoNumberSize.Width, itemRect.Height - 4);
            int rectWidth = cnoRect.Width / _cnoHistoryTime;
            // Slot positions come from the history's own order, one slot per entry, while slot
            // width comes from _cnoHistoryTime.
            TelroVik.UI.Controls.CNOHistoryItemData[] cnoItems = itemData.CNOCollection.ToArray();
			for (int i = 0; i < cnoItems.Length; i++)
			{
                Rectangle rect = new Rectangle(cnoRect.Left + i * rectWidth, cnoRect.Top, rectWidth, cnoRect.Height);
                TelroVik.UI.Controls.CNOHistoryItemData item = cnoItems[i];
                // Bars grow from the bottom so that 55 fills the slot height. Example: value 33 in
                // a 20-pixel slot gives 33 * 20 / 55 = 12 pixels.
                int cno = item.Value * rect.Height / 55;
                // Negative history values draw an empty slot instead of a rectangle with negative
                // height.
                if (cno < 0)
                {
                    cno = 0;
                }
                Rectangle cnoValueRect = new Rectangle(rect.Left, rect.Top + rect.Height- cno, rectWidth, cno);
                g.FillRectangle(item.Brush, cnoValueRect);
                g.DrawRectangle(_headerPen, rect);
            }

            // "55" at the top right and "0" at the bottom right label the bar scale for this row.
            g.DrawString("55", this.Font, brush, new PointF(cnoRect.Right, itemRect.Top));
            sf.Alignment = StringAlignment.Near;
            sf.LineAlignment = StringAlignment.Far;
            Rectangle zeroRect = new Rectangle(cnoRect.Right, itemRect.Top, rectWidth, itemRect.Height);
            g.DrawString("0", this.Font, brush, zeroRect, sf);

        }

        private System.Drawing.Font ValueTextFont(Graphics g, System.Drawing.Rectangle rect)
        {
            // The work below runs only when the cache is empty, so repeated paints at one size
            // reuse one font.
            if (valueTextFont == null)
            {
                float fontSize = this.Font.Size;
                if (Items[1] != null)
                {
                    // Scales the control's font so its line height fits the second row's height
                    // less 4 pixels. Example: row height 24, font size 9 and font height 14 give
                    // 20 * 9 / 14 ≈ 12.9.
                    fontSize = (Items[1].ItemHeight - 4) * this.Font.Size / this.Font.Height;
                }
                // The size is clamped to the range 6 to 28 both here and after the width check
                // below.
                if (fontSize <= 0.01f)
                {
                    fontSize = 6;
                }
                if (fontSize > 28f)
                {
                    fontSize = 28;
                }
                valueTextFont = new System.Drawing.Font(this.Font.FontFamily, fontSize, this.Font.Style);
                SizeF valueSizeMax = g.MeasureString("99999", valueTextFont);
                SizeF valueSizeMin = g.MeasureString("9999", valueTextFont);
                // If five-digit values in every column would take more than half the drawing
                // width, the size is scaled down so they fit in that half.
                if (valueSizeMax.Width * Columns.Count > rect.Width / 2f)
                {
                    fontSize = rect.Width / 2f / Columns.Count * valueTextFont.Size / valueSizeMax.Width;
                    if (fontSize <= 0.01f)
                    {
                        fontSize = 6;
                    }
                    if (fontSize > 28f)
                    {
                        fontSize = 28;
                    }
                    valueTextFont = new System.Drawing.Font(this.Font.FontFamily, fontSize, this.Font.Style);

                    valueSizeMax = g.MeasureString("99999", valueTextFont);
                    valueSizeMin = g.MeasureString("9999", valueTextFont);
                }
                // Each column is clamped to lie between the measured widths of "9999" and "99999"
                // in the chosen font. These are the stored widths that header and rows use from
                // then on.
                foreach (SignalListBoxColumnData column in Columns)
                {
                    if (column != null)
                    {
                        if (column.Width >= valueSizeMax.Width)
                        {
                            column.Width = (int)valueSizeMax.Width;
                        }
                        else if (column.Width <= valueSizeMin.Width)
                        {
                            column.Width = (int)valueSizeMin.Width;
                        }
                    }
                }
                // Column widths may have changed after the header was drawn, so the header strip
                // is repainted.
                Invalidate(new Rectangle(0, 0, Width, _headerheight));
            }
            return valueTextFont;
        }
        #region properties

        public SignalListBoxItem Items
        {
            get
            {
                return _items;
            }
        }

        public SignalListBoxColumnCollection Columns
        {
            get
            {
                return _columns;
            }
        }

        public int ItemsPerPage
        {
            get
            {
                return itemsPerPage;
            }
            set
            {
                // Values under 12 are raised to 12. Heights are then remeasured and the font cache
                // is dropped at once.
                itemsPerPage = value;
                if (itemsPerPage < 12)
                {
                    itemsPerPage = 12;
                }
                OnSizeChanged(null);
            }
        }

        /// <summary>
        /// 偶数行背景颜色
        /// </summary>
        public Color ItemBackgroundColor1
        {
            set
            {
                _itemBackgroundColor1 = value;
            }
        }

        /// <summary>
        /// 奇数行背景颜色
        /// </summary>
        public Color ItemBackgroundColor2
        {
            set
            {
                _itemBackgroundColor2 = value;
            }
        }

        public int CNOHistoryTime
        {
            get
            {
                return _cnoHistoryTime;
            }
            set
            {
                // Takes effect on the next paint; this setter does not invalidate the control.
                _cnoHistoryTime = value;
            }
        }

        public int ItemHeight
        {
            set
            {
                _itemHeight = value;
            }
        }

        public Brush NavigationSatelliteBrush
        {
            get
            {
                return _navgationSatelliteBrush;
            }
            set
            {
                _navgationSatelliteBrush = value;
            }
        }

        public Brush CapturedSatelliteBrush
        {
            get
            {
                return _capturedSatellliteBrush;
            }
            set
            {
                _capturedSatellliteBrush = value;
            }
        }

        public Brush NotUsedSatelliteBrush
        {
            get
            {
                return _notUsedSatelliteBrush;
            }
            set
            {
                _notUsedSatelliteBrush = value;
            }
        }

        /// <summary>
        /// Wired to printDocument_PrintPage in InitializeComponent, so printing through this
        /// document renders the current rows.
        /// </summary>
        public System.Drawing.Printing.PrintDocument PrintDocument
        {
            get
            {
                return printDocument;
            }
        }



        /// <summary>
        /// Prints the rows on copies of the items so that setting print row heights leaves the
        /// on-screen heights untouched.
        /// </summary>
        private void printDocument_PrintPage(object sender,
                System.Drawing.Printing.PrintPageEventArgs e)
        {
            // Measure Item Height
            SignalListBoxItem printItems = new SignalListBoxItem(this);
            int itemIndex = 0;
            foreach (SignalListBoxitemData itemData in Items)
            {
                // Each row is copied, and its height is measured against the page's margin height
                // rather than the control's height.
                printItems.Add(new SignalListBoxitemData(itemData));
                MeasureItemEventArgs measureE = new MeasureItemEventArgs(e.Graphics, itemIndex);
                this.MeasureItem(this, measureE, e.MarginBounds.Height);
                printItems[itemIndex].ItemHeight = measureE.ItemHeight;
                itemIndex++;
            }
            // The screen font is discarded before printing so ValueTextFont rebuilds a font sized
            // for the printed rows, and it is discarded again afterwards so the next paint builds
            // a screen-sized one.
            // The page is drawn on a bitmap, 3 pixels to the 1/100 inch, and the bitmap into the
            // margins: under Mono the printer's text lands at 100/72 of its place, off its rows.
            Bitmap page = new Bitmap(e.MarginBounds.Width * 3, e.MarginBounds.Height * 3);
            Graphics g = Graphics.FromImage(page);
            g.ScaleTransform(3, 3);
            g.TranslateTransform(-e.MarginBounds.Left, -e.MarginBounds.Top);
            // The font is discarded, rebuilt for the page, used, and discarded again as one locked
            // step.
            lock (_fontLock)
            {
                if (valueTextFont != null)
                {
                    valueTextFont.Dispose();
                    valueTextFont = null;
                }
                ValueTextFont(g, e.MarginBounds);
                itemIndex = 0;
                int top = e.MarginBounds.Top;
                foreach (SignalListBoxitemData itemData in printItems)
                {
                    DrawItemEventArgs drawE = new DrawItemEventArgs(g, this.Font,
                        new Rectangle(e.MarginBounds.Left, top, e.MarginBounds.Width, itemData.ItemHeight),
                        itemIndex,
                        DrawItemState.Default);
                    OnDrawItem(drawE);
                    itemIndex++;
                    top += itemData.ItemHeight;
                }
                if (valueTextFont != null)
                {
                    valueTextFont.Dispose();
                    valueTextFont = null;
                }
            }
            // The high-resolution bitmap is scaled down into the margins, then the bitmap, its
            // graphics and the row copies are released.
            e.Graphics.DrawImage(page, e.MarginBounds);
            g.Dispose();
            page.Dispose();
            printItems.Clear();
        }
        #endregion

        private void InitializeComponent()
        {
            this.printDocument = new System.Drawing.Printing.PrintDocument();
            this.SuspendLayout();
            // 
            // printDocument
            // 
            this.printDocument.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument_PrintPage);
            // 
            // SignalListBox
            // 
            this.Name = "SignalListBox";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Renders the control's client area through DrawToBitmap, passes the image to
        /// BaseView.SaveImage with the given path, and disposes the bitmap afterwards.
        /// </summary>
        public void Snapshot(string file)
        {
            Rectangle rect = this.ClientRectangle;
            Bitmap bmp = new Bitmap(rect.Width, ClientRectangle.Height);
            Rectangle drawRect = new Rectangle(0, 0, ClientRectangle.Width, ClientRectangle.Height);
            this.DrawToBitmap(bmp, drawRect);
            BaseView.SaveImage(bmp, file);
            bmp.Dispose();
        }
    }
}
