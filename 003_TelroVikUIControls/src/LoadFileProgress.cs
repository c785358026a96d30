/*
 * Shows the progress of a file load in a progress bar and lets the user cancel it. Start hooks the
 * playback's load event when it is a FilePlayback and calls PreStart. Each event is marshalled
 * onto the UI thread through Invoke, updates the bar and raises FinishedEvent at 100 percent. Stop
 * and the Cancel button unhook the event.
 */
using System;
using System.Windows.Forms;
using TelroVik.Utility.Play;

namespace TelroVik.UI.Controls
{
    /// <summary>
    /// Offer load file progress indication and control.
    /// </summary>
    public class LoadFileProgress : BaseView
    {
        public delegate void LoadFileProgressChanged(LoadFileEventArgs args);
        public EventHandler<EventArgs> CancelEvent;
        public EventHandler<EventArgs> FinishedEvent;
        public LoadFileProgressChanged loadFileProgressChanged;

        private System.ComponentModel.IContainer components;
        private ProgressBar loadProgressBar;
        private Button cancelButton;
        private Label label1;
        private Label fileNameLabel;

        #region public property
        /// <summary>
        /// Set current loading file name.
        /// </summary>
        public String FileName
        {
            set { fileNameLabel.Text = value; }
        }
        #endregion

        public LoadFileProgress()
        {
            InitializeComponent();

            // The handler is kept in a delegate field so it can be handed to Invoke from the
            // playback's thread.
            loadFileProgressChanged += new LoadFileProgressChanged(OnLoadFileProgressChanged);
        }

        private void OnLoadFileProgressChanged(LoadFileEventArgs args)
        {
            // Percent goes straight into the bar, whose default range is 0 to 100; an out-of-range
            // value throws, and through Invoke that ends in the empty catch below.
            loadProgressBar.Value = args.Percent;

            if (args.Percent == 100 && FinishedEvent != null)
                FinishedEvent(this, new EventArgs());
        }

        private void OnLoadFileProgressEvent(object sender, LoadFileEventArgs args)
        {
            try
            {
                // ensure the UI control is managed by main thread
                this.Invoke(loadFileProgressChanged, args);
            }
            catch (Exception)
            {
            }
        }

        public override void Start()
        {
            base.Start();

            if (_playBack != null && _playBack is FilePlayback)
            {
                _playBack.LoadFileEvent += new EventHandler<LoadFileEventArgs>(OnLoadFileProgressEvent);
                FilePlayback plb = _playBack as FilePlayback;
                plb.PreStart();
            }
        }

        public override void Stop()
        {
            if (_playBack != null)
            {
                // Removing a freshly made delegate works because delegates compare equal by target
                // and method.
                _playBack.LoadFileEvent -= new EventHandler<LoadFileEventArgs>(OnLoadFileProgressEvent);
            }

            base.Stop();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            Stop();

            if (CancelEvent != null)
            {
                // Cancel passes null event data, not EventArgs.Empty.
                CancelEvent(this, null);
            }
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
            this.loadProgressBar = new ProgressBar();
            this.cancelButton = new Button();
            this.label1 = new Label();
            this.fileNameLabel = new Label();
            this.SuspendLayout();
            // 
            // loadProgressBar
            // 
            this.loadProgressBar.Location = new System.Drawing.Point(3, 32);
            this.loadProgressBar.Name = "loadProgressBar";
            this.loadProgressBar.Size = new System.Drawing.Size(356, 23);
            this.loadProgressBar.TabIndex = 0;
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(144, 61);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(53, 12);
            this.label1.TabIndex = 2;
            this.label1.Text = "Loading:";
            // 
            // fileNameLabel
            // 
            this.fileNameLabel.AutoEllipsis = true;
            this.fileNameLabel.BackColor = System.Drawing.Color.Transparent;
            this.fileNameLabel.Location = new System.Drawing.Point(71, 4);
            this.fileNameLabel.Name = "fileNameLabel";
            this.fileNameLabel.Size = new System.Drawing.Size(288, 25);
            this.fileNameLabel.TabIndex = 3;
            this.fileNameLabel.Text = "--";
            this.fileNameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // LoadFileProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(237, 245, 255);
            this.Controls.Add(this.fileNameLabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.loadProgressBar);
            this.Name = "LoadFileProgress";
            this.Size = new System.Drawing.Size(362, 89);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
