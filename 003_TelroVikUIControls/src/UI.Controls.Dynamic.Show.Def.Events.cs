/*
 * Turns incoming playback records, NMEA sentences or binary frames, into track points in
 * _positionList. A position record appends a point, and the other records of the same cycle fill
 * in dilution, speed and satellite counts on the newest point and mark it Ready. Each appended
 * point also updates the four bound entries in _edgeValues, which are padded to a minimum span.
 * SaveData and LoadData write and read the edges, the first point and the list as XML, in a fixed
 * element order shared by WriteValues and ReadValues. Setters for pane width, grid lines and zoom
 * limits raise the status event and re-anchor the view through UpdateView or ResetScrollPosition.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TelroVik.UI.Controls
{
    public partial class DynamicShowView
    {
        #region Constant definitions

        //
        // Constant definitions
        //
        const string minLat = "minLat";
        /// <summary>
        /// These four strings are both the keys of _edgeValues and the XML element names SaveData
        /// writes around each edge point, so renaming one changes the saved file layout.
        /// </summary>
        const string maxLat = "maxLat";
        const string minLon = "minLon";
        const string maxLon = "maxLon";
        /// <summary>
        /// _majorVer and _subVer go into every saved file's Version element. ReadValues reads an
        /// optional field only when the file's sub-version is high enough, so a newly saved field
        /// needs a higher _subVer and a matching check there.
        /// </summary>
        const int _majorVer = 1;
        const int _subVer = 3;
        /// <summary>
        /// Spacing in pixels that DrawTracks gives each fanned-out point along a ring; it also sets
        /// the area budget used to pick the ring radius.
        /// </summary>
        const int _pointLength = 30;

        #endregion Constant definitions

        #region Member definition

        /// <summary>
        /// These colours are only stored and returned by the ColorFor*NavSatellites properties;
        /// DrawPoint chooses among the bitmap fields below instead.
        /// </summary>
        private Color _colorFor3Satellites = Color.FromArgb(255, 255, 0, 0);
        private Color _colorFor4Satellites = Color.FromArgb(255, 255, 128, 0);
        private Color _colorFor5Satellites = Color.FromArgb(255, 255, 255, 0);
        private Color _colorFor7Satellites = Color.FromArgb(255, 0, 255, 0);
        /// <summary>
        /// Pixel width of one grid pane, which is the zoom level; the starting value of 121 makes
        /// ZoomDelta return 12.
        /// </summary>
        private int _pangWidth = 5 * 24 + 1;
        //Latitude direction change
        private int _deltaLat = 100000;
        //Longitude direction change
        private int _deltaLon = 100000;
        /// <summary>
        /// Switches the coordinate labels drawn beside each grid line.
        /// </summary>
        private bool _showLatLonValues = true;
        /// <summary>
        /// Width of the square used for mouse hit tests; the drawn size of a point comes from
        /// GetRadius and its HDOP instead.
        /// </summary>
        private int _pointMaxRadius = 10;
        /// <summary>
        /// When true, UpdateView keeps the newest point at the centre; a drag or an arrow-key pan
        /// turns it off.
        /// </summary>
        private bool _autoScrollToCurrentPoint = true;
        private bool _showLatitudeLines = true;

        private bool _showLongitudeLines = true;
        private bool _showLinesBetweenPoints = true;
        /// <summary>
        /// First point received or loaded. GetTopLeftEdge and GetBottomRightEdge copy it as a
        /// template, and DrawTracks draws nothing while it is null.
        /// </summary>
        private LATLONGAndRealLength _firstLatLongPoint = null;
        /// <summary>
        /// Bounds for ZoomIn and ZoomOut; the minimum is recomputed from the client size in
        /// UpdateView and DrawLatLonLine.
        /// </summary>
        private int _maxPaneWidth = 3600;
        private int _minPaneWidth = 1;
        /// <summary>
        /// Private backing delegate for DynamicShowViewStatusChangedEvent; the class raises it by
        /// calling the field directly after a null check.
        /// </summary>
        private EventHandler<DynamicShowViewStatusArgs> DynamicShowViewStatusChanged;
        /// <summary>
        /// Caches the last value the ZoomDelta getter computed. Arrow-key panning in
        /// ProcessDialogKey reads this field directly, so its step is 48 pixels until ZoomDelta is
        /// first read.
        /// </summary>
        private int _zoomDelta = 48;
        private EventHandler<ScaleValueChangedArgs> ScaleValueChangedDelegate;

        /// <summary>
        /// Point bitmaps that DrawPoint chooses by navigation-satellite count; the public bitmap
        /// setters replace the red, yellow, green and remark images.
        /// </summary>
        private Bitmap redBmp = Properties.Resource.Red;
        private Bitmap orangeBmp = Properties.Resource.Orange;
        private Bitmap yellowBmp = Properties.Resource.Yellow;

        private Bitmap greenBmp = Properties.Resource.Green;
        private Bitmap pointBkBmp = Properties.Resource.PointBK;
        private Bitmap remarkBmp = Properties.Resource.R;
        private Bitmap terrainBmp = Properties.Resources.T;

        /// <summary>
        /// All points in arrival order. The newest entry is the one that GSA, GSV, VTG and binary
        /// satellite records complete, and DataReceived trims the list from the front once it
        /// reaches 21600 entries.
        /// </summary>
        private List<LATLONGAndRealLength> _positionList = new List<LATLONGAndRealLength>();
        /// <summary>
        /// Bounding points of the track, keyed by minLat, maxLat, minLon and maxLon. Clear empties
        /// the dictionary, and DataReceived or LoadData refill it.
        /// </summary>
        private Dictionary<string, LATLONGAndRealLength> _edgeValues = new Dictionary<string, LATLONGAndRealLength>();
        /// <summary>
        /// GSV sentences of the current cycle, collected until the one whose order equals the total
        /// arrives; a GGA sentence starts a new cycle and empties the list.
        /// </summary>
        private List<Utility.Parser.NMEA.GSVFormatter> _gsvFormatterList = new List<Utility.Parser.NMEA.GSVFormatter>();
        /// <summary>
        /// Last GGA sentence seen; VTG speed is applied only after one exists.
        /// </summary>
        private Utility.Parser.NMEA.GGAFormatter _ggaFormatter;
        /// <summary>
        /// Last GSA sentence of the current cycle, reset by each GGA. Its satellite-ID count
        /// becomes the newest point's navigation count when the GSV set completes.
        /// </summary>
        private Utility.Parser.NMEA.GSAFormatter _gsaFormatter;

        /// <summary>
        /// Grid-line visibility saved when the pane width drops to 24 or below, so the lines can be
        /// restored when the width rises past 24 again.
        /// </summary>
        private bool _tempShowLatLines = true;
        private bool _tempShowLonLines = true;
        /// <summary>
        /// Maps keys to terrain names. ProcessDialogKey looks up each key press here, and
        /// LoadAccelerateKeyForTerrain fills the map from a file.
        /// </summary>
        private AccelerateKeyForTerrain accelerateKeyForTerrain = new AccelerateKeyForTerrain();
        private bool _allowRedraw = true;

        /// <summary>
        /// Points that overlapped under the last click, drawn fanned out in rings when there are
        /// more than one. _cascadeRect holds the hit rectangles DrawTracks computes for them, in
        /// the same index order.
        /// </summary>
        private List<LATLONGAndRealLength> _cascadePointList = new List<LATLONGAndRealLength>();
        private List<Rectangle> _cascadeRect = new List<Rectangle>();

        /// <summary>
        /// Size of one space in the control font, measured in the Load handler and used to offset
        /// longitude labels.
        /// </summary>
        private SizeF _charSize;
        /// <summary>
        /// Mouse position at the previous drag step; each move shifts the scroll origin by the
        /// difference and then stores the new position.
        /// </summary>
        private Point _startMovePoint;
        private ToolTip _pointInforTip;
        /// <summary>
        /// Number of grid panes across the fixed latitude and longitude extents, recomputed by
        /// UpdateView from DeltaLatitude and DeltaLongitude.
        /// </summary>
        private int _latNum;
        private int _lonNum;
        /// <summary>
        /// Set by a left press on empty space and cleared on mouse up; mouse moves pan the view
        /// only while it is set.
        /// </summary>
        private bool _allowDrag;
        private Cursor _handMoveCursor;
        /// <summary>
        /// Whether any plotted point or any fanned-out point was under the cursor at the last move.
        /// It is compared on each move so the view repaints only when that state flips.
        /// </summary>
        private bool _hasMouseOverPoint;
        private bool _hasMouseOverPointIncascadeList;
        /// <summary>
        /// Terrain name and key name stamped on each new point while logTerrain is true;
        /// ProcessDialogKey sets or clears all three together.
        /// </summary>
        private string currentTerrain;
        private string currentTerrainKey;
        private bool logTerrain;
        /// <summary>
        /// The ready point under the mouse when the context menu opened; Clear terrain clears it.
        /// </summary>
        private LATLONGAndRealLength _terrainPoint;
        /// <summary>
        /// Scroll origin in pixels, the screen position of the fixed top-left extent. Arithmetic on
        /// it is negated, so the Right arrow key makes xStartPos smaller.
        /// </summary>
        private double xStartPos;
        private double yStartPos;
        /// <summary>
        /// Pane width before the current zoom step. UpdateView uses it to convert the anchor screen
        /// point back into coordinates before applying the new width.
        /// </summary>
        private int oldPaneWidth;

        /// <summary>
        /// Records which zoom action led to the next UpdateView, so that UpdateView can choose the
        /// anchor point.
        /// </summary>
        private enum ZoomType
        {
            ZoomIn, ZoomOut, ZoomMin, ZoomMax, None
        }
        /// <summary>
        /// UpdateView resets this to None only when auto-scroll is off. With auto-scroll on, the
        /// value stays set, so later UpdateView calls still treat the view as zooming.
        /// </summary>
        private ZoomType zoomType = ZoomType.None;

        #endregion Member definition

        #region Structure

        /// <summary>
        /// Turns on user-painted, double-buffered drawing with repaint on resize. It then seeds
        /// _edgeValues with points at latitude and longitude zero, so the first fix is compared
        /// against existing entries.
        /// </summary>
        public DynamicShowView()
        {
            InitializeComponent();

            this.ResizeRedraw = true;
            this.SetStyle(ControlStyles.UserPaint |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer, true);
            InitEdgeValues();
        }

        #endregion Structure

        #region Members
        /// <summary>
        /// Each of the four ColorFor*NavSatellites properties only stores and returns its colour.
        /// </summary>
        public Color ColorFor3NavSatellites
        {
            get { return _colorFor3Satellites; }
            set { _colorFor3Satellites = value; }
        }

        public Color ColorFor4NavSatellites
        {
            get { return _colorFor4Satellites; }
            set { _colorFor4Satellites = value; }
        }

        public Color ColorFor5NavSatellites
        {
            get { return _colorFor5Satellites; }
            set { _colorFor5Satellites = value; }
        }

        public Color ColorFor7NavSatellites
        {
            get { return _colorFor7Satellites; }
            set { _colorFor7Satellites = value; }
        }

        /// <summary>
        /// Hides both grid-line sets when the width falls from above 24 to 24 or below, and
        /// restores the saved flags when it rises back above 24. It then re-anchors the scroll
        /// through ResetScrollPosition. It neither clamps to the pane-width limits nor sets
        /// zoomType.
        /// </summary>
        public int PaneWidth
        {
            get { return _pangWidth; }
            set
            {

                // Captured before the assignment because ResetScrollPosition needs the width that
                // the current scroll origin was computed with.
                int oldPaneWidth = PaneWidth;
                _pangWidth = value;

                //当PaneWidth小于24的时候，将经线纬线取消
                if (_pangWidth <= 24 && oldPaneWidth > 24)
                {
                    _tempShowLonLines = _showLongitudeLines;
                    _tempShowLatLines = _showLatitudeLines;

                    ShowLongitudeLines = false;
                    ShowLatitudeLines = false;
                }
                // Example: going from 20 to 30 crosses 24 upward and restores the flags saved when
                // the width last dropped.
                if (PaneWidth > 24 && oldPaneWidth <= 24)
                {
                    ShowLongitudeLines = _tempShowLonLines;
                    ShowLatitudeLines = _tempShowLatLines;
                }

                //ZoomIn or ZoomOut
                ResetScrollPosition(oldPaneWidth);

            }
        }

        /// <summary>
        /// Grid step per pane, in the scaled units UpdateView uses for pane counts (coordinate
        /// times 10000). With 100000, the fixed latitude span gives 1800 panes and the longitude
        /// span 3600.
        /// </summary>
        public int DeltaLatitude
        {
            get { return _deltaLat; }
            set { _deltaLat = value; }
        }

        public int DeltaLongitude
        {
            get { return _deltaLon; }
            set { _deltaLon = value; }
        }

        /// <summary>
        /// Only stores the flag; the labels change on the next paint.
        /// </summary>
        public bool ShowLatLonValues
        {
            get { return _showLatLonValues; }
            set { _showLatLonValues = value; }
        }

        public int PointMaxRadius
        {
            get { return _pointMaxRadius; }
            set
            {
                _pointMaxRadius = value;
            }
        }

        /// <summary>
        /// Every assignment raises the AutoScrollToCurrentPosition status event, even when the
        /// value is unchanged. Switching it on re-centres the newest point through UpdateView.
        /// </summary>
        public bool AutoScrollToCurrentPoint
        {
            get { return _autoScrollToCurrentPoint; }
            set
            {
                _autoScrollToCurrentPoint = value;

                //触发一个事件
                if (DynamicShowViewStatusChanged != null) { DynamicShowViewStatusChanged(this, new DynamicShowViewStatusArgs(DynamicShowViewStatusType.AutoScrollToCurrentPosition, AutoScrollToCurrentPoint)); }

                if (value) { UpdateView(); }
            }
        }

        public bool ShowLatitudeLines
        {
            get { return _showLatitudeLines; }
            set { _showLatitudeLines = value; }
        }

        public bool ShowLongitudeLines
        {
            get { return _showLongitudeLines; }
            set { _showLongitudeLines = value; }
        }

        /// <summary>
        /// Unlike the grid-line properties, this setter repaints at once.
        /// </summary>
        public bool ShowLinesBetweenPoints
        {
            get { return _showLinesBetweenPoints; }
            set
            {
                _showLinesBetweenPoints = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Private setter that raises MaxPaneWidthChanged only when the value actually changes.
        /// </summary>
        public int MaxPaneWidth
        {
            get { return _maxPaneWidth; }
            private set
            {
                if (value != _maxPaneWidth)
                {
                    _maxPaneWidth = value;

                    //触发一个事件
                    if (DynamicShowViewStatusChanged != null)
                    { DynamicShowViewStatusChanged(this, new DynamicShowViewStatusArgs(DynamicShowViewStatusType.MaxPaneWidthChanged, _maxPaneWidth)); }
                }
            }
        }

        /// <summary>
        /// Values below 1 are clamped to 1. The change check compares the unclamped value, so
        /// assigning 0 while the minimum is already 1 still raises MinPaneWidthChanged. UpdateView
        /// and DrawLatLonLine assign 0 whenever the client is narrower than the pane count.
        /// </summary>
        public int MinPaneWidth
        {
            get { return _minPaneWidth; }
            private set
            {
                if (value != _minPaneWidth)
                {
                    _minPaneWidth = value;

                    if (value < 1)
                    {
                        _minPaneWidth = 1;
                    }

                    //触发一个事件
                    if (DynamicShowViewStatusChanged != null) { DynamicShowViewStatusChanged(this, new DynamicShowViewStatusArgs(DynamicShowViewStatusType.MinPaneWidthChanged, _minPaneWidth)); }
                }
            }
        }

        /// <summary>
        /// Zoom step for the wheel, the menu and PageUp/PageDown, chosen from the current width. A
        /// width of 241 or more gives 24, 121 to 240 gives 12, and below 121 gives 6. Reading it
        /// also stores the result in _zoomDelta.
        /// </summary>
        public int ZoomDelta
        {
            get
            {
                if (PaneWidth >= 10 * 24 + 1)
                {
                    _zoomDelta = 24;
                }
                else if (PaneWidth >= 5 * 24 + 1)
                {
                    _zoomDelta = 12;
                }
                else { _zoomDelta = 6; }
                return _zoomDelta;
            }
        }

        /// <summary>
        /// Replaces the bitmap DrawPoint uses for points with seven or more navigation satellites.
        /// </summary>
        public Bitmap NavigationPointBitmap
        {
            set { greenBmp = value; }
        }

        /// <summary>
        /// Replaces the bitmap used for five or six navigation satellites.
        /// </summary>
        public Bitmap TrackingPointBitmap
        {
            set { yellowBmp = value; }
        }

        /// <summary>
        /// Replaces the bitmap used for three or fewer satellites, or for a negative HDOP.
        /// </summary>
        public Bitmap NotTrackingPointBitmap
        {
            set { redBmp = value; }
        }

        /// <summary>
        /// Replaces the badge drawn above points that carry a remark.
        /// </summary>
        public Bitmap RemarkBitmap
        {
            set { remarkBmp = value; }
        }

        #endregion Members

        #region Methods

        /// <summary>
        /// 初始化坐标边界值Dictionary
        /// </summary>
        private void InitEdgeValues()
        {
            // Each edge key starts with a point at latitude and longitude zero. Until Clear
            // empties the dictionary, the first branch of every edge test in DataReceived runs.
            _edgeValues.Add(minLat, new LATLONGAndRealLength(string.Empty, string.Empty, 0, 0, 'N', 'E', 0));
            _edgeValues.Add(maxLat, new LATLONGAndRealLength(string.Empty, string.Empty, 0, 0, 'N', 'E', 0));
            _edgeValues.Add(minLon, new LATLONGAndRealLength(string.Empty, string.Empty, 0, 0, 'N', 'E', 0));
            _edgeValues.Add(maxLon, new LATLONGAndRealLength(string.Empty, string.Empty, 0, 0, 'N', 'E', 0));
        }

        /// <summary>
        /// True when _positionList holds no points.
        /// </summary>
        public bool IsEmpty
        { get { return (_positionList.Count == 0); } }

        //Parse the NMEA data, for each data(eg., GGA), it changed, then parse it.
        protected override void DataReceived(object data)
        {
            // A null record is ignored before the base class sees it.
            if (data == null) { return; }
            base.DataReceived(data);

            // The payload is read as playback event arguments whose Data holds one parsed record;
            // a record with no Data is dropped.
            Utility.Play.PlaybackEventArgs args = data as Utility.Play.PlaybackEventArgs;
            if (args.Data == null) { return; }

            // An exception while building or bounding a point is swallowed here, so it does not
            // reach the caller. The point may already be in the list by then.
            try
            {
                // Values for a new point. lat and lon stay at -1 unless a position record sets
                // them. For NMEA, speed and DOP stay 0 because later VTG and GSA sentences fill
                // them in on the stored point.
                double lat = -1;
                double lon = -1;
                string ns = "N";
                string ew = "W";
                DateTime UTCTime = new DateTime();
                int NumberOfSatellites = 0;
                float Speed = 0;
                float HDOP = 0, PDOP = 0, VDOP = 0;

                // NMEA arrives one sentence at a time. GGA opens a new point and falls through to
                // the code below, while GSA, GSV and VTG only update the newest point and return.
                // Any exception in this branch drops the sentence.
                if (Utility.Global.GlobalType.DataType == TelroVik.Utility.Global.DataType.NMEA)
                {
                    try
                    {
                        Utility.Parser.NMEA.NMEAFormatterBase nmeaFormatterBase = args.Data as Utility.Parser.NMEA.NMEAFormatterBase;
                        if (nmeaFormatterBase == null) { return; }

                        if (nmeaFormatterBase is Utility.Parser.NMEA.GGAFormatter)
                        {
                            // A GGA starts a new cycle, so any GSA or partial GSV set left from
                            // the previous cycle is discarded before the position is read.
                            _gsaFormatter = null;
                            _gsvFormatterList.Clear();
                            _ggaFormatter = nmeaFormatterBase as Utility.Parser.NMEA.GGAFormatter;
                            // GetLatitude and GetLongitude also write the hemisphere letters into
                            // ns and ew through their ref arguments.
                            string latStr = _ggaFormatter.GetLatitude(ref ns);
                            string lonStr = _ggaFormatter.GetLongitude(ref ew);

                            // A GGA without a position adds no point.
                            if (latStr == null || latStr.Length == 0) { return; }
                            if (lonStr == null || lonStr.Length == 0) { return; }
                            lat = Utility.Parser.NMEA.NMEAFormatterBase.ConvertToDouble(latStr);
                            lon = Utility.Parser.NMEA.NMEAFormatterBase.ConvertToDouble(lonStr);

                            // A missing UTC time leaves the time at its default and the satellite
                            // count at 0, instead of dropping the point.
                            try
                            {
                                UTCTime = Utility.Parser.NMEA.NMEAFormatterBase.FormatUTCTime(_ggaFormatter.UTCOfPos);
                                NumberOfSatellites = _ggaFormatter.NumberOfSatellites;
                            }
                            catch (ArgumentNullException)
                            {
                            }
                        }
                        else if (nmeaFormatterBase is Utility.Parser.NMEA.GSAFormatter)
                        {
                            _gsaFormatter = nmeaFormatterBase as Utility.Parser.NMEA.GSAFormatter;

                            // GSA dilution values go onto the newest point; with an empty list
                            // they are kept only in _gsaFormatter.
                            if (_positionList.Count > 0)
                            {
                                _positionList[_positionList.Count - 1].HDOP = _gsaFormatter.HDOP;
                                _positionList[_positionList.Count - 1].VDOP = _gsaFormatter.VDOP;
                                _positionList[_positionList.Count - 1].PDOP = _gsaFormatter.PDOP;
                            }
                            return;
                        }
                        else if (nmeaFormatterBase is Utility.Parser.NMEA.GSVFormatter)
                        {
                            Utility.Parser.NMEA.GSVFormatter gsvFormatter = nmeaFormatterBase as Utility.Parser.NMEA.GSVFormatter;
                            // A GSV set spans several sentences, and each is collected until the
                            // one numbered as the last arrives.
                            _gsvFormatterList.Add(gsvFormatter);

                            if (gsvFormatter.OrderOfmessage == gsvFormatter.TotalNumOfMessage)
                            {
                                // If a sentence of the set was missed, the counts differ and the
                                // whole set is dropped without marking the point Ready. Example:
                                // in a set of 3 whose second sentence was lost, only 2 are
                                // collected when sentence 3 arrives.
                                if (gsvFormatter.TotalNumOfMessage != _gsvFormatterList.Count)
                                {
                                    //清除管理的容器
                                    _gsvFormatterList.Clear();
                                    return;
                                }

                                // A complete set supplies the total of satellites in view. The
                                // navigation count comes from the GSA satellite-ID count if a GSA
                                // arrived this cycle. Marking the point Ready makes it
                                // hit-testable and lets it be drawn as the last point, then
                                // UpdateView is called.
                                short NumberOfSatellite = (short)gsvFormatter.TotalNumOfSatellitesInView;
                                if (_positionList.Count > 0)
                                {
                                    _positionList[_positionList.Count - 1].totalSatelliteNum = NumberOfSatellite;
                                    if (_gsaFormatter != null)
                                    {
                                        _positionList[_positionList.Count - 1].navSatelliteNum = (short)_gsaFormatter.SatelliteIDCount;
                                    }
                                    _positionList[_positionList.Count - 1].Ready = true;
                                }
                                UpdateView();
                            }
                            return;
                        }
                        else if (nmeaFormatterBase is Utility.Parser.NMEA.VTGFormatter)
                        {
                            // VTG speed is applied only after a GGA has been seen. It also marks
                            // the point Ready, so a cycle with VTG but no complete GSV set still
                            // yields a Ready point.
                            if (_ggaFormatter == null) { return; }

                            if (_positionList.Count > 0)
                            {
                                Utility.Parser.NMEA.VTGFormatter vtgFormatter = nmeaFormatterBase as Utility.Parser.NMEA.VTGFormatter;
                                _positionList[_positionList.Count - 1].Speed = vtgFormatter.SpeedOverGroundK;
                                _positionList[_positionList.Count - 1].Ready = true;
                            }
                            return;
                        }
                        else return;
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
                else if (Utility.Global.GlobalType.DataType == TelroVik.Utility.Global.DataType.Binary)
                {
                    // A binary frame carries position and dilution together. Dilution arrives
                    // scaled by 100, so 125 becomes 1.25.
                    if (args.Data is Utility.Parser.Binary.PositionInformation)
                    {
                        Utility.Parser.Binary.PositionInformation poscmd = args.Data as Utility.Parser.Binary.PositionInformation;
                        lat = poscmd._latitude;
                        lon = poscmd._longitude;
                        // The indicator bytes become one-character hemisphere strings.
                        ns = ew = "";
                        ns += (char)(poscmd._NSIndicator);
                        ew += (char)(poscmd._EWIndicator);
                        Speed = poscmd._speedOverGround;
                        HDOP = poscmd._HDOP / 100f;
                        PDOP = poscmd._PDOP / 100f;
                        VDOP = poscmd._VDOP / 100f;
                        // Only hour, minute and second come from the frame. The date part is
                        // fixed, and only the time is formatted into the point.
                        UTCTime = new DateTime(2000, 1, 1, (int)poscmd._hourOfUTCTime, (int)poscmd._minuteOfUTCTime, (int)poscmd._secondOfUTCTime);
                    }
                    else if (args.Data is Utility.Parser.Binary.SatelliteInformation)
                    {
                        // A satellite frame completes the newest point: it is marked Ready, gets
                        // the total of satellites in view, and its navigation count rises once for
                        // each satellite flagged as used.
                        Utility.Parser.Binary.SatelliteInformation svcmd = args.Data as Utility.Parser.Binary.SatelliteInformation;
                        if (_positionList.Count > 0)
                        {
                            _positionList[_positionList.Count - 1].Ready = true;
                            _positionList[_positionList.Count - 1].totalSatelliteNum = svcmd.numberOfSV;
                            // navSatelliteNum is incremented rather than set, starting from 0 on
                            // this path, so a second satellite frame for the same point adds to
                            // the count.
                            foreach (Utility.Parser.Binary.SatelliteInformationDetail detail in svcmd.svInfoDetailArray)
                            {
                                if (detail.UsedInPosition > 0)
                                {
                                    _positionList[_positionList.Count - 1].navSatelliteNum += 1;
                                }
                            }
                        }
                        // The satellite frame completes a binary cycle, so the view scrolls here.
                        UpdateView();
                        return;
                    }
                    else return;
                }

                // When both coordinates are negative, the point is stored at 0,0 with N and E
                // hemispheres; a negative value in only one of them is kept.
                if (lon < 0 && lat < 0) { lon = 0; lat = 0; ns = "N"; ew = "E"; }
                // The point's ID is its index at insertion, and ns[0] and ew[0] take the first
                // hemisphere character.
                LATLONGAndRealLength latlon = new LATLONGAndRealLength(string.Empty, string.Empty, lat, lon, ns[0], ew[0], (long)_positionList.Count);
                // "T" is the current culture's long time pattern, so only the time of day is
                // stored as text.
                latlon.UTCTime = UTCTime.ToString("T");
                latlon.navSatelliteNum = (short)NumberOfSatellites;
                // Speed and dilution are copied here only for binary input; NMEA points get them
                // later from VTG and GSA.
                if (Utility.Global.GlobalType.DataType == TelroVik.Utility.Global.DataType.Binary)
                {
                    latlon.Speed = Speed;
                    latlon.HDOP = HDOP;
                    latlon.VDOP = VDOP;
                    latlon.PDOP = PDOP;
                }
                // While a terrain key is active, every new point is tagged with the terrain name
                // and key.
                if (this.logTerrain)
                {
                    latlon.Terrain = currentTerrain;
                    latlon.TerrainKey = currentTerrainKey;
                }
                // Only the very first point is kept here; it later serves as the template for the
                // edge copies.
                if (_firstLatLongPoint == null)
                {
                    _firstLatLongPoint = latlon;
                }

                // Once the list reaches 21600 points (60 * 6 * 60), the oldest 100 are dropped, so
                // it grows back to the limit before trimming again. Neither the edge entries nor
                // the first point are recomputed.
                _positionList.Add(latlon);
                if (_positionList.Count >= 60 * 6 * 60)
                {
                    _positionList.RemoveRange(0, 100);
                }

                #region Determine if the current coordinate is for any edge.

                // Each of the four blocks keeps one extreme. When the key is present, the new
                // point replaces it if CompareLat or CompareLon says so. The else branches run
                // only after Clear has emptied the dictionary, and they seed or swap entries.
                if (_edgeValues.ContainsKey(DynamicShowView.minLat))
                {
                    //Compare the value to see which one is the minLat
                    if (!latlon.CompareLat(_edgeValues[DynamicShowView.minLat]))
                    {
                        _edgeValues[DynamicShowView.minLat] =
                            new LATLONGAndRealLength(latlon);
                    }
                }

                else if (_edgeValues.ContainsKey(DynamicShowView.maxLat))
                {
                    //Compare the value to see which one is the minLat
                    if (latlon.CompareLat(_edgeValues[DynamicShowView.maxLat]))
                    {
                        _edgeValues[DynamicShowView.minLat] =
                            new LATLONGAndRealLength(_edgeValues[DynamicShowView.maxLat]);
                        _edgeValues[DynamicShowView.maxLat] =
                            new LATLONGAndRealLength(latlon);
                    }
                    else
                    {
                        _edgeValues[DynamicShowView.minLat] =
                            new LATLONGAndRealLength(latlon);
                    }
                }
                else
                {
                    _edgeValues[DynamicShowView.minLat] = latlon;
                }

                // maxLat uses the inverse test of minLat: the point replaces it when CompareLat
                // returns true.
                if (_edgeValues.ContainsKey(DynamicShowView.maxLat))
                {
                    //Compare the value to see which one is the minLat
                    if (latlon.CompareLat(_edgeValues[DynamicShowView.maxLat]))
                    {
                        _edgeValues[DynamicShowView.maxLat] =
                            new LATLONGAndRealLength(latlon);
                    }
                }
                else if (_edgeValues.ContainsKey(DynamicShowView.minLat))
                {
                    //Compare the value to see which one is the minLat
                    if (!latlon.CompareLat(_edgeValues[DynamicShowView.minLat]))
                    {
                        _edgeValues[DynamicShowView.maxLat] =
                            new LATLONGAndRealLength(_edgeValues[DynamicShowView.minLat]);
                        _edgeValues[DynamicShowView.minLat] =
                            new LATLONGAndRealLength(latlon);
                    }
                    else
                    {
                        _edgeValues[DynamicShowView.maxLat] =
                            new LATLONGAndRealLength(latlon);
                    }
                }
                else
                {
                    _edgeValues[DynamicShowView.maxLat] = new LATLONGAndRealLength(latlon);
                }


                // Longitude edges follow the same pattern with CompareLon.
                if (_edgeValues.ContainsKey(DynamicShowView.minLon))
                {
                    //Compare the value to see which one is the minLat
                    if (!latlon.CompareLon(_edgeValues[DynamicShowView.minLon]))
                    {
                        _edgeValues[DynamicShowView.minLon] =
                            new LATLONGAndRealLength(latlon);
                    }
                }
                else if (_edgeValues.ContainsKey(DynamicShowView.maxLon))
                {
                    //Compare the value to see which one is the minLat
                    if (latlon.CompareLon(_edgeValues[DynamicShowView.maxLon]))
                    {
                        _edgeValues[DynamicShowView.minLon] =
                            new LATLONGAndRealLength(_edgeValues[DynamicShowView.maxLon]);
                        _edgeValues[DynamicShowView.maxLon] =
                            new LATLONGAndRealLength(latlon);
                    }
                    else
                    {
                        _edgeValues[DynamicShowView.minLat] =
                            new LATLONGAndRealLength(latlon);
                    }
                }
                else { _edgeValues[DynamicShowView.minLon] = latlon; }

                if (_edgeValues.ContainsKey(DynamicShowView.maxLon))
                {
                    if (latlon.CompareLon(_edgeValues[DynamicShowView.maxLon]))
                    {
                        _edgeValues[DynamicShowView.maxLon] =
                            new LATLONGAndRealLength(latlon);
                    }
                }
                else if (_edgeValues.ContainsKey(DynamicShowView.minLon))
                {
                    if (latlon.CompareLon(_edgeValues[DynamicShowView.minLon]))
                    {
                        _edgeValues[DynamicShowView.maxLon] =
                            new LATLONGAndRealLength(_edgeValues[DynamicShowView.minLon]);
                        _edgeValues[DynamicShowView.minLon] =
                            new LATLONGAndRealLength(latlon);
                    }
                    else
                    {
                        _edgeValues[DynamicShowView.maxLon] =
                            new LATLONGAndRealLength(latlon);
                    }
                }
                else
                {
                    _edgeValues[DynamicShowView.maxLon] = new LATLONGAndRealLength(latlon);
                }

                #endregion Determine if the current coordinate is for any edge.

                #region 以下主要做主要是为了让屏幕上下左右都留一定的边距

                // The latitude span is taken as minLat minus maxLat. Any span under 0.8 is widened
                // by moving both stored edges out by half the shortfall. Example: minLat 22.5 and
                // maxLat 22.3 give 0.2, so maxLat becomes 22.0 and minLat 22.8.
                double latInterval = _edgeValues[DynamicShowView.minLat].Latitude - _edgeValues[DynamicShowView.maxLat].Latitude;
                if (latInterval < 0.8f)
                {
                    _edgeValues[DynamicShowView.maxLat].Latitude -= Math.Abs(0.8f - latInterval) / 2;
                    _edgeValues[DynamicShowView.minLat].Latitude += Math.Abs(0.8f - latInterval) / 2;
                }

                // The longitude span is maxLon minus minLon and is widened the same way, adjusting
                // the stored edge objects in place.
                double lonInterval = _edgeValues[DynamicShowView.maxLon].Longitude - _edgeValues[DynamicShowView.minLon].Longitude;
                if (lonInterval < 0.8f)
                {
                    _edgeValues[DynamicShowView.maxLon].Longitude += Math.Abs(0.8f - lonInterval) / 2;
                    _edgeValues[DynamicShowView.minLon].Longitude -= Math.Abs(0.8f - lonInterval) / 2;
                }

                #endregion 以下主要做主要是为了让屏幕上下左右都留一定的边距
            }
            catch (Exception)
            { }
        }

        //Determine if the position already exists.
        private bool IsLatLonExist(double lat, double lon)
        {
            // Linear scan with exact equality on both coordinates, stopping at the first match;
            // cost grows with the number of stored points.
            bool isExist = false;

            foreach (LATLONGAndRealLength latlon in _positionList)
            {
                if (lat == latlon.Latitude && lon == latlon.Longitude)
                {
                    isExist = true;
                    break;
                }
            }

            return isExist;
        }

        /// <summary>
        /// Reads one point's child elements by position, in exactly the order WriteValues writes
        /// them, so the two must change together. subVer picks the optional elements: 0 has neither
        /// ID nor Ready (Ready defaults to true), 1 adds ID and Ready, 2 adds Terrain, 3 adds
        /// TerrainKey.
        /// </summary>
        private LATLONGAndRealLength ReadValues(System.Xml.XmlReader xmlReader, int majorVer, int subVer)
        {
            LATLONGAndRealLength latlon = new LATLONGAndRealLength(null);

            if (subVer > 0)
            {
                latlon.ID = xmlReader.ReadElementContentAsLong();
            }

            latlon.UTCTime = xmlReader.ReadElementContentAsString();

            latlon.Latitude = xmlReader.ReadElementContentAsFloat();
            latlon.Longitude = xmlReader.ReadElementContentAsFloat();
            latlon.X = xmlReader.ReadElementContentAsFloat();
            latlon.Y = xmlReader.ReadElementContentAsFloat();
            // Hemisphere letters are stored as integer character codes, so 'N' is read back from
            // 78.
            latlon.NS = (char)xmlReader.ReadElementContentAsInt();
            latlon.EW = (char)xmlReader.ReadElementContentAsInt();
            latlon.HDOP = xmlReader.ReadElementContentAsFloat();
            latlon.VDOP = xmlReader.ReadElementContentAsFloat();
            latlon.PDOP = xmlReader.ReadElementContentAsFloat();
            latlon.navSatelliteNum = (short)xmlReader.ReadElementContentAsInt();
            latlon.totalSatelliteNum = (short)xmlReader.ReadElementContentAsInt();
            latlon.Speed = xmlReader.ReadElementContentAsFloat();

            latlon.Remark = xmlReader.ReadElementContentAsString();
            if (subVer != 0)
            {
                latlon.Ready = xmlReader.ReadElementContentAsBoolean();
            }
            else
            {
                latlon.Ready = true;
            }

            if (subVer > 1)
            {
                latlon.Terrain = xmlReader.ReadElementContentAsString();
            }

            if (subVer > 2)
            {
                latlon.TerrainKey = xmlReader.ReadElementContentAsString();
            }

            return latlon;
        }

        //load the data from xml file.
        public void LoadData(string file)
        {
            // A missing file throws before anything is cleared, so the current track survives.
            if (!System.IO.File.Exists(file)) { throw new System.IO.FileNotFoundException(); }

            // Clear also removes the edge keys; the assignments below add them back through the
            // indexer.
            this.Clear();

            using (System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(file))
            {
                // Enters the root element. A Version element is optional, and a file without one
                // is read as sub-version 0.
                xmlReader.ReadStartElement();

                int majorVer = 1;
                int subVer = 0;

                if (xmlReader.Name == "Version")
                {
                    xmlReader.ReadStartElement();
                    majorVer = xmlReader.ReadElementContentAsInt();
                    subVer = xmlReader.ReadElementContentAsInt();
                    xmlReader.ReadEndElement();
                }
                // The four edge points and then the first point follow in fixed order, each
                // wrapped in an element whose name is not checked.
                xmlReader.ReadStartElement();
                _edgeValues[DynamicShowView.minLat] = ReadValues(xmlReader, majorVer, subVer);
                xmlReader.ReadEndElement();
                xmlReader.ReadStartElement();
                _edgeValues[DynamicShowView.maxLat] = ReadValues(xmlReader, majorVer, subVer);
                xmlReader.ReadEndElement();
                xmlReader.ReadStartElement();
                _edgeValues[DynamicShowView.minLon] = ReadValues(xmlReader, majorVer, subVer);
                xmlReader.ReadEndElement();
                xmlReader.ReadStartElement();
                _edgeValues[DynamicShowView.maxLon] = ReadValues(xmlReader, majorVer, subVer);
                xmlReader.ReadEndElement();
                xmlReader.ReadStartElement();
                _firstLatLongPoint = ReadValues(xmlReader, majorVer, subVer);
                xmlReader.ReadEndElement();

                // The remaining elements are points. At the root's end tag IsStartElement is
                // false, which stops the loop.
                while (!xmlReader.EOF)
                {
                    if (!xmlReader.IsStartElement()) { break; }

                    xmlReader.ReadStartElement();
                    LATLONGAndRealLength latlon = ReadValues(xmlReader, majorVer, subVer);
                    xmlReader.ReadEndElement();

                    _positionList.Add(latlon);
                }
            }
            // UpdateView repaints at once only while playback runs or a zoom is pending.
            UpdateView();
        }

        /// <summary>
        /// Writes one point as a flat sequence of child elements. This order is the format
        /// ReadValues depends on.
        /// </summary>
        private void WriteValues(System.Xml.XmlWriter xmlWriter, LATLONGAndRealLength latlon)
        {
            xmlWriter.WriteStartElement("ID");
            xmlWriter.WriteValue(latlon.ID);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("UTCTime");
            xmlWriter.WriteValue(latlon.UTCTime);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("Latitude");
            xmlWriter.WriteValue(latlon.Latitude);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("Longitude");
            xmlWriter.WriteValue(latlon.Longitude);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("X");
            xmlWriter.WriteValue(latlon.X);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("Y");
            xmlWriter.WriteValue(latlon.Y);
            xmlWriter.WriteEndElement();

            // Hemisphere characters are saved as integer codes to match the int read in
            // ReadValues.
            xmlWriter.WriteStartElement("NS");
            xmlWriter.WriteValue((int)latlon.NS);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("EW");
            xmlWriter.WriteValue((int)latlon.EW);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("HDOP");
            xmlWriter.WriteValue(latlon.HDOP);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("VDOP");
            xmlWriter.WriteValue(latlon.VDOP);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("PDOP");
            xmlWriter.WriteValue(latlon.PDOP);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("NavSatelliteNum");
            xmlWriter.WriteValue((int)latlon.navSatelliteNum);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("TotalSatelliteNum");
            xmlWriter.WriteValue((int)latlon.totalSatelliteNum);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("Speed");
            xmlWriter.WriteValue(latlon.Speed);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("Remark");
            // A null remark still writes an empty element, keeping the element sequence intact for
            // ReadValues.
            if (latlon.Remark != null) { xmlWriter.WriteValue(latlon.Remark); }
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("Ready");
            xmlWriter.WriteValue(latlon.Ready);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("Terrain");
            if (latlon.Terrain != string.Empty) { xmlWriter.WriteValue(latlon.Terrain); }
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("TerrainKey");
            if (latlon.TerrainKey != string.Empty) { xmlWriter.WriteValue(latlon.TerrainKey); }
            xmlWriter.WriteEndElement();
        }

        //Save the data into xml file.
        public void SaveData(string file)
        {
            // Overwrites the file. All four edge keys and a non-null first point are written
            // unconditionally, so the call fails after Clear until a new point or a load restores
            // them.
            using (System.Xml.XmlWriter xmlWriter = System.Xml.XmlWriter.Create(file))
            {
                try
                {
                    // Layout: the root, then Version, then four edge elements named by the key
                    // constants, then FirstLatLongPoint, then one PointData per point.
                    xmlWriter.WriteStartElement("DynamicPointDataRoot");

                    #region Write the version flag

                    xmlWriter.WriteStartElement("Version");
                    xmlWriter.WriteStartElement("MajorVersion");
                    xmlWriter.WriteValue(_majorVer);
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteStartElement("SubVersion");
                    xmlWriter.WriteValue(_subVer);
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();

                    #endregion write the version flag

                    #region Write the values of points
                    xmlWriter.WriteStartElement(DynamicShowView.minLat);
                    WriteValues(xmlWriter, _edgeValues[DynamicShowView.minLat]);
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteStartElement(DynamicShowView.maxLat);
                    WriteValues(xmlWriter, _edgeValues[DynamicShowView.maxLat]);
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteStartElement(DynamicShowView.minLon);
                    WriteValues(xmlWriter, _edgeValues[DynamicShowView.minLon]);
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteStartElement(DynamicShowView.maxLon);
                    WriteValues(xmlWriter, _edgeValues[DynamicShowView.maxLon]);
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteStartElement("FirstLatLongPoint");
                    WriteValues(xmlWriter, _firstLatLongPoint);
                    xmlWriter.WriteEndElement();
                    foreach (LATLONGAndRealLength latlon in _positionList)
                    {
                        xmlWriter.WriteStartElement("PointData");
                        WriteValues(xmlWriter, latlon);

                        xmlWriter.WriteEndElement();
                        // Flushing after each point pushes the data to the file as it goes.
                        xmlWriter.Flush();
                    }
                    #endregion Write the values of points

                    // Closes the root element and the writer explicitly inside the try, before the
                    // using block disposes it.
                    xmlWriter.WriteEndElement();
                    xmlWriter.Close();
                }
                // A failed write leaves the file incomplete, so the caller is told.
                catch (Exception) { throw; }
            }
        }

        /// <summary>
        /// Converts packed degrees-and-minutes to decimal degrees and drops the sign. Example:
        /// 2232.5 gives 22.325, so the degrees are 22 and the minutes 32.5, and the result is 22 +
        /// 32.5/60 ≈ 22.5417.
        /// </summary>
        private double Lat2Degree(double lat)
        {
            double retVal = Math.Abs(lat) / 100.0;

            double resultLat = retVal;
            try
            {
                double degree = (float)Math.Truncate(retVal);
                double minutestemp = (retVal - degree) * 100;
                resultLat = degree + minutestemp / 60.0;
            }
            catch (Exception) { }
            return resultLat;
        }

        /// <summary>
        /// Same conversion for longitude. Example: 11345.0 gives 113 + 45/60 = 113.75.
        /// </summary>
        private double Lon2Degree(double lon)
        {
            double retVal = Math.Abs(lon) / 100.0;
            double resultLon = retVal;
            try
            {
                double degree = Math.Truncate(retVal);
                double minutestemp = (retVal - degree) * 100;
                resultLon = degree + minutestemp / 60.0;
            }
            catch (Exception) { }
            return resultLon;
        }

        #endregion Methods

        #region Public Events with Subscribers interface of EventHandler

        /// <summary>
        /// Custom accessors forward subscriptions to the private delegate field, which the class
        /// invokes directly.
        /// </summary>
        public event EventHandler<DynamicShowViewStatusArgs> DynamicShowViewStatusChangedEvent
        {
            add { DynamicShowViewStatusChanged += value; }
            remove { DynamicShowViewStatusChanged -= value; }
        }

        /// <summary>
        /// UpdateView raises this on every call, passing the current pane width and both grid
        /// steps.
        /// </summary>
        public event EventHandler<ScaleValueChangedArgs> ScaleValueChangedEvent
        {
            add { ScaleValueChangedDelegate += value; }
            remove { ScaleValueChangedDelegate -= value; }
        }

        #endregion Public Events with Subscribers interface of EventHandler
    }
}
