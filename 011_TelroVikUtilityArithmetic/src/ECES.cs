using System;

namespace TelroVik.Utility.Arithmetic
{
    /// <summary>
    /// Earth-centred, earth-fixed coordinates on the WGS-84 ellipsoid.
    /// </summary>
    public static class ECES
    {
        #region WGS-84
        internal const double SemiMajorAxis = 6378137.0;
        internal const double Flattening = 1 / 298.257223563;
        internal const double EccentricitySquared = Flattening * (2 - Flattening);
        #endregion

        /// <summary>
        /// Latitude and longitude in degrees, altitude in metres, to X, Y, Z in metres.
        /// </summary>
        public static void LL2XYZ(double latitude, double longitude, double altitude, ref double X, ref double Y, ref double Z)
        {
            double lat = latitude * Math.PI / 180;
            double lon = longitude * Math.PI / 180;
            double sinLat = Math.Sin(lat);
            double n = SemiMajorAxis / Math.Sqrt(1 - EccentricitySquared * sinLat * sinLat);

            X = (n + altitude) * Math.Cos(lat) * Math.Cos(lon);
            Y = (n + altitude) * Math.Cos(lat) * Math.Sin(lon);
            Z = (n * (1 - EccentricitySquared) + altitude) * sinLat;
        }
    }
}
