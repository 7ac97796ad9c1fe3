/*
 * Parses decimal text with fixed en-US rules, so '.' is the decimal point on any machine culture;
 * null, empty or whitespace text yields 0.
 */
using System;
using System.Globalization;

namespace Melrirel.Net.Support
{
    internal class FloatConverter
    {
        private static CultureInfo convertCulture = new CultureInfo("en-US");

        public static double ToDouble(string str)
        {
            return (string.IsNullOrWhiteSpace(str) ? 0 : Convert.ToDouble(str, convertCulture));
        }

        public static float ToSingle(string str)
        {
            return (string.IsNullOrWhiteSpace(str) ? 0 : Convert.ToSingle(str, convertCulture));
        }
    }
}
