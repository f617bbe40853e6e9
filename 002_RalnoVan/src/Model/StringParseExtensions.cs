using System.Globalization;

namespace RalnoVan.Model
{
    /// <summary>
    /// Number parsing for the classifier profiles, which are written with '.' as the decimal
    /// separator whatever the machine's culture.
    /// </summary>
    public static class StringParseExtensions
    {
        public static float FloatParse(this string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        public static int IntParse(this string s)
        {
            return int.Parse(s, CultureInfo.InvariantCulture);
        }
    }
}
