/*
 * Shared base for NMEA sentence formatters, holding the sentence text, its fields and the received
 * checksum. SplitLastField checks incoming data: it peels the checksum off the last field and runs
 * ValidSentence against the stored Sentence, so Sentence and the fields must be set first. Encode
 * builds outgoing data by joining the fields and appending a freshly computed checksum. The number
 * and coordinate helpers return negative markers on bad input, while the time and date helpers
 * throw.
 */
using System;
using System.Globalization;

namespace TelroVik.Utility.Parser.NMEA
{
	public abstract class NMEAFormatterBase : BaseFormatter
	{
		public bool Valid
		{
			get
			{
				return this._validSentence;
			}
			set
			{
				this._validSentence = value;
			}
		}

		/// <summary>
		/// Returns the live array, not a copy, so changes made through it reach Encode and the
		/// derived getters.
		/// </summary>
		public string[] Fields()
		{
			return this._fields;
		}

		public void SetFields(string[] value)
		{
			this._fields = value;
		}

		/// <summary>
		/// The new size must be at least the current length, or the first Array.Copy throws.
		/// Existing entries keep their slots, new slots are null, and slot 0 is overwritten with
		/// the header.
		/// </summary>
		public virtual void ResizeFields(ushort size, string header)
		{
			string[] copy = new string[(int)size];
			Array.Copy(this._fields, copy, this._fields.Length);
			this._fields = new string[(int)size];
			Array.Copy(copy, this._fields, copy.Length);
			this._fields[0] = header;
		}

		/// <summary>
		/// Unlike ResizeFields, this can also shrink: entries past size are dropped, and any extra
		/// slots are null.
		/// </summary>
		public string[] ResizeArray(ushort size, string[] src)
		{
			string[] resized = new string[(int)size];
			Array.Copy(src, resized, Math.Min(src.Length, (int)size));
			return resized;
		}

		public string Sentence
		{
			get
			{
				return this._sentence;
			}
			set
			{
				this._sentence = value;
			}
		}

		public string CheckSum
		{
			get
			{
				return this._checkSum;
			}
			set
			{
				this._checkSum = value;
			}
		}

		protected float ConvertToSingle(int field)
		{
			// An index past the end gives the same -0.01 as a parse failure, which derived getters
			// treat as not yet parsed.
			if (field >= this.Fields().Length)
			{
				return -0.01f;
			}
			return NMEAFormatterBase.ConvertToSingle(this.Fields()[field]);
		}

		/// <summary>
		/// Parses by removing the dot and dividing by a power of ten. For example, "12.34" gives
		/// 1234 / 100 = 12.34. A value with no dot is read as a whole number, so "545" gives 545.
		/// Every parse failure yields -0.01.
		/// </summary>
		public static float ConvertToSingle(string value)
		{
			double result = -0.01f;
			if (value == null || value.Length <= 0)
			{
				return (float)result;
			}
			try
			{
				// A missing dot is added at the end, which leaves zero digits after it and a
				// divisor of 1. A second dot, as in "1.2.3", leaves "12.3" for Convert.ToInt64,
				// which throws, so the result is -0.01.
				if (value.IndexOf('.') < 0)
				{
					value += ".";
				}
				int dotIndex = value.IndexOf('.');
				string digits = value.Remove(dotIndex, 1);
				long mantissa = Convert.ToInt64(digits);
				// Counts the digits after the dot. For "12.345" this gives 6 - 1 - 2 = 3 decimals,
				// so the result is 12345 / 1000 = 12.345.
				int decimals = value.Length - 1 - dotIndex;
				double divisor = 1.0;
				for (int i = 0; i < decimals; i++)
				{
					divisor *= 10.0;
				}
				result = (double)mantissa / divisor;
			}
			catch (OverflowException)
			{
			}
			catch (FormatException)
			{
			}
			catch (ArgumentNullException)
			{
			}
			catch (Exception)
			{
			}
			return (float)result;
		}

		public static double ConvertToDouble(string value)
		{
			// Same algorithm as ConvertToSingle, kept in double precision. The failure value comes
			// from the float literal -0.01f, so it is that float widened to double, not exactly
			// -0.01.
			double result = -0.01f;
			if (value == null || value.Length <= 0)
			{
				return result;
			}
			try
			{
				if (value.IndexOf('.') < 0)
				{
					value += ".";
				}
				int dotIndex = value.IndexOf('.');
				string digits = value.Remove(dotIndex, 1);
				long mantissa = Convert.ToInt64(digits);
				int decimals = value.Length - 1 - dotIndex;
				double divisor = 1.0;
				for (int i = 0; i < decimals; i++)
				{
					divisor *= 10.0;
				}
				result = (double)mantissa / divisor;
			}
			catch (OverflowException)
			{
			}
			catch (FormatException)
			{
			}
			catch (ArgumentNullException)
			{
			}
			catch (Exception)
			{
			}
			return result;
		}

		protected int ConvertToInt32(int field)
		{
			if (field >= this.Fields().Length)
			{
				return -1;
			}
			return NMEAFormatterBase.ConvertToInt32(this.Fields()[field]);
		}

		public static int ConvertToInt32(string value)
		{
			// Returns -1 for empty, non-numeric or out-of-range text, so a real "-1" can't be told
			// apart from a failure. Text with a decimal point, such as "1.5", also fails.
			int result = -1;
			if (value == null || value.Length <= 0)
			{
				return result;
			}
			try
			{
				result = Convert.ToInt32(value);
			}
			catch (OverflowException)
			{
			}
			catch (FormatException)
			{
			}
			catch (ArgumentNullException)
			{
			}
			return result;
		}

		public static long ConvertToInt64(string value)
		{
			long result = -1L;
			if (value == null || value.Length <= 0)
			{
				return result;
			}
			try
			{
				result = Convert.ToInt64(value);
			}
			catch (OverflowException)
			{
			}
			catch (FormatException)
			{
			}
			catch (ArgumentNullException)
			{
			}
			return result;
		}

		protected static PSModeIndicatorType CharToPSModeIndicatorType(char ch)
		{
			// Any letter other than A, D, E, M and S, lowercase letters included, maps to N.
			PSModeIndicatorType result = PSModeIndicatorType.N;
			if (ch == 'A')
			{
				result = PSModeIndicatorType.A;
			}
			else if (ch == 'D')
			{
				result = PSModeIndicatorType.D;
			}
			else if (ch == 'E')
			{
				result = PSModeIndicatorType.E;
			}
			else if (ch == 'M')
			{
				result = PSModeIndicatorType.M;
			}
			else if (ch == 'S')
			{
				result = PSModeIndicatorType.S;
			}
			else if (ch == 'N')
			{
				result = PSModeIndicatorType.N;
			}
			return result;
		}

		public virtual void SplitLastField()
		{
			// For a last field such as "08*5C", the slot keeps "08" and "5C" becomes the checksum.
			// With no '*', the slot is unchanged and any checksum set earlier stays.
			string lastField = this._fields[this._fields.Length - 1];
			string[] parts = lastField.Split(new char[] { '*' });
			this._fields[this._fields.Length - 1] = parts[0];
			if (parts.Length > 1)
			{
				this._checkSum = parts[1];
			}
			this.ValidSentence();
		}

		protected void ValidSentence()
		{
			if (this._checkSum == null || this._checkSum.Length <= 0)
			{
				this.Valid = false;
				return;
			}
			// The checksum is computed over the stored Sentence, not over the fields. It is
			// compared with the received hex text after anything from a carriage return onward is
			// cut off. If Sentence is null or the hex does not parse, the exception is swallowed
			// and Valid keeps its previous value.
			try
			{
				byte checkSum = NMEAFormatterBase.GenerateCheckSum(this._sentence);
				int crIndex = this._checkSum.IndexOf('\r');
				if (crIndex >= 0)
				{
					this._checkSum = this._checkSum.Substring(0, crIndex);
				}
				int received = Convert.ToInt32(this._checkSum, 16);
				if (received == (int)checkSum)
				{
					this.Valid = true;
				}
				else
				{
					this.Valid = false;
				}
			}
			catch (OverflowException)
			{
			}
			catch (FormatException)
			{
			}
			catch (ArgumentNullException)
			{
			}
		}

		/// <summary>
		/// XORs every character except '$' and '!', wherever they appear, and stops at the first
		/// '*'. For "$GP*": 'G' (0x47) XOR 'P' (0x50) = 0x17. A character above 255 makes
		/// Convert.ToByte throw OverflowException.
		/// </summary>
		public static byte GenerateCheckSum(string nmea)
		{
			if (nmea == null)
			{
				throw new ArgumentNullException();
			}
			byte checkSum = 0;
			foreach (char c in nmea.ToCharArray())
			{
				if (c != '$' && c != '!')
				{
					if (c == '*')
					{
						break;
					}
					byte code = Convert.ToByte(c);
					checkSum ^= code;
				}
			}
			return checkSum;
		}

		public static DateTime FormatUTCTime(string utcTime)
		{
			// Reads hhmmss from the first six characters onto a fixed date of 2000-01-01, so
			// "123519.00" becomes 12:35:19 and the fraction is ignored. Short input, non-digits or
			// out-of-range values all end in ArgumentNullException.
			if (utcTime == null || utcTime.Length < 6)
			{
				throw new ArgumentNullException();
			}
			try
			{
				int hour = Convert.ToInt32(utcTime.Substring(0, 2));
				int minute = Convert.ToInt32(utcTime.Substring(2, 2));
				int second = Convert.ToInt32(utcTime.Substring(4, 2));
				return new DateTime(2000, 1, 1, hour, minute, second);
			}
			catch (Exception)
			{
			}
			throw new ArgumentNullException();
		}

		/// <summary>
		/// Reads ddmmyy. The two-digit year is taken as 20yy, so "010120" becomes 2020-01-01.
		/// </summary>
		public static DateTime FormatDate(string date)
		{
			if (date == null)
			{
				throw new ArgumentNullException();
			}
			try
			{
				// On short input, Substring throws ArgumentOutOfRangeException, and an impossible
				// date makes the DateTime constructor throw the same; neither is caught here.
				// Non-numeric text ends in a plain Exception.
				int day = Convert.ToInt32(date.Substring(0, 2));
				int month = Convert.ToInt32(date.Substring(2, 2));
				int year = 2000 + Convert.ToInt32(date.Substring(4, 2));
				return new DateTime(year, month, day);
			}
			catch (OverflowException)
			{
			}
			catch (FormatException)
			{
			}
			throw new Exception();
		}

		public static int SplitLatitudeAndTime(string latitude, ref float time)
		{
			time = 0f;
			if (latitude == null)
			{
				throw new ArgumentNullException();
			}
			int result = -1;
			try
			{
				// Splits ddmm.mmm: "4807.038" returns 48 degrees and sets time to 7.038 minutes.
				// If the degrees parse but the minutes do not, the degrees are still returned,
				// with time left at 0. Input shorter than two characters throws from Substring.
				result = Convert.ToInt32(latitude.Substring(0, 2));
				time = Convert.ToSingle(latitude.Substring(2, latitude.Length - 2), CultureInfo.InvariantCulture);
			}
			catch (OverflowException)
			{
			}
			catch (FormatException)
			{
			}
			return result;
		}

		public static int SplitLongitude(string longitude, ref float time)
		{
			time = 0f;
			if (longitude == null)
			{
				throw new ArgumentNullException();
			}
			int result = -1;
			try
			{
				// Same split with three degree digits: "01131.000" returns 11 and sets time to
				// 31.0.
				result = Convert.ToInt32(longitude.Substring(0, 3));
				time = Convert.ToSingle(longitude.Substring(3, longitude.Length - 3), CultureInfo.InvariantCulture);
			}
			catch (OverflowException)
			{
			}
			catch (FormatException)
			{
			}
			catch (ArgumentNullException)
			{
			}
			return result;
		}

		/// <summary>
		/// Joins the fields with commas, then appends "*", the checksum as two lowercase hex digits,
		/// and CRLF. A checksum of 10 is written as "0a".
		/// </summary>
		public override void Encode()
		{
			// Null fields become empty text between the commas. GenerateCheckSum skips the
			// header's leading '$', so the checksum covers everything after it.
			this._sentence = this._fields[0];
			for (int i = 1; i < this._fields.Length; i++)
			{
				this._sentence += ",";
				this._sentence += this._fields[i];
			}
			byte checkSum = NMEAFormatterBase.GenerateCheckSum(this._sentence);
			this._sentence += "*";
			this._sentence += checkSum.ToString("x2");
			this._sentence += "\r\n";
		}

		/// <summary>
		/// Does nothing at this level: the fields, the checksum and Valid stay as they were set.
		/// </summary>
		public override void Decode()
		{
		}

		protected bool _validSentence;

		protected string _sentence;

		protected string _checkSum;

		protected string[] _fields = new string[0];
	}
}
