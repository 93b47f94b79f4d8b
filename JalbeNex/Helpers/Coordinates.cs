/*
 * Holds fixed latitude and longitude pairs, in decimal degrees, for nine named Greek places as
 * compile-time constants with no methods or state.
 */
using Xamarin.Forms.Maps;

namespace JalbeNex.Helpers
{
    /// <summary>
    /// Greek regions center coordinates
    /// </summary>
    public static class Coordinates
    {
        /// <summary>
        /// Latitude and longitude in decimal degrees, one pair per region, meant to be used
        /// together as a map position.
        /// </summary>
        public const double MacedoniaCenterLatitude = 40.643987;
        /// <summary>
        /// All longitudes here are east of Greenwich and so positive, spanning about 20.16 to
        /// 25.12, while latitudes span about 36.97 to 41.20.
        /// </summary>
        public const double MacedoniaCenterLongitude = 22.661303;

        public const double ThraceCenterLatitude = 41.1968775;
        public const double ThraceCenterLongitude = 25.1175831;

        public const double HpeirosCenterLatitude = 39.6976686;
        public const double HpeirosCenterLongitude = 21.5571781;

        public const double IonioCenterLatitude = 38.3074044;
        public const double IonioCenterLongitude = 20.1641816;

        public const double CentralGreeceCenterLatitude = 38.6694284;
        public const double CentralGreeceCenterLongitude = 22.1301528;

        public const double PeloponeseCenterLatitude = 37.0945545;
        public const double PeloponeseCenterLongitude = 22.6991752;

        /// <summary>
        /// The Athens pair has only four decimals, roughly ten metres of precision, coarser than
        /// the other pairs.
        /// </summary>
        public const double AthensCenterLatitude = 37.9837;
        public const double AthensCenterLongitude = 23.7293;

        public const double BAigaioCenterLatitude = 39.0666808;
        public const double BAigaioCenterLongitude = 23.9694479;

        /// <summary>
        /// Being const, these values are copied into calling assemblies at compile time, so
        /// changing one requires rebuilding those callers.
        /// </summary>
        public const double NAigaioCenterLatitude = 36.9686601;
        public const double NAigaioCenterLongitude = 24.7257804;
    }
}
