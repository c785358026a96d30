/*
 * A numeric altitude readout that draws the value from digit, dot and minus images, with the unit
 * name drawn as text, centered over a dial image. The bitmap setters install the images, and the
 * drawing overrides (called by the AltitudeView base) use them. DrawLongPointer alone renders the
 * number, while the other pointer, axis and info hooks draw nothing. Also defined are a satellite
 * ID and signal-to-noise pair, a collection that looks such pairs up by ID, and an enum of
 * display-state flags.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TelroVik.Utility.Global;
using TelroVik.Utility.Arithmetic;
using System.Collections;

namespace TelroVik.UI.Controls
{
	public class NumericAltitudeView : AltitudeView
	{
		#region |  Fields  |
		Bitmap _dialBmp;
		Bitmap _numberBmp;
		Bitmap _dotBmp;
		Bitmap _unitBmp;
		Bitmap _minusBmp;
		TextureBrush _dialBrush;
		List<TextureBrush> _numberBrush = new List<TextureBrush>();
		#endregion

		#region |  Construction  |
		//初始化
		public NumericAltitudeView():base()
		{
			BackColor = Color.Transparent;
			DoubleBuffered = true;

			//使用默认数据进行初始化
			DialBitmap = Properties.Resources.DefaultAltitudeDial;
			// The dial must be set before Width and Height are read from it, and NumberBitmap
			// splits its image into digit cells as soon as it is assigned.
			NumberBitmap = Properties.Resources.DefaultAltitudeNumber;
			DotBitmap = Properties.Resources.DefaultAltitudeDot;
			UnitBitmap = Properties.Resources.DefaultAltitudeUnit;
			MinusBitmap = Properties.Resources.Minus;

			Width = _dialBmp.Width;
			Height = _dialBmp.Height;
		}
		#endregion

		#region |  Properties  |
		//表盘
		public Bitmap DialBitmap
		{
			set
			{
				// Each setter disposes the bitmap it replaces, so the control owns every bitmap
				// given to it, and callers must not keep using an image once it has been replaced.
				if (_dialBmp != null)
				{
					_dialBmp.Dispose();
					_dialBmp = null;
				}
				_dialBmp = value;
				_dialBrush = new TextureBrush(_dialBmp);
			}
		}
		//数字集合
		public Bitmap NumberBitmap
		{
			set
			{
				if (_numberBmp != null)
				{
					_numberBmp.Dispose();
					_numberBmp = null;
				}
				_numberBmp = value;

				// The strip is read as ten equal cells holding the digits 0 to 9 from left to
				// right. For example, a 200 px strip gives 20 px cells, and any remainder pixels
				// past 10 cells are ignored.
				int cellWidth = _numberBmp.Width / 10;
				foreach (TextureBrush brush in _numberBrush)
					brush.Dispose();
				_numberBrush.Clear();
				for (int i = 0; i < 10; i++)
				{
					Bitmap bmpNumber = _numberBmp.Clone(new Rectangle(i * cellWidth, 0, cellWidth, _numberBmp.Height), _numberBmp.PixelFormat);
					TextureBrush brushNumber = new TextureBrush(bmpNumber);
					bmpNumber.Dispose();
					_numberBrush.Add(brushNumber);
				}
			}
		}
		//数字小数点
		public Bitmap DotBitmap
		{
			set
			{
				if (_dotBmp != null)
				{
					_dotBmp.Dispose();
					_dotBmp = null;
				}
				_dotBmp = value;
			}
		}
		//数字单位
		public Bitmap UnitBitmap
		{
			set
			{
				if (_unitBmp != null)
				{
					_unitBmp.Dispose();
					_unitBmp = null;
				}
				_unitBmp = value;
			}
		}
		//减号
		public Bitmap MinusBitmap
		{
			set
			{
				if (_minusBmp != null)
				{
					_minusBmp.Dispose();
					_minusBmp = null;
				}
				_minusBmp = value;
			}
		}
		#endregion

		#region |  Methods  |

		#region |  Draw  |
		protected override void InitializeCoordinates(Graphics g)
		{
		}
		//表盘
		protected override void DrawDial(Graphics g)
		{
			if (_dialBmp == null)
				return;
			//把表盘排布到控件中间
			int left = (this.Width - _dialBmp.Width) / 2;
			int top = (this.Height - _dialBmp.Height) / 2;
			int width = _dialBmp.Width;
			int height = _dialBmp.Height;
			// When the dial is larger than the control, it is pinned to the top-left corner and
			// scaled down to fit. For example, a 120 px dial in a 100 px control gives left -10,
			// which becomes 0, and a width of 100.
			if (left < 0) left = 0;
			if (top < 0) top = 0;
			if (width > this.Width) width = this.Width;
			if (height > this.Height) height = this.Height;
			Rectangle rect = new Rectangle(left, top, width, height);
			g.DrawImage(_dialBmp, rect, 0, 0, _dialBmp.Width, _dialBmp.Height, GraphicsUnit.Pixel);
		}
		//长指针
		protected override void DrawLongPointer(Graphics g)
		{
			if (_dialBmp == null)
				return;
			float geoidShow = 0;
			geoidShow = geoid;
			string altUinity = "m ";
			switch (unitType)
			{
				case AltitudeUnitType.Meter:
					altUinity = "m ";
					break;
				case AltitudeUnitType.KiloMeter:
					geoidShow = geoidShow / 1000.0f;
					altUinity = "km";
					break;
				case AltitudeUnitType.Feet:
					// 0.3048 m per foot, so 100 m shows as 328.08 ft.
					geoidShow = (float)(geoidShow / 0.3048f);
					altUinity = "ft";
					break;
			}
			// Values within ±0.01 are snapped to zero so that a tiny negative value is not drawn
			// as a minus sign before 0.00.
			if (geoidShow >= -0.01 && geoidShow <= 0.01) geoidShow = 0;
			int cellWidth = _numberBmp.Width / 10;				//单位宽度
			// "F" in the invariant culture gives two decimal digits after a '.', the character the
			// dot image is drawn for. For example, 1234.5 m becomes "1234.50", which is seven cells.
			string dataShow = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F}", geoidShow);
			SizeF sf = g.MeasureString(altUinity, Font);		//单位单词的大小
			// The length is taken before the '-' is stripped, so the minus image keeps its own
			// cell. For example, -12.5 gives "-12.50", which is six cells: the minus at cell 0,
			// "12.50" at cells 1 to 5, and the unit at 6 * cellWidth.
			int cellCount = dataShow.Length;					//数字的文本长度
			if (geoidShow < 0) dataShow = dataShow.Remove(0, 1);
			//根据数字和单位的个数生成位图
			Bitmap bmp = new Bitmap(cellCount * cellWidth + (int)sf.Width + 5, _numberBmp.Height);
			Graphics gBmp = Graphics.FromImage(bmp);
			gBmp.FillRectangle(new SolidBrush(Color.Transparent), 0, 0, bmp.Width, bmp.Height);
			//绘制减号
			Rectangle destRect = Rectangle.Empty;
			if (geoidShow < 0)
			{
				destRect = new Rectangle(0, 0, _minusBmp.Width, _minusBmp.Height);
				gBmp.DrawImage(_minusBmp, destRect, 0, 0, destRect.Width, destRect.Height, GraphicsUnit.Pixel);
			}
			//绘制数字
			for (int i = 0; i < dataShow.Length; i++)
			{
				int number = Convert.ToInt32(dataShow[i] - '0');
				Rectangle cellRect = Rectangle.Empty;
				// A non-empty destRect means the minus image was drawn, so every digit shifts one
				// cell to the right.
				if (destRect == Rectangle.Empty)
					cellRect = new Rectangle(i * cellWidth, 0, cellWidth, _numberBmp.Height);
				else
					cellRect = new Rectangle((i + 1) * cellWidth, 0, cellWidth, _numberBmp.Height);
				if (dataShow[i] == '.')
				{
					gBmp.DrawImage(_dotBmp, cellRect, 0, 0, _dotBmp.Width, _dotBmp.Height, GraphicsUnit.Pixel);
				}
				else
				{
					// Only digit characters reach here. The value computed for '.' above is never
					// used as a cell offset.
					gBmp.DrawImage(_numberBmp, cellRect, number * cellWidth, 0, cellWidth, _numberBmp.Height, GraphicsUnit.Pixel);
				}
			}

			//绘制Unit---单位
			Rectangle drectRect = new Rectangle(cellCount * cellWidth, 0, (int)sf.Width + 5, _numberBmp.Height);
			StringFormat sfmt = new StringFormat();
			sfmt.Alignment = StringAlignment.Near;
			// The unit text is drawn in white and aligned to the bottom of the digit row.
			sfmt.LineAlignment = StringAlignment.Far;
			gBmp.DrawString(altUinity, Font, Brushes.White, drectRect, sfmt);
			//绘制到控件中央
			Rectangle rect = new Rectangle((Width - bmp.Width) / 2, (Height - bmp.Height) / 2, bmp.Width, bmp.Height);
			g.DrawImage(bmp, rect, 0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel);
			bmp.Dispose();
			gBmp.Dispose();
		}
		//短指针
		protected override void DrawShortPointer(Graphics g)
		{ }
		//坐标轴
		protected override void DrawAxes(Graphics g)
		{ }
		//文本信息
		protected override void DrawInfo(Graphics g)
		{ }
		#endregion

		#endregion
	}

	/// <summary>
	/// 卫星ID与信噪比的结合
	/// </summary>
	public class SVIDWithCNo
	{
		public const byte maxCNo = 55;
		short svid = -1;
		byte cno = 0;
		bool inUsed = false;

		public SVIDWithCNo(short id, byte cno)
		{
			this.svid = id;
			this.cno = cno;
			// Readings above 55 are stored as 0, but only here. The CNo setter stores any value
			// unchecked.
			if (this.cno > maxCNo)
				this.cno = 0;
		}

		public short SVId
		{
			get { return svid; }
		}
		public byte CNo
		{
			get { return cno; }
			set { cno = value; }
		}
		public bool InUsed
		{
			get { return inUsed; }
			set { inUsed = value; }
		}
	}

	/// <summary>
	/// 集合
	/// </summary>
	public class CNoCollection : CollectionBase
	{
		public void Add(SVIDWithCNo obj)
		{
			this.InnerList.Add(obj);
		}
		public void Remove(SVIDWithCNo obj)
		{
			this.InnerList.Remove(obj);
		}
		public SVIDWithCNo this[int index]
		{
			get { return (SVIDWithCNo)this.InnerList[index]; }
		}
		/// <summary>
		/// Searches in insertion order and returns the first item with a matching ID, or null if
		/// there is none. Add does not reject duplicate IDs, so later duplicates are never found.
		/// </summary>
		public SVIDWithCNo Find(short id)
		{
			foreach (SVIDWithCNo item in this.InnerList)
			{
				if (item.SVId == id)
					return item;
			}
			return null;
		}
	}

	//动态显示类型
	public enum DynamicShowViewStatusType
	{
		ZoomIn,										//放大
		ZoomOut,									//缩小
		MaxSize,									//最大化
		MinSize,									//最小化
		MaxPaneWidthChanged,						//最大化窗口的宽度标识
		MinPaneWidthChanged,						//最小化窗口的宽度标识
		ShowLatitudeLines,							//显示纬线网格
		ShowLongitudeLines,							//显示经线网格
		ShowLinesBetweenPoints,						//显示历史轨迹连接线
		AutoScrollToCurrentPosition					//自动滚动到当前位置
	}

}
