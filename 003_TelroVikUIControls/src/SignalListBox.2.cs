/*
 * Holds the data model behind a signal list box: typed collections of rows and columns,
 * per-satellite row data and a fixed-length history of carrier-to-noise readings. Each row takes
 * its brushes and history length from the SignalListBox it is built with. Its colour depends on
 * whether the satellite is listed in GSA and whether its CNo is positive. The column indexer on a
 * row reads a different field order for binary and NMEA data, so rendering code can walk columns
 * by number in either mode.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TelroVik.Utility.Global;

namespace TelroVik.UI.Controls
{
    /// <summary>
    /// Typed row collection bound to one SignalListBox, which it asks to measure each row as the
    /// row is added.
    /// </summary>
    public class SignalListBoxItem : System.Collections.CollectionBase
    {
        #region Public member
        
        /// <summary>
        /// After adding, the box's MeasureItem is called with the collection's new count and the
        /// box height. The height written into the event args is then stored on the row.
        /// </summary>
        public void Add(SignalListBoxitemData itemData)
        {
            InnerList.Add(itemData);
            MeasureItemEventArgs tempE = new MeasureItemEventArgs(null, InnerList.Count);
            _signalIistBox.MeasureItem(_signalIistBox, tempE, _signalIistBox.Height);
            itemData.ItemHeight = tempE.ItemHeight;
        }

        public void Remove(SignalListBoxitemData itemData)
        {
            InnerList.Remove(itemData);
        }

        public void RemoveAt(int index)
        {
            InnerList.RemoveAt(index);
        }

        #endregion

        #region Property

        /// <summary>
        /// An index at or past the end returns null instead of throwing. A negative index still
        /// reaches InnerList and throws.
        /// </summary>
        public SignalListBoxitemData this[int index]
        {
            get
            {
                if (index >= InnerList.Count)
                    return null;
                else
                    return (SignalListBoxitemData)InnerList[index];

            }
        }

        #endregion

        #region Construction

        public SignalListBoxItem(SignalListBox listBox)
        {
            _signalIistBox = listBox;
        }

        #endregion

        #region Field

        private SignalListBox _signalIistBox;

        #endregion
    }

    /// <summary>
    /// One point of a CNo history: the reading and the brush the row had when it was recorded.
    /// </summary>
    public class CNOHistoryItemData
    {
        #region Property

        public int Value
        {
            get { return _cnoValue; }
        }

        public Brush Brush
        {
            get { return _brush; }
        }

        #endregion

        #region Construction

        public CNOHistoryItemData(int value, Brush brush)
        {
            _cnoValue = value;
            _brush = brush;
        }
        #endregion

        #region Field

        private int _cnoValue;
        private Brush _brush;

        #endregion
    }

    /// <summary>
    /// Typed history collection whose indexer returns null at or past the end instead of throwing.
    /// </summary>
    public class CNOCollection : System.Collections.CollectionBase
    {
        #region Public member

        public void Add(CNOHistoryItemData data)
        {
            InnerList.Add(data);
        }

        #endregion

        #region Property

        public CNOHistoryItemData this[int index]
        {
            get
            {
                if (index >= InnerList.Count)
                    return null;
                else
                    return (CNOHistoryItemData)InnerList[index];

            }

        }

        #endregion
    }

    public class SignalListBoxitemData
    {
        #region Property

        public int SatelliteID
        {
            get { return this._svID; }
            set { this._svID = value; }
        }

        public int Status
        {
            get { return this._status; }
            set { this._status = value; }
        }

        public int AzimuthValue
        {
            get { return this._azValue; }
            set { this._azValue = value; }
        }

        public int ElevationValue
        {
            get { return this._elValue; }
            set { this._elValue = value; }
        }

        public int CNoValue
        {
            get { return this._cnoValue; }
            set { this._cnoValue = value; }
        }

        // Get the value of a column by its index
        public int this[int index]
        {
            get
            {
                switch (GlobalType.DataType)
                {
                    case DataType.Binary:
                        switch (index)
                        {
                            case 0:
                                return _svID;
                            case 1:
                                return _status;
                            case 2:
                                return this._azValue;
                            case 3:
                                return this._elValue;
                            case 4:
                                return this._cnoValue;
                            default:
                                break;
                        }
                        break;
                    default:
                        switch (index)
                        {
                            case 0:
                                return _svID;
                            case 1:
                                return _azValue;
                            case 2:
                                return this._elValue;
                            case 3:
                                return this._cnoValue;
                            default:
                                break;
                        }
                        break;
                }
                return -1;
            }
        }

        /// <summary>
        /// Oldest reading first. Both constructors fill it to the list box's CNOHistoryTime, e.g. 5
        /// gives four zeros followed by the current CNo.
        /// </summary>
        public Queue<CNOHistoryItemData> CNOCollection
        {
            get { return _cnoCollection; }
        }

        public int ItemHeight
        {
            get { return _itemHeight; }
            set { _itemHeight = value; }
        }

        /// <summary>
        /// Recolours the row and then drops the oldest history entry and appends the current CNo
        /// with the new brush, so the history length stays the same. Both constructors leave at
        /// least one entry, so Dequeue always has something to remove.
        /// </summary>
        public bool InGSA
        {
            set
            {
                this._idInGsa = value;
                RefreshTextColor();
                if (_cnoCollection != null)
                {
                    _cnoCollection.Dequeue();
                    _cnoCollection.Enqueue(new CNOHistoryItemData(this._cnoValue, this._textBrush));
                }
            }
        }

        public Brush TextBrush
        {
            get { return this._textBrush; }
        }
        #endregion

        #region Construction

        /// <summary>
        /// _listBox is assigned before RefreshTextColor because every brush comes from it. The
        /// history is filled after the colour is set so each seeded entry uses the row's starting
        /// brush.
        /// </summary>
        public SignalListBoxitemData(int id, int status, int az, int el, int cno, bool idInGsa, SignalListBox listBox)
        {
            this._svID = id;
            this._status = status;
            this._azValue = az;
            this._elValue = el;
            this._cnoValue = cno;
            this._idInGsa = idInGsa;
            this._listBox = listBox;
            this.RefreshTextColor();

            // If CNOHistoryTime is 1 or less this loop adds nothing and the history holds only the
            // current reading.
            for (int i = 0; i < _listBox.CNOHistoryTime - 1; i++)
            {
                _cnoCollection.Enqueue(new CNOHistoryItemData(0, _textBrush));
            }
            _cnoCollection.Enqueue(new CNOHistoryItemData(cno, _textBrush));
        }

        /// <summary>
        /// Copies the satellite values and owner but not the source's history or ItemHeight. The
        /// copy starts with a fresh zero-filled history ending in the copied CNo, and a height of
        /// 20.
        /// </summary>
        public SignalListBoxitemData(SignalListBoxitemData itemData)
        {
            this._svID = itemData._svID;
            this._status = itemData._status;
            this._azValue = itemData._azValue;
            this._elValue = itemData._elValue;
            this._cnoValue = itemData._cnoValue;
            this._idInGsa = itemData._idInGsa;
            this._listBox = itemData._listBox;
            this.RefreshTextColor();

            for (int i = 0; i < _listBox.CNOHistoryTime - 1; i++)
            {
                _cnoCollection.Enqueue(new CNOHistoryItemData(0, _textBrush));
            }
            _cnoCollection.Enqueue(new CNOHistoryItemData(_cnoValue, _textBrush));
        }
        #endregion

        #region Field

        /// <summary>
        /// -1 marks a value that was never set.
        /// </summary>
        private int _svID = -1;
        private int _status = -1;
        private int _azValue = -1;
        private int _elValue = -1;
        private int _cnoValue = -1;
        private bool _idInGsa;
        private SignalListBox _listBox;
        private List<Object> _dataList = new List<object>();
        private Queue<CNOHistoryItemData> _cnoCollection = new Queue<CNOHistoryItemData>();
        private int _itemHeight = 20;
        /// <summary>
        /// Green only until a constructor calls RefreshTextColor, which always replaces it with one
        /// of the owner's brushes.
        /// </summary>
        private Brush _textBrush = new SolidBrush(Color.Green);

        #endregion

        #region Private member

        /// <summary>
        /// The brush depends on GSA membership and CNo. In GSA with CNo above 0 gives the
        /// navigation brush. In GSA with CNo 0 or less, or outside GSA with CNo above 0, gives the
        /// captured brush. Outside GSA with CNo 0 or less gives the not-used brush.
        /// </summary>
        private void RefreshTextColor()
        {
            if (_idInGsa)
            {
                if (_cnoValue > 0)
                    _textBrush = _listBox.NavigationSatelliteBrush;
                else
                    _textBrush = _listBox.CapturedSatelliteBrush;
            }
            else
            {
                if (_cnoValue > 0)
                    _textBrush = _listBox.CapturedSatelliteBrush;
                else
                    _textBrush = _listBox.NotUsedSatelliteBrush;
            }
        }
        #endregion
    }

    public class SignalListBoxColumnData
    {
        #region EnumType
        public enum TextAlignment
        {
            Left,
            Center,
            Right
        }
        #endregion

        #region Property

        public string Name
        {
            get { return this._name; }
        }

        public int Width
        {
            get { return this._width; }
            set { this._width = value; }
        }

        public TextAlignment Alignment
        {
            get { return _textAlignment; }
        }
        #endregion

        #region Construction

        /// <summary>
        /// Name and alignment are fixed at construction, and only the width can change afterwards.
        /// </summary>
        public SignalListBoxColumnData(string name, int width, TextAlignment alignment)
        {
            _name = name;
            _width = width;
            _textAlignment = alignment;
        }
        #endregion

        #region Field

        private string _name;
        private int _width;
        private TextAlignment _textAlignment;
        #endregion
    }

    public class SignalListBoxColumnCollection : System.Collections.CollectionBase
    {
        // Methods 
        public void Add(SignalListBoxColumnData data)
        {
            InnerList.Add(data);
        }

        public void Remove(SignalListBoxColumnData data)
        {
            InnerList.Remove(data);
        }

        //Property
        public SignalListBoxColumnData this[int index]
        {
            // This indexer has no bounds check, so an index outside the collection throws rather
            // than returning null.
            get { return (SignalListBoxColumnData)InnerList[index]; }
        }

    }
}
