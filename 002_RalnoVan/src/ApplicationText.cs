namespace RalnoVan
{
    /// <summary>
    /// Texts of the outline view's tool strip and tab.
    /// </summary>
    public static class ApplicationText
    {
        public const string LowDensityIgnoreText = "Low density ignore threshold ";
        public const string NoiseFloorGapText = "Noise floor gap ";
        public const string EmptyMaxValuesString = "-- dBm";
        public const string EmptyMinValuesString = "-- dBm";
        public const string OutlineTitle = "Outline";
    }
}
