namespace RalnoVan.View
{
    /// <summary>
    /// Holds the scheme the views draw with on screen.
    /// </summary>
    public sealed class ColorSchemes
    {
        private static readonly ColorSchemes _instance = new ColorSchemes();

        private ColorSchemes()
        {
            MyDisplayScheme = new ColorScheme();
        }

        public static ColorSchemes Instance
        {
            get { return _instance; }
        }

        public ColorScheme MyDisplayScheme { get; private set; }
    }
}
