/*
 * Holds one position record: the raw latitude and longitude text, signed degrees, projected X/Y,
 * offsets from an origin, satellite and DOP figures, and display flags. The constructor signs
 * Latitude from NS and Longitude from EW. LL2XYZ and LL2XY instead take absolute values and
 * re-sign them from NS and EW, so their input does not depend on the constructor's sign choice.
 * GetLatLong and SaveConvertToString convert between text and numbers.
 */
using System;

using TelroVik.Utility.Arithmetic;
using System.Globalization;

namespace TelroVik.UI.Controls
{
	public class LATLONGAndRealLength
	{
        /// <summary>
        /// Used for the minute parts in GetLatLong so '.' is the decimal separator on any machine
        /// culture; the degree part is parsed with the current culture.
        /// </summary>
        private static CultureInfo enUSCultureInfo = new CultureInfo("en-US");

        public long ID = 0;
		public string UTCTime = string.Empty;

		public string latStr = string.Empty;
		public string lonStr = string.Empty;

		public double Latitude = 0;
        public double Longitude = 0;
        
        public double X = 0;
		public double Y = 0;

        /// <summary>
        /// Set only by CalculateDistance and not copied by the copy constructor, so a copy starts
        /// with both at 0.
        /// </summary>
        public double deltaX = 0;
        public double deltaY = 0;
		public char NS = ' ';
		public char EW = ' ';
		public short totalSatelliteNum = 0;
		public short navSatelliteNum = 0;
		public float HDOP = 0f;
		public float VDOP = 0f;
		public float PDOP = 0f;
		public float Speed = 0f;

		public string Remark = string.Empty;

		public string Terrain = string.Empty;

		public string TerrainKey = string.Empty;

		public bool MouseOver = false;

		public bool Ready = false;

        /// <summary>
        /// Latitude is negated when NS is 'N' and Longitude when EW is 'W'; any other character
        /// keeps the value as passed.
        /// </summary>
        public LATLONGAndRealLength(string lat, string lon, double latitude, double longitude, 
			char NS, char EW, long id)
        {
			ID = id;
			this.NS = NS;
			this.EW = EW;
			if (this.NS == 'N')
			{
                Latitude = -latitude;
            }
			else
			{
                Latitude = latitude;
            }
			
			if (this.EW == 'W')
			{
                Longitude = -longitude;
            }
			else
			{
                Longitude = longitude;
            }

			latStr = lat;
			lonStr = lon;

			navSatelliteNum = 0;

			Ready = false;
			MouseOver = false;
        }

		/// <summary>
		/// Copies every field except deltaX and deltaY; a null argument leaves the new object with
		/// all defaults.
		/// </summary>
		public LATLONGAndRealLength(LATLONGAndRealLength latlon)
		{
            if (latlon == null)
            {
                return;
            }

			ID = latlon.ID;
			UTCTime = latlon.UTCTime;

			Latitude = latlon.Latitude;
			Longitude =	latlon.Longitude;

			latStr = latlon.latStr;
			lonStr = latlon.lonStr;
			
			X = latlon.X;
			Y = latlon.Y;
			
			NS = latlon.NS;
			EW = latlon.EW;
			
			totalSatelliteNum = latlon.totalSatelliteNum;
			navSatelliteNum = latlon.navSatelliteNum;
			
			HDOP = latlon.HDOP;
			VDOP = latlon.VDOP;
			PDOP = latlon.PDOP;
			Speed = latlon.Speed;
			Remark = latlon.Remark;
				
			Ready = latlon.Ready;
			MouseOver = latlon.MouseOver;

			Terrain = latlon.Terrain;

			TerrainKey = latlon.TerrainKey;
		}

        public static double Latitude2Y(float lat)
        {
            return 0;
        }

        public static double Longitude2X(float lon)
        {
            return 0;
        }

		public void LL2UTM(double lonOrigin)
		{
		}

        #region LL2XYZ
        /// <summary>
        /// ECES.LL2XYZ writes X and Y through ref; Z is a local, so the third coordinate is
        /// discarded.
        /// </summary>
        public void LL2XYZ(double altitude)
        {
            double Z = 0;
            double d_logitude = Math.Abs(Longitude);
            double d_latitude = Math.Abs(Latitude);
            if (NS == 'S') d_latitude = -d_latitude;
            if (EW == 'W') d_logitude = -d_logitude;

            ECES.LL2XYZ(d_latitude, d_logitude, altitude, ref X, ref Y, ref Z);
        }
        #endregion

        // 直角坐标系转换
        public void LL2XY()
        {
            CoordinateConversion cc = new CoordinateConversion();

            double d_logitude = Math.Abs(Longitude);
            double d_latitude = Math.Abs(Latitude);

            if (NS == 'S')
                d_latitude = -d_latitude;
            if (EW == 'W')
                d_logitude = -d_logitude;

            // The third and fourth space-separated fields become X and Y, parsed with the current
            // culture; fewer fields throw IndexOutOfRangeException.
            string utm = cc.latLon2UTM(d_latitude, d_logitude);
            
            #region Split label to double data
            string[] labels = utm.Split(' ');
            X = Convert.ToDouble(labels[2]);
            Y = Convert.ToDouble(labels[3]);
            #endregion
        }

        /// <summary>
        /// Takes the sign from each string's hemisphere suffix via GetLatLong instead of from
        /// Latitude and Longitude, and rounds X and Y to one decimal.
        /// </summary>
        public void LL2XY(string lat, string lon)
		{
            GaussKrugerProjection gkp = new GaussKrugerProjection();
            CoordinateConversion ggcs = new CoordinateConversion();
			string utm = ggcs.latLon2UTM(GetLatLong(lat, false), GetLatLong(lon, true));
            string[] labels = utm.Split(' ');
            X = Math.Round(Convert.ToDouble(labels[2]), 1);
            Y = Math.Round(Convert.ToDouble(labels[3]), 1);
        }

        /// <summary>
        /// Expects degrees, '?', whole minutes, '.', minute-fraction digits, '"', then the
        /// hemisphere letter. For "31?15.5\"S": 31 + 15/60 + 0.5/60 = 31.258333, negated by "S". A
        /// missing marker makes IndexOf return -1 and Substring throw.
        /// </summary>
        public static double GetLatLong(string LatorLong, bool isLong)
        {
			double temp = Convert.ToDouble(LatorLong.Substring(0, LatorLong.IndexOf("?")));
            LatorLong = LatorLong.Substring(LatorLong.IndexOf("?") + 1);
            temp += Convert.ToDouble(LatorLong.Substring(0, LatorLong.IndexOf(".")), enUSCultureInfo) / 60;
            LatorLong = LatorLong.Substring(LatorLong.IndexOf(".") + 1);
            string str = LatorLong.Substring(0, LatorLong.IndexOf("\""));

            // Prefixing "0." turns the digits into a fraction of a minute, so "25" becomes 0.25.
            temp += Convert.ToDouble(str.Insert(0, "0."),enUSCultureInfo) / 60;
            LatorLong = LatorLong.Substring(LatorLong.IndexOf("\"") + 1);
            if (isLong && LatorLong == "W")
            {
                temp = -temp;
            }
            if (!isLong && LatorLong == "S")
            {
                temp = -temp;
            }
            return temp;
        }

        /// <summary>
        /// Each call passes two points differing in one coordinate only: latitude for deltaX,
        /// longitude for deltaY.
        /// </summary>
        public void CalculateDistance(double orgLat, double orgLon)
        {
            deltaX = Distance.GetDistance(Latitude, Longitude, orgLat, Longitude);
            deltaY = Distance.GetDistance(Latitude, Longitude, Latitude, orgLon);
        }

		/// <summary>
		/// When hemispheres differ, returns true exactly when this NS is not 'N'. Otherwise 'N'
		/// inverts the comparison: both 'N' with -30 against -40 gives false.
		/// </summary>
		public bool CompareLat(LATLONGAndRealLength value)
		{
			if (this.NS != value.NS)
			{
				if (NS == 'N')
				{
                    return false;
                }
				else
				{
                    return true;
                }
			}

			if (this.Latitude >= value.Latitude)
			{
				if (NS=='N')
				{
                    return false;
                }
				else
				{
                    return true;
                }
			}
			else
			{
				if (NS == 'N')
				{
                    return true;
				}
				else if (NS == 'S')
				{
                    return false;
                }
			}

			return false;
		}

		/// <summary>
		/// Same scheme as CompareLat, with 'W' in the role of 'N' and 'E' in that of 'S'.
		/// </summary>
		public bool CompareLon(LATLONGAndRealLength value)
		{
			if (this.EW != value.EW)
			{
				if (EW == 'W')
				{
                    return false;
                }
				else
				{
                    return true;
				}
			}

			if (this.Longitude >= value.Longitude)
			{
				if (EW == 'W')
				{
                    return false;
                }
                else
				{
                    return true;
                }
			}
			else
			{
				if (EW == 'W')
				{
                    return true;
                }
				else if (EW == 'E')
				{
                    return false;
                }
			}

			return false;
		}

        /// <summary>
        /// The cast truncates after scaling, so 12.3456789 gives 1234567 and then "12.34567". Short
        /// results are zero-filled to five digits first: 0.0625 gives "6250", "06250", ".06250",
        /// then "0000.06250" for latitude.
        /// </summary>
        public static string SaveConvertToString(double value, bool lat)
        {
            long lo = (long)(value * 100000);

            string str = lo.ToString();
            int needAdd = 0, off = 0;

			// 保证数据的长度为5
            if (str.Length < 5)
            {
                needAdd = 5 - str.Length;
                for (off = 0; off < needAdd; off++)
                {
                    str = "0" + str;
                }
            }

			// 将.移动到正确的位置
			str = str.Insert(str.Length - 5, ".");

			int pos = str.IndexOf('.');
            string s1 = str.Substring(0, pos);
			
			// The whole part gets leading zeros to 4 digits (ddmm) for latitude and 5 (dddmm) for
			// longitude, so 512.5 becomes "0512.50000" or "00512.50000".
			if (s1.Length < 5)
            {
				if (lat)
				{
					str = str.PadLeft(10, '0');
				}
				else
				{
					str = str.PadLeft(11, '0');
				}
            }

            return str;
        }
	}
}
