using System;

namespace MobileTicket.Forms.Util
{
    public static class StringExtension
    {
        /// <summary>
        /// Converts a string with the first character in upper case
        /// </summary>
        public static string UppercaseFirst(this string s)
        {
            // Null gives an empty string, not null.
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }
            // Uses the current culture's upper-casing; the rest of the string is kept as is.
            return char.ToUpper(s[0]) + s.Substring(1);
        }
    }
}
