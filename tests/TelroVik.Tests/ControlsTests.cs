/*
 * Exercises the controls through reflection and file playback. EveryControlConstructsAndShows
 * builds and shows each public concrete control of two assemblies once. Most other tests go
 * through Play, which sets the global IO and data type, hosts the views on a form, gives them one
 * shared FilePlayback, starts them and pumps the message loop until a predicate, checked on each
 * dataReceivedEvent, holds or ten seconds pass. Field and Text read private fields and child
 * controls by name, so these tests break if those names change. GlobalType is static, so each Play
 * overwrites what an earlier test set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TelroVik.UI.Controls;
using TelroVik.UI.CustomControl;
using TelroVik.Utility.Global;
using TelroVik.Utility.Play;
using Xunit;

namespace TelroVik.Tests
{
    /// <summary>
    /// The controls of 003 and 004 under Xvfb, and the views fed by a FilePlayback of a small log
    /// as the program feeds them (Playback set, view and playback started).
    /// </summary>
    public class ControlsTests
    {
        [Fact]
        public void EveryControlConstructsAndShows()
        {
            // GetConstructor(Type.EmptyTypes) finds only public instance constructors, so controls
            // built solely through parameters or non-public constructors are left out rather than
            // failing in CreateInstance.
            Type[] types = typeof(BaseView).Assembly.GetTypes().Concat(typeof(SkinButton).Assembly.GetTypes())
                .Where(t => t.IsPublic && !t.IsAbstract && typeof(Control).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                .ToArray();
            // The floor of 30 keeps the test from passing when the filter finds nothing; the count
            // found is the failure message.
            Assert.True(types.Length >= 30, types.Length.ToString());
            foreach (Type t in types)
            {
                try
                {
                    using (Control c = (Control)Activator.CreateInstance(t))
                    using (Form form = new Form())
                    {
                        // A top-level Form cannot be added to another form's Controls, so forms
                        // are shown on their own and the host form stays empty.
                        if (c is Form)
                        {
                            ((Form)c).Show();
                        }
                        else
                        {
                            form.Controls.Add(c);
                            form.Show();
                        }
                        // DoEvents runs the queued Load and Paint messages while still inside the
                        // try, so an exception from a handler is caught here and reported with the
                        // type name.
                        Application.DoEvents();
                    }
                }
                catch (Exception ex)
                {
                    // The type name names the failing control; the original exception stays as the
                    // inner one.
                    throw new Exception(t.Name, ex);
                }
            }
        }

        /// <summary>
        /// Plays the log in Data to the views until done holds. The views clear themselves at the
        /// end of the file, so done is checked after each entry a view has taken.
        /// </summary>
        static void Play(string log, DataType type, Func<bool> done, params BaseView[] views)
        {
            // These globals are set before the playback is built and the views start; as static
            // state they also carry over into any later test.
            GlobalType.IOType = IOType.File;
            GlobalType.DataType = type;
            FilePlayback playback = new FilePlayback();
            playback.File = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", log);
            Form form = new Form();
            // The views are placed on a shown form before Start, so they have handles when the
            // first entry arrives.
            form.Controls.AddRange(views);
            form.Show();
            bool ok = false;
            foreach (BaseView view in views)
            {
                view.Playback = playback;
                // ok latches: once done returns true it stays true and, through the short-circuit,
                // done is not called again. The handler is attached to every view, so it runs for
                // each entry each view takes.
                view.dataReceivedEvent += args => ok = ok || done();
                view.Start();
            }
            // The playback starts only after every view has its handler and has started, so no
            // view misses the first entries.
            playback.Start();
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!ok && DateTime.Now < end)
            {
                // DoEvents lets work posted to the UI thread run; the 5 ms sleep keeps the loop
                // from spinning.
                Application.DoEvents();
                Thread.Sleep(5);
            }
            // False only when the ten-second deadline passed without done holding.
            Assert.True(ok);
            playback.Stop();
            form.Hide();
        }

        /// <summary>
        /// GetField with NonPublic does not return a base class's private fields, so the loop
        /// climbs from the runtime type through each BaseType. The cast needs the exact stored
        /// type: a float field read as double fails. No match anywhere gives MissingFieldException.
        /// </summary>
        static T Field<T>(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
                if (f != null)
                {
                    return (T)f.GetValue(o);
                }
            }
            throw new MissingFieldException(name);
        }

        static string Text(Control view, string name)
        {
            // Searches all descendants; [0] throws when no control has that name.
            return view.Controls.Find(name, true)[0].Text;
        }

        [Fact]
        public void NavigationViewShowsTheLatitudeOfAGga()
        {
            NavigationView nav = new NavigationView();
            Play("views.nmea", DataType.NMEA, () => Text(nav, "latLable") == "4807.038N", nav);
        }

        [Fact]
        public void SignalViewsListTheSatellitesOfAGsvGroup()
        {
            SignalView signal = new SignalView();
            CNoSignalView cno = new CNoSignalView();
            // Both views must hold eight entries in the same callback; views clear at the end of
            // the file, so the counts are checked as the entries come.
            Play("views.nmea", DataType.NMEA, () => Field<SignalListBox>(signal, "signalListBox").Items.Count == 8
                && Field<ICollection>(cno, "cnoCollection").Count == 8, signal, cno);
        }

        [Fact]
        public void PrintingTheSignalViewGivesTheSignalListsPage()
        {
            SignalView signal = new SignalView();
            Bitmap page = new Bitmap(400, 500);
            Play("views.nmea", DataType.NMEA, () =>
            {
                // The page is printed only once the list is full, inside the callback, before the
                // end of the file clears the view.
                if (Field<SignalListBox>(signal, "signalListBox").Items.Count != 8)
                {
                    return false;
                }
                // The page the main window's print of its current view (a BaseView) gives.
                using (Graphics g = Graphics.FromImage(page))
                {
                    g.Clear(Color.White);
                    // OnPrintPage is protected, so it is invoked by reflection to run the
                    // PrintPage handlers on the bitmap's Graphics without a printer. The margin
                    // bounds are 50,50 300×400 inside a 400×500 page that matches the bitmap.
                    typeof(PrintDocument).GetMethod("OnPrintPage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(((BaseView)signal).PrintDocument,
                        new object[] { new PrintPageEventArgs(g, new Rectangle(50, 50, 300, 400), new Rectangle(0, 0, 400, 500), null) });
                }
                return true;
            }, signal);
            // Each index maps to a pixel as x = i % 400, y = i / 400, so i = 401 is (1,1); the
            // test passes if any of the 200,000 pixels is not white.
            Assert.Contains(Enumerable.Range(0, 400 * 500), i => page.GetPixel(i % 400, i / 400).ToArgb() != Color.White.ToArgb());
        }

        [Fact]
        public void TextViewsShowTheSentencesTheyTake()
        {
            NMEAOutputView nmea = new NMEAOutputView();
            DebugInformationView debug = new DebugInformationView();
            // The wait ends when the debug view's text begins with the unknown sentence; the
            // asserts then require it to be absent from the NMEA view, and the known sentences to
            // be absent from the debug view.
            Play("views.nmea", DataType.NMEA, () => Field<RichTextBox>(debug, "textBox").Text.StartsWith("$GPXYZ,1,2*4F"), nmea, debug);
            Assert.Contains("$GPGGA,123519,4807.038,N", nmea.TextBox.Text);
            Assert.Contains("$GPVTG,084.4,T", nmea.TextBox.Text);
            Assert.DoesNotContain("$GPXYZ", nmea.TextBox.Text);
            Assert.DoesNotContain("$GPGGA", Field<RichTextBox>(debug, "textBox").Text);
        }

        [Fact]
        public void BinaryOutputViewShowsTheFramesOfABinaryLog()
        {
            BinaryOutputView binary = new BinaryOutputView();
            // The text box is read before Play so the TextChanged count covers the whole run.
            BinaryDataRichTextBox box = Field<BinaryDataRichTextBox>(binary, "binaryTextBox");
            string text = null;
            int changes = 0, appends = 0;
            box.TextChanged += (s, e) => changes++;
            Play("views.bin", DataType.Binary, () =>
            {
                // appends snapshots the change count at each callback, so it holds the count at
                // the moment the text first holds "Satellite Information".
                appends = changes;
                return (text = box.Text).Contains("Satellite Information");
            }, binary);
            Assert.StartsWith("00000000 E0 E2 68 00 01 00", text);
            Assert.Contains("Position Information", text);
            // Each frame's dump reaches the text box in one append.
            Assert.Equal(2, appends);
        }

        [Fact]
        public void BinaryOutputViewClearAllDropsTheSelection()
        {
            BinaryOutputView binary = new BinaryOutputView();
            BinaryDataRichTextBox box = Field<BinaryDataRichTextBox>(binary, "binaryTextBox");
            int selected = -1;
            Play("views.bin", DataType.Binary, () =>
            {
                if (box.TextLength == 0)
                {
                    return false;
                }
                // A click on the first frame selects it; after Clear All, Save has nothing to write.
                box.CurrentCharIndexChanged(box, new CharIndexArgs(0, false));
                Field<ToolStripMenuItem>(binary, "clearAllToolStripMenuItem").PerformClick();
                // The field name is used as it stands in the view.
                selected = Field<IList>(binary, "selectedinaryFormatterBaseList").Count;
                return true;
            }, binary);
            Assert.Equal(0, selected);
        }

        [Fact]
        public void DynamicShowViewDrawsABinaryFixInTheMiddle()
        {
            DynamicShowView dynamic = new DynamicShowView();
            // The satellite frame ends the cycle: the map scrolls to the fix and draws it there.
            Play("views.bin", DataType.Binary, () => ViewSlipTests.Draw(dynamic).GetPixel(dynamic.Width / 2, dynamic.Height / 2).ToArgb() != dynamic.BackColor.ToArgb(), dynamic);
        }

        [Fact]
        public void SatelliteInfoViewListsTheSatellitesOfABinaryFrame()
        {
            SatelliteInfoView satellites = new SatelliteInfoView();
            ListView table = Field<ListView>(satellites, "satelliteInfoList");
            // The same view is played twice, each time with a fresh FilePlayback; the second run
            // waits for two rows, and the asserted cells are those of its second row.
            Play("views.nmea", DataType.NMEA, () => table.Items.Count == 8, satellites);
            // The binary frame's rows alone: the NMEA stream's GSV rows are not listed after it.
            Play("views.bin", DataType.Binary, () => table.Items.Count == 2, satellites);
            Assert.Equal(new[] { "17", "270", "45", "40" }, table.Items[1].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(i => i.Text));
        }

        [Fact]
        public void NavDebugViewListsAndLogsDbgEntries()
        {
            NavDebugView view = new NavDebugView();
            Play("views.nmea", DataType.NMEA, () => Field<ListView>(view, "containerListView").Items.Count == 1, view);
            // The view is stopped before its log file is read.
            view.Stop();
            string dir = Path.Combine(Path.GetDirectoryName(typeof(NavDebugView).Assembly.Location), "NavDebugData");
            // The newest file in NavDebugData beside the assembly is taken as this run's log;
            // Single fails unless it holds exactly one row.
            string log = Directory.GetFiles(dir).OrderBy(File.GetLastWriteTime).Last();
            string row = File.ReadAllLines(log).Single();
            // The file is deleted before the asserts, so a failing assert leaves no log behind.
            File.Delete(log);
            Assert.StartsWith("1027\t12:35:19\t", row);
            Assert.EndsWith("\tfirst info", row);
        }

        [Fact]
        public void PositionViewsTakeTheirPositions()
        {
            DynamicShowView dynamic = new DynamicShowView();
            StaticShowView stat = new StaticShowView();
            string file = Path.GetTempFileName();
            // 48°07.038'N 11°31.000'E is UTM 32U 687299.58 5332401.25.
            Play("views.nmea", DataType.NMEA, () =>
            {
                // An OriginX of 0 is taken as not yet set; the track is saved inside the callback
                // because the views clear at the end of the file.
                if (dynamic.IsEmpty || stat.OriginX == 0)
                {
                    return false;
                }
                dynamic.SaveData(file);
                return true;
            }, dynamic, stat);
            // Compared to two decimal places.
            Assert.Equal(687299.58, stat.OriginX, 2);
            Assert.Equal(5332401.25, stat.OriginY, 2);
            string saved = File.ReadAllText(file);
            File.Delete(file);
            Assert.Contains("<UTCTime>12:35:19</UTCTime>", saved);
            Assert.Contains("4807.038</Latitude>", saved);
        }

        [Fact]
        public void InstrumentsTakeTheirValues()
        {
            SpeedView speed = new SpeedView();
            AltitudeView altitude = new AltitudeView();
            CompassView compass = new CompassView();
            TimeView time = new TimeView();
            // With TimeOffset at 0 the view's time is compared with 12:35:19 as the log holds it.
            time.TimeOffset = 0;
            // Field<float> needs these fields to be floats, and the values are compared exactly.
            Play("views.nmea", DataType.NMEA, () => Field<float>(speed, "_speed") == 41.5f && Field<float>(altitude, "geoid") == 545.4f
                && Field<float>(compass, "courceOverGround") == 84.4f && time.Time.TimeOfDay == new TimeSpan(12, 35, 19),
                speed, altitude, compass, time);
        }

        [Fact]
        public void PlayBackBarPlayStartsItsPlaybackAndStopStopsIt()
        {
            GlobalType.IOType = IOType.File;
            GlobalType.DataType = DataType.NMEA;
            FilePlayback playback = new FilePlayback();
            playback.File = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "views.nmea");
            PlayBackBar bar = new PlayBackBar();
            List<PlaybackStatus> statuses = new List<PlaybackStatus>();
            bar.PlaybackStatusEvent += (s, e) => statuses.Add(e.PlaybackStatus);
            using (Form form = new Form())
            {
                form.Controls.Add(bar);
                form.Show();
                // The playback is attached after the form is shown, before any button is pressed.
                bar.Playback = playback;
                ((Button)bar.Controls.Find("btnPlay", true)[0]).PerformClick();
                Assert.True(playback.IsPlaying);
                // A bar that loads while the playback plays offers Pause and Stop.
                PlayBackBar later = new PlayBackBar();
                // The second bar gets the playback while it already plays, then loads when added
                // to the shown form.
                later.Playback = playback;
                form.Controls.Add(later);
                Assert.False(later.Controls.Find("btnPlay", true)[0].Visible);
                Assert.True(later.Controls.Find("btnPause", true)[0].Visible);
                Assert.True(later.Controls.Find("btnStop", true)[0].Enabled);
                ((Button)bar.Controls.Find("btnStop", true)[0]).PerformClick();
                Assert.False(playback.IsPlaying);
                Assert.True(playback.IsStop);
                // Only the first bar is subscribed, so the list holds exactly its Start and then
                // its Stop.
                Assert.Equal(new[] { PlaybackStatus.Start, PlaybackStatus.Stop }, statuses.ToArray());
            }
        }
    }
}
