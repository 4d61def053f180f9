using System.Runtime.InteropServices;

namespace QuaroLix.Util
{
    /// <summary>
    /// Reads the user's Windows region setting.
    /// </summary>
    public static class RegionHelper
    {
        /// <summary>
        /// Geographical location class of a nation (SYSGEOCLASS GEOCLASS_NATION).
        /// </summary>
        private const int GEOCLASS_NATION = 16;

        [DllImport("kernel32.dll")]
        private static extern int GetUserGeoID(int geoClass);

        /// <summary>
        /// The user's geographical id, for example 122 for Japan.
        /// </summary>
        public static int GetUserGeoId()
        {
            return GetUserGeoID(GEOCLASS_NATION);
        }
    }
}
