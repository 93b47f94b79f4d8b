using System;

namespace JalbeNex.Helpers
{
    public static class HelperFunctions
    {
        /// <summary>
        /// Great-circle distance between two points in decimal degrees: in kilometres for unit 'K',
        /// nautical miles for 'N', statute miles otherwise.
        /// </summary>
        public static double GetDistance(double lon1, double lat1, double lon2, double lat2, char unit)
        {
            double theta = lon1 - lon2;
            double dist = Math.Sin(ToRadians(lat1)) * Math.Sin(ToRadians(lat2)) + Math.Cos(ToRadians(lat1)) * Math.Cos(ToRadians(lat2)) * Math.Cos(ToRadians(theta));
            // Rounding can push the cosine just past 1 for equal points.
            dist = Math.Acos(Math.Min(1, Math.Max(-1, dist)));
            dist = dist / Math.PI * 180 * 60 * 1.1515;

            if (unit == 'K')
            {
                dist = dist * 1.609344;
            }
            else if (unit == 'N')
            {
                dist = dist * 0.8684;
            }

            return dist;
        }

        static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180;
        }

        /// <summary>
        /// Milliseconds since 1970 (UTC), the unit of the stored content timestamps.
        /// </summary>
        public static long UnixTimeNow()
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }
    }
}
