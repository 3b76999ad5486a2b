using System;

namespace QuasaLio.BusinessLayer.Helpers
{
    /// <summary>
    /// Common Extension for String
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Convert String with : to show as UILabel
        /// </summary>
        /// <param name="input">input string</param>
        /// <returns>UI Label Compatible String</returns>
        public static string StringToUILabel(this string input)
        {
            return $"{input}:";
        }
    }
}
