using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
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
            FilePlayback play = new FilePlayback();
            foreach (BaseView view in views)
            {
                view.Playback = play;
            }
            foreach (object item in data)
            {
                object formatter = item is string ? NMEAParser.Decode((string)item) : item;
                play.decodeThread_ProgressChange(play, new PlaybackEventArgs(formatter, 0, PlaybackStatus.Running));
                play.readThread_ProgressChange(play);
            }
            Application.DoEvents();
        }

        static object Field(object view, Type type, string name)
        {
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
                for (int i = 0; i < 500 && play.FormatterObjectCount < 13; i++)
                {
                    Thread.Sleep(10);
                }
                ((SkinTrackBar)bar.Controls.Find("trackSpeed", false)[0]).Value = 1;
                ((Button)bar.Controls.Find("btnPlay", false)[0]).PerformClick();
                Thread.Sleep(1500);
                // The bar shows the 10 percent it received; that update must not seek.
                Application.DoEvents();
                lock (percents) Assert.Equal(new[] { 0, 10 }, percents);

                // What a drag of the thumb to 55 sets.
                ((SkinTrackBar)bar.Controls.Find("trackProgress", false)[0]).Value = 55;
                lock (percents) Assert.Equal(new[] { 0, 10, 20, 30, 40, 50, 60 }, percents);

                // Playback goes on from there at its pace of one entry a second.
                Thread.Sleep(1000);
                lock (percents) Assert.Equal(new[] { 0, 10, 20, 30, 40, 50, 60, 70 }, percents);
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
                Assert.Equal(3, ((IList)((Hashtable)Field(sky, typeof(SkyView), "satellitePoints"))[5]).Count);
                int[] withTrack = Pixels(Draw(sky));
                sky.ShowTrack = false;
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
                Hashtable points = (Hashtable)Field(sky, typeof(SkyView), "satellitePoints");
                Assert.Single((IList)points[213]);
                Assert.Equal(2, ((IList)points[201]).Count);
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
                Assert.Contains(Color.Lime.ToArgb(), new[] { 0, 1 }.SelectMany(x => Enumerable.Range(18, 4).Select(y => bmp.GetPixel(x, y).ToArgb())));
            }
        }

        [Fact]
        public void SavedPropertiesLoadBack()
        {
            SkyView sky = new SkyView();
            string file = Path.GetTempFileName();
            try
            {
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
