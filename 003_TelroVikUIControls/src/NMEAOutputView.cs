/*
 * Shows incoming NMEA sentences as coloured lines in a read-only rich text box, keeping only the
 * newest few hundred lines. Each received sentence is checked for its kind, coloured by it and
 * appended. GGA and GSA sentences also drive a small state machine that switches rfband between 1
 * and 4 and raises BandRateChanged. Start, Pause and Stop keep the context menu's check mark in
 * step with whether output is shown, and the menu item calls them back when the user toggles it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.ComponentModel;
using TelroVik.Utility.Global;
using TelroVik.Utility.Play;
using TelroVik.Utility.Parser.NMEA;
using TelroVik.UI.Controls.Properties;
using Lyquidity.Controls.ExtendedListViews;

namespace TelroVik.UI.Controls
{
    /// <summary>
    /// Displays NMEA Output.
    /// </summary>
    public class NMEAOutputView : BaseView
    {
        /// <summary>
        /// Raised after the context menu toggles output on or off, carrying the menu's click
        /// arguments.
        /// </summary>
        public EventHandler<EventArgs> NMEAOutputStatusChanged;
        public EventHandler<EventArgs> BandRateChanged;

        #region private member
        /// <summary>
        /// Trimming is batched: the box may grow past 300 lines, then at least 100 of the oldest
        /// lines are removed in one go.
        /// </summary>
        private const Int32 maxSentenceInView = 300;
        private const Int32 maxToDeleteOneTime = 100;

        private Color colorForGGA = Color.DarkBlue;
        private Color colorForGLL = Color.DarkRed;
        private Color colorForGSA = Color.DarkGoldenrod;
        private Color colorForGSV = Color.DarkOrange;
        private Color colorForRMC = Color.DarkSlateBlue;
        private Color colorForVTG = Color.DarkOliveGreen;
        private Color colorForZDA = Color.DarkSeaGreen;
        private Color colorForACK = Color.Green;
        private Color colorForNAK = Color.Red;
        private Color colorForInput = Color.DarkViolet;
        private Color colorDefault = Color.Black;
        private Boolean enableDebugOutput = true;
        #endregion
        /// <summary>
        /// Refreshed from every GGA: true when its UTC field is empty; GSA handling only steps the
        /// band back from 4 to 1 while this is true.
        /// </summary>
        public bool can_change_band;
        /// <summary>
        /// Counts qualifying GSA sentences; non-qualifying ones don't reset it, so the two good
        /// GSAs need not be consecutive to reach band 4.
        /// </summary>
        public int to_4m_counter;

        #region designer member
        private System.ComponentModel.IContainer components;
        private RichTextBoxPrintCtrl textBox;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem copyToolStripMenuItem;
        private ToolStripMenuItem selectAllToolStripMenuItem;
        private ToolStripMenuItem clearAllToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem enableDisableNMEAOutputToolStripMenuItem;
        #endregion

        public NMEAOutputView()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.textBox = new RichTextBoxPrintCtrl();
            this.contextMenuStrip = new ContextMenuStrip(this.components);
            this.copyToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.selectAllToolStripMenuItem = new ToolStripMenuItem();
            this.clearAllToolStripMenuItem = new ToolStripMenuItem();
            this.enableDisableNMEAOutputToolStripMenuItem = new ToolStripMenuItem();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBox
            // 
            this.textBox.BackColor = Color.FromArgb(237, 245, 255);
            this.textBox.BorderStyle = BorderStyle.None;
            this.textBox.ContextMenuStrip = this.contextMenuStrip;
            this.textBox.Dock = DockStyle.Fill;
            this.textBox.Font = new Font("SimSun", 10.5F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.textBox.Location = new Point(0, 0);
            this.textBox.Margin = new Padding(2);
            this.textBox.Name = "textBox";
            this.textBox.ReadOnly = true;
            this.textBox.Size = new Size(367, 295);
            this.textBox.TabIndex = 0;
            this.textBox.Text = "";
            this.textBox.WordWrap = false;
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new ToolStripItem[] {
            this.copyToolStripMenuItem,
            this.toolStripSeparator1,
            this.selectAllToolStripMenuItem,
            this.clearAllToolStripMenuItem,
            this.enableDisableNMEAOutputToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new Size(227, 120);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.C;
            this.copyToolStripMenuItem.Size = new Size(226, 22);
            this.copyToolStripMenuItem.Text = "Copy";
            this.copyToolStripMenuItem.Click += new EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(223, 6);
            // 
            // selectAllToolStripMenuItem
            // 
            this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
            this.selectAllToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.A;
            this.selectAllToolStripMenuItem.Size = new Size(226, 22);
            this.selectAllToolStripMenuItem.Text = "Select All";
            this.selectAllToolStripMenuItem.Click += new EventHandler(this.selectAllToolStripMenuItem_Click);
            // 
            // clearAllToolStripMenuItem
            // 
            this.clearAllToolStripMenuItem.Name = "clearAllToolStripMenuItem";
            this.clearAllToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.Delete;
            this.clearAllToolStripMenuItem.Size = new Size(226, 22);
            this.clearAllToolStripMenuItem.Text = "Clear All";
            this.clearAllToolStripMenuItem.Click += new EventHandler(this.clearAllToolStripMenuItem_Click);
            // 
            // enableDisableNMEAOutputToolStripMenuItem
            // 
            this.enableDisableNMEAOutputToolStripMenuItem.CheckOnClick = true;
            this.enableDisableNMEAOutputToolStripMenuItem.Name = "enableDisableNMEAOutputToolStripMenuItem";
            this.enableDisableNMEAOutputToolStripMenuItem.Size = new Size(226, 22);
            this.enableDisableNMEAOutputToolStripMenuItem.Text = "Enable/Disable NMEA Output";
            this.enableDisableNMEAOutputToolStripMenuItem.Click += new EventHandler(this.enableDisableNMEAOutputToolStripMenuItem_Click);
            // 
            // NMEAOutputView
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.textBox);
            this.Margin = new Padding(2);
            this.Name = "NMEAOutputView";
            this.Size = new Size(367, 295);
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Get the rich textbox of NMEA Output View.
        /// </summary>
        public RichTextBox TextBox
        {
            get { return textBox; }
        }

        #region BaseView
        protected override void DataReceived(object data)
        {
            // While paused or stopped, incoming data is dropped without reaching the base class.
            if (!IsRunning())
                return;

            base.DataReceived(data);

            PlaybackEventArgs args = data as PlaybackEventArgs;
            if (args.Data == null)
                return;

            try
            {
                // Only NMEA-typed data is shown; other data types leave the box unchanged.
                if (GlobalType.DataType == DataType.NMEA)
                {
                    NMEAFormatterBase nmeaFormatter = args.Data as NMEAFormatterBase;
                    if (nmeaFormatter == null)
                        return;
                    if (nmeaFormatter is NMEAUnknownFormatter)
                        return;
                    // Unknown sentences and NavPlayback formatters are skipped without being
                    // shown.
                    if (nmeaFormatter is NavPlayback)
                        return;

                    Color colorSelect = colorDefault;
                    if (nmeaFormatter is GGAFormatter)
                    {
                        colorSelect = colorForGGA;
                        GGAFormatter fm = (GGAFormatter)nmeaFormatter;
                        if (fm.UTCOfPos != "")
                        {
                            can_change_band = false;
                        }
                        else
                        {
                            can_change_band = true;
                        }
                    }
                    else if (nmeaFormatter is GLLFormatter)
                    {
                        colorSelect = colorForGLL;
                    }
                    else if (nmeaFormatter is GSAFormatter)
                    {
                        colorSelect = colorForGSA;
                        GSAFormatter fm = (GSAFormatter)nmeaFormatter;
                        
                        float hdop = fm.HDOP;
                        int sati = fm.SatelliteIDCount;
                        // A GSA qualifies with more than 5 satellite IDs or an HDOP in [0, 1.5): 6
                        // satellites at HDOP 2.0 qualifies, 4 satellites at HDOP 1.6 does not, and
                        // a negative HDOP never qualifies on its own.
                        if (sati > 5 || (hdop < 1.5 && hdop >= 0))
                        {
                            to_4m_counter++;
                            // From band 1, the second qualifying GSA switches to band 4, resets
                            // the counter, flags the change for whoever reads rfband and raises
                            // BandRateChanged; while already at 4 the counter just keeps growing.
                            if (rfband.band == 1 && to_4m_counter >= 2)//1m info already
                            {
                                to_4m_counter = 0;
                                rfband.band = 4;
                                rfband.to_change = true;
                                if (BandRateChanged != null)
                                    BandRateChanged(this, null);

                            }
                        }
                        else
                        {
                            // The step back from 4 to 1 happens on the first non-qualifying GSA,
                            // but only while the latest GGA had an empty UTC field.
                            if (rfband.band == 4 && can_change_band)//4m info already
                            {
                                rfband.band = 1;
                                rfband.to_change = true;
                                if (BandRateChanged != null)
                                    BandRateChanged(this, null);
                            }
                        }

                    }
                    else if (nmeaFormatter is GSVFormatter)
                    {
                        colorSelect = colorForGSV;
                    }
                    else if (nmeaFormatter is RMCFormatter)
                    {
                        colorSelect = colorForRMC;
                    }
                    else if (nmeaFormatter is VTGFormatter)
                    {
                        colorSelect = colorForVTG;
                    }
                    else if (nmeaFormatter is ZDAFormatter)
                    {
                        colorSelect = colorForZDA;
                    }

                    else if (nmeaFormatter is NavNMEAFormatter)
                    {
                        NavNMEAFormatter navFormatter = (NavNMEAFormatter)nmeaFormatter;

                        if (navFormatter.NavMessage is NavResponser)
                        {
                            NavResponser navResponser = (NavResponser)navFormatter.NavMessage;

                            // ACK and NACK responses get their own colours; any other responder
                            // type keeps the default.
                            if (navResponser.ResponserType == ResponserType.ACK)
                                colorSelect = colorForACK;

                            if (navResponser.ResponserType == ResponserType.NACK)
                                colorSelect = colorForNAK;

                            // Scrolls to the caret, which is still where the previous append left
                            // it, before this sentence is added.
                            textBox.ScrollToCaret();
                        }
                        else if (navFormatter.NavMessage is NavDebug)
                        {
                            if (!enableDebugOutput)  // skip debug information
                                return;
                        }
                    }

                    // This is captured before the append so that the colour selection starts at
                    // the new sentence; a trim below moves it back by the removed length.
                    Int32 lastCharIndex = textBox.TextLength;
                    textBox.AppendText(nmeaFormatter.Sentence);
                    // A sentence without a CRLF gets a bare line feed so that each sentence starts
                    // on its own line.
                    if (!nmeaFormatter.Sentence.Contains("\r\n"))
                        textBox.AppendText("\n");

                    if (textBox.Lines.Length > maxSentenceInView)
                    {
                        Int32 count = textBox.Lines.Length - maxSentenceInView;
                        if (count < maxToDeleteOneTime)
                            count = maxToDeleteOneTime;
                        Int32 charIndex = textBox.GetFirstCharIndexFromLine(count);
                        // The lines before line count are removed; -1 (no such line) removes nothing.
                        if (charIndex > 0)
                        {
                            textBox.Select(0, charIndex);
                            if (textBox.SelectionLength > 0)
                            {
                                // ReadOnly is lifted only around the deletion, so users still
                                // cannot edit the text.
                                textBox.ReadOnly = false;
                                textBox.SelectedText = "";
                                textBox.ReadOnly = true;
                                lastCharIndex -= charIndex;
                            }
                        }
                    }

                    // re-calculate location that contains this new added NMEA sentence
                    textBox.Select(lastCharIndex, nmeaFormatter.Sentence.Length);
                    // The colour covers the sentence text only, not a line feed added after it.
                    textBox.SelectionColor = colorSelect;
                    // Collapsing the selection to the end puts the caret after the new text, so
                    // the next append and any ScrollToCaret start from there.
                    textBox.Select(textBox.TextLength, 0);

                    if (GlobalType.IOType == IOType.File)
                    {
                        // Auto-scrolls only when reading from a file.
                        textBox.ScrollToCaret();
                    }
                }
            }
            catch (Exception e)
            {
                // A failure while handling one sentence is only traced, so the view keeps
                // accepting data.
                Trace.WriteLine(e.Message);
            }
        }

        protected override void OnPrintPage(object sender, PrintPageEventArgs e)
        {
            base.OnPrintPage(sender, e);

            // The whole text, from 0 to TextLength, goes to the printer with this page's
            // arguments.
            textBox.Print(0, textBox.TextLength, e);
        }

        // clear all NMEA outputs in the View
        public override void Clear()
        {
            // Clear also runs the base class's clear, while the Clear All menu item only empties
            // the box.
            base.Clear();

            if (textBox != null)
                textBox.Clear();
        }

        public override void Start()
        {
            base.Start();

            // Checked means output is off, so Start clears the mark and Pause and Stop set it.
            enableDisableNMEAOutputToolStripMenuItem.Checked = false;
        }

        public override void Pause()
        {
            base.Pause();

            enableDisableNMEAOutputToolStripMenuItem.Checked = true;
        }

        public override void Stop()
        {
            base.Stop();

            enableDisableNMEAOutputToolStripMenuItem.Checked = true;
        }

        #endregion

        #region ContextMenuStrip events handle
        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            textBox.Copy();
        }

        private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            textBox.SelectAll();
        }

        private void clearAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            textBox.Clear();
        }

        private void enableDisableNMEAOutputToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // CheckOnClick has already flipped Checked before Click is raised, so it holds the new
            // state: checked pauses, unchecked starts.
            if (enableDisableNMEAOutputToolStripMenuItem.Checked)
            {
                Pause();
            }
            else
            {
                Start();
            }

            if (NMEAOutputStatusChanged != null)
                NMEAOutputStatusChanged(this, e);
        }
        #endregion

        // property
        public Color ColorForGGA { set { colorForGGA = value; } }
        /// <summary>
        /// Colour setters apply only to sentences appended later; text already shown keeps its
        /// colour.
        /// </summary>
        public Color ColorForGLL { set { colorForGLL = value; } }
        public Color ColorForGSA { set { colorForGSA = value; } }
        public Color ColorForGSV { set { colorForGSV = value; } }
        public Color ColorForRMC { set { colorForRMC = value; } }
        public Color ColorForVTG { set { colorForVTG = value; } }
        public Color ColorForZDA { set { colorForZDA = value; } }
        public Color ColorForACK { set { colorForACK = value; } }
        public Color ColorForNAK { set { colorForNAK = value; } }
        public Color ColorForInput { set { colorForInput = value; } }
        public Boolean EnableDebugOutput { set { enableDebugOutput = value; } }
        /// <summary>
        /// Band state read and written by GSA handling; this class only ever sets to_change to
        /// true.
        /// </summary>
        public struct RF_Band
        {
            public int band;
            public bool to_change;
        }
        /// <summary>
        /// A public struct field, so assignments such as rfband.band = 4 change the stored value in
        /// place.
        /// </summary>
        public RF_Band rfband;
    }
}
