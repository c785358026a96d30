/*
 * A Windows Forms base control for views fed by a Playback source. Assigning Playback subscribes
 * to its PlaybackEvent, and each event is queued onto the control's UI thread through
 * dataReceivedEvent, which leads to DataReceived. Start, Pause and Stop set a shared running flag
 * and then call UpdateView. It also sets up a centred drawing coordinate system, forwards print
 * pages to an overridable hook, saves and loads XML properties checked against the runtime class
 * name, and saves snapshots in a format chosen from the file extension.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using TelroVik.Utility.Play;
using System.IO;
using System.Drawing.Imaging;
using System.Diagnostics;
using System.Xml;

namespace TelroVik.UI.Controls
{
    [Obsolete]
    public class BaseView : UserControl
    {
        protected Playback _playBack;
        private System.Drawing.Printing.PrintDocument printDocument;
        public delegate void DataReceivedEvent(PlaybackEventArgs args);

        public virtual System.Drawing.Printing.PrintDocument PrintDocument
        {
            get { return printDocument; }
        }


        #region event handle

        /// <summary>
        /// Holds OnDataReceivedEvent only while a Playback is attached; the Playback setter adds
        /// and removes it.
        /// </summary>
        public DataReceivedEvent dataReceivedEvent;

        private void OnDataReceivedEvent(PlaybackEventArgs args)
        {
            DataReceived(args);
        }

        /// <summary>
        /// Runs on whichever thread raises PlaybackEvent; BeginInvoke queues the delegate on the
        /// control's thread without waiting. Any exception thrown while queuing, such as when no
        /// window handle exists yet, is discarded.
        /// </summary>
        private void OnDataReceive(object sender, PlaybackEventArgs e)
        {
            try
            {
                if (dataReceivedEvent != null)
                    this.BeginInvoke(dataReceivedEvent, new object[] { e });
            }
            catch (Exception)
            {

            }
        }

        #endregion

        protected  virtual  void UpdateView()
        {
        }

        /// <summary>
        /// Set by Start and cleared by Pause and Stop; IsRunning reports it.
        /// </summary>
        protected bool _start = false;

        public virtual void Start()
        {
            _start = true;
            UpdateView();
        }

        public virtual void Pause()
        {
            _start = false;
            UpdateView();

        }
        public virtual void Stop()
        {
            _start = false;
            // Goes through the setter, so the old source's handlers are removed before UpdateView
            // runs.
            Playback = null;
            UpdateView();

        }
        public virtual void Clear()
        {
        }

        public virtual bool IsRunning()
        {
            return _start;
        }

        /// <summary>
        /// Expects a PlaybackEventArgs. A Stop status that carries no data clears the view.
        /// </summary>
        protected virtual void DataReceived(object data)
        {
            PlaybackEventArgs p = data as PlaybackEventArgs;
            if (p.Data == null && p.Status == PlaybackStatus.Stop)
            {
                Clear();
            }
        }


        public Playback Playback
        {
            set
            {
                // Unsubscribes from the previous source first, so the view never receives events
                // from two sources or gets the handler twice.
                if (_playBack != null)
                {
                    dataReceivedEvent -= this.OnDataReceivedEvent;
                    _playBack.PlaybackEvent -= this.OnDataReceive;
                }
                _playBack = value;
                // A null value leaves the view detached with no handlers.
                if (value == null)
                    return;
                dataReceivedEvent += this.OnDataReceivedEvent;
                _playBack.PlaybackEvent += this.OnDataReceive;

            }
        }


        /// <summary>
        /// Fills the background, moves the origin to the centre and scales so the shorter side
        /// spans 2000 units. For 400x300 px at 96 dpi, f = min(4.17, 3.125) = 3.125 and the scale
        /// is 3.125*96/2000 = 0.15 px per unit, so 300 px covers 2000 units, from -1000 to +1000. A
        /// zero width or height returns before any transform is applied.
        /// </summary>
        protected virtual void InitializeCoordinates(Graphics g)
        {
            if (this.Width == 0 || Height == 0)
                return;
            Rectangle rect = new Rectangle(0, 0, this.Width, Height);

            using (SolidBrush brush = new SolidBrush(this.BackColor))
            {
                g.FillRectangle(brush, rect);
            }

            g.TranslateTransform(this.Width / 2f, this.Height / 2f);
            float f = Math.Min(this.Width / g.DpiX, this.Height / g.DpiY);
            g.ScaleTransform(f * g.DpiX / 2000f, f * g.DpiY / 2000f);
        }

        /// <summary>
        /// Returns null when there is no bitmap or when the centre is (0,0). The brush offset is X
        /// and bitmap height minus Y, so a 100-px-high bitmap with centre (20,30) is shifted by
        /// (20,70).
        /// </summary>
        protected TextureBrush CreateTextureBrush(Bitmap bmp, Point centerPt)
        {
            if (bmp == null || centerPt == Point.Empty)
                return null;
            TextureBrush texBrsh = new TextureBrush(bmp);
            texBrsh.TranslateTransform(centerPt.X, bmp.Height - centerPt.Y);
            return texBrsh;
        }


        private SmoothingMode _smoothingMode = SmoothingMode.HighSpeed;

        public SmoothingMode SmoothingMode
        {
            get { return _smoothingMode; }
            set { _smoothingMode = value; }
        }

        public BaseView()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.printDocument = new System.Drawing.Printing.PrintDocument();
            this.SuspendLayout();
            this.printDocument.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument_PrintPage);
            this.Name = "BaseView";
            this.ResumeLayout(false);
        }

        #region Print

        /// <summary>
        /// Called for each page that printDocument prints; it does nothing unless overridden.
        /// </summary>
        protected virtual void OnPrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {

        }

        private void printDocument_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            OnPrintPage(sender, e);
        }

        public void LoadProperties(string file)
        {
            using (XmlReader reader = XmlReader.Create(file))
            {
                LoadProperties(reader);
            }
        }

        public void SaveProperties(string file)
        {
            using (XmlWriter writer = XmlWriter.Create(file))
            {
                writer.WriteStartElement("Properties");
                SaveProperties(writer);
                writer.WriteEndElement();
            }

        }

        /// <summary>
        /// Reads the wrapper start tag and requires a first child named classname, in any letter
        /// case, whose text equals the runtime type name. Otherwise it throws
        /// NotSupportedException.
        /// </summary>
        protected virtual void LoadProperties(XmlReader reader)
        {
            reader.ReadStartElement();
            if (reader.Name.ToLower() != "classname")
                throw new NotSupportedException("This file is not supported!");
            if (reader.ReadElementContentAsString() != this.GetType().Name)
                throw new NotSupportedException("The class name is not match with this class");
            reader.ReadEndElement();

        }

        protected virtual void SaveProperties(XmlWriter writer)
        {
            // Writes only the content; SaveProperties(string file) encloses it in the wrapper
            // element that LoadProperties reads.
            writer.WriteStartElement("ClassName");
            writer.WriteValue(this.GetType().Name);
            writer.WriteEndElement();
        }

        #endregion

        /// <summary>
        /// Renders the client area into a bitmap of the same size and saves it. Any failure,
        /// including a zero-sized client area rejected by the Bitmap constructor, is discarded.
        /// </summary>
        public virtual void Snapshot(string file)
        {
            try
            {
                int width = this.ClientRectangle.Width;

                Bitmap bmp = new Bitmap(width, this.ClientRectangle.Height);
                Rectangle bmpRect = new Rectangle(0, 0, this.ClientRectangle.Width, this.ClientRectangle.Height);

                this.DrawToBitmap(bmp, bmpRect);

                SaveImage(bmp, file);

                bmp.Dispose();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Chooses the format from the extension regardless of case, so "shot.Jpe" saves as JPEG.
        /// An unknown extension saves BMP data under the given name. Save errors are written to
        /// Trace rather than thrown.
        /// </summary>
        public static void SaveImage(Bitmap bmp, string file)
        {
            FileInfo f = new FileInfo(file);
            string ext = f.Extension.ToUpper();
            ImageFormat format = ImageFormat.Bmp;
            if (ext == ".BMP")
                format = ImageFormat.Bmp;
            else if (ext == ".PNG")
                format = ImageFormat.Png;
            else if (ext == ".JPG" || ext == ".JPEG" || ext == ".JPE")
                format = ImageFormat.Jpeg;
            else if (ext == ".GIFF" || ext == ".GIF")
                format = ImageFormat.Gif;
            else if (ext == ".TIFF" || ext == ".TIF")
                format = ImageFormat.Tiff;

            try
            {
                bmp.Save(file, format);
            }
            catch (Exception exp)
            {
                Trace.Write("Snapshot fail: ");
                Trace.WriteLine(exp.Message);
            }
        }
    }
}
