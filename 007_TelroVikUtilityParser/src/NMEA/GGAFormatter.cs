/*
 * Models a $GPGGA sentence as 15 string fields, with slot 0 holding the header. String properties
 * read or write slots directly. Numeric properties parse their slot on first read through the base
 * converters and cache the result in a private field. Setters write both the cache and the slot,
 * so a later base Encode picks up the new text.
 */
using System;

namespace TelroVik.Utility.Parser.NMEA
{
	public class GGAFormatter : NMEAFormatterBase
	{
		public GGAFormatter()
		{
			// Resizing from the empty base array leaves slots 1 to 14 null, and base Encode writes
			// those as empty fields.
			base.ResizeFields(15, "$GPGGA");
		}

		public string UTCOfPos
		{
			get
			{
				return this._fields[1];
			}
			set
			{
				this._fields[1] = value;
			}
		}

		/// <summary>
		/// Returns the latitude in slot 2 and puts the contents of slot 3 into NS.
		/// </summary>
		public string GetLatitude(ref string NS)
		{
			NS = this._fields[3];
			return this._fields[2];
		}

		public string Latitude
		{
			get
			{
				return this._fields[2];
			}
			set
			{
				this._fields[2] = value;
			}
		}

		public string GetLongitude(ref string EW)
		{
			EW = this._fields[5];
			return this._fields[4];
		}

		public string Longitude
		{
			get
			{
				return this._fields[4];
			}
			set
			{
				this._fields[4] = value;
			}
		}

		public string GetQualityLevelString
		{
			get
			{
				return this._fields[6];
			}
		}

		public int QualityLevel
		{
			get
			{
				// The cache counts as empty while it is negative, so a failed parse (-1) is tried
				// again on every read. SetFields does not reset the cache, so a value read before
				// a new array is swapped in stays.
				if (this._gpsQualityLevel < 0)
				{
					this._gpsQualityLevel = this.ConvertToInt32(6);
				}
				return this._gpsQualityLevel;
			}
			set
			{
				this._gpsQualityLevel = value;
				this._fields[6] = Convert.ToString(this._gpsQualityLevel);
			}
		}

		public string NumberOfSatellitesString
		{
			get
			{
				return this._fields[7];
			}
		}

		public int NumberOfSatellites
		{
			get
			{
				if (this._numOfSatellites < 0)
				{
					this._numOfSatellites = this.ConvertToInt32(7);
				}
				return this._numOfSatellites;
			}
			set
			{
				this._numOfSatellites = value;
				this._fields[7] = Convert.ToString(this._numOfSatellites);
			}
		}

		public string HorzDilutionOfPrecisionString
		{
			get
			{
				return this._fields[8];
			}
		}

		public float HorzDilutionOfPrecision
		{
			get
			{
				// Same caching rule, with -0.01 as the not-yet-parsed marker. The setter formats
				// with the invariant culture, so the text keeps the dot that ConvertToSingle looks
				// for.
				if (this._horzDilutionOfPrecision < 0f)
				{
					this._horzDilutionOfPrecision = this.ConvertToSingle(8);
				}
				return this._horzDilutionOfPrecision;
			}
			set
			{
				this._horzDilutionOfPrecision = value;
				this._fields[8] = Convert.ToString(this._horzDilutionOfPrecision, System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		public string AUnit
		{
			get
			{
				return this._fields[10];
			}
		}

		public string GeoidString
		{
			get
			{
				// Returns an empty string when the array has fewer than 10 slots, as happens after
				// SetFields installs a shorter array.
				if (this._fields.Length < 10)
				{
					return "";
				}
				return this._fields[9];
			}
		}

		public float Geoid
		{
			get
			{
				if (this._geoid < 0f)
				{
					this._geoid = this.ConvertToSingle(9);
				}
				return this._geoid;
			}
			set
			{
				this._geoid = value;
				this._fields[9] = Convert.ToString(this._geoid, System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		public string GUnit
		{
			get
			{
				// Same guard for slot 12, which needs at least 13 slots.
				if (this._fields.Length < 13)
				{
					return "";
				}
				return this._fields[12];
			}
		}

		public string GeoidalSeparationString
		{
			get
			{
				return this._fields[11];
			}
		}

		public float GeoidalSeparation
		{
			get
			{
				// A negative separation stays below zero; for example, "-12.3" parses to -12.3.
				// Such a value is never cached and is parsed again on each read.
				if (this._geoidalSeparation < 0f)
				{
					this._geoidalSeparation = this.ConvertToSingle(11);
				}
				return this._geoidalSeparation;
			}
			set
			{
				this._geoidalSeparation = value;
				this._fields[11] = Convert.ToString(this._geoidalSeparation, System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		public string AgeOfDifferentialGPSDataString
		{
			get
			{
				return this._fields[13];
			}
		}

		public float AgeOfDifferentialGPSData
		{
			get
			{
				if (this._ageOfDifferentialGPSData < 0f)
				{
					this._ageOfDifferentialGPSData = this.ConvertToSingle(13);
				}
				return this._ageOfDifferentialGPSData;
			}
			set
			{
				this._ageOfDifferentialGPSData = value;
				this._fields[13] = Convert.ToString(this._ageOfDifferentialGPSData, System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		public string DifferentialRefIDString
		{
			get
			{
				return this._fields[14];
			}
		}

		public int DifferentialRefID
		{
			get
			{
				if (this._differentialRefID < 0)
				{
					this._differentialRefID = this.ConvertToInt32(14);
				}
				return this._differentialRefID;
			}
			set
			{
				this._differentialRefID = value;
				this._fields[14] = Convert.ToString(this._differentialRefID);
			}
		}

		/// <summary>
		/// Negative starting values mark each cached number as not yet parsed.
		/// </summary>
		private int _gpsQualityLevel = -1;

		private int _numOfSatellites = -1;

		private float _horzDilutionOfPrecision = -0.01f;

		private float _geoid = -0.01f;

		private float _geoidalSeparation = -0.01f;

		private float _ageOfDifferentialGPSData = -0.01f;

		private int _differentialRefID = -1;
	}
}
