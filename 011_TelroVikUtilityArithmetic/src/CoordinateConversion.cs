/*
 * Turns a WGS-84 latitude and longitude into a UTM grid string. It picks the 6° zone and the 8°
 * band letter, then evaluates series expansions of the transverse Mercator projection with the
 * ellipsoid constants from ECES. The result is scaled by K0 and shifted by the false easting, plus
 * the false northing in the south.
 */
using System;

namespace TelroVik.Utility.Arithmetic
{
    /// <summary>
    /// Latitude/longitude (WGS-84) to Universal Transverse Mercator.
    /// </summary>
    public class CoordinateConversion
    {
        private const double K0 = 0.9996;
        private const string ZoneLetters = "CDEFGHJKLMNPQRSTUVWXX";

        /// <summary>
        /// Signed decimal degrees (S and W negative) to "zoneNumber zoneLetter easting northing",
        /// easting and northing in metres, unrounded, in the current culture's number format.
        /// </summary>
        public string latLon2UTM(double latitude, double longitude)
        {
            // Zones are 6° wide starting at 180° W. Longitude 116.4 gives 296.4 / 6, which floors
            // to 49, so zone 50; longitude 180 wraps through % 60 to zone 1.
            int zone = (int)Math.Floor((longitude + 180) / 6) % 60 + 1;
            if (latitude >= 56 && latitude < 64 && longitude >= 3 && longitude < 12)
            {
                zone = 32;
            }
            // Bands are 8° tall from 80° S. The index is clamped to 0..20, so latitude 84 (index
            // 20) and anything beyond the table map to X, and anything below maps to C.
            char letter = ZoneLetters[Math.Max(0, Math.Min(20, (int)Math.Floor((latitude + 80) / 8)))];

            double e2 = ECES.EccentricitySquared;
            double e4 = e2 * e2;
            double e6 = e4 * e2;
            double ep2 = e2 / (1 - e2);
            double lat = latitude * Math.PI / 180;
            // This is the zone's central meridian; for example, zone 50 gives 49 * 6 - 180 + 3 =
            // 117°.
            double lon0 = ((zone - 1) * 6 - 180 + 3) * Math.PI / 180;

            double n = ECES.SemiMajorAxis / Math.Sqrt(1 - e2 * Math.Sin(lat) * Math.Sin(lat));
            double t = Math.Tan(lat) * Math.Tan(lat);
            double c = ep2 * Math.Cos(lat) * Math.Cos(lat);
            double a = Math.Cos(lat) * (longitude * Math.PI / 180 - lon0);
            double m = ECES.SemiMajorAxis * ((1 - e2 / 4 - 3 * e4 / 64 - 5 * e6 / 256) * lat
                - (3 * e2 / 8 + 3 * e4 / 32 + 45 * e6 / 1024) * Math.Sin(2 * lat)
                + (15 * e4 / 256 + 45 * e6 / 1024) * Math.Sin(4 * lat)
                - (35 * e6 / 3072) * Math.Sin(6 * lat));

            double easting = K0 * n * (a + (1 - t + c) * Math.Pow(a, 3) / 6
                + (5 - 18 * t + t * t + 72 * c - 58 * ep2) * Math.Pow(a, 5) / 120) + 500000;
            double northing = K0 * (m + n * Math.Tan(lat) * (a * a / 2
                + (5 - t + 9 * c + 4 * c * c) * Math.Pow(a, 4) / 24
                + (61 - 58 * t + t * t + 600 * c - 330 * ep2) * Math.Pow(a, 6) / 720));
            if (latitude < 0)
            {
                northing += 10000000;
            }

            return zone + " " + letter + " " + easting + " " + northing;
        }
    }
}
