/*
 * Shows NMEA sentences that were parsed as unknown in a read-only text box, ignoring NavPlayback
 * records and all data while the view is not running. Once the box holds more than 300 lines, the
 * oldest lines are cut in one batch of at least 100.
 */
using System.Windows.Forms;
using System.IO.Ports;

using TelroVik.UI.Controls;
using TelroVik.Utility.Global;
using TelroVik.Utility.Play;
using TelroVik.Utility.Parser.NMEA;

namespace TelroVik.UI.Controls
{
    public partial class DebugInformationView : BaseView
    {
        const int maxSentenceInView = 300;
        /// <summary>
        /// Cutting at least this many lines at once means trimming does not repeat for every new
        /// sentence.
        /// </summary>
        const int maxToDeleteOneTime = 100;

        public DebugInformationView()
        {
            InitializeComponent();
        }

        protected override void DataReceived(object data)
        {
            if ((!this.IsRunning()) || (data == null))
                return;

            base.DataReceived(data);

            PlaybackEventArgs nmeaData = data as PlaybackEventArgs;

            if (GlobalType.DataType == TelroVik.Utility.Global.DataType.NMEA)
            {
                if (nmeaData.Data == null)
                    return;

                NMEAFormatterBase strNMEA = nmeaData.Data as NMEAFormatterBase;
                if (strNMEA == null)
                    return;

                //process NavPlayback
                if (strNMEA is NavPlayback)
                    return;

                if (strNMEA is NMEAUnknownFormatter)
                {
                    // The sentence text is appended as is, with no line break added here.
                    textBox.AppendText(strNMEA.Sentence);
                }

                if (textBox.Lines.Length > maxSentenceInView)
                {
                    int beyond = textBox.Lines.Length - maxSentenceInView;
                    if (beyond < maxToDeleteOneTime)
                        beyond = maxToDeleteOneTime;

                    int indexToDelete = textBox.Find(textBox.Lines[beyond]);
                    // Find returns -1 when there is no match and 0 when the match is at the very
                    // start, and either case leaves nothing to cut.
                    if (indexToDelete > 0)
                    {
                        textBox.Select(0, indexToDelete);
                        if (textBox.SelectionLength > 0)
                        {
                            // Read-only is lifted only for the deletion and restored straight
                            // after it.
                            textBox.ReadOnly = false;
                            textBox.SelectedText = "";
                            textBox.ReadOnly = true;
                        }
                    }
                }
            }
        }

        public override void Clear()
        {
            base.Clear();
            textBox.Clear();
        }

        public void SelectAll()
        {
            textBox.SelectAll();
        }
    }
}
