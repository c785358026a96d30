/*
 * Lists navigation debug records from playback data as coloured rows and, while a log file is
 * open, writes each row as a tab-separated line. DataReceived takes a NavDebug inside a
 * NavNMEAFormatter or a DebugDataInformation, chosen by GlobalType.DataType, drops records whose
 * trace level is not in levelFilter, and turns module, level, task and error numbers into text.
 * Error texts come from naverror.h beside the assembly, read once by the constructor. Start opens
 * a new timestamped log and Stop closes it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.IO;

using TelroVik.Utility.Parser;
using TelroVik.Utility.Parser.Binary;
using TelroVik.Utility.Play;
using TelroVik.UI.CustomControl;
using TelroVik.Utility.Parser.NMEA;
using TelroVik.Utility.Global;

using Lyquidity.Controls.ExtendedListViews;

namespace TelroVik.UI.Controls
{
	public class NavDebugView : BaseView
	{
		/*
		 *	traceLevel value
		 */
		private const int TrcLevel_Debug		= 0x01;
		/// <summary>
		/// GetItemColor and GetTrcLevelName switch on these same values written as literals.
		/// </summary>
		private const int TrcLevel_Normal		= 0x02;
		private const int TrcLevel_Warning		= 0x03;
		private const int TrcLevel_Exec			= 0x04;
		private const int TrcLevel_NoPrint		= 0xFF;

		/*
		 *	Module Id
		 */
		private const int MODULE_BASE_VALUE		= 0x00;
		/// <summary>
		/// GetModuleName names ids up to 0x19; later ids show as hex, and MODULE_MAX_VALUE is the
		/// exclusive bound in ValidModuleId.
		/// </summary>
		private const int MODULE_TRKDATA		= 0x01;
		private const int MODULE_MEASURE		= 0x02;
		private const int MODULE_ACQCTRL		= 0x03;
		private const int MODULE_NAVDATA		= 0x04;
		private const int MODULE_TRKLOOP		= 0x05;
		private const int MODULE_USERPORT		= 0x06;
		private const int MODULE_TRKMAN			= 0x07;
		private const int MODULE_GPSTIMENAV		= 0x08;
		private const int MODULE_GPSTIMETRK		= 0x09;
		private const int MODULE_POSITION		= 0x0A;
		private const int MODULE_TRKGMLP		= 0x0B;
		private const int MODULE_MEMMAN			= 0x0C;
		private const int MODULE_TRKCTRL		= 0x0D;
		private const int MODULE_SATMAN			= 0x0E;
		private const int MODULE_NAVTRACE		= 0x0F;
		private const int MODULE_NAVGMLP		= 0x10;
		private const int MODULE_PREPOS			= 0x11;
		private const int MODULE_TIMER			= 0x12;
		private const int MODULE_SATINFO		= 0x13;
		private const int MODULE_GPSDATA		= 0x14;
		private const int MODULE_MEASDATA		= 0x15;
		private const int MODULE_SYSINIT		= 0x16;
		private const int MODULE_NAVMSG			= 0x17;
		private const int MODULE_AGPS			= 0x18;
		private const int MODULE_BBTASK			= 0x19;
		private const int MODULE_TRK			= 0x1A;
		private const int MODULE_DLYMODEL		= 0x1B;
		private const int MODULE_SATELLITE		= 0x1C;
		private const int MODULE_LTLIST			= 0x1E;
		private const int MODULE_COHBUF			= 0x1F;
		private const int MODULE_MAX_VALUE		= 0x20;

		private ModuleList moduleList = new ModuleList();

		/// <summary>
		/// Error number to description text, filled once from naverror.h; stays empty when the file
		/// is absent.
		/// </summary>
		private Dictionary<ushort,string> errorDescription = new Dictionary<ushort, string>();

		/// <summary>
		/// Both are null while no log is open; CloseFile tests fsResult alone and clears both.
		/// </summary>
		private FileStream	 fsResult = null;
		private StreamWriter sw = null;

		/// <summary>
		/// Trace levels that are shown and logged; read and replaced under a lock on this list.
		/// </summary>
		private List<int> levelFilter = new List<int>();

		private System.ComponentModel.IContainer components = null;
		private ContainerListView containerListView;

        /// <summary>
        /// Replaces the contents in place, so the object used as the lock never changes; a null
        /// value throws on ToArray.
        /// </summary>
        public List<int> LevelFilter
        {
            set
            {
                lock (levelFilter)
                {
                    levelFilter.Clear();
                    levelFilter.AddRange(value.ToArray());
                }
            }
        }

		public NavDebugView()
		{
			InitializeComponent();

			LoadErrorDescription();

			// filter default
			for (int i = 1; i < 5; i++)
			{
				levelFilter.Add(i);
			}
		}

		private void LoadErrorDescription()
		{
			Assembly asm = Assembly.GetExecutingAssembly();
			
			FileInfo fi = new FileInfo(asm.Location);
			string path = fi.Directory + "\\naverror.h";

			if (!File.Exists(path))
			{
				return;
			}

			FileStream fs = null;
			try
			{
				// Any failure, such as a non-numeric name or a duplicate number, ends loading at
				// that line. Entries already added are kept, and the catch closes the file.
				fs = new FileStream(path, FileMode.Open, FileAccess.Read);
				StreamReader sr = new StreamReader(fs);

				while (!sr.EndOfStream)
				{
					string topic = sr.ReadLine();
					
					if (topic.IndexOf("#define") >= 0)
					{
						string[] parts = topic.Split(new string[] { "/*" },StringSplitOptions.None);
						if (parts != null)
						{
							if (parts.Length == 2)
							{
								string strDefine = parts[0].TrimEnd(new char[] { ' ', '\t' });

								// get same define name
								string[] strName = strDefine.Split(' ');
								// The last space-separated token, "12" in that example, becomes
								// the key.
								string name = strName[strName.Length - 1];
								string info = parts[1].Substring(0, parts[1].Length - 2);
								
								// add definition description to list
								errorDescription.Add(Convert.ToUInt16(name), info);
							}
						}
					}
				}

				sr.Close();
				fs.Close();
			}
			catch (Exception)
			{
				if (fs != null)
				{
					fs.Close();
				}
			}
		}

		/// <summary>
		/// Data must be a PlaybackEventArgs; nothing is listed or logged unless the view is
		/// running.
		/// </summary>
		protected override void DataReceived(object data)
		{
            if (!IsRunning() || data == null)
            {
                return;
            }

			base.DataReceived(data);

			PlaybackEventArgs args = data as PlaybackEventArgs;

            if (args.Data == null)
            {
                return;
            }

			if (GlobalType.DataType == DataType.NMEA)
            {
                NMEAFormatterBase parser = args.Data as NMEAFormatterBase;

                if (parser == null)
                {
                    return;
                }

				if (parser is NavNMEAFormatter)
				{
					NavNMEAFormatter navParser = parser as NavNMEAFormatter;

					if (navParser.NavMessage is NavDebug)
					{
						NavDebug navDebug = navParser.NavMessage as NavDebug;

						// Levels outside the filter are neither listed nor logged.
						lock (levelFilter)
						{
							// Only the membership test runs under the lock, so a concurrent
							// LevelFilter change takes effect from the next record.
							if (!levelFilter.Contains(navDebug.TrcLevel))
							{
								return;
							}
						}

						// Cells follow the column headers: error number, time, module, level,
						// task, description, other information.
						ContainerListViewItem listViewItem = new ContainerListViewItem();
						listViewItem.Text = Convert.ToString(navDebug.ErrorNo, 10);
						listViewItem.SubItems.Add(ToTime(navDebug.Time));
						listViewItem.SubItems.Add(GetModuleName(navDebug.ModuleId));
						listViewItem.SubItems.Add(GetTrcLevelName(navDebug.TrcLevel));
						listViewItem.SubItems.Add(GetTaskName(navDebug.TaskId));
						listViewItem.SubItems.Add(GetErrorDescription(navDebug.ErrorNo));
						listViewItem.SubItems.Add(navDebug.OtherInformation);

						listViewItem.ForeColor = GetItemColor(navDebug.TrcLevel);
						
						containerListView.Items.Add(listViewItem);

						// The log line repeats the row's seven cells joined by tabs.
						string info = string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}",
							listViewItem.Text,listViewItem.SubItems[1], listViewItem.SubItems[2],
							listViewItem.SubItems[3], listViewItem.SubItems[4],
							listViewItem.SubItems[5], listViewItem.SubItems[6]);

						// Before Start or after Stop, rows are still listed but not logged.
						if (sw != null)
						{
							sw.WriteLine(info);
						}

						containerListView.Invalidate();
					}
				}
            }
			else
			{
				if (args.Data is DebugDataInformation)
				{
					DebugDataInformation navDebug = args.Data as DebugDataInformation;

					lock (levelFilter)
					{
						if (!levelFilter.Contains(navDebug.trcLevel))
						{
							return;
						}
					}

					ContainerListViewItem listViewItem = new ContainerListViewItem();
					listViewItem.Text = Convert.ToString(navDebug.errNo, 10);
					listViewItem.SubItems.Add(ToTime(navDebug));
					listViewItem.SubItems.Add(GetModuleName(navDebug.moduleId));
					listViewItem.SubItems.Add(GetTrcLevelName(navDebug.trcLevel));
					listViewItem.SubItems.Add(GetTaskName(navDebug.taskId));
					listViewItem.SubItems.Add(GetErrorDescription(navDebug.errNo));
					listViewItem.SubItems.Add(navDebug.debugString);

					listViewItem.ForeColor = GetItemColor(navDebug.trcLevel);
					
					containerListView.Items.Add(listViewItem);

					string info = string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}",
						listViewItem.Text, listViewItem.SubItems[1], listViewItem.SubItems[2],
						listViewItem.SubItems[3], listViewItem.SubItems[4],
						listViewItem.SubItems[5], listViewItem.SubItems[6]);

					if (sw != null)
					{
						sw.WriteLine(info);
					}

					containerListView.Invalidate();
				}
            }
		}

		/// <summary>
		/// 得到节点字体颜色
		/// </summary>
		/// <param name="trcLevel">TrcLevel</param>
		/// <returns>Color</returns>
		private Color GetItemColor(byte trcLevel)
		{
			// Unknown levels, 0xFF included, are drawn black.
			switch (trcLevel)
			{
				// 调试信息
				case 0x01:
					return Color.Green;
					
				// 正常信息
				case 0x02:
					return Color.DarkGreen;

				// 警告
				case 0x03:
					return Color.DarkRed;

				// 异常
				case 0x04:
					return Color.Red;

				default:
					return Color.Black;
			}
		}

		/// <summary>
		/// "123456" becomes "1234:56" then "12:34:56"; a five-character time like "12345" becomes
		/// "1:23:45", and shorter strings pass unchanged.
		/// </summary>
		private string ToTime(string time)
		{
			if (time.Length < 5)
			{
				return time;
			}

			string navTime = time;

			navTime = navTime.Insert(time.Length - 2, ":");
			navTime = navTime.Insert(navTime.Length - 5, ":");

			return navTime;
		}

		/// <summary>
		/// Fields are not zero-padded, so 9, 5 and 3 give "9:5:3".
		/// </summary>
		private string ToTime(DebugDataInformation dbgInfo)
		{
			return string.Format("{0}:{1}:{2}", dbgInfo.hour, dbgInfo.minute, dbgInfo.second);
		}

		/// <summary>
		/// Clears the rows only; an open log file stays open.
		/// </summary>
		public override void Clear()
		{
			base.Clear();

			containerListView.Items.Clear();
			containerListView.Invalidate();
		}

		private string GetModuleName(byte moduleId)
		{
			// Id 0 and ids from 0x20 up give an empty name.
			if (!ValidModuleId(moduleId))
			{
				return string.Empty;
			}

			switch (moduleId)
			{
				case MODULE_TRKDATA:
					return "TrkData";

				case MODULE_MEASURE:
					return "Measure";
					
				case MODULE_ACQCTRL:
					return "Acqctrl";
					
				case MODULE_NAVDATA:
					return "NavData";
					
				case MODULE_TRKLOOP:
					return "Trkloop";
					
				case MODULE_USERPORT:
					return "UserPort";
					
				case MODULE_TRKMAN:
					return "TrkMan";
					
				case MODULE_GPSTIMENAV:
					return "GpsTimeNav";
					
				case MODULE_GPSTIMETRK:
					return "GpsTimeTrk";

				case MODULE_POSITION:
					return "Position";
					
				case MODULE_TRKGMLP:
					return "TrkGmlp";
					
				case MODULE_MEMMAN:
					return "MemMan";
					
				case MODULE_TRKCTRL:
					return "TrkCtrl";
					
				case MODULE_SATMAN:
					return "SatMan";
					
				case MODULE_NAVTRACE:
					return "NavTrace";

				case MODULE_NAVGMLP:
					return "NavGmlp";

				case MODULE_PREPOS:
					return "Prepos";
					
				case MODULE_TIMER:
					return "Timer";
					
				case MODULE_SATINFO:
					return "SatInfo";
					
				case MODULE_GPSDATA:
					return "GpsData";
					
				case MODULE_MEASDATA:
					return "MeasData";
					
				case MODULE_SYSINIT:
					return "SysInit";
					
				case MODULE_NAVMSG:
					return "NavMsg";
					
				case MODULE_AGPS:
					return "AGPS";
					
				case MODULE_BBTASK:
					return "BBTask";

				default:
					// Ids 0x1A to 0x1F reach here and show as lowercase hex, e.g. 0x1C gives "1c".
					return Convert.ToString(moduleId, 16);
			}
		}

		private string GetTrcLevelName(byte trcLevel)
		{
			switch (trcLevel)
			{
				case 0x01:
					return "Debug";
				
				case 0x04:
					return "Exceptional";
				
				case 0xFF:
					return "No Print";
				
				case 0x02:
					return "Normal";
				
				case 0x03:
					return "Warning";
				
				default:
					// Unknown levels show as lowercase hex.
					return Convert.ToString(trcLevel, 16);
			}
		}

		private string GetTaskName(byte taskId)
		{
			switch (taskId)
			{
				case 0x04:
					return "10MTASK";

				case 0x05:
					return "BBTASK";

				case 0x07:
					return "MEASDATA";

				case 0x08:
					return "TRKDATA";

				case 0x09:
					return "TRK";

				case 0x0B:
					return "NAV";

				case 0x0C:
					return "UsrPort";

				case 0x0D:
					return "CONSOLE";

				default:
					// Unknown task ids show in decimal, e.g. 6 gives "6".
					return Convert.ToString(taskId, 10);
			}
		}

		private string GetErrorDescription(ushort errorId)
		{
			try
			{
				// A missing key throws KeyNotFoundException, caught below so the description is
				// empty.
				return errorDescription[errorId];
			}
			catch (Exception)
			{
			}

			return string.Empty;
		}

		private bool ValidModuleId(byte moduleId)
		{
			return moduleId > 0 && moduleId < MODULE_MAX_VALUE;
		}

		public override void Start()
		{
			base.Start();

			// Closes any log from an earlier Start before opening a new one.
			CloseFile();

			// FileMode.Create truncates an existing file, and names resolve only to the second, so
			// two Starts in one second share one file.
			fsResult = new FileStream(GenerateFileName(), FileMode.Create, FileAccess.ReadWrite);
			sw = new StreamWriter(fsResult);
		}

		private string GenerateFileName()
		{
			// Format "s" contains colons, which Windows file names cannot hold, so they become
			// dashes.
			string now = DateTime.Now.ToString("s");
			now = now.Replace(':', '-');

			Assembly asm = Assembly.GetExecutingAssembly();

			string path = asm.Location;
			FileInfo fi = new FileInfo(path);
            // Logs go to a NavDebugData folder beside the assembly, created on first use.
            string strFilePath = fi.Directory + "\\NavDebugData\\";

			// check director existed?
            if (!Directory.Exists(strFilePath))
			{
				Directory.CreateDirectory(strFilePath);
			}

			strFilePath += now;
			strFilePath += ".txt";

			return strFilePath;
		}

		public override void Stop()
		{
			base.Stop();

			CloseFile();
		}

		private void CloseFile()
		{
			// close 上一次的文件流
			if (fsResult != null)
			{
				// Closing the writer flushes its buffered lines before the stream closes.
				sw.Close();
				fsResult.Close();

				fsResult = null;
				sw = null;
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

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
            Lyquidity.Controls.ExtendedListViews.ToggleColumnHeader toggleColumnHeader1 = new Lyquidity.Controls.ExtendedListViews.ToggleColumnHeader();
            Lyquidity.Controls.ExtendedListViews.ToggleColumnHeader toggleColumnHeader2 = new Lyquidity.Controls.ExtendedListViews.ToggleColumnHeader();
            Lyquidity.Controls.ExtendedListViews.ToggleColumnHeader toggleColumnHeader3 = new Lyquidity.Controls.ExtendedListViews.ToggleColumnHeader();
            Lyquidity.Controls.ExtendedListViews.ToggleColumnHeader toggleColumnHeader4 = new Lyquidity.Controls.ExtendedListViews.ToggleColumnHeader();
            Lyquidity.Controls.ExtendedListViews.ToggleColumnHeader toggleColumnHeader5 = new Lyquidity.Controls.ExtendedListViews.ToggleColumnHeader();
            Lyquidity.Controls.ExtendedListViews.ToggleColumnHeader toggleColumnHeader6 = new Lyquidity.Controls.ExtendedListViews.ToggleColumnHeader();
            Lyquidity.Controls.ExtendedListViews.ToggleColumnHeader toggleColumnHeader7 = new Lyquidity.Controls.ExtendedListViews.ToggleColumnHeader();
            this.containerListView = new Lyquidity.Controls.ExtendedListViews.ContainerListView();
            this.SuspendLayout();
            // 
            // containerListView
            // 
            this.containerListView.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(245)))), ((int)(((byte)(255)))));
            toggleColumnHeader1.Hovered = false;
            toggleColumnHeader1.Image = null;
            toggleColumnHeader1.Index = 0;
            toggleColumnHeader1.Pressed = false;
            toggleColumnHeader1.ScaleStyle = Lyquidity.Controls.ExtendedListViews.ColumnScaleStyle.Slide;
            toggleColumnHeader1.Selected = false;
            toggleColumnHeader1.Text = "Error ID";
            toggleColumnHeader1.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            toggleColumnHeader1.Visible = true;
            toggleColumnHeader2.Hovered = false;
            toggleColumnHeader2.Image = null;
            toggleColumnHeader2.Index = 0;
            toggleColumnHeader2.Pressed = false;
            toggleColumnHeader2.ScaleStyle = Lyquidity.Controls.ExtendedListViews.ColumnScaleStyle.Slide;
            toggleColumnHeader2.Selected = false;
            toggleColumnHeader2.Text = "Time";
            toggleColumnHeader2.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            toggleColumnHeader2.Visible = true;
            toggleColumnHeader3.Hovered = false;
            toggleColumnHeader3.Image = null;
            toggleColumnHeader3.Index = 0;
            toggleColumnHeader3.Pressed = false;
            toggleColumnHeader3.ScaleStyle = Lyquidity.Controls.ExtendedListViews.ColumnScaleStyle.Slide;
            toggleColumnHeader3.Selected = false;
            toggleColumnHeader3.Text = "Module ID";
            toggleColumnHeader3.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            toggleColumnHeader3.Visible = true;
            toggleColumnHeader4.Hovered = false;
            toggleColumnHeader4.Image = null;
            toggleColumnHeader4.Index = 0;
            toggleColumnHeader4.Pressed = false;
            toggleColumnHeader4.ScaleStyle = Lyquidity.Controls.ExtendedListViews.ColumnScaleStyle.Slide;
            toggleColumnHeader4.Selected = false;
            toggleColumnHeader4.Text = "TrcLevel";
            toggleColumnHeader4.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            toggleColumnHeader4.Visible = true;
            toggleColumnHeader5.Hovered = false;
            toggleColumnHeader5.Image = null;
            toggleColumnHeader5.Index = 0;
            toggleColumnHeader5.Pressed = false;
            toggleColumnHeader5.ScaleStyle = Lyquidity.Controls.ExtendedListViews.ColumnScaleStyle.Slide;
            toggleColumnHeader5.Selected = false;
            toggleColumnHeader5.Text = "Task ID";
            toggleColumnHeader5.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            toggleColumnHeader5.Visible = true;
            toggleColumnHeader6.Hovered = false;
            toggleColumnHeader6.Image = null;
            toggleColumnHeader6.Index = 0;
            toggleColumnHeader6.Pressed = false;
            toggleColumnHeader6.ScaleStyle = Lyquidity.Controls.ExtendedListViews.ColumnScaleStyle.Slide;
            toggleColumnHeader6.Selected = false;
            toggleColumnHeader6.Text = "Error Description";
            toggleColumnHeader6.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            toggleColumnHeader6.Visible = true;
            toggleColumnHeader6.Width = 200;
            toggleColumnHeader7.Hovered = false;
            toggleColumnHeader7.Image = null;
            toggleColumnHeader7.Index = 0;
            toggleColumnHeader7.Pressed = false;
            toggleColumnHeader7.ScaleStyle = Lyquidity.Controls.ExtendedListViews.ColumnScaleStyle.Slide;
            toggleColumnHeader7.Selected = false;
            toggleColumnHeader7.Text = "Other Information";
            toggleColumnHeader7.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            toggleColumnHeader7.Visible = true;
            toggleColumnHeader7.Width = 220;
            this.containerListView.Columns.AddRange(new Lyquidity.Controls.ExtendedListViews.ToggleColumnHeader[] {
            toggleColumnHeader1,
            toggleColumnHeader2,
            toggleColumnHeader3,
            toggleColumnHeader4,
            toggleColumnHeader5,
            toggleColumnHeader6,
            toggleColumnHeader7});
            this.containerListView.ColumnSortColor = System.Drawing.Color.Gainsboro;
            this.containerListView.ColumnTrackColor = System.Drawing.Color.PowderBlue;
            this.containerListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.containerListView.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.containerListView.GridLineColor = System.Drawing.Color.WhiteSmoke;
            this.containerListView.GridLines = true;
            this.containerListView.HeaderMenu = null;
            this.containerListView.ItemMenu = null;
            this.containerListView.LabelEdit = false;
            this.containerListView.Location = new System.Drawing.Point(0, 0);
            this.containerListView.Name = "containerListView";
            this.containerListView.RowSelectColor = System.Drawing.SystemColors.Highlight;
            this.containerListView.RowTrackColor = System.Drawing.Color.LightGray;
            this.containerListView.Size = new System.Drawing.Size(779, 566);
            this.containerListView.SmallImageList = null;
            this.containerListView.StateImageList = null;
            this.containerListView.TabIndex = 0;
            this.containerListView.Text = "containerListView1";
            this.containerListView.VisualStyles = true;
            // 
            // NavDebugView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.containerListView);
            this.Name = "NavDebugView";
            this.Size = new System.Drawing.Size(779, 566);
            this.ResumeLayout(false);
        }

		#endregion
	}

	/// <summary>
	/// Module List
	/// </summary>
	public class ModuleList
	{
		private List<Module> moduleList = new List<Module>();

		public Module[] Items
		{
            get
            {
                // Returns a copy, so changing the array does not change the list.
                Module[] items = new Module[moduleList.Count];
                moduleList.CopyTo(items);

                return items;
            }
			set
			{
				// Replaces the contents; a null array throws from AddRange after the list is
				// already cleared.
				moduleList.Clear();
				moduleList.AddRange(value);
			}
		}

		/// <summary>
		/// Linear search returning the first module with that id, or null when none matches.
		/// </summary>
		public Module Find(byte moduleId)
		{
			foreach (Module module in moduleList)
			{
                if (module.ModuleId == moduleId)
                {
					return module;
				}
			}

			return null;
		}
	}

	}
