/*
 * Tests the views and the playback bar inside a shown WinForms form. Feed routes data through a
 * FilePlayback's decode and read handlers as playback would, then pumps messages so the views
 * update on the test thread before the asserts. Field reads private fields by reflection, while
 * Draw and Pixels render a control to a bitmap for pixel checks. Most tests set the static
 * GlobalType.DataType before creating a view, and culture changes are restored in finally blocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TelroVik.UI.Controls;
using TelroVik.UI.CustomControl;
using TelroVik.Utility.Global;
using TelroVik.Utility.Parser.Binary;
using TelroVik.Utility.Parser.NMEA;
using TelroVik.Utility.Play;
using Xunit;

namespace TelroVik.Tests
{
    /// <summary>
    /// Seeking in file playback, and the slips of issue 7 in the views.
    /// </summary>
    public class ViewSlipTests
    {
        /// <summary>
        /// The caller disposes the form with using, which closes it along with the controls added
        /// to it.
        /// </summary>
        static Form Show(params Control[] controls)
        {
            Form form = new Form();
            form.ClientSize = new Size(400, 300);
            form.Controls.AddRange(controls);
            form.Show();
            return form;
        }

        /// <summary>
        /// Passes each item to the views as a playback does: queued, then raised by PlaybackEvent.
        /// </summary>
        static void Feed(BaseView[] views, params object[] data)
        {
            // The views are attached to a new FilePlayback on every call.
            FilePlayback play = new FilePlayback();
            foreach (BaseView view in views)
            {
                view.Playback = play;
            }
            foreach (object item in data)
            {
                // Strings are decoded as NMEA first; any other item is already a formatter and is
                // passed as it is.
                object formatter = item is string ? NMEAParser.Decode((string)item) : item;
                // Each item is queued with percent 0 and Running status before
                // readThread_ProgressChange raises it, so the queue always holds the item when the
                // read handler runs.
                play.decodeThread_ProgressChange(play, new PlaybackEventArgs(formatter, 0, PlaybackStatus.Running));
                play.readThread_ProgressChange(play);
            }
            // DoEvents processes pending paint and UI messages so the views show the fed data
            // before the test inspects them.
            Application.DoEvents();
        }

        static object Field(object view, Type type, string name)
        {
            // Only non-public instance fields are searched; a wrong name makes GetField return
            // null and the call throw.
            return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
        }

        internal static Bitmap Draw(Control control)
        {
            Bitmap bmp = new Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bmp, new Rectangle(0, 0, control.Width, control.Height));
            return bmp;
        }

        [Fact]
        public void DraggingTheProgressSliderAheadDeliversTheEntriesUpToThatPointAtOnce()
        {
            GlobalType.IOType = IOType.File;
            GlobalType.DataType = DataType.NMEA;
            FilePlayback play = new FilePlayback();
            // Ten sentences of equal length: they reach 10, 20, ... 100 percent.
            play.File = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "seek.nmea");
            List<int> percents = new List<int>();
            play.PlaybackEvent += (s, e) => { lock (percents) percents.Add(e.Percent); };
            PlayBackBar bar = new PlayBackBar();
            using (Show(bar))
            {
                bar.Playback = play;
                // Loaded ahead as LoadFileProgress does: the start entry, ten sentences, end, stop.
                play.SpeedLevel = 13;
                play.PreStart();
                // Polls in 10 ms steps for up to 5 s until all 13 entries have been loaded ahead.
                for (int i = 0; i < 500 && play.FormatterObjectCount < 13; i++)
                {
                    Thread.Sleep(10);
                }
                ((SkinTrackBar)bar.Controls.Find("trackSpeed", false)[0]).Value = 1;
                ((Button)bar.Controls.Find("btnPlay", false)[0]).PerformClick();
                // After 1.5 s only the start entry (0 %) and the first sentence (10 %) have been
                // delivered.
                Thread.Sleep(1500);
                // The bar shows the 10 percent it received; that update must not seek.
                Application.DoEvents();
                lock (percents) Assert.Equal(new[] { 0, 10 }, percents);

                // What a drag of the thumb to 55 sets.
                ((SkinTrackBar)bar.Controls.Find("trackProgress", false)[0]).Value = 55;
                // Moving to 55 delivers 20 through 60 at once, stopping at the first entry at or
                // past the new position.
                lock (percents) Assert.Equal(new[] { 0, 10, 20, 30, 40, 50, 60 }, percents);

                // Playback goes on from there at its pace of one entry a second.
                Thread.Sleep(1000);
                lock (percents) Assert.Equal(new[] { 0, 10, 20, 30, 40, 50, 60, 70 }, percents);
                // Stopping before the form is disposed ends the playback's threads.
                bar.Stop();
            }
        }

        [Fact]
        public void SkyViewDrawsTheTrackOfASatelliteFirstSeenAtZeroZero()
        {
            GlobalType.DataType = DataType.NMEA;
            SkyView sky = new SkyView();
            using (Show(sky))
            {
                sky.Start();
                Feed(new BaseView[] { sky }, "$GPGSV,1,1,01,05,00,000,40*49", "$GPGSV,1,1,01,05,45,045,40*49",
                    "$GPGSV,1,1,01,05,45,135,40*4F");
                // satellitePoints is keyed by satellite ID; satellite 5 holds all three positions,
                // including the first one at elevation 0 and azimuth 0.
                Assert.Equal(3, ((IList)((Hashtable)Field(sky, typeof(SkyView), "satellitePoints"))[5]).Count);
                int[] withTrack = Pixels(Draw(sky));
                sky.ShowTrack = false;
                // Turning ShowTrack off must change the drawing, which shows the track was drawn
                // with it on.
                Assert.NotEqual(withTrack, Pixels(Draw(sky)));
            }
        }

        static int[] Pixels(Bitmap bmp)
        {
            List<int> pixels = new List<int>();
            for (int y = 0; y < bmp.Height; y++)
            {
                for (int x = 0; x < bmp.Width; x++)
                {
                    pixels.Add(bmp.GetPixel(x, y).ToArgb());
                }
            }
            return pixels.ToArray();
        }

        [Fact]
        public void SkyViewTakesAGsvGroupAfterAGsaOf12SatellitesFrom200()
        {
            GlobalType.DataType = DataType.NMEA;
            CNoSignalView cno = new CNoSignalView();
            SkyView sky = new SkyView();
            using (Show(cno, sky))
            {
                // 213 is not among the 12 IDs of the GSA; 201 is, so it gets a second, used point.
                Feed(new BaseView[] { cno, sky }, "$GPGSA,A,3,201,202,203,204,205,206,207,208,209,210,211,212,2.5,1.3,2.1*37",
                    "$GPGSV,1,1,02,213,45,045,40,201,30,090,40*72");
                // Each satellite's list holds one point per sighting, plus the second, used point
                // mentioned above.
                Hashtable points = (Hashtable)Field(sky, typeof(SkyView), "satellitePoints");
                Assert.Single((IList)points[213]);
                Assert.Equal(2, ((IList)points[201]).Count);
                // A later GSA from 200 lists 201 alone (with a GPS one): 202, seen twice since, is not used.
                Feed(new BaseView[] { cno, sky }, "$GPGSA,A,3,201,,,,,,,,,,,,2.5,1.3,2.1*07", "$GPGSA,A,3,05,,,,,,,,,,,,2.5,1.3,2.1*31",
                    "$GPGSV,1,1,01,202,30,090,40*76", "$GPGSA,A,3,05,,,,,,,,,,,,2.5,1.3,2.1*31", "$GPGSV,1,1,01,202,30,090,40*76");
                // cnoCollection.Find(202) must report that satellite as not in use after the later
                // GSAs.
                Assert.False(((CNoCollection)Field(cno, typeof(CNoSignalView), "cnoCollection")).Find(202).InUsed);
            }
        }

        [Fact]
        public void SpeedViewTakesAnRmcOf10KnotsAs18Point52KmH()
        {
            GlobalType.DataType = DataType.NMEA;
            SpeedView speed = new SpeedView();
            using (Show(speed))
            {
                Feed(new BaseView[] { speed }, "$GPRMC,123519,A,4807.038,N,01131.000,E,010.0,084.4,230394,003.1,W*6F");
                // 10 knots × 1.852 = 18.52 km/h, compared to three decimal places.
                Assert.Equal(18.52, (float)Field(speed, typeof(SpeedView), "_speed"), 3);
            }
        }

        [Fact]
        public void NavigationViewShowsBinaryPositionsWithLeadingZeros()
        {
            GlobalType.DataType = DataType.Binary;
            NavigationView nav = new NavigationView();
            using (Show(nav))
            {
                nav.Start();
                // 5°12.5'N 5°12.5'E, then 5°12.5'N 10°12.5'E.
                Feed(new BaseView[] { nav }, new PositionInformation { _latitude = 512.5, _NSIndicator = (byte)'N', _longitude = 512.5, _EWIndicator = (byte)'E' });
                // Latitude shows four integer digits (ddmm), so 512.5 becomes "0512.50000";
                // longitude shows five (dddmm), which gives "00512.50000", and the letter follows.
                Assert.Equal("0512.50000N", nav.Controls.Find("latLable", true)[0].Text);
                Assert.Equal("00512.50000E", nav.Controls.Find("lonLable", true)[0].Text);
                Feed(new BaseView[] { nav }, new PositionInformation { _latitude = 512.5, _NSIndicator = (byte)'N', _longitude = 1012.5, _EWIndicator = (byte)'E' });
                Assert.Equal("01012.50000E", nav.Controls.Find("lonLable", true)[0].Text);
            }
        }

        [Fact]
        public void ChatViewDrawsTheFirstSampleInTheFirstSlot()
        {
            GlobalType.DataType = DataType.NMEA;
            ChatView chart = new ChatView();
            chart.Size = new Size(200, 100);
            using (Show(chart))
            {
                // 8 then 10 km/h: the first sample's marker is centred at x 0, y 100 - 80 = 20.
                Feed(new BaseView[] { chart }, "$GPVTG,054.7,T,034.4,M,004.3,N,008.0,K*44", "$GPVTG,054.7,T,034.4,M,005.4,N,010.0,K*4B");
                Bitmap bmp = Draw(chart);
                // Looks for lime in columns 0–1 and rows 18–21, a small margin around the expected
                // centre at y 20.
                Assert.Contains(Color.Lime.ToArgb(), new[] { 0, 1 }.SelectMany(x => Enumerable.Range(18, 4).Select(y => bmp.GetPixel(x, y).ToArgb())));
            }
        }

        [Fact]
        public void BinaryOutputViewSelectsTheMessageThatTrimmedTheText()
        {
            GlobalType.DataType = DataType.Binary;
            BinaryOutputView binary = new BinaryOutputView();
            BinaryDataRichTextBox box = (BinaryDataRichTextBox)Field(binary, typeof(BinaryOutputView), "binaryTextBox");
            // The satellite frame of the log, 61 bytes.
            byte[] frame = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "views.bin")).Skip(112).ToArray();
            using (Show(binary))
            {
                binary.Start();
                // Frames come until the view holds over 300 lines; the oldest go before the next one is shown.
                while (box.Lines.Length <= 300)
                {
                    Feed(new BaseView[] { binary }, BinaryParser.Decode(frame));
                }
                object last = BinaryParser.Decode(frame);
                Feed(new BaseView[] { binary }, last);
                // The caret is set 3 characters before the end, inside the last message's text.
                // The selection must then be exactly that formatter object.
                box.CurrentCharIndexChanged(box, new CharIndexArgs(box.TextLength - 3, false));
                Assert.Same(last, ((IList)Field(binary, typeof(BinaryOutputView), "selectedinaryFormatterBaseList")).Cast<object>().Single());
            }
        }

        [Fact]
        public void NumericAltitudeViewDrawsTheDotWhereTheCultureWritesAComma()
        {
            GlobalType.DataType = DataType.NMEA;
            NumericAltitudeView altitude = new NumericAltitudeView();
            // Solid red digit and blue dot bitmaps make the dot easy to tell apart in the rendered
            // pixels.
            Bitmap digits = new Bitmap(100, 20), dot = new Bitmap(10, 20);
            Graphics.FromImage(digits).Clear(Color.Red);
            Graphics.FromImage(dot).Clear(Color.Blue);
            altitude.NumberBitmap = digits;
            altitude.DotBitmap = dot;
            altitude.Size = new Size(300, 100);
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            using (Show(altitude))
            {
                Feed(new BaseView[] { altitude }, "$GPGGA,123519,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,*47");
                // The culture changes after the data is fed but before drawing, so the dot must
                // still be drawn when formatting under de-DE produces a comma.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                try
                {
                    Assert.Contains(Color.Blue.ToArgb(), Pixels(Draw(altitude)));
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = culture;
                }
            }
        }

        [Fact]
        public void PausedSignalViewKeepsItsRowsWhileWholeCyclesArrive()
        {
            GlobalType.DataType = DataType.NMEA;
            SignalView signal = new SignalView();
            SignalListBox list = (SignalListBox)Field(signal, typeof(SignalView), "signalListBox");
            using (Show(signal))
            {
                signal.Start();
                Feed(new BaseView[] { signal }, "$GPGSV,1,1,01,05,45,045,40*49");
                signal.Pause();
                // Two more full cycles arrive while paused; the list must still hold its single
                // row.
                Feed(new BaseView[] { signal }, "$GPGSV,1,1,01,05,45,045,40*49", "$GPGSV,1,1,01,05,45,045,40*49");
                Assert.Equal(1, list.Items.Count);
            }
        }

        [Fact]
        public void StaticShowViewPrintsItsPointsInTheMiddleOfItsRings()
        {
            GlobalType.DataType = DataType.NMEA;
            StaticShowView stat = new StaticShowView();
            // The margin rectangle at 50,50 measuring 300 × 400 puts the centre of the rings at
            // (200, 250).
            Bitmap page = new Bitmap(400, 500);
            using (Show(stat))
            {
                // Two fixes at the origin: the latest is marked red at the centre of the rings.
                Feed(new BaseView[] { stat }, "$GPGGA,123519,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,*47",
                    "$GPGGA,123520,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,*4D");
                using (Graphics g = Graphics.FromImage(page))
                {
                    g.Clear(Color.White);
                    typeof(StaticShowView).GetMethod("OnPrintPage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(stat,
                        new object[] { null, new PrintPageEventArgs(g, new Rectangle(50, 50, 300, 400), new Rectangle(0, 0, 400, 500), null) });
                }
            }
            // A pixel 3 px right of that centre must be red, the marker colour of the latest fix.
            Assert.Equal(Color.Red.ToArgb(), page.GetPixel(50 + 150 + 3, 50 + 200).ToArgb());
        }

        [Fact]
        public void SkyViewOfNoWidthPaintsNothing()
        {
            SkyView sky = new SkyView();
            using (Show(sky))
            {
                // With zero width, OnPaint is called directly; the test passes as long as no
                // exception is thrown.
                sky.Size = new Size(0, 100);
                using (Bitmap bmp = new Bitmap(10, 100))
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    typeof(SkyView).GetMethod("OnPaint", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(sky,
                        new object[] { new PaintEventArgs(g, new Rectangle(0, 0, 10, 100)) });
                }
            }
        }

        /// <summary>
        /// The map while playback is paused: a zoom keeps the fix in the middle, Clear the window
        /// clears it (its menu was last opened on the empty map), and Save reports the empty map.
        /// </summary>
        [Fact]
        public void DynamicShowViewZoomsClearsAndSavesWhilePaused()
        {
            GlobalType.DataType = DataType.NMEA;
            DynamicShowView dynamic = new DynamicShowView();
            string file = Path.GetTempFileName();
            using (Show(dynamic))
            {
                dynamic.Size = new Size(400, 300);
                ContextMenuStrip menu = (ContextMenuStrip)Field(dynamic, typeof(DynamicShowView), "dynamicShowCcontextMenu");
                // The menu's Opening handler runs before any data arrives, so the menu is last
                // opened on the empty map.
                typeof(DynamicShowView).GetMethod("dynamicShowCcontextMenu_Opening", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dynamic, new object[] { menu, new CancelEventArgs() });
                dynamic.Start();
                Feed(new BaseView[] { dynamic }, "$GPGGA,123519,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,*47", "$GPGSV,1,1,01,05,45,045,40*49");
                dynamic.Pause();
                // Zooming in while paused must still draw something other than the background at
                // the centre pixel (200, 150), where the fix is kept.
                dynamic.ZoomIn(dynamic.ZoomDelta);
                Assert.NotEqual(dynamic.BackColor.ToArgb(), Draw(dynamic).GetPixel(200, 150).ToArgb());

                // The warning is answered OK.
                System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer();
                // The timer ticks on the UI thread while ClearPoints' modal dialog runs its own
                // message loop. It closes each modal form with OK, so the call returns.
                answer.Interval = 200;
                answer.Tick += (s, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
                    {
                        box.DialogResult = DialogResult.OK;
                    }
                };
                answer.Start();
                dynamic.ClearPoints();
                answer.Stop();
                Assert.True(dynamic.IsEmpty);

                // The test expects SaveData on the empty map to throw.
                Assert.ThrowsAny<Exception>(() => dynamic.SaveData(file));
            }
            File.Delete(file);
        }

        [Fact]
        public void NavDebugViewLeavesOutTheLevelsOutsideItsFilter()
        {
            GlobalType.DataType = DataType.NMEA;
            NavDebugView view = new NavDebugView();
            ListView list = (ListView)Field(view, typeof(NavDebugView), "containerListView");
            using (Show(view))
            {
                // The entry is of level 2, Normal.
                view.LevelFilter = new List<int> { 1, 3, 4 };
                view.Start();
                Feed(new BaseView[] { view }, "$PNAWS,DBG,123519,01020304,first info*47");
                // Level 2 is not in the filter, so the entry adds no row.
                Assert.Equal(0, list.Items.Count);
                view.LevelFilter = new List<int> { 2 };
                Feed(new BaseView[] { view }, "$PNAWS,DBG,123519,01020304,first info*47");
                // Once level 2 is allowed, the same entry adds one row.
                Assert.Equal(1, list.Items.Count);
                view.Stop();
            }
            string dir = Path.Combine(Path.GetDirectoryName(typeof(NavDebugView).Assembly.Location), "NavDebugData");
            // The newest file in NavDebugData beside the assembly is read and then deleted. It
            // holds a single row, so the filtered-out entry was not logged either.
            string log = Directory.GetFiles(dir).OrderBy(File.GetLastWriteTime).Last();
            string[] rows = File.ReadAllLines(log);
            File.Delete(log);
            Assert.Single(rows);
        }

        [Fact]
        public void NmeaOutputViewKeepsItsLimitWhenTheSameSentenceRepeats()
        {
            GlobalType.DataType = DataType.NMEA;
            NMEAOutputView nmea = new NMEAOutputView();
            using (Show(nmea))
            {
                nmea.Start();
                Feed(new BaseView[] { nmea }, Enumerable.Repeat("$GPGGA,123519,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,*47", 300).ToArray());
                // At 300 sentences the oldest 100 go.
                Assert.Equal(200, nmea.TextBox.Text.Split('\n').Count(line => line.Length > 0));
            }
        }

        [Fact]
        public void SavedPropertiesLoadBack()
        {
            SkyView sky = new SkyView();
            string file = Path.GetTempFileName();
            try
            {
                // Saving and loading back on the same view must not throw.
                sky.SaveProperties(file);
                sky.LoadProperties(file);
                // The file names the view it was saved from; another view refuses it.
                Assert.Throws<NotSupportedException>(() => new CNoSignalView().LoadProperties(file));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
