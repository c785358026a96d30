// A stand-in for the third-party Lyquidity.Controls.ExtendedListViews list control (no registry
// serves it). A plain ListView in Details view with only the members NavDebugView uses; the
// colour, menu and style properties are kept but not drawn.
using System.Drawing;
using System.Windows.Forms;

namespace Lyquidity.Controls.ExtendedListViews
{
    public enum ColumnScaleStyle
    {
        Slide
    }

    public class ContainerListView : ListView
    {
        public ContainerListView()
        {
            View = View.Details;
            FullRowSelect = true;
        }

        public Color ColumnSortColor { get; set; }
        public Color ColumnTrackColor { get; set; }
        public Color GridLineColor { get; set; }
        public Color RowSelectColor { get; set; }
        public Color RowTrackColor { get; set; }
        public ContextMenuStrip HeaderMenu { get; set; }
        public ContextMenuStrip ItemMenu { get; set; }
        public bool VisualStyles { get; set; }
    }

    public class ToggleColumnHeader : ColumnHeader
    {
        public bool Hovered { get; set; }
        public Image Image { get; set; }
        public bool Pressed { get; set; }
        public ColumnScaleStyle ScaleStyle { get; set; }
        public bool Selected { get; set; }
        public bool Visible { get; set; }

        /// <summary>
        /// The column's place in the list; the list sets it when the column is added, so a set is ignored.
        /// </summary>
        public new int Index
        {
            get
            {
                return base.Index;
            }
            set
            {
            }
        }
    }

    public class ContainerListViewItem : ListViewItem
    {
        private ContainerSubListViewItemCollection _subItems;

        /// <summary>
        /// The cells of the row; index 0 is the item's own text.
        /// </summary>
        public new ContainerSubListViewItemCollection SubItems
        {
            get
            {
                if (_subItems == null)
                {
                    _subItems = new ContainerSubListViewItemCollection(this);
                }
                return _subItems;
            }
        }
    }

    public class ContainerSubListViewItemCollection
    {
        private readonly ListViewItem _item;

        public ContainerSubListViewItemCollection(ListViewItem item)
        {
            _item = item;
        }

        public void Add(string text)
        {
            _item.SubItems.Add(text);
        }

        public ContainerSubListViewItem this[int index]
        {
            get
            {
                return new ContainerSubListViewItem(_item.SubItems[index].Text);
            }
        }
    }

    public class ContainerSubListViewItem
    {
        public ContainerSubListViewItem(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
