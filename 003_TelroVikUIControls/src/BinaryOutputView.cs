namespace TelroVik.UI.Controls
{
    using TelroVik.Utility.Parser.Binary;
    using TelroVik.Utility.Play;
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.IO;
    using System.Windows.Forms;
    using TelroVik.Utility.Global;

    /// <summary>
    /// this view is used to show the binary sentence data what sent from the NAV chipset
    /// </summary>
    public class BinaryOutputView : BaseView
    {
        #region member variable

        /// <summary>
        /// the max count of lines kept in the view
        /// </summary>
        private const int maxSentenceInView = 300;

        /// <summary>
        /// the min count of lines deleted at one time
        /// </summary>
        private const int maxToDeleteOneTime = 100;

        /// <summary>
        /// the address of the next appended bytes
        /// </summary>
        private uint currentAddress;

        /// <summary>
        /// One range per appended message, in append order, holding character offsets into the text
        /// box. Trimming drops the oldest ranges and shifts the rest.
        /// </summary>
        List<BinaryDataChanRange> binaryDataLineInfoList = new List<BinaryDataChanRange>();
        /// <summary>
        /// Messages picked by clicking, in click order; SaveSelectData writes them in this order.
        /// </summary>
        List<BinaryFormatterBase> selectedinaryFormatterBaseList = new List<BinaryFormatterBase>();

        /// <summary>
        /// color for current almanacs , configurable
        /// </summary>
        Color colorForCurrentAlmanac = Color.DarkBlue;

        /// <summary>
        /// color for current ephemeries , configurable
        /// </summary>
        Color colorForCurrentEphemeris = Color.DarkCyan;

        /// <summary>
        /// color for position information , configurable
        /// </summary>
        Color colorForPositionInformation = Color.DarkKhaki;

        /// <summary>
        /// color for receiver firmware version , configurable
        /// </summary>
        Color colorForReceiverFirmwareVersion = Color.DarkOrange;

        /// <summary>
        /// color for debug data , configurable
        /// </summary>
        Color colorForDebugDataInformation = Color.DarkSeaGreen;

        /// <summary>
        /// color for satellite information , configurable
        /// </summary>
        Color colorForSatelliteInformation = Color.DarkTurquoise;

        /// <summary>
        /// color for serial port setting information , configurable
        /// </summary>
        Color colorForSerialPortSetupInformation = Color.DarkTurquoise;

        /// <summary>
        /// color for ACK information , configurable
        /// </summary>
        Color colorForACK = Color.Green;

        /// <summary>
        /// color for NAK information , configurable
        /// </summary>
        Color colorForNAK = Color.Red;
        private IContainer components;
        private BinaryDataRichTextBox binaryTextBox;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem copyToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem selectAllToolStripMenuItem;
        private ToolStripMenuItem clearAllToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem enableDisableTelroVikBinaryOutputToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem saveToolStripMenuItem;

        #endregion

        #region property

        /// <summary>
        /// color for current almanacs , configurable
        /// </summary>
        public Color ColorForCurrentAlmanac
        {
            // Colours are read when a message is appended, so a new value affects later messages
            // only. Text already shown keeps its colour.
            set
            {
                colorForCurrentAlmanac = value;
            }
        }

        /// <summary>
        /// color for current ephemeries , configurable
        /// </summary>
        public Color ColorForCurrentEphemeris
        {
            set
            {
                colorForCurrentEphemeris = value;
            }
        }

        /// <summary>
        /// color for position information , configurable
        /// </summary>
        public Color ColorForPositionInformation
        {
            set
            {
                colorForPositionInformation = value;
            }
        }

        /// <summary>
        /// color for receiver firmware version , configurable
        /// </summary>
        public Color ColorForReceiverFirmwareVersion
        {
            set
            {
                colorForReceiverFirmwareVersion = value;
            }
        }

        /// <summary>
        /// color for satellite information , configurable
        /// </summary>
        public Color ColorForSatelliteInformation
        {
            set
            {
                colorForSatelliteInformation = value;
            }
        }

        /// <summary>
        /// color for serial port setting information , configurable
        /// </summary>
        public Color ColorForSerialPortSetupInformation
        {
            set
            {
                colorForSerialPortSetupInformation = value;
            }
        }

        /// <summary>
        /// color for ACK information , configurable
        /// </summary>
        public Color ColorForACK
        {
            set
            {
                colorForACK = value;
            }
        }

        /// <summary>
        /// color for NAK information , configurable
        /// </summary>
        public Color ColorForNAK
        {
            set
            {
                colorForNAK = value;
            }
        }

        #endregion

        #region constructing method

        /// <summary>
        /// constructing method 
        /// </summary>
        public BinaryOutputView()
        {
            this.InitializeComponent();

            this.binaryTextBox.CurrentCharIndexChanged += new EventHandler<CharIndexArgs>(this.OnCharIndexChanged);
        }

        /// <summary>
        /// Maps a click position to the message whose range holds it and highlights that message. A
        /// plain click replaces the selection; with Ctrl held the message is added. Ctrl-clicking
        /// the same message again adds it a second time, so it is saved twice.
        /// </summary>
        private void OnCharIndexChanged(object sender, CharIndexArgs args)
        {
            if (args != null)
            {
                if (!args.CtrlKeyDown)
                {
                    selectedinaryFormatterBaseList.Clear();
                }

                // Collapse the highlight to the click point first, so a click outside every range
                // leaves nothing highlighted.
                binaryTextBox.Select(args.CharIndex, 0);

                foreach (BinaryDataChanRange binaryData in binaryDataLineInfoList)
                {
                    if (args.CharIndex >= binaryData.Start && args.CharIndex <= binaryData.End)
                    {
                        binaryTextBox.Select(binaryData.Start, binaryData.End - binaryData.Start);
                        selectedinaryFormatterBaseList.Add(binaryData.BinaryFormatterBase);
                        binaryTextBox.BackColor = binaryTextBox.SelectionBackColor;
                        break;
                    }
                }
            }
        }

        #endregion

        #region public method

        /// <summary>
        /// append binary data to the rich text box control , and adds specified different color to different type binary data
        /// </summary>
        /// <param name="data"></param>
        protected override void DataReceived(object data)
        {
            // Messages that arrive while the view is paused or stopped are dropped, not queued.
            if (!this.IsRunning())
            {
                return;
            }

            base.DataReceived(data);

            PlaybackEventArgs args = data as PlaybackEventArgs;

            if (args.Data == null)
            {
                return;
            }

            // if the data for display is binary sentence
            if (GlobalType.DataType == DataType.Binary)
            {
                // it means the application closed , and this time should return
                if (args.Data == null)
                {
                    return;
                }

                // Only parsed binary messages are shown; any other payload is ignored.
                if (args.Data is BinaryFormatterBase)
                {
                    BinaryFormatterBase binaryFormatterBase = args.Data as BinaryFormatterBase;

                    Color textColor = this.ForeColor;

                    // contains the sentence display text, like "Position sentence , GPZDA"
                    string sentenceDescription = string.Empty;
                    // This is an exact type comparison, so a subclass of any type below matches
                    // nothing and keeps ForeColor and an empty description. The debug types also
                    // keep ForeColor.
                    Type type = binaryFormatterBase.GetType();

                    // if the type of data format is position information
                    if (type == typeof(PositionInformation))
                    {
                        sentenceDescription = Properties.Resources.PositionInformation;

                        // sets to uses the settings color for position information
                        textColor = colorForPositionInformation;
                    }
                    else if (type == typeof(CurrentAlmanac))
                    {
                        sentenceDescription = Properties.Resources.CurrentAlmanac;

                        // sets to uses the settings color for current almanac
                        textColor = colorForCurrentAlmanac;
                    }
                    else if (type == typeof(CurrentEphemerisRaw))
                    {
                        sentenceDescription = Properties.Resources.CurrentEphemeris;

                        // sets to uses the settings color for current ephemeris
                        textColor = colorForCurrentEphemeris;
                    }
                    else if (type == typeof(ReceiverFirmwareVersion))
                    {
                        sentenceDescription = Properties.Resources.ReceiverFirmwareVersion;

                        // sets to uses the settings color for receiver firmware version
                        textColor = colorForReceiverFirmwareVersion;
                    }
                    else if (type == typeof(DebugDataInformation))
                    {
                        sentenceDescription = Properties.Resources.DebuggingDataInformation;
                    }
                    else if (type == typeof(SatelliteInformation))
                    {
                        sentenceDescription = Properties.Resources.SatelliteInformation;

                        // sets to uses the settings color for satellite information
                        textColor = colorForSatelliteInformation;
                    }
                    else if (type == typeof(SerialPortSetupInformation))
                    {
                        sentenceDescription = Properties.Resources.SerialPortSetup;

                        // sets to uses the settings color for serial port setting information
                        textColor = colorForSerialPortSetupInformation;
                    }
                    else if (type == typeof(OtherDebuggingDataInformation))
                    {
                        sentenceDescription = Properties.Resources.OtherDebugInformation;
                    }
                    else if (type == typeof(DebuggingInformation))
                    {
                        sentenceDescription = Properties.Resources.DebuggingInformation;
                    }
                    else if (type == typeof(CommandAcknowledgementInformation))
                    {
                        sentenceDescription = Properties.Resources.CommandAcknowledgement;

                        // sets to uses the settings color for ACK information
                        textColor = colorForACK;
                    }
                    else if (type == typeof(CommandNacknowledgementInformation))
                    {
                        sentenceDescription = Properties.Resources.CommandNegativeAcknowledgement;

                        // sets to uses the settings color for NAK information
                        textColor = colorForNAK;
                    }

                    // if there are too many lines , we should delete some lines
                    if (binaryTextBox.Lines.Length > maxSentenceInView)
                    {
                        int offset = binaryTextBox.Lines.Length - maxSentenceInView;

                        // if there are too many sentence to display , we should delete some

                        // we shouldn't delete them one by one 
                        if (offset < maxToDeleteOneTime)
                        {
                            // Trimming waits for a batch. With 301 lines the excess is 1, which is
                            // raised here to 100, so the line Find looks for sits at least 100
                            // lines in.
                            offset = maxToDeleteOneTime;
                        }

                        // Find only gates the trim here: it must locate the text of line offset
                        // somewhere past index 0. Whatever offset comes to, the trim below always
                        // removes just the first two recorded messages.
                        int count = binaryTextBox.Find(binaryTextBox.Lines[offset]);

                        // delete to the first(start) line
                        if (count > 0 && binaryDataLineInfoList.Count > 5)
                        {
                            // End is the inclusive last character of the second message. Used as a
                            // length from 0, it removes everything before that character.
                            int indexOfDeletionEnd = binaryDataLineInfoList[1].End;

                            // select and delete them
                            binaryTextBox.Select(0, indexOfDeletionEnd);

                            // remove some items that marked as deleted
                            binaryDataLineInfoList.RemoveAt(0);
                            binaryDataLineInfoList.RemoveAt(0);

                            // Shift every remaining range by the deleted length so it still points
                            // at its own text. If 180 characters go, a range 200 to 260 becomes 20
                            // to 80. Messages already in the selected list stay there and are
                            // still saved.
                            foreach (BinaryDataChanRange interval in binaryDataLineInfoList)
                            {
                                interval.Start -= indexOfDeletionEnd;
                                interval.End -= indexOfDeletionEnd;
                            }

                            if (binaryTextBox.SelectionLength > 0)
                            {
                                // The box stays read-only for the user. The flag is lifted only
                                // around this programmatic replace and set back at once.
                                binaryTextBox.ReadOnly = false;
                                binaryTextBox.SelectedText = string.Empty;
                                binaryTextBox.ReadOnly = true;
                            }
                        }
                    }

                    // Taken after trimming, so the colour and the message's range cover the newly
                    // appended text only.
                    int beginlength = binaryTextBox.TextLength;

                    byte[] allBytes = binaryFormatterBase.MessageSentence();

                    // appends the message to the receive rich textbox
                    binaryTextBox.AppendBytes(currentAddress, allBytes, sentenceDescription);

                    // marks the sentence with specified color
                    binaryTextBox.Select(beginlength, binaryTextBox.TextLength - beginlength);

                    binaryTextBox.SelectionColor = textColor;

                    // keeps uses the normal color
                    binaryTextBox.Select(binaryTextBox.TextLength, 0);

                    // Each message is labelled with the byte count of everything appended before
                    // it. Messages of 20 and 36 bytes get addresses 0 and 20, and the next one
                    // gets 56. Nothing in this class resets the count, so it keeps going across
                    // Clear.
                    currentAddress += (uint)allBytes.Length;

                    // Inclusive index of the message's last character; the click test compares
                    // against it with <=.
                    int endLength = binaryTextBox.TextLength - 1;

                    binaryDataLineInfoList.Add(new BinaryDataChanRange(beginlength, endLength, binaryFormatterBase));

                    // makes the textbox scroll to the newest appended data , when reading from a file
                    if (GlobalType.IOType == IOType.File)
                    {
                        binaryTextBox.ScrollToCaret();
                    }
                }
            }
        }

        #endregion

        #region public virtual method

        /// <summary>
        /// begins receiving data
        /// </summary>
        public override void Start()
        {
            base.Start();
            this.enableDisableTelroVikBinaryOutputToolStripMenuItem.Checked = true;
        }

        /// <summary>
        /// pause receiving data
        /// </summary>
        public override void Pause()
        {
            base.Pause();
            this.enableDisableTelroVikBinaryOutputToolStripMenuItem.Checked = false;
        }

        /// <summary>
        /// stops receiving data
        /// </summary>
        public override void Stop()
        {
            base.Stop();
            this.enableDisableTelroVikBinaryOutputToolStripMenuItem.Checked = false;
        }

        /// <summary>
        /// clears all resource
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            // Text, ranges and selection are cleared together so that no range points past the text
            // and Save writes no message that is gone.
            this.binaryTextBox.Clear();
            this.binaryDataLineInfoList.Clear();
            this.selectedinaryFormatterBaseList.Clear();
        }

        #endregion

        #region event handler

        /// <summary>
        /// click the copy menu item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.binaryTextBox.Copy();
        }

        /// <summary>
        /// click the select all menu item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.binaryTextBox.SelectAll();
        }

        /// <summary>
        /// click the clear all menu item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void clearAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Clear();
        }

        /// <summary>
        /// click the enable/disable TelroVik binary output
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void enableDisableTelroVikBinaryOutputToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // CheckOnClick has already flipped Checked before this runs, so checked means the user
            // has just turned output on.
            if (enableDisableTelroVikBinaryOutputToolStripMenuItem.Checked)
            {
                Start();
            }
            else
            {
                Pause();
            }
        }

        /// <summary>
        /// click the save menu item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveSelectData();
        }

        #endregion

        #region public method

        /// <summary>
        /// saves selected data to a specified file
        /// </summary>
        public void SaveSelectData()
        {
            if (selectedinaryFormatterBaseList == null)
            {
                return;
            }

            SaveFileDialog saveFileDialog = new SaveFileDialog();

            saveFileDialog.Filter = "*.*(*.*)|*.*";

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                // FileMode.Create overwrites an existing file. The selected messages' raw bytes
                // are written back to back with no separator, and an empty selection gives an
                // empty file.
                using (FileStream fs = new FileStream(saveFileDialog.FileName, FileMode.Create))
                {
                    foreach (BinaryFormatterBase binaryFormatterBase in selectedinaryFormatterBaseList)
                    {
                        foreach (byte eachByte in binaryFormatterBase.MessageSentence())
                        {
                            fs.WriteByte(eachByte);
                        }
                    }
                }
            }
        }

        #endregion

        #region protected method

        /// <summary>
        /// releases the unmanaged resources and optionally releases the managed resources
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// required method for designer support - do not modify
        /// the contents of this method with the code editor
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.binaryTextBox = new BinaryDataRichTextBox();
            this.contextMenuStrip = new ContextMenuStrip(this.components);
            this.copyToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.selectAllToolStripMenuItem = new ToolStripMenuItem();
            this.clearAllToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.enableDisableTelroVikBinaryOutputToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator3 = new ToolStripSeparator();
            this.saveToolStripMenuItem = new ToolStripMenuItem();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // binaryTextBox
            // 
            this.binaryTextBox.BackColor = Color.FromArgb(237, 245, 255);
            this.binaryTextBox.BorderStyle = BorderStyle.None;
            this.binaryTextBox.ContextMenuStrip = this.contextMenuStrip;
            this.binaryTextBox.Dock = DockStyle.Fill;
            this.binaryTextBox.Location = new Point(0, 0);
            this.binaryTextBox.Name = "binaryTextBox";
            this.binaryTextBox.ReadOnly = true;
            this.binaryTextBox.Size = new Size(533, 419);
            this.binaryTextBox.TabIndex = 0;
            this.binaryTextBox.Text = "";
            this.binaryTextBox.WordWrap = false;
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new ToolStripItem[] {
            this.copyToolStripMenuItem,
            this.toolStripSeparator1,
            this.selectAllToolStripMenuItem,
            this.clearAllToolStripMenuItem,
            this.toolStripSeparator2,
            this.enableDisableTelroVikBinaryOutputToolStripMenuItem,
            this.toolStripSeparator3,
            this.saveToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new Size(287, 132);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.ShortcutKeys = ((Keys)((Keys.Control | Keys.C)));
            this.copyToolStripMenuItem.Size = new Size(286, 22);
            this.copyToolStripMenuItem.Text = "Copy";
            this.copyToolStripMenuItem.Click += new EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(283, 6);
            // 
            // selectAllToolStripMenuItem
            // 
            this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
            this.selectAllToolStripMenuItem.ShortcutKeys = ((Keys)((Keys.Control | Keys.A)));
            this.selectAllToolStripMenuItem.Size = new Size(286, 22);
            this.selectAllToolStripMenuItem.Text = "Select All";
            this.selectAllToolStripMenuItem.Click += new EventHandler(this.selectAllToolStripMenuItem_Click);
            // 
            // clearAllToolStripMenuItem
            // 
            this.clearAllToolStripMenuItem.Name = "clearAllToolStripMenuItem";
            this.clearAllToolStripMenuItem.ShortcutKeys = ((Keys)(((((Keys.RButton | Keys.MButton) 
            | Keys.Back) 
            | Keys.Space) 
            | Keys.Control)));
            this.clearAllToolStripMenuItem.Size = new Size(286, 22);
            this.clearAllToolStripMenuItem.Text = "Clear All";
            this.clearAllToolStripMenuItem.Click += new EventHandler(this.clearAllToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new Size(283, 6);
            // 
            // enableDisableTelroVikBinaryOutputToolStripMenuItem
            // 
            this.enableDisableTelroVikBinaryOutputToolStripMenuItem.Checked = true;
            this.enableDisableTelroVikBinaryOutputToolStripMenuItem.CheckOnClick = true;
            this.enableDisableTelroVikBinaryOutputToolStripMenuItem.CheckState = CheckState.Checked;
            this.enableDisableTelroVikBinaryOutputToolStripMenuItem.Name = "enableDisableTelroVikBinaryOutputToolStripMenuItem";
            this.enableDisableTelroVikBinaryOutputToolStripMenuItem.Size = new Size(286, 22);
            this.enableDisableTelroVikBinaryOutputToolStripMenuItem.Text = "Enable/Disable TelroVik Binary Output";
            this.enableDisableTelroVikBinaryOutputToolStripMenuItem.Click += new EventHandler(this.enableDisableTelroVikBinaryOutputToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new Size(283, 6);
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Size = new Size(286, 22);
            this.saveToolStripMenuItem.Text = "Save";
            this.saveToolStripMenuItem.Click += new EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // BinaryOutputView
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.binaryTextBox);
            this.Name = "BinaryOutputView";
            this.Size = new Size(533, 419);
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }

    /// <summary>
    /// Character range of one shown message. Start is its first character and End its last,
    /// inclusive. Both are settable so trimming can shift them.
    /// </summary>
    internal class BinaryDataChanRange
    {
        public BinaryDataChanRange(int start, int end, BinaryFormatterBase bf)
        {
            startIndex = start;
            endIndex = end;
            binaryFormatterBase = bf;
        }

        public int Start
        {
            get
            {
                return startIndex;
            }

            set
            {
                startIndex = value;
            }
        }

        public int End
        {
            get
            {
                return endIndex;
            }

            set
            {
                endIndex = value;
            }
        }

        public BinaryFormatterBase BinaryFormatterBase
        {
            get
            {
                return binaryFormatterBase;
            }
        }

        private int startIndex;
        private int endIndex;
        private BinaryFormatterBase binaryFormatterBase;
    }
}
