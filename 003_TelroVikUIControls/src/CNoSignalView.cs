/*
 * Shows one coloured bar per satellite, with the bar height set by its CNo value and its SVId
 * printed beneath, fed by playback data. DataReceived collects NMEA GSV sentences in
 * gsvFormatterList until the last sentence of a group arrives. RefresSVIDWithCNo then merges the
 * group into cnoCollection, using the latest GSA data and the static NotGPSSA ids to mark
 * satellites in use. Binary SatelliteInformation instead replaces the collection outright. OnPaint
 * renders through an off-screen bitmap and OnPrintPage draws straight to the page, both through
 * DrawSignal; colour setters, Clear and each refresh call Invalidate to repaint.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using TelroVik.Utility.Global;
using TelroVik.Utility.Parser.NMEA;
using TelroVik.Utility.Play;
using TelroVik.Utility.Parser.Binary;
using TelroVik.Utility.Helper;

namespace TelroVik.UI.Controls
{
    public class CNoSignalView : BaseView
    {
        #region Components
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region InitializeComponent
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        }
        #endregion

        #region Color
        /// <summary>
        /// Each colour setter repaints at once; the colour chosen per satellite is decided in
        /// DrawSignal.
        /// </summary>
        [Category("Color")]
        [Description("导航时卫星柱状条绘制颜色")]
        public Color NavigationColor
        {
            set { navigationColor = value;
            Invalidate();
            }
        }

        [Category("Color")]
        [Description("定位时卫星柱状条绘制颜色")]
        public Color TrackingColor
        {
            set { trackingColor = value; 
            Invalidate();
            }
        }

        [Category("Color")]
        [Description("没有定位时卫星柱状条绘制颜色")]
        public Color NotTrackingColor
        {
            set { notTrackingColor = value; 
            Invalidate();
            }
        }
        #endregion
        private CNoCollection cnoCollection = new CNoCollection();
        List<GSVFormatter> gsvFormatterList = new List<GSVFormatter>(); 
        Color navigationColor=Color.Green;
        Color trackingColor = Color.Blue;
        Color notTrackingColor = Color.Red;
        Color otherColor = Color.Red;

        GSAFormatter gsaFormatter = null;
        /// <summary>
        /// Static, so every CNoSignalView shares these up to 12 satellite ids. They are taken from
        /// GSA fields 3 onward when field 3 holds an id of 200 or more, and RefresSVIDWithCNo
        /// checks them only for satellite ids of 200 and up.
        /// </summary>
        public static string[] NotGPSSA = new string[12];
        SatelliteInformation satelliteInformation;

        public CNoSignalView()
        {
            InitializeComponent();
            this.ResizeRedraw = true;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            if (g == null) return;
            Rectangle srcRect = new Rectangle(0, 0, this.Width, this.Height);
            if (srcRect == Rectangle.Empty) return;
            // A zero width or height would make the Bitmap constructor throw, so nothing is drawn.
            if (srcRect.Width == 0 || srcRect.Height == 0) return;
            // Everything is drawn into an off-screen bitmap first, then copied to the screen in
            // one DrawImage call.
            Bitmap bmp = new Bitmap(srcRect.Width, srcRect.Height);
            Graphics bmpGraphics = Graphics.FromImage(bmp);
            Rectangle bmpRect = new Rectangle(0, 0, srcRect.Width, srcRect.Height);
            bmpGraphics.FillRectangle(new SolidBrush(this.BackColor), bmpRect);
            DrawSignal(bmpGraphics, bmpRect);
            g.DrawImage(bmp, srcRect, bmpRect, GraphicsUnit.Pixel);
            bmpGraphics.Dispose();
            bmp.Dispose();
        }

        /// <summary>
        /// Left empty because OnPaint fills the whole area with BackColor itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {

        }

        protected virtual void DrawSignal(Graphics g, Rectangle rect)
        {
            if (cnoCollection.Count == 0) return;
            SizeF fontSize = g.MeasureString("99", this.Font);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            SolidBrush brush = new SolidBrush(this.ForeColor);
            // At least 12 cells share the width, so a few satellites do not get extra-wide bars.
            // With width 600, 5 satellites give 50-pixel cells and 20 satellites give 30.
            int widthUnit = cnoCollection.Count;
            if (widthUnit < 12) widthUnit = 12;
            int cellWidth = rect.Width / widthUnit;

            for (int i = 0; i < cnoCollection.Count; i++)
            {
                SVIDWithCNo svidWithCNO = cnoCollection[i];
                SolidBrush fontColor = new SolidBrush(notTrackingColor);
                // In use with a CNo above 0 gives NavigationColor; in use with 0, or not in use
                // with a CNo above 0, gives TrackingColor; anything else keeps NotTrackingColor.
                // The same brush colours both the label and the bar.
                if (svidWithCNO.InUsed)
                {
                    if (svidWithCNO.CNo > 0)
                        fontColor = new SolidBrush(navigationColor);
                    else fontColor = new SolidBrush(trackingColor);

                }
                else
                {
                    if (svidWithCNO.CNo > 0)
                        fontColor = new SolidBrush(trackingColor);
                    else fontColor = new SolidBrush(notTrackingColor);
                }

                String svIdStr = svidWithCNO.SVId.ToString();
                // The label strip sits at the bottom of the cell, one font height plus 2 pixels
                // tall, and the bar grows upward from its top.
                RectangleF svIdRect = new RectangleF(rect.Left + cellWidth * i, rect.Bottom - fontSize.Height - 2, cellWidth, fontSize.Height + 2);
                Rectangle tempFontSizeRect = new Rectangle((int)svIdRect.Left, (int)svIdRect.Top, (int)svIdRect.Width, (int)svIdRect.Height);
                g.DrawString(svIdStr, GetSVIdFont(tempFontSizeRect), fontColor, svIdRect, format);
                // CNo is scaled against 55 over the height left above the label. With height 200,
                // a 20-pixel strip and CNo 44, the bar is 180 * 44 / 55 = 144 pixels.
                int barHeight = (int)((rect.Height - svIdRect.Height) * svidWithCNO.CNo / 55);
                // Bars are inset 2 pixels on each side of the cell.
                Rectangle barRect = new Rectangle(rect.Left + cellWidth * i + 2, (int)svIdRect.Top - barHeight, cellWidth - 4, barHeight);
                g.FillRectangle(fontColor, barRect);

                if (svidWithCNO.CNo > 0)
                {
                    RectangleF barRectF = new RectangleF(barRect.Left, barRect.Top, barRect.Width, barRect.Height);
                    // The CNo number is written inside the bar in the RGB inverse of the bar
                    // colour; for example, green 0,128,0 gives 255,127,255.
                    SolidBrush barFontColor = new SolidBrush(Color.FromArgb(255 - fontColor.Color.R, 255 - fontColor.Color.G, 255 - fontColor.Color.B));
                    g.DrawString(svidWithCNO.CNo.ToString(), this.Font, barFontColor, barRectF, format);
                }
            }
        }
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // The cached label font depends on the cell size, so it is dropped here and rebuilt on
            // the next paint.
            ResetSVIdFont();
        }
        Font svIdFont = null;
        /// <summary>
        /// The font size is a quarter of the cell width, cut to the strip height minus 2 when
        /// larger, so a 40-pixel cell gives 10. The result is cached until ResetSVIdFont runs, so
        /// later calls ignore rect.
        /// </summary>
        private Font GetSVIdFont(Rectangle rect)
        {
            if (svIdFont == null)
            {
                Graphics.FromHwnd(this.Handle);
                float svIdHeight = rect.Width / 4f;
                if (svIdHeight > rect.Height)
                    svIdHeight = rect.Height - 2;
                svIdFont = new Font(this.Font.FontFamily, svIdHeight);
            }
            return svIdFont;
        }
        private void ResetSVIdFont()
        {
            if (svIdFont != null)
            {
                svIdFont.Dispose();
                svIdFont = null;
            }
        }
        /// <summary>
        /// Drops the stored satellites and any half-received GSV group or pending GSA, then
        /// repaints empty.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            cnoCollection.Clear();
            gsvFormatterList.Clear();
            gsaFormatter = null;
            this.Invalidate();
        }

        

        protected override void DataReceived(object data)
        {
            base.DataReceived(data);
            PlaybackEventArgs args = data as PlaybackEventArgs;
            if (args.Data == null) return;
            if (GlobalType.DataType == DataType.NMEA)
            {
                NMEAFormatterBase formatterBase = args.Data as NMEAFormatterBase;
                if (formatterBase == null)
                    return;
                if (formatterBase is GSVFormatter)
                {
                    // The list stays locked while it is appended to and, on the final sentence,
                    // merged and cleared.
                    lock (gsvFormatterList)
                    {
                        GSVFormatter gsvFormatter =formatterBase as GSVFormatter;
                        gsvFormatterList.Add(gsvFormatter);
                        // A group is checked once its last sentence arrives. The list must then
                        // hold exactly TotalNumOfMessage sentences; if not, as when the total is 3
                        // but only sentences 1 and 3 came (count 2), the group is discarded and
                        // the whole view is reset.
                        if (gsvFormatter.OrderOfmessage == gsvFormatter.TotalNumOfMessage)
                        {
                            if (gsvFormatterList.Count != gsvFormatter.TotalNumOfMessage)
                            {
                                gsvFormatterList.Clear();
                                gsaFormatter = null;
                                Clear();
                                return;
                            }
                            RefresSVIDWithCNo();
                        }
                    }
                }
                else if (formatterBase is GSAFormatter)
                {
                    string[] strArray = formatterBase.Fields();
                    short i = 3;
                    // A GSA whose field 2 is 3 and whose field 3 is an id of 200 or more only
                    // refills NotGPSSA. It copies consecutive non-empty fields from index 3, up to
                    // 12 entries, and is not kept as gsaFormatter.
                    if (Convert.ToInt16(strArray[2]) == 3 && strArray[3].Length != 0 &&
                       Convert.ToInt16(strArray[3]) >= 200)
                    {
                        Array.Clear(NotGPSSA, 0, NotGPSSA.Length);
                        while (i - 3 < NotGPSSA.Length && i < strArray.Length && strArray[i].Length != 0)
                        {
                            NotGPSSA[i - 3] = strArray[i];
                            i++;
                        }
                        return;
                    }
                    // Any other GSA is held until the next completed GSV group uses it to mark
                    // satellites in use.
                    gsaFormatter = formatterBase as GSAFormatter;
                }
            }
            else if (GlobalType.DataType == DataType.Binary)
            {
                if (args.Data is SatelliteInformation)
                {
                    satelliteInformation = args.Data as SatelliteInformation;
                    RefreshSVIDWithCNOBinary();
                }
            }
           
        }
        /// <summary>
        /// Runs only when the last list entry is the final sentence of its group. It first removes
        /// satellites in cnoCollection that no sentence of the group lists, then updates or adds
        /// each listed satellite. Finally it resets gsaFormatter and the list, so a GSA and a group
        /// each feed one merge only.
        /// </summary>
        void RefresSVIDWithCNo()
        {
            if (gsvFormatterList.Count == 0) return;
            GSVFormatter gsvFormatter = gsvFormatterList[gsvFormatterList.Count - 1];
            if (gsvFormatter == null) return;
            if (gsvFormatter.OrderOfmessage != gsvFormatter.TotalNumOfMessage) return;
            // The copy ends up holding only the satellites missing from the new group; they are
            // removed from cnoCollection afterwards, not while that collection is being walked.
            CNoCollection originalCNoCollection = new CNoCollection();

            foreach (SVIDWithCNo svidWithCNo in cnoCollection)
            {
                originalCNoCollection.Add(svidWithCNo);
            }

            foreach (GSVFormatter tempGSVFormatter in gsvFormatterList)
            {
                for (int i = 0; i < tempGSVFormatter.id_E_A_SNR_Lenght; i++)
                {
                    id_El_Az_SNR id_el_az_snr = tempGSVFormatter.Get_id_El_Az_SNR(i);
                    foreach (SVIDWithCNo svidWithCNo in originalCNoCollection)
                    {
                        if (svidWithCNo.SVId == id_el_az_snr.SatelliteIDNum)
                        {
                            // Leaving the loop right after Remove means the changed copy is not
                            // enumerated further.
                            originalCNoCollection.Remove(svidWithCNo);
                            break;
                        }
                    }
                }
            }
            foreach (SVIDWithCNo svidWithCNo in originalCNoCollection)
            {
                cnoCollection.Remove(svidWithCNo);
            }
            originalCNoCollection.Clear();

            foreach (GSVFormatter tempGSVFormatter in gsvFormatterList)
            {
                for (int i = 0; i < tempGSVFormatter.id_E_A_SNR_Lenght; i++)
                {
                    id_El_Az_SNR id_el_az_snr = tempGSVFormatter.Get_id_El_Az_SNR(i);
                    bool isFind = false;
                    foreach (SVIDWithCNo svidWithCNo in cnoCollection)
                    {
                        if (svidWithCNo.SVId == id_el_az_snr.SatelliteIDNum)
                        {
                            svidWithCNo.CNo = (byte)id_el_az_snr.SNR;
                            // An SNR outside 0 to 55 is stored as 0, matching the 55 top of the
                            // bar scale in DrawSignal.
                            if (svidWithCNo.CNo < 0 || svidWithCNo.CNo > 55)
                                svidWithCNo.CNo = 0;
                            // The in-use flag is recomputed from the current GSA on every merge;
                            // without a GSA the satellite stays not in use.
                            svidWithCNo.InUsed = false;
                            isFind = true;
                            if (gsaFormatter == null) break;
                            for (int j = 0; j < gsaFormatter.SatelliteIDCount; j++)
                            {
                                if (id_el_az_snr.SatelliteIDNum == gsaFormatter.GetSatelliteID(j))
                                {
                                    svidWithCNo.InUsed = true;
                                    break;
                                }
                            }
                            // Only ids of 200 or more are also looked up in NotGPSSA.
                            if (id_el_az_snr.SatelliteIDNum < 200)
                                break;

                            int m = 0, iFRN = 0;
                            // Walks NotGPSSA until a null or empty entry or the 12th slot. For
                            // example, with 201, 205 and then null, satellite 205 matches at m =
                            // 1.
                            while (NotGPSSA[m] != null)
                            {
                                if (NotGPSSA[m].Length == 0)
                                    break;
                                try
                                {
                                    iFRN = Convert.ToInt16(NotGPSSA[m]);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show(ex.Message);
                                }
                                if (iFRN == id_el_az_snr.SatelliteIDNum)
                                {
                                    svidWithCNo.InUsed = true;
                                    break;
                                }
                                m++;
                                // m is compared with 12 first, so the short-circuit keeps
                                // NotGPSSA[12] from being read.
                                if (m >= 12 || (NotGPSSA[m] == null))
                                    break;
                            }
                            break;
                        }
                    }
                    if (!isFind)
                    {
                        // A new satellite keeps the raw SNR and takes its in-use flag from GSA
                        // only; an SVId of 0 or less is not added.
                        SVIDWithCNo svidWithCNo = new SVIDWithCNo((short)id_el_az_snr.SatelliteIDNum,
                            (byte)id_el_az_snr.SNR);
                        if (gsaFormatter != null)
                        {
                            for (int j = 0; j < gsaFormatter.SatelliteIDCount; j++)
                            {
                                if (id_el_az_snr.SatelliteIDNum == gsaFormatter.GetSatelliteID(j))
                                {
                                    svidWithCNo.InUsed = true;
                                    break;
                                }
                            }
                        }
                        if (svidWithCNo.SVId > 0)
                            cnoCollection.Add(svidWithCNo);
                    }
                }
            }
            this.Invalidate();
            // After this reset, satellites show as in use on the next group only if a fresh GSA
            // arrives first.
            gsaFormatter = null;
            gsvFormatterList.Clear();
        }

        private void RefreshSVIDWithCNOBinary()
        {
            if (satelliteInformation == null) return;
            // Binary data replaces the collection outright, and a satellite counts as in use when
            // UsedInPosition is above 0.
            cnoCollection.Clear();
            foreach (SatelliteInformationDetail svInfo in satelliteInformation.svInfoDetailArray)
            {
                SVIDWithCNo tempSvidWithCNo = new SVIDWithCNo(svInfo.FRN, (byte)svInfo.CNO);
                tempSvidWithCNo.InUsed = (svInfo.UsedInPosition > 0 ? true : false);
                cnoCollection.Add(tempSvidWithCNo);
            }
            this.Invalidate();
        }

        /// <summary>
        /// Printing draws the bars straight into the page margins, without the off-screen bitmap or
        /// a background fill.
        /// </summary>
        protected override void OnPrintPage(object sender, PrintPageEventArgs e)
        {
            Graphics g = e.Graphics;
            if (g == null) return;
            Rectangle srcRect = e.MarginBounds;
            if (srcRect == Rectangle.Empty) return;
            DrawSignal(g, srcRect);
        }
    }
}
