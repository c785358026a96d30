/*
 * Keeps a table of satellites in view, one row per satellite ID, showing azimuth, elevation, C/No
 * and whether the satellite is used in the fix. The data type is chosen globally. In NMEA mode,
 * GSV sentences are collected until the last one of a set arrives, the most recent GSA sentence
 * marks which IDs are in use, and the whole set is then merged into the table. In Binary mode,
 * each satellite-information record is merged as soon as it arrives. A merge removes rows whose ID
 * was not reported, updates rows whose ID was reported and adds rows for new IDs. Printing and
 * snapshots are passed through to the list box.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using TelroVik.Utility.Global;
using TelroVik.Utility.Play;
using TelroVik.Utility.Parser.Binary;
using TelroVik.Utility.Parser.NMEA;

namespace TelroVik.UI.Controls
{
    /// <summary>
    /// Summary description for SignalView.
    /// </summary>
	public class SignalView : BaseView
	{
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Exposed through the SignalListBox property, and also supplies the print document and the
        /// snapshot.
        /// </summary>
        private SignalListBox signalListBox;
        /// <summary>
        /// Latest GSA sentence seen in the current cycle. While it is null, every satellite is
        /// marked as not in use.
        /// </summary>
        private GSAFormatter _gsaFormatter = null;
        /// <summary>
        /// GSV sentences of the set now being received, kept in arrival order. It is emptied after
        /// each complete set and on Clear.
        /// </summary>
        private readonly List<GSVFormatter> _gsvFormatter = new List<GSVFormatter>();
        /// <summary>
        /// Last binary satellite record. UpdateViewBinary does nothing until one has arrived.
        /// </summary>
        private TelroVik.Utility.Parser.Binary.SatelliteInformation satelliteInformation = null;
        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.signalListBox = new SignalListBox();
            this.SuspendLayout();
            // 
            // signalListBox
            // 
            this.signalListBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.signalListBox.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(157)))), ((int)(((byte)(185)))));
            this.signalListBox.Location = new System.Drawing.Point(0, 0);
            this.signalListBox.Name = "signalListBox";
            this.signalListBox.Size = new System.Drawing.Size(752, 501);
            this.signalListBox.TabIndex = 0;
            // 
            // SignalView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(245)))), ((int)(((byte)(255)))));
            this.Controls.Add(this.signalListBox);
            this.Name = "SignalView";
            this.Size = new System.Drawing.Size(752, 501);
            this.ResumeLayout(false);
        }
        #endregion
        public SignalListBox SignalListBox {
            get { return signalListBox; }
        }
        public SignalView()
		{
			InitializeComponent();

			// Called here so that the columns for the current data type exist before any data
			// arrives.
			Clear();
		}
		
		#region BaseView
        public override void Clear()
        {
            // Removes all rows and columns and rebuilds the header for the current global data
            // type. Binary mode has five columns, with an added Status column; NMEA mode has four.
            base.Clear();

            _gsaFormatter = null;
            _gsvFormatter.Clear();

            signalListBox.Items.Clear(); 
            signalListBox.Columns.Clear();

            if (GlobalType.DataType == DataType.Binary) {
                signalListBox.Columns.Add(new SignalListBoxColumnData("SV", 60, SignalListBoxColumnData.TextAlignment.Center));
                signalListBox.Columns.Add(new SignalListBoxColumnData("Status", 60, SignalListBoxColumnData.TextAlignment.Center));
                signalListBox.Columns.Add(new SignalListBoxColumnData("Az", 60, SignalListBoxColumnData.TextAlignment.Center));
                signalListBox.Columns.Add(new SignalListBoxColumnData("El", 60, SignalListBoxColumnData.TextAlignment.Center));
                signalListBox.Columns.Add(new SignalListBoxColumnData("C/No", 60, SignalListBoxColumnData.TextAlignment.Center));
            } else {
                signalListBox.Columns.Add(new SignalListBoxColumnData("SV", 60, SignalListBoxColumnData.TextAlignment.Center));
                signalListBox.Columns.Add(new SignalListBoxColumnData("Az", 60, SignalListBoxColumnData.TextAlignment.Center));
                signalListBox.Columns.Add(new SignalListBoxColumnData("El", 60, SignalListBoxColumnData.TextAlignment.Center));
                signalListBox.Columns.Add(new SignalListBoxColumnData("C/No", 60, SignalListBoxColumnData.TextAlignment.Center));
            }

            // Forces a repaint so that the emptied table is drawn straight away.
            signalListBox.Invalidate();   
        }

        protected override void DataReceived(object data)
		{
            if (data == null)    
                return;

			base.DataReceived (data);

            PlaybackEventArgs e = data as PlaybackEventArgs;
            if (e.Data == null)
                return;

            if (GlobalType.DataType == DataType.NMEA)
            {
				NMEAFormatterBase args = e.Data as NMEAFormatterBase;
                if (args == null)
                {
                    return;
                }
					
                if (args is GSVFormatter)
                {
                    GSVFormatter gsvFormatter = args as GSVFormatter;
                    // Only sentences with a positive sequence number are kept in the set.
                    if (gsvFormatter.OrderOfmessage > 0)
                    {
                        _gsvFormatter.Add(gsvFormatter);
                    }
                    
                    // A set is complete when a sentence's sequence number equals the set total. A
                    // set of 3 needs sentences 1, 2 and 3 collected. If sentence 2 was lost, only
                    // 2 are held, the counts differ, and the whole table is cleared instead of
                    // showing a partial set.
                    if (gsvFormatter.OrderOfmessage == gsvFormatter.TotalNumOfMessage)
                    {
                        if (gsvFormatter.TotalNumOfMessage != _gsvFormatter.Count)
                        {
                            _gsvFormatter.Clear();
                            _gsaFormatter = null;
                            Clear();
                            return;
                        }
                        UpdateView();
                        // A view that is not running shows nothing of the set; it is dropped all the
                        // same, so the next cycle starts from its first sentence.
                        _gsvFormatter.Clear();
                        _gsaFormatter = null;
                    }
                }
                else if (args is GSAFormatter)
                {
                    // Only the latest GSA is kept. It applies to the next complete GSV set.
                    _gsaFormatter = args as GSAFormatter;
                }                
			}
            else if (GlobalType.DataType == DataType.Binary)
            {
                // Each binary satellite record stands alone, so the table is updated at once
                // without buffering.
                if (e.Data is TelroVik.Utility.Parser.Binary.SatelliteInformation)
                {
                    satelliteInformation = e.Data as TelroVik.Utility.Parser.Binary.SatelliteInformation;
                    UpdateView();
                }
            }
		}

        protected override void UpdateView()
        {
            // The running check sits here, so that when the view is not running, complete NMEA
            // sets and binary records still arrive but are never drawn.
            if(!IsRunning())
                return;
            
            #region check and update in NMEA
            if (GlobalType.DataType == DataType.NMEA)
            {
                UpdateViewNMEA();
            }
            #endregion
            #region check and update in binary
            else if (GlobalType.DataType == DataType.Binary)
            {
                UpdateViewBinary();
            }
            #endregion    
        }

        /// <summary>
        /// Merges the buffered GSV set into the table in two passes. Example: rows 5, 7 and 12 with
        /// reported IDs 5, 12 and 20 leave row 7 removed, rows 5 and 12 updated, and a row for 20
        /// added.
        /// </summary>
        private void UpdateViewNMEA()
        {
            // Starts as a copy of every row. Any row whose ID is reported is struck from the copy,
            // so whatever is left is a row for a satellite no longer in view.
            List<object> list = new List<object>();
            for (int i = 0; i < signalListBox.Items.Count; i++)
            {
                list.Add(signalListBox.Items[i]);
            }
            foreach (GSVFormatter item in _gsvFormatter)
            {

                if (item != null)
                {
                    for (int i = 0; i < item.id_E_A_SNR_Lenght; i++)
                    {
                        id_El_Az_SNR id_E_A_SNR = item.Get_id_El_Az_SNR(i);
                        int id = id_E_A_SNR.SatelliteIDNum;
                        int azimuth = id_E_A_SNR.AzimuthDegree;
                        int eleValue = id_E_A_SNR.ElivationDegree;
                        int sn = id_E_A_SNR.SNR;
                        for (int j = 0; j < signalListBox.Items.Count; j++)
                        {
                            object sigitem = signalListBox.Items[j];
                            if (sigitem != null && sigitem is SignalListBoxitemData)
                            {
                                SignalListBoxitemData itemDataobj = (SignalListBoxitemData)sigitem;
                                if (id == itemDataobj.SatelliteID)
                                {
                                    list.Remove(itemDataobj);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            if (list.Count > 0)
            {
                foreach (SignalListBoxitemData itemdele in list)
                {
                    signalListBox.Items.Remove(itemdele);
                }
                list.Clear();
            }


            foreach (GSVFormatter item in _gsvFormatter)
            {
                if (item != null)
                {
                    for (int i = 0; i < item.id_E_A_SNR_Lenght; i++)
                    {
                        id_El_Az_SNR id_E_A_SNR = item.Get_id_El_Az_SNR(i);
                        int id = id_E_A_SNR.SatelliteIDNum;
                        int azimuth = id_E_A_SNR.AzimuthDegree;
                        int eleValue = id_E_A_SNR.ElivationDegree;
                        int sn = id_E_A_SNR.SNR;
                        bool inGSA = false;
                        // A satellite is marked as used when its ID appears among the IDs of the
                        // held GSA sentence.
                        if (_gsaFormatter != null)
                        {
                            for (int j = 0; j < _gsaFormatter.SatelliteIDCount; j++)
                            {
                                if (id == _gsaFormatter.GetSatelliteID(j))
                                {
                                    inGSA = true; break;
                                }
                            }
                        }
                        bool inListBox = false;
                        for (int j = 0; j < signalListBox.Items.Count; j++)
                        {
                            object sigitem = signalListBox.Items[j];
                            if (sigitem != null && sigitem is SignalListBoxitemData)
                            {
                                SignalListBoxitemData itemDataobj = (SignalListBoxitemData)sigitem;
                                if (id == itemDataobj.SatelliteID)
                                {
                                    itemDataobj.AzimuthValue = azimuth;
                                    itemDataobj.ElevationValue = eleValue;
                                    itemDataobj.CNoValue = sn;
                                    itemDataobj.InGSA = inGSA;
                                    inListBox = true;
                                    break;
                                }
                            }

                        }
                        // An ID of 0 never gets a new row.
                        if (inListBox == false && id > 0)
                        {
                            SignalListBoxitemData itemData = new SignalListBoxitemData(id, -1, azimuth, eleValue, sn, inGSA, this.signalListBox);
                            signalListBox.Items.Add(itemData);
                        }
                    }
                }
            }

            // The page size is taken from the satellites-in-view count in the first sentence of
            // the set, and it can grow or shrink.
            if (_gsvFormatter.Count > 0 && signalListBox.ItemsPerPage != _gsvFormatter[0].TotalNumOfSatellitesInView)
            {
                signalListBox.ItemsPerPage = _gsvFormatter[0].TotalNumOfSatellitesInView;
            }

            signalListBox.Invalidate();
            // The buffer and GSA are dropped here as well, so a later call does not merge the same
            // set again.
            _gsaFormatter = null;
            _gsvFormatter.Clear();
        }

        /// <summary>
        /// Uses the same remove-then-update-or-add merge as the NMEA path, keyed by FRN. The in-use
        /// flag comes from UsedInPosition, and there is no ID filter on the rows it adds.
        /// </summary>
        private void UpdateViewBinary()
        {
            if (satelliteInformation == null){return;}
              
            List<object> list = new List<object>();
            for (int i = 0; i < signalListBox.Items.Count; i++)
            {
                list.Add(signalListBox.Items[i]);
            }
            foreach (TelroVik.Utility.Parser.Binary.SatelliteInformationDetail item in satelliteInformation.svInfoDetailArray)
            {
                for (int i = 0; i < signalListBox.Items.Count; i++)
                {
                    object sigitem = signalListBox.Items[i];
                    if (sigitem != null && sigitem is SignalListBoxitemData)
                    {
                        SignalListBoxitemData itemDataobj = (SignalListBoxitemData)sigitem;
                        if (item.FRN == itemDataobj.SatelliteID)
                        {
                            list.Remove(itemDataobj);
                            break;
                        }
                    }
                }
            }
            if (list.Count > 0)
            {
                foreach (SignalListBoxitemData itemdele in list)
                {
                    signalListBox.Items.Remove(itemdele);
                }
                list.Clear();
            }

            foreach (TelroVik.Utility.Parser.Binary.SatelliteInformationDetail item in satelliteInformation.svInfoDetailArray)
            {
                bool inListBox = false;
                for (int i = 0; i < signalListBox.Items.Count; i++)
                {
                    object sigitem = signalListBox.Items[i];
                    if (sigitem != null && sigitem is SignalListBoxitemData)
                    {
                        SignalListBoxitemData itemDataobj = (SignalListBoxitemData)sigitem;
                        if (item.FRN == itemDataobj.SatelliteID)
                        {
                            itemDataobj.AzimuthValue = item.Azimuth;
                            itemDataobj.ElevationValue = item.Elevation;
                            itemDataobj.CNoValue = item.CNO;
                            itemDataobj.InGSA = item.UsedInPosition > 0 ? true : false;
                            inListBox = true;
                            break;
                        }
                    }
                }
                if (inListBox == false)
                {
                    SignalListBoxitemData itemData = new SignalListBoxitemData((int)item.FRN, -1, (int)item.Azimuth, (int)item.Elevation, (int)item.CNO, item.UsedInPosition == 1 ? true : false,
                                                                                this.signalListBox);
                    signalListBox.Items.Add(itemData);
                }
            }

            // Unlike the NMEA path, the page size here only ever grows to fit numberOfSV and never
            // shrinks.
            if (satelliteInformation.numberOfSV > 0 && signalListBox.ItemsPerPage < satelliteInformation.numberOfSV)
            {
                signalListBox.ItemsPerPage = satelliteInformation.numberOfSV;
            }

            signalListBox.Invalidate();
        }

        /// <summary>
        /// Adds no printing of its own. Pages come from the list box's print document returned by
        /// PrintDocument.
        /// </summary>
        protected override void OnPrintPage(object sender, PrintPageEventArgs e)
        {
            base.OnPrintPage(sender, e);
        }
        public override PrintDocument PrintDocument { get { return signalListBox.PrintDocument; } }

        public override void Snapshot(string file)
        {
            signalListBox.Snapshot(file);
        }
		#endregion
    }
}
