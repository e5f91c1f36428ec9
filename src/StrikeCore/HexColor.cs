/*
 * Turns six hex digits into red, green and blue channels, each from 0 to 1.
 */
using System.Globalization;

namespace StrikeCore
{
    public struct HexColor
    {
        public double Red;

        public double Green;

        public double Blue;

        public static HexColor FromHexString(string hex)
        {
            // Leading '#' characters are stripped and digits past six are ignored: "#FF8000" gives
            // Red 1, Green about 0.502 and Blue 0.
            hex = hex.TrimStart('#');
            int rgb = int.Parse(hex.Substring(0, 6), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return new HexColor
            {
                Red = ((rgb >> 16) & 0xFF) / 255.0,
                Green = ((rgb >> 8) & 0xFF) / 255.0,
                Blue = (rgb & 0xFF) / 255.0
            };
        }

        /// <summary>
        /// Only normalizes a hex string to six upper-case digits, with a '#' if asked, and does not
        /// read the struct's channels; fewer than six digits throws.
        /// </summary>
        public static string ToHexString(string hex, bool withHash)
        {
            string digits = hex.TrimStart('#').Substring(0, 6).ToUpperInvariant();
            return withHash ? "#" + digits : digits;
        }
    }
}
