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

        static T Find<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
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
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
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
            BaseView.DataReceivedEvent check = args => seen = seen || Find<RichTextBox>(view).Text.Contains(text);
            view.dataReceivedEvent += check;
            if (start != null)
            {
                start();
            }
            WaitFor(() => seen);
            view.dataReceivedEvent -= check;
            return seen;
        }

        /// <summary>
        /// Opens the log and presses the playback bar's Play, as a user does.
        /// </summary>
        static bool Plays<T>(MainForm form, string file, DataType type, string text) where T : BaseView
        {
            form.OpenLog(file, type);
            return Shows<T>(form, text, ((Button)Find<PlayBackBar>(form).Controls.Find("btnPlay", false)[0]).PerformClick);
        }

        [Fact]
        public void OpeningAnNmeaAndABinaryLogFillsTheViews()
        {
            using (MainForm form = new MainForm())
            {
                form.Show();
                Assert.True(Plays<NMEAOutputView>(form, Data("play.nmea"), DataType.NMEA, "$GPVTG"));
                // At the end of the file the bar returns to Play.
                Control play = Find<PlayBackBar>(form).Controls.Find("btnPlay", false)[0];
                Assert.True(WaitFor(() => play.Visible));
                Assert.True(Plays<BinaryOutputView>(form, Data("play.bin"), DataType.Binary, "Position Information"));
                Assert.Throws<InvalidDataException>(() => form.OpenLog(Data("play.bin"), DataType.NMEA));
            }
        }

        [Fact]
        public void OpeningALogWhileAnotherLoadsPlaysTheNewOne()
        {
            string loading = Path.GetTempFileName();
            File.WriteAllText(loading, string.Concat(Enumerable.Repeat(File.ReadAllText(Data("play.nmea")), 30)));
            using (MainForm form = new MainForm())
            {
                form.Show();
                form.OpenLog(loading, DataType.NMEA);
                Assert.True(Plays<NMEAOutputView>(form, Data("play.nmea"), DataType.NMEA, "$GPVTG"));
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
                form.SendCommand(NavCommandType.ColdStart, null);
                Assert.Contains("$PNAWS,RST,3", Encoding.ASCII.GetString(receiver.Received(12)));
                form.SendCommand(NavCommandType.SwitchToBinary, null);
                Assert.Contains("$PNAWS,SBP,1", Encoding.ASCII.GetString(receiver.Received(46)));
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
                Assert.Equal(File.ReadAllBytes(firmware), File.ReadAllBytes(image).Take(1000));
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
                form.StartLog(log);
                Assert.True(Shows<NMEAOutputView>(form, "$GPVTG"));
                form.Disconnect();
                Assert.StartsWith("$GP", File.ReadAllText(log));
                Assert.EndsWith("\r\n", File.ReadAllText(log));
                Find<NMEAOutputView>(form).Clear();
                Assert.True(Plays<NMEAOutputView>(form, log, DataType.NMEA, "$GPVTG"));
            }
        }

        static double[] Latitudes(string file)
        {
            return Regex.Matches(File.ReadAllText(file), "<Latitude>([^<]*)<").Cast<Match>()
                .Select(m => double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).ToArray();
        }

        class Tolerance : IEqualityComparer<double>
        {
            public bool Equals(double x, double y) { return Math.Abs(x - y) < 1e-3; }
            public int GetHashCode(double x) { return 0; }
        }

        [Fact]
        public void SnapshotWritesAnImageAndTheTrackRoundTripsAndShowsWhenLoaded()
        {
            string image = Path.GetTempFileName() + ".png";
            string track = Path.GetTempFileName();
            string again = Path.GetTempFileName();
            using (MainForm form = new MainForm())
            {
                form.Show();
                form.SnapshotCurrentView(image);
                using (Image loaded = Image.FromFile(image))
                {
                    Assert.Equal(form.CurrentView.ClientSize, loaded.Size);
                }
                Assert.True(Plays<NMEAOutputView>(form, Data("play.nmea"), DataType.NMEA, "$GPVTG"));
                form.DynamicShowView.SaveData(track);
                form.DynamicShowView.LoadData(track);
                form.DynamicShowView.SaveData(again);
                double[] saved = Latitudes(track);
                Assert.True(saved.Length > 5);
                Assert.Equal(saved, Latitudes(again), new Tolerance());
            }
            // In a fresh start the loaded track's point comes to the map's centre, where Clear
            // terrain drops its tag.
            File.WriteAllText(track, File.ReadAllText(track).Replace("<Terrain />", "<Terrain>Sand</Terrain>"));
            using (MainForm form = new MainForm())
            {
                form.Show();
                form.LoadTrack(track);
                DynamicShowView map = form.DynamicShowView;
                Find<TabControl>(form).SelectedTab = (TabPage)map.Parent;
                Cursor.Position = map.PointToScreen(new Point(map.Width / 2, map.Height / 2));
                map.ContextMenuStrip.Show(map, Point.Empty);
                ToolStripItem clear = map.ContextMenuStrip.Items["clearTerrainToolStripMenuItem"];
                Assert.True(clear.Enabled);
                clear.PerformClick();
                map.SaveData(again);
                Assert.Equal(Regex.Matches(File.ReadAllText(track), "Sand").Count - 1, Regex.Matches(File.ReadAllText(again), "Sand").Count);
            }
        }

        [Fact]
        public void TheMapMenuZoomsTheScatter()
        {
            using (MainForm form = new MainForm())
            {
                StaticShowView scatter = Find<StaticShowView>(form);
                ToolStripItemCollection map = ((ToolStripMenuItem)Find<MenuStrip>(form).Items[3]).DropDownItems;
                map[3].PerformClick();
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
                Assert.Throws<ArgumentException>(() => form.Connect("", 9600, DataType.NMEA));
                Assert.Throws<IOException>(() => form.Connect("/nonexistent/ttyGPS", 9600, DataType.NMEA));
                Assert.Throws<InvalidOperationException>(() => form.SendCommand(NavCommandType.ColdStart, null));
            }
        }
    }
}
