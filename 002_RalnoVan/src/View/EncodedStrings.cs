namespace RalnoVan.View
{
    /// <summary>
    /// The designer's string table is kept hidden: Get decodes nothing and gives back the id's
    /// decimal digits, which serve as names and keys.
    /// </summary>
    internal static class EncodedStrings
    {
        public static string Get(int id)
        {
            return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
