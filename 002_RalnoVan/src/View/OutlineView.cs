namespace RalnoVan.View
{
    /// <summary>
    /// Outline chart: the dominant amplitude band per frequency that the controller's
    /// DensityOutlineCreator finds, with the classified transmitters over it.
    /// </summary>
    public class OutlineView : DensityView
    {
        public OutlineView()
        {
            DisplayOutline = true;
            DisplayTransmitters = true;
        }

        public override string DisplayedName
        {
            get { return ApplicationText.OutlineTitle; }
        }

        public void UpdateOutline()
        {
            Invalidate();
        }
    }
}
