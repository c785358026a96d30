/*
 * Computes the great-circle distance between two latitude/longitude points with the haversine
 * formula on a sphere of mean Earth radius.
 */
using System;

namespace TelroVik.Utility.Arithmetic
{
    public static class Distance
    {
        private const double EarthRadius = 6371008.8;

        /// <summary>
        /// Great-circle (haversine) distance in metres between two points given in degrees.
        /// </summary>
        public static double GetDistance(double lat1, double lon1, double lat2, double lon2)
        {
            double dLat = (lat2 - lat1) * Math.PI / 180;
            double dLon = (lon2 - lon1) * Math.PI / 180;
            double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                + Math.Cos(lat1 * Math.PI / 180) * Math.Cos(lat2 * Math.PI / 180) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);

            // Min stops rounding from passing Asin a value above 1; one degree of latitude comes
            // to about 111195 m.
            return 2 * EarthRadius * Math.Asin(Math.Min(1, Math.Sqrt(h)));
        }
    }
}
