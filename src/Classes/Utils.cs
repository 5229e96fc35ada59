/*
 * Formats a byte count for display using binary (1024-based) units.
 */
namespace FileRecovery.Classes
{
    public static class Utils
    {
        /// <summary>
        /// A size for people, e.g. 1536 gives "1.5 KB".
        /// </summary>
        public static string SizeToStr(long size)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB" };
            double value = size;
            int unit = 0;
            // Divides by 1024 until the value is below 1024 or the unit is TB, the last one. For
            // example, 2^50 bytes stops at "1024 TB".
            while (value >= 1024 && unit < units.Length - 1)
            {
                value /= 1024;
                unit++;
            }
            // The format "0.##" keeps up to two decimals and drops trailing zeros, so 1024 gives
            // "1 KB". The decimal separator follows the current culture.
            return string.Format("{0:0.##} {1}", value, units[unit]);
        }
    }
}
