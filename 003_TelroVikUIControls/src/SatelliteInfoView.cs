/*
 * Lists each visible satellite's number, azimuth, elevation and signal strength in a four-column
 * ListView. With NMEA data, DataReceived collects the GSV sentences of one cycle into
 * _gsvFormatter by message number and redraws only when the last sentence of the cycle arrives.
 * With binary data, each SatelliteInformation frame replaces the stored frame and redraws at once.
 * UpdateView clears the list and refills it from whichever source matches the current global data
 * type.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TelroVik.Utility.Global;
using TelroVik.Utility.Helper;
using TelroVik.Utility.Parser.Binary;
using TelroVik.Utility.Parser.NMEA;
using TelroVik.Utility.Play;

namespace TelroVik.UI.Controls
{
	public class SatelliteInfoView : BaseView
	{
        /// <summary>
        /// One slot per GSV message of a cycle, indexed by message number minus one. It starts
        /// empty and is resized whenever the announced message count changes.
        /// </summary>
        GSVFormatter[] _gsvFormatter = new GSVFormatter[0];
        GSAFormatter _gsaFormatter;
        SatelliteInformation _satelliteInformation;
        /// <summary>
        /// Column captions, added in this order by the constructor, each column 120 pixels wide and
        /// left-aligned.
        /// </summary>
        string[] _header = new string[4] { "SV number", "Azimuth", "Elevation", "SN Ratio" };

		public SatelliteInfoView()
		{
			InitializeComponent();

			for (int i = 0; i < _header.Length; i++)
			{
				ColumnHeader ch = new ColumnHeader();
				ch.Text = _header[i];
				ch.Width = 120;
				ch.TextAlign = HorizontalAlignment.Left;
				satelliteInfoList.Columns.Add(ch);
			}
		}

        protected override void DataReceived(object data)
        {
            // A null argument is dropped before the base class sees it.
            if (data == null)
                return;
            base.DataReceived(data);
            PlaybackEventArgs e = data as PlaybackEventArgs;
            if (e.Data == null)
                return;
            switch (GlobalType.DataType)
            {
                case DataType.NMEA:
                    NMEAFormatterBase nmeaData = e.Data as NMEAFormatterBase;
                    if (nmeaData == null)
                        return;
                    if (nmeaData is GSVFormatter)
                    {
                        GSVFormatter temp = nmeaData as GSVFormatter;
                        // Array.Resize keeps existing entries up to the new length. Slots left
                        // from an earlier cycle stay until that message number arrives again.
                        if (_gsvFormatter.Length != temp.TotalNumOfMessage)
                            Array.Resize(ref _gsvFormatter, temp.TotalNumOfMessage);
                        // A message number of 0 has no slot, so that sentence is not stored.
                        if (temp.OrderOfmessage > 0)
                            _gsvFormatter[temp.OrderOfmessage - 1] = temp;
                        // Redrawing only on the final message shows complete sets, e.g. with 3
                        // messages the table refreshes once, after message 3 of 3 is stored.
                        if (temp.OrderOfmessage == temp.TotalNumOfMessage)
                            UpdateView();
                    }
                    else if (nmeaData is GSAFormatter)
                    {
                        _gsaFormatter = nmeaData as GSAFormatter;
                    }
                    break;
                case DataType.Binary:
                    // Each satellite frame is a complete set, so the table is rebuilt from it.
                    if (e.Data is SatelliteInformation)
                    {
                        _satelliteInformation = e.Data as SatelliteInformation;
                        UpdateView();
                    }
                    break;
                default:
                    break;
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

		private void InitializeComponent()
		{
            this.satelliteInfoList = new System.Windows.Forms.ListView();
            this.SuspendLayout();
            // 
            // satelliteInfoList
            // 
            this.satelliteInfoList.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.satelliteInfoList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.satelliteInfoList.FullRowSelect = true;
            this.satelliteInfoList.GridLines = true;
            this.satelliteInfoList.HotTracking = true;
            this.satelliteInfoList.HoverSelection = true;
            this.satelliteInfoList.Location = new System.Drawing.Point(0, 0);
            this.satelliteInfoList.Name = "satelliteInfoList";
            this.satelliteInfoList.Size = new System.Drawing.Size(223, 241);
            this.satelliteInfoList.TabIndex = 0;
            this.satelliteInfoList.UseCompatibleStateImageBehavior = false;
            this.satelliteInfoList.View = System.Windows.Forms.View.Details;
            // 
            // SatelliteInfoView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.satelliteInfoList);
            this.Name = "SatelliteInfoView";
            this.Size = new System.Drawing.Size(223, 241);
            this.ResumeLayout(false);

		}

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ListView satelliteInfoList;

		/// <summary>
		/// Does nothing while the view is stopped, so stored data is not shown until the next
		/// update after a start.
		/// </summary>
		protected override void UpdateView()
		{
			if (!IsRunning())
                return;
			// The list is rebuilt in full each cycle; stored slots that are still null are skipped
			// below, and the stored GSV sentences are listed only while the data is NMEA.
			satelliteInfoList.Items.Clear();

            foreach (GSVFormatter item in _gsvFormatter)
            {
                if (item == null || GlobalType.DataType != DataType.NMEA)
                    continue;
                // Each GSV sentence holds its own number of satellite entries, read one by one by
                // index.
                for (int index = 0; index < item.id_E_A_SNR_Lenght; index++)
				{
                    id_El_Az_SNR info = item.Get_id_El_Az_SNR(index);
					int id = info.SatelliteIDNum;
					int azValue = info.AzimuthDegree;
					int ev = info.ElivationDegree;
					int snrValue = info.SNR;
					SatelliteInfoItem itemData = new SatelliteInfoItem();
					itemData.SVNumber = id.ToString();
					itemData.Azimuth = azValue.ToString();
					itemData.Elevation = ev.ToString();
                    // A negative SNR is treated as absent and its column is left empty in the row.
                    if (snrValue >= 0)
                        itemData.SNRatio = snrValue.ToString();

					ListViewItem newItem = new ListViewItem();
					newItem.Text = id.ToString();
					newItem.SubItems.Add(azValue.ToString());
					newItem.SubItems.Add(ev.ToString());
					if (snrValue >= 0)
						newItem.SubItems.Add(snrValue.ToString());
					satelliteInfoList.Items.Add(newItem);
                }
            }
            // In binary mode the rows come only from the last satellite frame, showing FRN,
            // azimuth, elevation and CNO for every detail entry.
            if (GlobalType.DataType == DataType.Binary && _satelliteInformation != null)
            {
                foreach (SatelliteInformationDetail detail in _satelliteInformation.svInfoDetailArray)
                {
                    ListViewItem newItem = new ListViewItem(detail.FRN.ToString());
                    newItem.SubItems.Add(detail.Azimuth.ToString());
                    newItem.SubItems.Add(detail.Elevation.ToString());
                    newItem.SubItems.Add(detail.CNO.ToString());
                    satelliteInfoList.Items.Add(newItem);
                }
            }
		}
	}
}
