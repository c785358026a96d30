/*
 * Paints and drives the interactive track view. Points are mapped to pixels from fixed coordinate
 * extents, the pane counts per axis, PaneWidth and the scroll origin xStartPos/yStartPos.
 * UpdateView recomputes the counts and, during playback or a zoom, moves the origin so the newest
 * point or the spot under the mouse sits at an anchor. Mouse handlers reuse that mapping for hit
 * tests: tooltips, remark editing, fanning out overlapping points and dragging. Zoom paths change
 * the width and set zoomType before calling ResetScrollPosition, the order UpdateView needs to
 * keep the anchor fixed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Printing;
using System.IO;
using System.Diagnostics;

using TelroVik.Utility.Global;
using TelroVik.Utility.Play;
using TelroVik.Utility.Parser.NMEA;
using TelroVik.Utility.Arithmetic;

namespace TelroVik.UI.Controls
{
    public partial class DynamicShowView : BaseView
    {
        /// <summary>
        /// Designer-generated setup: it builds the right-click menu's check, zoom and clear items,
        /// takes their texts and layout from the resource file, and wires the Click handlers, the
        /// menu's Opening handler and the control's Load handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DynamicShowView));
            this.dynamicShowCcontextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.clearTheWindowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.showLatitudeLinesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showLongitudeLinesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showLinesBetweenPointsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.autoScrollToCurrentPointToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.zoomInToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.zoomOutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.pointEditContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.clearTerrainToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dynamicShowCcontextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // dynamicShowCcontextMenu
            // 
            this.dynamicShowCcontextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.clearTheWindowToolStripMenuItem,
            this.toolStripSeparator1,
            this.showLatitudeLinesToolStripMenuItem,
            this.showLongitudeLinesToolStripMenuItem,
            this.showLinesBetweenPointsToolStripMenuItem,
            this.toolStripSeparator2,
            this.autoScrollToCurrentPointToolStripMenuItem,
            this.toolStripSeparator3,
            this.zoomInToolStripMenuItem,
            this.zoomOutToolStripMenuItem,
            this.toolStripSeparator4,
            this.clearTerrainToolStripMenuItem});
            this.dynamicShowCcontextMenu.Name = "dynamicShowCcontextMenu";
            resources.ApplyResources(this.dynamicShowCcontextMenu, "dynamicShowCcontextMenu");
            this.dynamicShowCcontextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.dynamicShowCcontextMenu_Opening);
            // 
            // clearTheWindowToolStripMenuItem
            // 
            this.clearTheWindowToolStripMenuItem.Name = "clearTheWindowToolStripMenuItem";
            resources.ApplyResources(this.clearTheWindowToolStripMenuItem, "clearTheWindowToolStripMenuItem");
            this.clearTheWindowToolStripMenuItem.Click += new System.EventHandler(this.clearTheWindowToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // showLatitudeLinesToolStripMenuItem
            // 
            this.showLatitudeLinesToolStripMenuItem.Checked = true;
            this.showLatitudeLinesToolStripMenuItem.CheckOnClick = true;
            this.showLatitudeLinesToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showLatitudeLinesToolStripMenuItem.Name = "showLatitudeLinesToolStripMenuItem";
            resources.ApplyResources(this.showLatitudeLinesToolStripMenuItem, "showLatitudeLinesToolStripMenuItem");
            this.showLatitudeLinesToolStripMenuItem.Click += new System.EventHandler(this.showLatitudeLinesToolStripMenuItem_Click);
            // 
            // showLongitudeLinesToolStripMenuItem
            // 
            this.showLongitudeLinesToolStripMenuItem.Checked = true;
            this.showLongitudeLinesToolStripMenuItem.CheckOnClick = true;
            this.showLongitudeLinesToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showLongitudeLinesToolStripMenuItem.Name = "showLongitudeLinesToolStripMenuItem";
            resources.ApplyResources(this.showLongitudeLinesToolStripMenuItem, "showLongitudeLinesToolStripMenuItem");
            this.showLongitudeLinesToolStripMenuItem.Click += new System.EventHandler(this.showLongitudeLinesToolStripMenuItem_Click);
            // 
            // showLinesBetweenPointsToolStripMenuItem
            // 
            this.showLinesBetweenPointsToolStripMenuItem.Checked = true;
            this.showLinesBetweenPointsToolStripMenuItem.CheckOnClick = true;
            this.showLinesBetweenPointsToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showLinesBetweenPointsToolStripMenuItem.Name = "showLinesBetweenPointsToolStripMenuItem";
            resources.ApplyResources(this.showLinesBetweenPointsToolStripMenuItem, "showLinesBetweenPointsToolStripMenuItem");
            this.showLinesBetweenPointsToolStripMenuItem.Click += new System.EventHandler(this.showLinesBetweenPointsToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // autoScrollToCurrentPointToolStripMenuItem
            // 
            this.autoScrollToCurrentPointToolStripMenuItem.Checked = true;
            this.autoScrollToCurrentPointToolStripMenuItem.CheckOnClick = true;
            this.autoScrollToCurrentPointToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.autoScrollToCurrentPointToolStripMenuItem.Name = "autoScrollToCurrentPointToolStripMenuItem";
            resources.ApplyResources(this.autoScrollToCurrentPointToolStripMenuItem, "autoScrollToCurrentPointToolStripMenuItem");
            this.autoScrollToCurrentPointToolStripMenuItem.Click += new System.EventHandler(this.autoScrollToCurrentPointToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // zoomInToolStripMenuItem
            // 
            this.zoomInToolStripMenuItem.Name = "zoomInToolStripMenuItem";
            resources.ApplyResources(this.zoomInToolStripMenuItem, "zoomInToolStripMenuItem");
            this.zoomInToolStripMenuItem.Click += new System.EventHandler(this.zoomInToolStripMenuItem_Click);
            // 
            // zoomOutToolStripMenuItem
            // 
            this.zoomOutToolStripMenuItem.Name = "zoomOutToolStripMenuItem";
            resources.ApplyResources(this.zoomOutToolStripMenuItem, "zoomOutToolStripMenuItem");
            this.zoomOutToolStripMenuItem.Click += new System.EventHandler(this.zoomOutToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // pointEditContextMenu
            // 
            this.pointEditContextMenu.Name = "pointEditContextMenu";
            resources.ApplyResources(this.pointEditContextMenu, "pointEditContextMenu");
            // 
            // clearTerrainToolStripMenuItem
            // 
            this.clearTerrainToolStripMenuItem.Name = "clearTerrainToolStripMenuItem";
            resources.ApplyResources(this.clearTerrainToolStripMenuItem, "clearTerrainToolStripMenuItem");
            this.clearTerrainToolStripMenuItem.Click += new System.EventHandler(this.clearTerrainToolStripMenuItem_Click);
            // 
            // DynamicShowView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ContextMenuStrip = this.dynamicShowCcontextMenu;
            this.DoubleBuffered = true;
            this.Name = "DynamicShowView";
            this.Load += new System.EventHandler(this.DynamicShowView_Load);
            this.dynamicShowCcontextMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Disposes the designer component container, which owns the context menus.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;
        private ContextMenuStrip dynamicShowCcontextMenu;
        private ToolStripMenuItem clearTheWindowToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem showLatitudeLinesToolStripMenuItem;
        private ToolStripMenuItem showLongitudeLinesToolStripMenuItem;
        private ToolStripMenuItem showLinesBetweenPointsToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem autoScrollToCurrentPointToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem zoomInToolStripMenuItem;
        private ToolStripMenuItem zoomOutToolStripMenuItem;
        private ContextMenuStrip pointEditContextMenu;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem clearTerrainToolStripMenuItem;

        /// <summary>
        /// Fills the terrain key map from a file; AccelerateKeyForTerrain handles the file's
        /// format.
        /// </summary>
        public void LoadAccelerateKeyForTerrain(string file)
        {
            accelerateKeyForTerrain.Load(file);
        }

        /// <summary>
        /// Draws the grid first and the track on top. Any drawing exception is swallowed, so one
        /// bad frame does not break painting.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (e == null) { return; }

            try
            {
                Graphics g = e.Graphics;
                g.SmoothingMode = this.SmoothingMode;

                System.Drawing.Rectangle rect = this.ClientRectangle;

                DrawLatLonLine(g, rect);
                DrawTracks(g, rect);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// A size change recomputes MinPaneWidth and re-anchors the scroll through UpdateView.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e); UpdateView();
        }

        /// <summary>
        /// Wheel forward zooms in by ZoomDelta. Wheel backward passes the negated step, because
        /// ZoomOut adds its argument. At width 121, forward gives 133 and backward 109.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (e.Delta == 0) { return; }

            if (e.Delta < 0) { this.ZoomOut(-ZoomDelta); }
            else { this.ZoomIn(ZoomDelta); }
        }

        /// <summary>
        /// Builds the multi-line tooltip for one point and shows "--" for unset values: -1
        /// coordinates, negative speed, and zero or negative dilution or satellite counts. It needs
        /// the tooltip created by the Load handler.
        /// </summary>
        private void ShowTip(LATLONGAndRealLength latlon, Point pt)
        {
            string tipMessage = "UTC Time: ";
            tipMessage += latlon.UTCTime;
            tipMessage += "\n";
            tipMessage += "\n";

            tipMessage += "Lat: ";
            if (latlon.Latitude != -1)
            {
                // Coordinates are shown as absolute values with five decimals, followed by the
                // hemisphere letter.
                tipMessage += Math.Abs(latlon.Latitude).ToString("F05");
                tipMessage += latlon.NS;
            }
            else
            {
                tipMessage += "--";
            }
            tipMessage += "\n";

            tipMessage += "Lon: ";
            if (latlon.Longitude != -1)
            {
                tipMessage += Math.Abs(latlon.Longitude).ToString("F05");
                tipMessage += latlon.EW;
            }
            else
            {
                tipMessage += "--";
            }
            tipMessage += "\n";
            tipMessage += "\n";

            tipMessage += "Speed: ";
            // A speed of 0 is shown; only a negative speed counts as missing.
            if (latlon.Speed >= 0)
            {
                tipMessage += latlon.Speed.ToString();
                tipMessage += "km/h";
            }
            else
            {
                tipMessage += "--";
            }
            tipMessage += "\n";
            tipMessage += "\n";

            tipMessage += "HDOP: ";
            if (latlon.HDOP > 0)
            {
                tipMessage += latlon.HDOP.ToString();
            }
            else
            {
                tipMessage += "--";
            }
            tipMessage += "\n";
            tipMessage += "VDOP: ";
            if (latlon.VDOP > 0)
            {
                tipMessage += latlon.VDOP.ToString();
            }
            else
            {
                tipMessage += "--";
            }
            tipMessage += "\n";
            tipMessage += "PDOP: ";
            if (latlon.PDOP > 0)
            {
                tipMessage += latlon.PDOP.ToString();
            }
            else
            {
                tipMessage += "--";
            }
            tipMessage += "\n";
            tipMessage += "\n";

            tipMessage += "Number of satellites: ";
            // Shown as the navigation count "of" the total in view, for example "6 of 11".
            if (latlon.navSatelliteNum > 0)
            {
                tipMessage += latlon.navSatelliteNum.ToString();
            }
            else
            {
                tipMessage += "--";
            }
            tipMessage += " of ";
            if (latlon.totalSatelliteNum > 0)
            {
                tipMessage += latlon.totalSatelliteNum.ToString();
            }
            else
            {
                tipMessage += "--";
            }
            tipMessage += "\n";
            tipMessage += "\n";

            tipMessage += "Terrain: ";
            tipMessage += latlon.Terrain;
            tipMessage += "\n";
            tipMessage += "\n";

            tipMessage += "Remark: ";
            // Long remarks are wrapped into a first line of 21 characters and further lines of 29.
            // Example: a 60-character remark becomes lines of 21, 29 and 10 characters.
            string remainStr = latlon.Remark;
            if (remainStr != null && remainStr != string.Empty)
            {
                bool first = true;
                // The loop test uses the previous chunk size while the inner check uses the new
                // one. A remainder of 22 to 29 characters is therefore left whole for the final
                // append.
                for (int toadd = 21; remainStr.Length > toadd; remainStr = remainStr.Substring(toadd, remainStr.Length - toadd))
                {
                    if (first)
                    {
                        first = false; toadd = 21;
                    }
                    else { toadd = 29; }

                    if (remainStr.Length <= toadd) { break; }

                    tipMessage += remainStr.Substring(0, toadd);
                    tipMessage += "\n";
                }
            }
            tipMessage += remainStr;

            // Activation is needed because mouse-down, zooming and focus loss deactivate the
            // tooltip.
            _pointInforTip.Active = true;
            _pointInforTip.Show(tipMessage, this, pt.X, pt.Y);
        }

        /// <summary>
        /// Drops the fanned-out selection; it repaints only if a fan of more than one point was on
        /// screen.
        /// </summary>
        private void ClearCascadePoints()
        {
            if (_cascadePointList.Count > 1)
            {
                this.Invalidate();
            }
            _cascadePointList.Clear();
            _cascadeRect.Clear();
        }

        /// <summary>
        /// Edits a point's remark in a modal dialog. OK stores the text and repaints so the remark
        /// badge appears or disappears; Cancel leaves the remark unchanged.
        /// </summary>
        private void ShowRemarkDlg(LATLONGAndRealLength latlon, int x, int y)
        {
            if (latlon == null) { return; }

            RemarkDlg remarkDlg = new RemarkDlg();

            remarkDlg.remarkTextBox.Text = latlon.Remark;
            remarkDlg.Location = remarkDlg.PointToScreen(new Point(x, y));

            if (remarkDlg.ShowDialog() == DialogResult.OK)
            {
                latlon.Remark = remarkDlg.remarkTextBox.Text;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Hit-tests in priority order: fanned-out points first, then every Ready on-screen point
        /// within a PointMaxRadius square. One hit shows its tooltip (left button) or remark dialog
        /// (right button). Several hits become a new fan drawn on the next paint, and no hit with
        /// the left button starts a drag.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            Point pt = new Point(e.X, e.Y);

            // Any press first cancels a drag and hides the tooltip.
            _allowDrag = false;
            _pointInforTip.Hide(this);
            _pointInforTip.Active = false;

            //点鼠标可以移动
            bool findPointInCascadeList = false;
            // Fan rectangles come from the last DrawTracks and share indices with
            // _cascadePointList.
            for (int i = 0; i < _cascadeRect.Count; i++)
            {
                if (_cascadeRect[i].Contains(pt))
                {
                    if (e.Button == MouseButtons.Left) { ShowTip(_cascadePointList[i], pt); }
                    else if (e.Button == MouseButtons.Right) { ShowRemarkDlg(_cascadePointList[i], e.X, e.Y); }

                    findPointInCascadeList = true;
                    break;
                }
            }
            if (findPointInCascadeList) { return; }

            LATLONGAndRealLength firstLatLon_TopLeft = GetTopLeftEdge();
            LATLONGAndRealLength firstLatLon_BottomRight = GetBottomRightEdge();

            double latitude = Math.Abs(firstLatLon_BottomRight.Latitude - firstLatLon_TopLeft.Latitude);
            double longitude = Math.Abs(firstLatLon_BottomRight.Longitude - firstLatLon_TopLeft.Longitude);
            double xStartPos = this.xStartPos, yStartPos = this.yStartPos;

            // The previous fan is cleared before new hits are collected, so clicking away from a
            // fan dismisses it.
            ClearCascadePoints();

            Point cascadePoint = Point.Empty;
            for (int i = 0; i < _positionList.Count; i++)
            {
                if (_positionList[i].Ready)
                {
                    //Determine the pos which orginal point is the leftTop
                    double latitude1 = Math.Abs(_positionList[i].Latitude - firstLatLon_TopLeft.Latitude);
                    double longitude1 = Math.Abs(_positionList[i].Longitude - firstLatLon_TopLeft.Longitude);

                    // Same mapping as DrawTracks: the origin plus the pane count times the pane
                    // width times the point's fraction of the fixed span. With PaneWidth 121 and
                    // xStartPos -217400, longitude 0 is half the span, so x = -217400 + 3600*121/2
                    // = 400.
                    int x = (int)(xStartPos + _lonNum * PaneWidth * longitude1 / longitude);
                    int y = (int)(yStartPos + _latNum * PaneWidth * latitude1 / latitude);

                    // Points outside the control's bounds cannot be hit and are skipped.
                    if (x < 0 || x > this.Right) { continue; }
                    if (y < 0 || y > this.Bottom) { continue; }

                    // The hit square is PointMaxRadius wide, centred on the point, with inclusive
                    // edges, whatever size the point is drawn at.
                    int radius = PointMaxRadius;
                    Rectangle rect = new Rectangle(x - radius / 2, y - radius / 2, radius, radius);
                    if (pt.X >= rect.Left && pt.X <= rect.Right &&
                        pt.Y >= rect.Top && pt.Y <= rect.Bottom)
                    {
                        // Collected points have their hover flag cleared, so a fan starts
                        // unhighlighted.
                        if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
                        {
                            _cascadePointList.Add(_positionList[i]);
                            cascadePoint = pt;
                            _positionList[i].MouseOver = false;
                        }
                    }
                }
            }
            // Exactly one hit acts immediately. More than one is left for DrawTracks to fan out
            // and lay out hit rectangles for.
            if (_cascadePointList.Count == 1)
            {
                if (e.Button == MouseButtons.Left) { ShowTip(_cascadePointList[0], cascadePoint); }
                else if (e.Button == MouseButtons.Right) { ShowRemarkDlg(_cascadePointList[0], e.X, e.Y); }
                return;
            }
            else if (_cascadePointList.Count > 1)
            {
                this.Invalidate();
                return;
            }

            if (e.Button == MouseButtons.Left)
            {
                _startMovePoint = pt;
                this.Capture = true;
                // The hand cursor is loaded once from H_MOVE.CUR in the executable's directory and
                // reused afterwards.
                if (_handMoveCursor == null)
                {
                    string execPath = Application.ExecutablePath;
                    System.IO.FileInfo info = new System.IO.FileInfo(execPath);
                    execPath = info.Directory.FullName;

                    _handMoveCursor = new Cursor(execPath + @"\H_MOVE.CUR");
                }
                this.Cursor = _handMoveCursor;

                _allowDrag = true;
            }
        }

        /// <summary>
        /// During a left-button drag, shifts the scroll origin by the mouse movement. Otherwise it
        /// updates hover flags, for the fan if one is shown or else for every Ready plotted point.
        /// It repaints only when the hovered/not-hovered state changes.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            Point pt;

            //点鼠标可以移动
            if (e.Button == MouseButtons.Left && _allowDrag)
            {
                // Movement since the last drag step. Moving from x=100 to x=110 gives pt.X = -10,
                // so xStartPos grows by 10 and the track follows the mouse.
                pt = new Point(_startMovePoint.X - e.X, _startMovePoint.Y - e.Y);

                //minus the value
                if (Math.Abs(pt.X) == 0 && Math.Abs(pt.Y) == 0) { return; }

                xStartPos = -(pt.X - xStartPos);
                yStartPos = -(pt.Y - yStartPos);

                // Panning by hand turns auto-scroll off, which also raises its status event.
                AutoScrollToCurrentPoint = false;
                ClearCascadePoints();
                this.Invalidate();

                // Resetting the start point makes each move apply only its own increment.
                _startMovePoint = new Point(e.X, e.Y);
                return;
            }

            //Point is moved to ...
            bool bOldHasMouseOverPointIncascadePointList = _hasMouseOverPointIncascadeList;
            // Fan hover uses the rectangles from the last paint and sets MouseOver on each fan
            // point.
            _hasMouseOverPointIncascadeList = false;
            for (int i = 0; i < _cascadeRect.Count; i++)
            {
                if (_cascadeRect[i].Contains(new Point(e.X, e.Y)))
                {
                    _hasMouseOverPointIncascadeList = true;
                    _cascadePointList[i].MouseOver = true;
                }
                else
                {
                    _cascadePointList[i].MouseOver = false;
                }
            }
            // While a fan is shown, the rest of the track is not hover-tested.
            if (_cascadeRect.Count > 1)
            {
                if (_hasMouseOverPointIncascadeList)
                {
                    if (!bOldHasMouseOverPointIncascadePointList)
                    { this.Invalidate(); }
                }
                else
                {
                    if (bOldHasMouseOverPointIncascadePointList)
                    {
                        this.Invalidate();
                    }
                }
                return;
            }

            // Without a fan, every Ready point is mapped and tested with the same formula and
            // square as in OnMouseDown.
            LATLONGAndRealLength firstLatLon_TopLeft = GetTopLeftEdge();
            LATLONGAndRealLength firstLatLon_BottomRight = GetBottomRightEdge();

            double latitude = Math.Abs(firstLatLon_BottomRight.Latitude - firstLatLon_TopLeft.Latitude);
            double longitude = Math.Abs(firstLatLon_BottomRight.Longitude - firstLatLon_TopLeft.Longitude);
            double startX = this.xStartPos, startY = this.yStartPos;

            bool oldHasMouseOverPoint = _hasMouseOverPoint;
            _hasMouseOverPoint = false;
            int cursorChange = 0;
            Point point = new Point(e.X, e.Y);
            for (int i = 0; i < _positionList.Count; i++)
            {
                if (_positionList[i].Ready)
                {
                    //Determine the pos which orginal point is the leftTop
                    double latitude1 = Math.Abs(_positionList[i].Latitude - firstLatLon_TopLeft.Latitude);
                    double longitude1 = Math.Abs(_positionList[i].Longitude - firstLatLon_TopLeft.Longitude);

                    int x = (int)(startX + _lonNum * PaneWidth * longitude1 / longitude);
                    int y = (int)(startY + _latNum * PaneWidth * latitude1 / latitude);

                    if (x < 0 || x > this.Right) { continue; }
                    if (y < 0 || y > this.Bottom) { continue; }

                    int radius = PointMaxRadius;
                    Rectangle rect = new Rectangle(x - radius / 2, y - radius / 2, radius, radius);
                    if (point.X >= rect.Left && point.X <= rect.Right &&
                        point.Y >= rect.Top && point.Y <= rect.Bottom)
                    {
                        _hasMouseOverPoint = true;
                        cursorChange++;

                        _positionList[i].MouseOver = true;
                    }
                    else
                    {
                        _positionList[i].MouseOver = false;
                    }
                }
            }

            // More than one point under the cursor shows the SizeAll cursor; clicking there would
            // produce a fan.
            if (cursorChange > 1)
            {
                this.Cursor = Cursors.SizeAll;
            }
            else
            {
                this.Cursor = Cursors.Default;
            }

            // Repaints only when the state of any point being hovered flips.
            if (oldHasMouseOverPoint)
            {
                if (!_hasMouseOverPoint)
                {
                    this.Invalidate();
                }
            }
            else
            {
                if (_hasMouseOverPoint)
                {
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Ends any drag and releases the mouse capture taken in OnMouseDown.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            _allowDrag = false;
            this.Capture = false;
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Handles arrow panning, PageUp/PageDown zoom, Home/End for the minimum and maximum width,
        /// and terrain shortcut keys. Every path still passes the key to the base class.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Arrow pans step by the cached _zoomDelta, which is 48 until ZoomDelta is first read
            // and afterwards the last value it returned.
            int delta = _zoomDelta;

            bool keyChanged = false;

            //因为把坐标系统反向了，所以这里参与运算的时候做相应的变换
            double tempXStartPos = -this.xStartPos, tempYStartPos = -this.yStartPos;
            // Because the origin is stored negated, the key adjusts a negated copy. Right makes
            // xStartPos smaller by delta, so the content moves left.
            if (keyData == Keys.Left) { keyChanged = true; tempXStartPos -= delta; }
            if (keyData == Keys.Right) { keyChanged = true; tempXStartPos += delta; }
            if (keyData == Keys.Up) { keyChanged = true; tempYStartPos -= delta; }
            if (keyData == Keys.Down) { keyChanged = true; tempYStartPos += delta; }

            //Determine keyData passed is position related
            if (keyChanged)
            {
                // Manual panning dismisses any fan and stops auto-scroll.
                this.ClearCascadePoints();
                this.AutoScrollToCurrentPoint = false;
                this.xStartPos = -tempXStartPos;
                this.yStartPos = -tempYStartPos;
                this.Invalidate();

                return base.ProcessDialogKey(keyData);
            }

            //Determine keyData passed is Zoom related
            if (keyData == Keys.Next) { this.ZoomIn(ZoomDelta); return base.ProcessDialogKey(keyData); }
            // Keys.Next is PageDown, which zooms in; Keys.Prior is PageUp, which zooms out.
            if (keyData == Keys.Prior) { this.ZoomOut(-ZoomDelta); return base.ProcessDialogKey(keyData); }

            // Home jumps to the minimum width and hides the grid lines after saving their flags.
            // Unlike ZoomOut, it does this without checking the 24-pixel threshold.
            if (keyData == Keys.Home)
            {
                if (_pangWidth != this.MinPaneWidth)
                {
                    // Writing _pangWidth directly bypasses the PaneWidth setter, so the grid
                    // handling and ZoomMin anchor here apply instead.
                    int oldPaneWidth = this.PaneWidth;
                    _pangWidth = this.MinPaneWidth;

                    _tempShowLonLines = _showLongitudeLines;
                    _tempShowLatLines = _showLatitudeLines;

                    ShowLongitudeLines = false;
                    ShowLatitudeLines = false;

                    zoomType = ZoomType.ZoomMin;
                    ResetScrollPosition(oldPaneWidth);

                    if (DynamicShowViewStatusChanged != null) { DynamicShowViewStatusChanged(this, new DynamicShowViewStatusArgs(DynamicShowViewStatusType.MinSize, this.PaneWidth)); }
                }
                return base.ProcessDialogKey(keyData);
            }

            // End jumps to the maximum width and restores the saved grid flags.
            if (keyData == Keys.End)
            {
                if (_pangWidth != this.MaxPaneWidth)
                {
                    int oldPaneWidth = this.PaneWidth;
                    _pangWidth = this.MaxPaneWidth;

                    ShowLongitudeLines = _tempShowLonLines;
                    ShowLatitudeLines = _tempShowLatLines;

                    zoomType = ZoomType.ZoomMax;
                    ResetScrollPosition(oldPaneWidth);

                    if (DynamicShowViewStatusChanged != null) { DynamicShowViewStatusChanged(this, new DynamicShowViewStatusArgs(DynamicShowViewStatusType.MaxSize, this.PaneWidth)); }
                }
                return base.ProcessDialogKey(keyData);
            }

            // An empty result from Find means the key has no terrain bound.
            string key = accelerateKeyForTerrain.Find(keyData);
            if (key != string.Empty)
            {
                // Pressing the key of the terrain being logged turns logging off. Any other
                // terrain key switches to that terrain and records the key's enum name, such as
                // "F1" for Keys.F1, as the badge text.
                if (key == currentTerrain)
                {
                    logTerrain = false;
                    currentTerrain = string.Empty;
                    currentTerrainKey = string.Empty;
                }
                else
                {
                    logTerrain = true;
                    currentTerrain = accelerateKeyForTerrain.Find(keyData);
                    currentTerrainKey = Enum.GetName(typeof(Keys), keyData);
                }
            }

            return base.ProcessDialogKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Losing focus hides and deactivates the point tooltip.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            _pointInforTip.Hide(this);
            _pointInforTip.Active = false;
        }

        /// <summary>
        /// Returns a copy of the first point with its coordinates set to fixed values, so the grid
        /// and point mapping do not depend on the track's bounds.
        /// </summary>
        private LATLONGAndRealLength GetTopLeftEdge()
        {
            LATLONGAndRealLength latlon = new LATLONGAndRealLength(this._firstLatLongPoint);
            latlon.Latitude = -9000;
            latlon.Longitude = -18000;
            latlon.NS = 'N'; latlon.EW = 'W';

            return latlon;
        }

        /// <summary>
        /// Counterpart with 9000 and 18000, which makes the spans 18000 in latitude and 36000 in
        /// longitude.
        /// </summary>
        private LATLONGAndRealLength GetBottomRightEdge()
        {
            LATLONGAndRealLength latlon = new LATLONGAndRealLength(this._firstLatLongPoint);
            latlon.Latitude = 9000;
            latlon.Longitude = 18000;
            latlon.NS = 'S'; latlon.EW = 'E';

            return latlon;
        }

        //Display tracks in the pane
        protected virtual void DrawLatLonLine(Graphics g, Rectangle clipRect)
        {
            // Draws a dashed vertical line at each pane boundary inside the clip rectangle and a
            // horizontal line likewise. Each line is optionally labelled with its coordinate,
            // shown with four decimals.
            LATLONGAndRealLength firstLatLon_TopLeft = GetTopLeftEdge();
            LATLONGAndRealLength firstLatLon_BottomRight = GetBottomRightEdge();

            double firstLat_Tophleft = -0.015f, firstLon_Tophleft = -0.015f;
            if (firstLatLon_TopLeft != null)
            {
                firstLat_Tophleft = firstLatLon_TopLeft.Latitude;
                firstLon_Tophleft = firstLatLon_TopLeft.Longitude;
            }

            //The length of each pane
            int LatHeightEach = DeltaLatitude, LonHeightEach = DeltaLongitude;

            //The number of panes
            if (_latNum > 0 && _lonNum > 0)
            {
                // Recomputed on every paint as well, with the same effect as in UpdateView.
                MinPaneWidth = Math.Min(clipRect.Width / _lonNum, clipRect.Height / _latNum);
            }

            double xStartPos = this.xStartPos;
            double yStartPos = this.yStartPos;

            // Grid values are scaled by 10000 into integers, so the top-left latitude -9000
            // becomes -90000000.
            long localLat = (long)(firstLat_Tophleft * 10000.0);
            long localLon = (long)(firstLon_Tophleft * 10000.0);

            Pen ablinePen = new Pen(this.ForeColor);
            ablinePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;

            SolidBrush br = new SolidBrush(this.ForeColor);
            System.Drawing.StringFormat format = new StringFormat();
            format.FormatFlags = StringFormatFlags.DirectionVertical;
            format.Alignment = StringAlignment.Center;

            int start = 0;
            int end = 0;

            //Firstly, Calculate how many the bottom line should move at the vertical direction
            //Next, according to the above value to determin the rest to draw the lines
            //Because of the system of my coordinate is the opposite on-axis

            start = (int)((clipRect.Left - xStartPos) / PaneWidth);
            // Range of pane boundaries crossing the clip. With xStartPos -217400, PaneWidth 121
            // and a clip from 0 to 800, it runs from 1796 to 1803.
            end = (int)((clipRect.Right - xStartPos) / PaneWidth);

            if (ShowLongitudeLines)
            {
                for (int i = start; i <= end; i++)
                {
                    float wid = (float)(xStartPos + i * (double)PaneWidth);
                    g.DrawLine(ablinePen, wid, clipRect.Top, wid,
                                    clipRect.Height);

                    if (ShowLatLonValues)
                    {
                        // The label is the top-left longitude plus i steps, zero-padded to 9
                        // digits with a point after the fifth. i = 0 gives "18000.0000"; negative
                        // values get the W prefix and others E.
                        string str = string.Format("{0}", Math.Abs(localLon + i * LonHeightEach));
                        short sLen = 9;

                        if (str.Length < sLen) // Append "0"
                        {
                            short iFirst = (short)0;
                            string strZero = str;
                            for (int k = 0; k < (sLen - strZero.Length); k++)
                            {
                                str = str.Insert(iFirst, "0");
                            }
                        }

                        str = str.Insert(5, ".");

                        if ((localLon + i * LonHeightEach) < 0)
                        {
                            str = str.Insert(0, "W ");
                        }
                        else
                        {
                            str = str.Insert(0, "E ");
                        }

                        // Longitude labels are drawn vertically along the top edge, shifted left
                        // by one space width.
                        g.DrawString(str, this.Font, br,
                            new RectangleF(wid - _charSize.Width, 0, PaneWidth, PaneWidth), format);
                    }
                }
            }

            // Latitude lines use the same range calculation on the vertical axis.
            start = (int)((clipRect.Top - yStartPos) / PaneWidth);
            end = (int)((clipRect.Bottom - yStartPos) / PaneWidth);
            if (ShowLatitudeLines)
            {
                for (int i = start; i <= end; i++)
                {
                    float hei = (float)(yStartPos + (float)i * (float)PaneWidth);
                    g.DrawLine(ablinePen, clipRect.Left, hei, clipRect.Width,
                                    hei);
                    if (ShowLatLonValues)
                    {
                        // Latitude labels pad to 8 digits with a point after the fourth, so i = 0
                        // gives "9000.0000". Negative values get the N prefix and zero or positive
                        // values S, drawn at the left edge on their line.
                        string str = string.Format("{0}", Math.Abs(localLat + i * LatHeightEach));
                        short sLen = 8;

                        if (str.Length < sLen) // Append "0"
                        {
                            short iFirst = (short)0;
                            string strZero = str;
                            for (int k = 0; k < (sLen - strZero.Length); k++)
                            {
                                str = str.Insert(iFirst, "0");
                            }
                        }

                        str = str.Insert(4, ".");

                        if ((localLat + i * LatHeightEach) < 0)
                        {
                            str = str.Insert(0, "N ");
                        }
                        else
                        {
                            str = str.Insert(0, "S ");
                        }

                        g.DrawString(str, this.Font, br,
                                new PointF(0, hei));
                    }
                }
            }
        }

        /// <summary>
        /// Maps HDOP to a drawn point size in pixels: up to 0.7 gives 20, up to 2 gives 16, up to 4
        /// gives 12, and up to 50 gives 10. Zero, negative or larger values give 8, so 1.5 gives
        /// 16.
        /// </summary>
        private int GetRadius(float HDOP)
        {
            int radius = 8;

            if (HDOP > 0 && HDOP <= 0.7) { radius = 20; }
            else if (HDOP > 0.7 && HDOP <= 2) { radius = 16; }
            else if (HDOP > 2 && HDOP <= 4) { radius = 12; }
            else if (HDOP > 4 && HDOP <= 50) { radius = 10; }
            else { radius = 8; }

            return radius;
        }

        //Display a point in the pane according detail information contained in latlon
        private void DrawPoint(Graphics g, PointF ptF, LATLONGAndRealLength latlon, Rectangle rect)
        {
            // Draws one point as a bitmap scaled into a square of GetRadius(HDOP) pixels centred
            // on ptF. It adds a highlight when the point is hovered and badges for a remark or
            // terrain; drawing errors are swallowed.
            try
            {
                Bitmap bmp = this.greenBmp;
                int pointRadius = GetRadius(latlon.HDOP);
                RectangleF rect1 = new RectangleF(ptF.X - pointRadius / 2, ptF.Y - pointRadius / 2, pointRadius, pointRadius);
                // A non-negative HDOP picks the bitmap by count: 3 or fewer red, 4 orange, 5 or 6
                // yellow, 7 or more green. A negative HDOP is always red.
                if (latlon.HDOP >= 0f)
                {
                    if (latlon.navSatelliteNum <= 3)
                    {
                        bmp = this.redBmp;
                    }
                    else if (latlon.navSatelliteNum <= 4)
                    {
                        bmp = this.orangeBmp;
                    }
                    else if (latlon.navSatelliteNum <= 6)
                    {
                        bmp = this.yellowBmp;
                    }
                    else
                    {
                        bmp = this.greenBmp;
                    }
                }
                else
                {
                    bmp = redBmp;
                }

                // A hovered point grows by one pixel on each side and gets the background bitmap,
                // 3 pixels wider on each side again, behind it.
                if (latlon.MouseOver)
                {
                    rect1.Location = new PointF(rect1.Left - 1, rect1.Top - 1);
                    rect1.Width += 2;
                    rect1.Height += 2;
                    RectangleF rect2 = new RectangleF(rect1.X - 3, rect1.Y - 3, rect1.Width + 6, rect1.Height + 6);
                    g.DrawImage(this.pointBkBmp, rect2,
                    new RectangleF(0, 0, pointBkBmp.Width, pointBkBmp.Height), GraphicsUnit.Pixel);
                    g.DrawImage(bmp, rect1,
                    new RectangleF(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel);
                }
                else
                {
                    g.DrawImage(bmp, rect1,
                    new RectangleF(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel);
                }

                // The remark badge is a 32x32 image just above the point.
                if (latlon.Remark != null && latlon.Remark.Length > 0)
                {
                    RectangleF rect2 = new RectangleF(ptF.X - 16, ptF.Y - 32, 32, 32);
                    g.DrawImage(this.remarkBmp, rect2,
                        new RectangleF(0, 0, remarkBmp.Width, remarkBmp.Height), GraphicsUnit.Pixel);
                }

                // The terrain badge is 40x32 above the point, with the key name in bold at two
                // points above the control font size. When both badges exist, it is drawn over the
                // remark badge.
                if (latlon.Terrain != null && latlon.Terrain.Length > 0)
                {
                    RectangleF rect2 = new RectangleF(ptF.X - 20, ptF.Y - 32, 40, 32);

                    g.DrawImage(this.terrainBmp, rect2,
                   new RectangleF(0, 0, terrainBmp.Width, terrainBmp.Height), GraphicsUnit.Pixel);

                    StringFormat format = new StringFormat();
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Near;
                    Font termainFont = new Font(this.Font.FontFamily, this.Font.Size + 2, FontStyle.Bold);
                    RectangleF rect3 = new RectangleF(rect2.Left, rect2.Top + 1, rect2.Width, rect2.Height);
                    g.DrawString(latlon.TerrainKey, termainFont, Brushes.Black, rect3, format);
                }
            }
            catch (Exception)
            { }
        }

        //Display tracks in the pane
        protected virtual void DrawTracks(Graphics g, Rectangle clipRect)
        {
            // Nothing is drawn before a first point exists. After that, all points are plotted,
            // then any fan, then the connecting polyline.
            if (g == null || _firstLatLongPoint == null) { return; }
            LATLONGAndRealLength firstLatLon_TopLeft = GetTopLeftEdge();
            LATLONGAndRealLength firstLatLon_BottomRight = GetBottomRightEdge();

            if (firstLatLon_TopLeft == null || firstLatLon_BottomRight == null) { return; }

            // Spans of the fixed extents, 18000 and 36000; the zero check guards the divisions
            // below.
            double latitude = Math.Abs(firstLatLon_BottomRight.Latitude - firstLatLon_TopLeft.Latitude);
            double longitude = Math.Abs(firstLatLon_BottomRight.Longitude - firstLatLon_TopLeft.Longitude);
            if (latitude == 0 || longitude == 0) { return; }

            double xStartPos = this.xStartPos, yStartPos = this.yStartPos;

            // Start time for the Trace timing lines written further down.
            DateTime elapsedTime = DateTime.Now;

            Trace.WriteLine("Start draw points");

            Pen pen = new Pen(this.ForeColor);
            Font nameFountInView = new Font(this.Font, FontStyle.Bold);
            StringFormat sFormat = new StringFormat();
            sFormat.Alignment = StringAlignment.Center;
            sFormat.LineAlignment = StringAlignment.Center;

            // Plotted positions in list order, later joined by the polyline.
            List<PointF> pointFList = new List<PointF>();
            //Display the points in the collection managed by this view

            for (int i = 0; i < _positionList.Count - 1; i++)
            {
                //Determine the pos which orginal point is the leftTop
                double latitude1 = Math.Abs(_positionList[i].Latitude - firstLatLon_TopLeft.Latitude);
                double longitude1 = Math.Abs(_positionList[i].Longitude - firstLatLon_TopLeft.Longitude);
                // x = xStartPos + _lonNum * PaneWidth * (longitude offset / 36000). With _lonNum
                // 3600 the whole span is 3600 panes wide, so at PaneWidth 121, longitude 0 lies
                // 217800 pixels right of the origin.
                float x = (float)(xStartPos + _lonNum * PaneWidth * longitude1 / longitude);
                float y = (float)(yStartPos + _latNum * PaneWidth * latitude1 / latitude);
                pointFList.Add(new PointF(x, y));

                // All points but the last are drawn whether or not they are Ready. pointFList[i]
                // matches i because each iteration adds exactly one entry.
                DrawPoint(g, pointFList[i], _positionList[i], clipRect);
            }
            //Draw the last point
            if (_positionList.Count > 0 && _positionList[_positionList.Count - 1].Ready)
            {
                //Determine the pos which orginal point is the leftTop
                double latitude1 = Math.Abs(_positionList[_positionList.Count - 1].Latitude - firstLatLon_TopLeft.Latitude);
                // The newest point is drawn only once it is Ready. A fix still waiting for its
                // satellite or speed data is neither drawn nor joined by the line.
                double longitude1 = Math.Abs(_positionList[_positionList.Count - 1].Longitude - firstLatLon_TopLeft.Longitude);
                float x = (float)(xStartPos + _lonNum * PaneWidth * longitude1 / longitude);
                float y = (float)(yStartPos + _latNum * PaneWidth * latitude1 / latitude);
                pointFList.Add(new PointF(x, y));

                DrawPoint(g, pointFList[pointFList.Count - 1], _positionList[_positionList.Count - 1], clipRect);
            }

            //layout the points if the _cascadePointList.Count > 1
            _cascadeRect.Clear();
            // Fan layout for several overlapping points: choose a ring radius, count how many
            // rings of _pointLength spacing are needed, then place points starting with the
            // outermost ring.
            if (_cascadePointList.Count > 1)
            {
                // The starting radius is 15 pixels per fanned point, capped by twice the client
                // width and height divided by 1 up to 8. The loop stops early once the circle area
                // drops below the budget. With 3 points in an 800x600 client, the radius 45 and
                // area ≈6361 stay above 2700, and the final caps of 200 and 150 leave it at 45.
                double radius = 60.0f * _cascadePointList.Count / 4;
                // Area budget: each fanned point is allotted one _pointLength square, 900 square
                // pixels.
                long cascadeRectLength = _cascadePointList.Count * _pointLength * _pointLength;
                for (int count = 8; count > 0; count--)
                {
                    radius = Math.Min(radius, this.ClientRectangle.Width * 2 / (9 - count));
                    radius = Math.Min(radius, this.ClientRectangle.Height * 2 / (9 - count));

                    int length = (int)(Math.PI * radius * radius);
                    if (length < cascadeRectLength)
                    {
                        radius = Math.Min(radius, this.ClientRectangle.Width * 2 / (9 - count));
                        radius = Math.Min(radius, this.ClientRectangle.Height * 2 / (9 - count));
                        break;
                    }
                }

                int layers = 1;
                // Ring capacity is the circumference divided by _pointLength, so radius 45 holds
                // (int)(2π·45/30) = 9 points, enough for 3. Otherwise layers grows and the
                // capacity sums the rings spaced at radius/layers.
                int pointCountPerLayer = (int)(2 * Math.PI * (radius / layers) / _pointLength * layers);
                while (pointCountPerLayer < _cascadePointList.Count)
                {
                    layers++;
                    pointCountPerLayer = 0;
                    for (int i = 0; i < layers; i++)
                    {
                        int length = (int)Math.Max(radius / layers, 1);
                        pointCountPerLayer += (int)((layers - i) * length * Math.PI * 2 / _pointLength);
                    }
                }

                Pen penEntireScreen = new Pen(this.ForeColor);
                Pen penChanged = new Pen(Color.Red);

                // Placement starts on the outermost ring, whose radius equals the full radius.
                int realLayer = layers;
                int layerRadius = Math.Max((int)(radius / layers * realLayer), 1);
                int layerPerim = (int)(2 * Math.PI * layerRadius);
                int oldength = 0;
                int pointsNumInLayer = _cascadePointList.Count;
                // Points on this ring are its perimeter divided by _pointLength, capped at the
                // number still to place, and the angle step divides the full circle among them. A
                // perimeter of 282 gives 9, capped to 3, so the points sit 120 degrees apart.
                int pointCountPerLayerInRealInstance = layerPerim / _pointLength;
                if (pointCountPerLayerInRealInstance >= pointsNumInLayer)
                {
                    pointCountPerLayerInRealInstance = pointsNumInLayer;
                }
                double angle = 2 * Math.PI / pointCountPerLayerInRealInstance;
                for (int i = 0; i < _cascadePointList.Count; i++)
                {
                    //judge if the inner is full
                    if (oldength + _pointLength >= layerPerim)
                    {
                        // When the accumulated length fills the ring, move one ring inward: shrink
                        // the radius and perimeter, then recompute the count and angle for the
                        // points still left.
                        realLayer--;
                        layerRadius = Math.Max((int)(radius / layers * realLayer), 1);
                        layerPerim = (int)(2 * Math.PI * radius * realLayer / layers);
                        oldength = 0;
                        pointsNumInLayer -= pointCountPerLayerInRealInstance;
                        pointCountPerLayerInRealInstance = layerPerim / _pointLength;
                        if (pointCountPerLayerInRealInstance >= pointsNumInLayer)
                        {
                            pointCountPerLayerInRealInstance = pointsNumInLayer;
                        }
                        angle = 2 * Math.PI / pointCountPerLayerInRealInstance;
                    }

                    // Each fanned point is drawn at its true position plus a radial offset, with a
                    // spoke back to that position that turns red while hovered.
                    double latitude1 = Math.Abs(_cascadePointList[i].Latitude - firstLatLon_TopLeft.Latitude);
                    double longitude1 = Math.Abs(_cascadePointList[i].Longitude - firstLatLon_TopLeft.Longitude);
                    float x = (float)(xStartPos + _lonNum * PaneWidth * longitude1 / longitude);
                    float y = (float)(yStartPos + _latNum * PaneWidth * latitude1 / latitude);

                    // The angle is the point's index in the whole fan times the current step.
                    float x1 = (float)(x + layerRadius * Math.Cos(angle * i));
                    float y1 = (float)(y + layerRadius * Math.Sin(angle * i));

                    if (_cascadePointList[i].MouseOver)
                    {
                        g.DrawLine(penChanged, x, y, x1, y1);
                    }
                    else
                    {
                        g.DrawLine(penEntireScreen, x, y, x1, y1);
                    }
                    DrawPoint(g, new PointF(x1, y1), _cascadePointList[i], clipRect);
                    oldength += _pointLength;

                    // The hit rectangle uses the drawn size from GetRadius, not PointMaxRadius. It
                    // is stored at the same index as its point for OnMouseDown and OnMouseMove.
                    int leftTopradius = GetRadius(_cascadePointList[i].HDOP);
                    _cascadeRect.Add(new Rectangle((int)x1 - leftTopradius / 2, (int)y1 - leftTopradius / 2, leftTopradius, leftTopradius));
                }
            }
            Trace.Write("Delta time for drawing points: ");
            Trace.WriteLine(DateTime.Now - elapsedTime);

            // The polyline is drawn after the points, so it lies over them; DrawLines needs at
            // least two points.
            if (pointFList.Count > 1 && this.ShowLinesBetweenPoints)
            {
                try
                {
                    g.DrawLines(pen, pointFList.ToArray());
                }
                catch (Exception)
                { }
            }

            Trace.WriteLine(DateTime.Now - elapsedTime);
            Trace.WriteLine("End Drawing points");
        }

        //Scroll to ...
        private void ScrollToPoint(double x, double y)
        {
            // Get point value
            double xStartPosTemp = x;
            // Sets the origin to the negated offset, so content at that pixel offset lands at
            // screen position 0; UpdateView passes offsets with the anchor already subtracted.
            double yStartPosTemp = y;

            // Transform the position
            xStartPos = -xStartPosTemp;
            yStartPos = -yStartPosTemp;
        }

        /// <summary>
        /// Moves the origin by minus the given screen point, bringing whatever was drawn at pt to
        /// the top-left corner.
        /// </summary>
        private void ScrollToPoint(Point pt)
        {
            // Get point value
            double xStartPosTemp = pt.X - xStartPos;
            double yStartPosTemp = pt.Y - yStartPos;

            // Transform the position
            xStartPos = -xStartPosTemp;
            yStartPos = -yStartPosTemp;
        }

        /// <summary>
        /// True when pt lies no more than 20 pixels beyond rect's right or bottom limit and no more
        /// than 20 pixels left of or above zero.
        /// </summary>
        private bool PtInView(PointF pt, Rectangle rect)
        {
            if (pt.X >= -20 && pt.X < rect.Right + 20 && pt.Y >= -20 && pt.Y < rect.Bottom + 20)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Measures the font's space width for label offsets and creates the point tooltip once,
        /// inactive until a point is clicked.
        /// </summary>
        private void DynamicShowView_Load(object sender, EventArgs e)
        {
            Graphics g = this.CreateGraphics();
            _charSize = g.MeasureString(" ", this.Font);
            g.Dispose();

            if (_pointInforTip == null)
            {
                _pointInforTip = new ToolTip();
                _pointInforTip.SetToolTip(this, "TelroVik");
                _pointInforTip.ToolTipTitle = "Position Information";
                _pointInforTip.Active = false;
                _pointInforTip.ShowAlways = true;
                _pointInforTip.IsBalloon = false;
                _pointInforTip.ReshowDelay = 20;
                _pointInforTip.ToolTipIcon = ToolTipIcon.Info;
                _pointInforTip.UseAnimation = true;
            }
        }

        //Refresh the pane
        protected override void UpdateView()
        {
            // Recomputes pane counts and the minimum width and raises ScaleValueChanged. While
            // playback runs or a zoom is pending, it moves the origin so a target appears at an
            // anchor: the newest point at the centre with auto-scroll on, and otherwise the
            // coordinate under the mouse (zoom in/out) or at the centre (Home/End).
            LATLONGAndRealLength firstLatLon_TopLeft = GetTopLeftEdge();
            LATLONGAndRealLength firstLatLon_BottomRight = GetBottomRightEdge();

            double firstLat_Tophleft = -0.015f;
            double firstLon_Tophleft = -0.015f;
            if (firstLatLon_TopLeft != null)
            {
                firstLat_Tophleft = firstLatLon_TopLeft.Latitude;
                firstLon_Tophleft = firstLatLon_TopLeft.Longitude;
            }

            //The length of each pane
            int LatHeightEach = DeltaLatitude, LonHeightEach = DeltaLongitude;

            //Triger the event
            if (this.ScaleValueChangedDelegate != null)
            { ScaleValueChangedDelegate(this, new ScaleValueChangedArgs(PaneWidth, DeltaLatitude, DeltaLongitude)); }

            //The number of panes
            _latNum = (int)(Math.Abs(firstLatLon_BottomRight.Latitude - firstLat_Tophleft) * 10000) / LatHeightEach;
            // With the fixed spans and steps of 100000, the counts are (18000*10000)/100000 = 1800
            // rows and 3600 columns.
            _lonNum = (int)(Math.Abs(firstLatLon_BottomRight.Longitude - firstLon_Tophleft) * 10000) / LonHeightEach;

            Rectangle clientRect = this.ClientRectangle;
            // Guards against division by zero when a step is larger than the span.
            if (_latNum > 0 && _lonNum > 0)
            {
                MinPaneWidth = Math.Min(clientRect.Width / _lonNum, clientRect.Height / _latNum);
            }

            double latitude = Math.Abs(firstLatLon_BottomRight.Latitude - firstLatLon_TopLeft.Latitude);
            double longitude = Math.Abs(firstLatLon_BottomRight.Longitude - firstLatLon_TopLeft.Longitude);

            // Scrolling only happens while a fix exists, and while playback runs or for a zoom.
            bool zoom = zoomType != ZoomType.None;
            // With auto-scroll on, a zoom anchors the newest point at the centre, just as playback
            // does.
            if (_positionList.Count > 0 && (IsRunning() || zoom))
            {
                double lastLat = _positionList[_positionList.Count - 1].Latitude; //Here is based on edge(NS/EW)
                double lastLon = _positionList[_positionList.Count - 1].Longitude;

                double latitude1 = 0d;
                double longitude1 = 0d;

                Point dynamicShowPoint;

                Rectangle rect = this.ClientRectangle;
                // The default anchor is the client centre.
                dynamicShowPoint = new Point(rect.Width / 2, this.ClientRectangle.Height / 2);

                // With auto-scroll off, the anchor depends on the zoom type. Any other call only
                // repaints and returns without scrolling.
                if (!this.AutoScrollToCurrentPoint)
                {
                    if (zoomType == ZoomType.ZoomIn) { dynamicShowPoint = this.PointToClient(Control.MousePosition); } //根据gps坐标计算出新的坐标然后scroll到该坐标
                    else if (zoomType == ZoomType.ZoomOut) { dynamicShowPoint = this.PointToClient(Control.MousePosition); } //根据gps坐标计算出新的坐标然后scroll到该坐标
                    else if (zoomType == ZoomType.ZoomMax) { dynamicShowPoint = new Point(rect.Width / 2, this.ClientRectangle.Height / 2); }
                    else if (zoomType == ZoomType.ZoomMin) { dynamicShowPoint = new Point(rect.Width / 2, this.ClientRectangle.Height / 2); }
                    else { this.Invalidate(); return; }

                    // A mouse position outside the client falls back to the centre.
                    if (!this.ClientRectangle.Contains(dynamicShowPoint))
                    {
                        dynamicShowPoint = new Point(rect.Width / 2, this.ClientRectangle.Height / 2);
                    }

                    //根据鼠标所在的位置来计算鼠标所在位置的gps值
                    lastLon = (float)((-xStartPos + dynamicShowPoint.X) * longitude / (_lonNum * oldPaneWidth)) + firstLatLon_TopLeft.Longitude;
                    // Converts the anchor back to coordinates using oldPaneWidth, the width the
                    // current origin was computed with, so the same spot can be placed again at
                    // the new width.
                    lastLat = (float)((-yStartPos + dynamicShowPoint.Y) * latitude / (_latNum * oldPaneWidth)) + firstLatLon_TopLeft.Latitude;

                    //Set to None
                    zoomType = ZoomType.None;
                }

                //Determine the new pos which origin point is the leftTop, //multiple-multipled deterimes the location of lastLon
                double latitude2 = Math.Abs(lastLat - firstLat_Tophleft);
                // The target's offset at the new width minus the anchor. Example: an anchor at x
                // 400, old width 121 and origin -217400 give longitude 0. At width 133 its offset
                // is 239400, minus 400 is 239000, so the origin becomes -239000 and longitude 0
                // stays at x 400.
                double longitude2 = Math.Abs(lastLon - firstLon_Tophleft);
                // latitude1 receives the horizontal offset and longitude1 the vertical one;
                // ScrollToPoint takes them as x and y.
                latitude1 = _lonNum * PaneWidth * longitude2 / longitude - dynamicShowPoint.X;
                longitude1 = _latNum * PaneWidth * latitude2 / latitude - dynamicShowPoint.Y;

                ScrollToPoint(latitude1, longitude1);
            }
            // Repaints only while running or zooming.
            if (IsRunning() || zoom)
            {
                this.Invalidate();
            }
        }

        /// <summary>
        /// Clear the pane.
        /// </summary>
        public override void Clear()
        {
            //when clear, the setting will not be cleared, such as graphics config.

            if (_positionList != null)
            {
                _positionList.Clear();
            }
            if (_edgeValues != null)
            {
                // With the edge keys removed, DataReceived's edge tests take their seeding
                // branches for the next point.
                _edgeValues.Clear();
            }
            // Once the first point is gone, DrawTracks draws nothing until a new point arrives.
            if (_firstLatLongPoint != null)
            {
                _firstLatLongPoint.Longitude = -1;
                _firstLatLongPoint.Latitude = -1;
                _firstLatLongPoint.X = -1;
                _firstLatLongPoint.Y = -1;
                _firstLatLongPoint = null;
            }
            // Partial NMEA cycle state is forgotten as well.
            _gsaFormatter = null;
            _gsvFormatterList.Clear();

            this.Invalidate();
        }

        private void clearTheWindowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ClearPoints();
        }

        public void ClearPoints()
        {
            // An empty view has nothing to clear, so it gets no prompt.
            if (this._positionList.Count == 0)
            {
                return;
            }
            // Clears only after the user confirms with OK.
            if (MessageBox.Show(TelroVik.UI.Controls.Properties.Resource.WarningClearDynamicShow, System.Windows.Forms.Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.OK)
            {
                this.Clear();
            }
        }

        /// <summary>
        /// The menu item's check state is the requested value. The status event reports the
        /// resulting value, which may be forced off at small widths.
        /// </summary>
        private void showLatitudeLinesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowLatLines(showLatitudeLinesToolStripMenuItem.Checked);

            if (DynamicShowViewStatusChanged != null) { DynamicShowViewStatusChanged(this, new DynamicShowViewStatusArgs(DynamicShowViewStatusType.ShowLatitudeLines, this.ShowLatitudeLines)); }
        }

        /// <summary>
        /// At a pane width of 24 or less the lines stay hidden whatever is requested. The saved
        /// copy is what a later zoom above 24 restores.
        /// </summary>
        public void ShowLatLines(bool show)
        {
            this.ShowLatitudeLines = show;

            //For currentBugs
            if (PaneWidth <= 24) { ShowLatitudeLines = false; }

            _tempShowLatLines = _showLatitudeLines;

            this.Invalidate();
        }

        private void showLongitudeLinesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowLongLines(showLongitudeLinesToolStripMenuItem.Checked);

            if (DynamicShowViewStatusChanged != null) { DynamicShowViewStatusChanged(this, new DynamicShowViewStatusArgs(DynamicShowViewStatusType.ShowLongitudeLines, this.ShowLongitudeLines)); }
        }

        /// <summary>
        /// Longitude counterpart of ShowLatLines, with the same forced hiding at small widths.
        /// </summary>
        public void ShowLongLines(bool show)
        {
            this.ShowLongitudeLines = show;

            //For currentBugs
            if (PaneWidth <= 24) { ShowLongitudeLines = false; }

            _tempShowLonLines = _showLongitudeLines;

            this.Invalidate();
        }

        /// <summary>
        /// Also raises the status event with the new value.
        /// </summary>
        private void showLinesBetweenPointsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ShowLinesBetweenPoints = showLinesBetweenPointsToolStripMenuItem.Checked;

            if (DynamicShowViewStatusChanged != null) { DynamicShowViewStatusChanged(this, new DynamicShowViewStatusArgs(DynamicShowViewStatusType.ShowLinesBetweenPoints, this.ShowLinesBetweenPoints)); }
        }

        /// <summary>
        /// The property setter raises the status event and re-centres when the option is switched
        /// on.
        /// </summary>
        private void autoScrollToCurrentPointToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AutoScrollToCurrentPoint = autoScrollToCurrentPointToolStripMenuItem.Checked;
        }

        private void zoomInToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ZoomIn(ZoomDelta);
        }

        /// <summary>
        /// ZoomOut adds its argument, so the step is negated.
        /// </summary>
        private void zoomOutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ZoomOut(-ZoomDelta);
        }

        /// <summary>
        /// Refreshes the menu before it shows. It is cancelled entirely while a fan is displayed.
        /// Otherwise check marks follow the properties, zoom items are disabled at exact limits,
        /// clearing is disabled with no points, and Clear terrain is enabled only over a Ready
        /// point.
        /// </summary>
        private void dynamicShowCcontextMenu_Opening(object sender, CancelEventArgs e)
        {
            if (_cascadePointList.Count > 1)
            {
                e.Cancel = true;
                return;
            }

            this.showLatitudeLinesToolStripMenuItem.Checked = ShowLatitudeLines;
            this.showLongitudeLinesToolStripMenuItem.Checked = ShowLongitudeLines;
            this.showLinesBetweenPointsToolStripMenuItem.Checked = ShowLinesBetweenPoints;
            this.autoScrollToCurrentPointToolStripMenuItem.Checked = AutoScrollToCurrentPoint;

            // Limits are compared for equality, which ZoomIn and ZoomOut produce by clamping.
            if (this.PaneWidth == this.MinPaneWidth) { zoomOutToolStripMenuItem.Enabled = false; }
            else { zoomOutToolStripMenuItem.Enabled = true; }

            if (this.PaneWidth == this.MaxPaneWidth) { zoomInToolStripMenuItem.Enabled = false; }
            else { zoomInToolStripMenuItem.Enabled = true; }

            if (this._positionList.Count == 0) { clearTheWindowToolStripMenuItem.Enabled = false; }
            else { clearTheWindowToolStripMenuItem.Enabled = true; }

            clearTerrainToolStripMenuItem.Enabled = false;
            LATLONGAndRealLength firstLatLon_TopLeft = GetTopLeftEdge();
            LATLONGAndRealLength firstLatLon_BottomRight = GetBottomRightEdge();

            double latitude = Math.Abs(firstLatLon_BottomRight.Latitude - firstLatLon_TopLeft.Latitude);
            double longitude = Math.Abs(firstLatLon_BottomRight.Longitude - firstLatLon_TopLeft.Longitude);
            double xStartPos = this.xStartPos, yStartPos = this.yStartPos;


            // The hit test uses the same mapping and square as OnMouseDown; the first Ready point
            // found becomes the target of Clear terrain.
            Point point = this.PointToClient(Control.MousePosition);
            for (int i = 0; i < _positionList.Count; i++)
            {
                if (_positionList[i].Ready)
                {
                    //Determine the pos which orginal point is the leftTop
                    double latitude1 = Math.Abs(_positionList[i].Latitude - firstLatLon_TopLeft.Latitude);
                    double longitude1 = Math.Abs(_positionList[i].Longitude - firstLatLon_TopLeft.Longitude);

                    int x = (int)(xStartPos + _lonNum * PaneWidth * longitude1 / longitude);
                    int y = (int)(yStartPos + _latNum * PaneWidth * latitude1 / latitude);

                    if (x < 0 || x > this.Right) { continue; }
                    if (y < 0 || y > this.Bottom) { continue; }

                    int radius = PointMaxRadius;
                    Rectangle rect = new Rectangle(x - radius / 2, y - radius / 2, radius, radius);
                    if (point.X >= rect.Left && point.X <= rect.Right &&
                        point.Y >= rect.Top && point.Y <= rect.Bottom)
                    {
                        clearTerrainToolStripMenuItem.Enabled = true;
                        // _terrainPoint is replaced only on a hit. With no hit, it keeps the
                        // previous target while the menu item stays disabled.
                        _terrainPoint = _positionList[i];
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Adds delta to the pane width up to the maximum and restores grid lines when crossing
        /// above 24. It then sets zoomType so UpdateView anchors on the mouse, re-anchors, hides
        /// the tooltip and raises the ZoomIn event.
        /// </summary>
        public void ZoomIn(int delta)
        {
            // At or beyond the maximum nothing changes and no event is raised.
            if (this.PaneWidth >= _maxPaneWidth) { return; }

            int oldPaneWidth = this.PaneWidth;
            _pangWidth += delta;
            if (_pangWidth > _maxPaneWidth) { _pangWidth = _maxPaneWidth; }

            //当PaneWidth小于24的时候，将经线纬线取消
            if (PaneWidth > 24 && oldPaneWidth <= 24)
            {
                ShowLongitudeLines = _tempShowLonLines;
                ShowLatitudeLines = _tempShowLatLines;
            }
            // zoomType must be set before ResetScrollPosition, which runs UpdateView and reads it.
            zoomType = ZoomType.ZoomIn;
            this.oldPaneWidth = oldPaneWidth;
            ResetScrollPosition(oldPaneWidth);

            _pointInforTip.Hide(this);
            _pointInforTip.Active = false;

            if (DynamicShowViewStatusChanged != null) { DynamicShowViewStatusChanged(this, new DynamicShowViewStatusArgs(DynamicShowViewStatusType.ZoomIn, this.PaneWidth)); }
        }

        /// <summary>
        /// Expects a negative delta. The width is clamped to the minimum, and grid lines are
        /// hidden, with their flags saved, when the width drops from above 24 to 24 or below.
        /// </summary>
        public void ZoomOut(int delta)
        {
            // A width already at or below the minimum is left unchanged, with no event.
            if (this.PaneWidth <= _minPaneWidth) { return; }

            int oldPaneWidth = this.PaneWidth;
            _pangWidth += delta;
            if (_pangWidth < _minPaneWidth) { _pangWidth = _minPaneWidth; }

            //当PaneWidth小于24的时候，将经线纬线取消
            if (_pangWidth <= 24 && oldPaneWidth > 24)
            {
                _tempShowLonLines = _showLongitudeLines;
                _tempShowLatLines = _showLatitudeLines;

                ShowLongitudeLines = false;
                ShowLatitudeLines = false;
            }

            zoomType = ZoomType.ZoomOut;
            this.oldPaneWidth = oldPaneWidth;
            ResetScrollPosition(oldPaneWidth);

            _pointInforTip.Hide(this);
            _pointInforTip.Active = false;

            if (DynamicShowViewStatusChanged != null) { DynamicShowViewStatusChanged(this, new DynamicShowViewStatusArgs(DynamicShowViewStatusType.ZoomOut, this.PaneWidth)); }
        }

        /// <summary>
        /// Clears the fan, whose offsets no longer match, and records the previous width before
        /// UpdateView converts the anchor with it.
        /// </summary>
        private void ResetScrollPosition(int oldPaneWidth)
        {
            this.ClearCascadePoints();
            this.oldPaneWidth = oldPaneWidth;
            UpdateView();
        }

        //Called from print this view
        protected override void OnPrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            // Renders grid and track into an off-screen bitmap the size of the page margins, then
            // draws that bitmap into the margin rectangle.
            base.OnPrintPage(sender, e);

            if (e == null) { return; }

            Graphics g = e.Graphics;
            g.SmoothingMode = this.SmoothingMode;

            System.Drawing.Rectangle rect = e.MarginBounds;

            // The on-screen scroll origin and pane width are reused, so the printout shows the
            // region at the same offsets, cut to the margin area.
            Bitmap bmp = new Bitmap(rect.Width, rect.Height);
            Graphics g1 = Graphics.FromImage(bmp);
            // The background is filled first because a new bitmap starts transparent.
            g1.FillRectangle(new SolidBrush(this.BackColor), new Rectangle(0, 0, rect.Width, rect.Height));
            DrawLatLonLine(g1, new System.Drawing.Rectangle(0, 0, rect.Width, rect.Height));
            DrawTracks(g1, new System.Drawing.Rectangle(0, 0, rect.Width, rect.Height));

            g.DrawImage(bmp, rect, 0, 0, rect.Width, rect.Height, GraphicsUnit.Pixel);

            g1.Dispose();
            bmp.Dispose();
        }

        /// <summary>
        /// Removes the terrain from the point found when the menu opened; the item is enabled only
        /// when such a point was found.
        /// </summary>
        private void clearTerrainToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _terrainPoint.Terrain = string.Empty;
            _terrainPoint.TerrainKey = string.Empty;
            this.Invalidate();
        }
    }
}
