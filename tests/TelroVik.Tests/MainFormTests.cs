/*
 * Drives MainForm through its own methods (OpenLog, Connect, SendCommand, UpdateFirmware,
 * StartLog, LoadTrack, SnapshotCurrentView, Disconnect) and checks the results in its child views
 * and in the files written. Find walks the control tree, WaitFor pumps messages until a condition
 * holds or ten seconds pass, and Shows watches a view's dataReceivedEvent so text is seen before
 * the view clears at the end of a file. Serial tests pair the form with a ReceiverStandIn on
 * SerialPortIO.PortName; the using blocks dispose the form first and the receiver after it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using TelroVik.UI.Controls;
using TelroVik.Utility;
using TelroVik.Utility.Global;
using TelroVik.Utility.IO;
using TelroVik.Utility.Send;
using Xunit;

namespace TelroVik.Tests
{
    /// <summary>
    /// The program's jobs through the main window's own methods, on the real parts.
    /// </summary>
    public class MainFormTests
    {
        static string Data(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name);
        }

        /// <summary>
        /// Pre-order depth-first: a child is tested, then its whole subtree, before the next
        /// sibling, so the first match in Controls order wins; null when none is found.
        /// </summary>
        static T Find<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                // The as cast gives null for a non-matching control, which sends the search into
                // that control's children.
                T found = c as T ?? Find<T>(c);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        static bool WaitFor(Func<bool> done)
        {
            // Ten seconds is the deadline, checked against wall-clock time.
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            // done is evaluated once more after the loop, so a condition met right at the deadline
            // still counts.
            return done();
        }

        /// <summary>
        /// Whether the view shows the text after an entry it takes; views clear themselves at the
        /// end of a file, so the text is looked for as the entries come.
        /// </summary>
        static bool Shows<T>(MainForm form, string text, Action start = null) where T : BaseView
        {
            T view = Find<T>(form);
            bool seen = false;
            // seen latches true; each callback looks in the view's first RichTextBox, found afresh
            // every time.
            BaseView.DataReceivedEvent check = args => seen = seen || Find<RichTextBox>(view).Text.Contains(text);
            // The handler is attached before start runs, so entries from the very start are
            // checked.
            view.dataReceivedEvent += check;
            if (start != null)
            {
                start();
            }
            WaitFor(() => seen);
            // Detached so later calls on the same view do not keep an old handler and its captured
            // flag.
            view.dataReceivedEvent -= check;
            return seen;
        }

        static Button PlayButton(MainForm form)
        {
            // The search is not recursive: btnPlay must be a direct child of the bar.
            return (Button)Find<PlayBackBar>(form).Controls.Find("btnPlay", false)[0];
        }

        /// <summary>
        /// Opens the log and presses the playback bar's Play, as a user does.
        /// </summary>
        static bool Plays<T>(MainForm form, string file, DataType type, string text) where T : BaseView
        {
            form.OpenLog(file, type);
            return Shows<T>(form, text, PlayButton(form).PerformClick);
        }

        /// <summary>
        /// The logs begin inside a sentence and inside a frame, as a capture may: they play from
        /// the first whole one.
        /// </summary>
        [Fact]
        public void OpeningAnNmeaAndABinaryLogFillsTheViewsAndTheTrackRoundTrips()
        {
            string nmea = Path.GetTempFileName();
            string binary = Path.GetTempFileName();
            // A sentence tail with no start is put before the sample log, so playback must skip to
            // the first whole sentence.
            File.WriteAllText(nmea, "6802,N,00630.3372,W*00\r\n" + File.ReadAllText(Data("play.nmea")));
            // Three stray bytes before the sample frames, for the same skip in binary.
            File.WriteAllBytes(binary, new byte[] { 0x03, 0xF0, 0xF3 }.Concat(File.ReadAllBytes(Data("play.bin"))).ToArray());
            string track = Path.GetTempFileName();
            string again = Path.GetTempFileName();
            using (MainForm form = new MainForm())
            {
                form.Show();
                // SaveData, LoadData and SaveData again test that a saved track reloads to the
                // same latitudes.
                Assert.True(Plays<NMEAOutputView>(form, nmea, DataType.NMEA, "$GPVTG"));
                form.DynamicShowView.SaveData(track);
                form.DynamicShowView.LoadData(track);
                form.DynamicShowView.SaveData(again);
                double[] saved = Latitudes(track);
                // More than five points show that the track holds the played fixes, not a single
                // one.
                Assert.True(saved.Length > 5);
                // Latitudes are compared within 1e-3, as the comparer below allows.
                Assert.Equal(saved, Latitudes(again), new Tolerance());
                // At the end of the file the bar returns to Play.
                Assert.True(WaitFor(() => PlayButton(form).Visible));
                Assert.True(Plays<BinaryOutputView>(form, binary, DataType.Binary, "Position Information"));
            }
        }

        [Fact]
        public void PlayBeforeAnyLogDoesNothing()
        {
            using (MainForm form = new MainForm())
            {
                form.Show();
                // No log is open, so the press must leave the bar on Play.
                PlayButton(form).PerformClick();
                Assert.True(PlayButton(form).Visible);
            }
        }

        [Fact]
        public void CancelWhileALogLoadsThenPlayPlaysTheWholeLog()
        {
            using (MainForm form = new MainForm())
            {
                form.Show();
                form.OpenLog(Data("play.nmea"), DataType.NMEA);
                ((Button)Find<LoadFileProgress>(form).Controls.Find("cancelButton", false)[0]).PerformClick();
                // FileIO.IsOpen is static state, so this also waits for any earlier open to close.
                Assert.True(WaitFor(() => !FileIO.IsOpen));
                // Play after the cancelled load must still reach the VTG sentence of the log.
                Assert.True(Shows<NMEAOutputView>(form, "$GPVTG", PlayButton(form).PerformClick));
            }
        }

        [Fact]
        public void ConnectingShowsLiveDataAndAColdStartReachesTheReceiver()
        {
            using (ReceiverStandIn receiver = new ReceiverStandIn(Data("play.nmea"), false))
            using (MainForm form = new MainForm())
            {
                form.Show();
                form.Connect(SerialPortIO.PortName, 115200, DataType.NMEA);
                Assert.True(Shows<NMEAOutputView>(form, "$GPGGA"));
                // The cold start command's text must appear among the bytes the receiver took.
                form.SendCommand(NavCommandType.ColdStart, null);
                Assert.Contains("$PNAWS,RST,3", Encoding.ASCII.GetString(receiver.Received(12)));
                form.SendCommand(NavCommandType.SwitchToBinary, null);
                Assert.Contains("$PNAWS,SBP,1", Encoding.ASCII.GetString(receiver.Received(46)));
                // Switching to binary also changes the global data type.
                Assert.Equal(DataType.Binary, GlobalType.DataType);
                form.Disconnect();
            }
        }

        [Fact]
        public void FirmwareUpdateThroughTheWindowCompletesAndReadingGoesOn()
        {
            string image = Path.GetTempFileName();
            string firmware = Path.GetTempFileName();
            File.WriteAllBytes(firmware, Enumerable.Range(0, 1000).Select(i => (byte)(i * 7)).ToArray());
            using (ReceiverStandIn receiver = new ReceiverStandIn(Data("play.nmea"), false, image))
            using (MainForm form = new MainForm())
            {
                form.Show();
                form.Connect(SerialPortIO.PortName, 115200, DataType.NMEA);
                Assert.True(form.UpdateFirmware(firmware));
                // Only the first 1000 bytes of the image are compared, so a longer image still
                // passes.
                Assert.Equal(File.ReadAllBytes(firmware), File.ReadAllBytes(image).Take(1000));
                // The view is cleared so the next check needs a GGA sentence that arrives after
                // the update.
                Find<NMEAOutputView>(form).Clear();
                Assert.True(Shows<NMEAOutputView>(form, "$GPGGA"));
                form.Disconnect();
            }
        }

        [Fact]
        public void LoggingWhileConnectedWritesALogThatPlaysBack()
        {
            string log = Path.GetTempFileName();
            using (ReceiverStandIn receiver = new ReceiverStandIn(Data("play.nmea"), false))
            using (MainForm form = new MainForm())
            {
                form.Show();
                form.Connect(SerialPortIO.PortName, 115200, DataType.NMEA);
                // Logging starts while the connection is live, so the log holds the received
                // sentences.
                form.StartLog(log);
                Assert.True(Shows<NMEAOutputView>(form, "$GPVTG"));
                Find<NMEAOutputView>(form).Clear();
                // Opening a log ends the reading and the logging: the log is closed.
                Assert.True(Plays<NMEAOutputView>(form, log, DataType.NMEA, "$GPVTG"));
                // Opening for writing fails if the file is still held without write sharing.
                File.Open(log, FileMode.Open, FileAccess.Write, FileShare.ReadWrite).Dispose();
                Assert.StartsWith("$GP", File.ReadAllText(log));
                Assert.EndsWith("\r\n", File.ReadAllText(log));
            }
        }

        static double[] Latitudes(string file)
        {
            // Each capture is the text between <Latitude> and the next '<', parsed with the
            // invariant culture so a comma-decimal locale does not change it.
            return Regex.Matches(File.ReadAllText(file), "<Latitude>([^<]*)<").Cast<Match>()
                .Select(m => double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).ToArray();
        }

        class Tolerance : IEqualityComparer<double>
        {
            /// <summary>
            /// Two latitudes are equal when they differ by less than 1e-3, e.g. 48.1173 and
            /// 48.1178.
            /// </summary>
            public bool Equals(double x, double y) { return Math.Abs(x - y) < 1e-3; }
            /// <summary>
            /// The same hash for every value sends each comparison to Equals, which a tolerance
            /// needs.
            /// </summary>
            public int GetHashCode(double x) { return 0; }
        }

        [Fact]
        public void SnapshotWritesAnImage()
        {
            // The .png ending is added to the temp name; the file at the bare temp name is left as
            // created.
            string image = Path.GetTempFileName() + ".png";
            using (MainForm form = new MainForm())
            {
                form.Show();
                form.SnapshotCurrentView(image);
                using (Image loaded = Image.FromFile(image))
                {
                    // The image must have the current view's client size.
                    Assert.Equal(form.CurrentView.ClientSize, loaded.Size);
                }
            }
        }

        [Fact]
        public void ALoadedTrackShowsInAFreshStartAndClearTerrainDropsTheTagUnderTheMouse()
        {
            // track.xml holds one ready point, tagged Sand as every other entry of the file.
            string track = Data("track.xml");
            string again = Path.GetTempFileName();
            using (MainForm form = new MainForm())
            {
                form.Show();
                form.LoadTrack(track);
                DynamicShowView map = form.DynamicShowView;
                // The map's parent is taken to be a TabPage; selecting it makes the map the view
                // on screen.
                Find<TabControl>(form).SelectedTab = (TabPage)map.Parent;
                // The started view scrolls the point to the map's centre.
                Cursor.Position = map.PointToScreen(new Point(map.Width / 2, map.Height / 2));
                map.ContextMenuStrip.Show(map, Point.Empty);
                ToolStripItem clear = map.ContextMenuStrip.Items["clearTerrainToolStripMenuItem"];
                Assert.True(clear.Enabled);
                clear.PerformClick();
                map.SaveData(again);
                // Exactly one "Sand" tag fewer than the loaded file holds.
                Assert.Equal(Regex.Matches(File.ReadAllText(track), "Sand").Count - 1, Regex.Matches(File.ReadAllText(again), "Sand").Count);
            }
        }

        [Fact]
        public void TheMapMenuZoomsTheScatter()
        {
            using (MainForm form = new MainForm())
            {
                StaticShowView scatter = Find<StaticShowView>(form);
                // The fourth top-level menu is taken as the map menu; its fourth and fifth items
                // zoom one way and back.
                ToolStripItemCollection map = ((ToolStripMenuItem)Find<MenuStrip>(form).Items[3]).DropDownItems;
                map[3].PerformClick();
                // One zoom step moves LargeRadius from 100 to 100.1, within three decimals; the
                // second item returns it to 100.
                Assert.Equal(100.1, scatter.LargeRadius, 3);
                map[4].PerformClick();
                Assert.Equal(100, scatter.LargeRadius, 3);
            }
        }

        [Fact]
        public void WrongEntriesGiveAnError()
        {
            using (MainForm form = new MainForm())
            {
                // An empty port name gives ArgumentException before any port opens.
                Assert.Throws<ArgumentException>(() => form.Connect("", 9600, DataType.NMEA));
                // A path with no device gives IOException.
                Assert.Throws<IOException>(() => form.Connect("/nonexistent/ttyGPS", 9600, DataType.NMEA));
                // A command with no connection gives InvalidOperationException.
                Assert.Throws<InvalidOperationException>(() => form.SendCommand(NavCommandType.ColdStart, null));
            }
        }
    }
}
