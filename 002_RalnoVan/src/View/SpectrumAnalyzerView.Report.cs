namespace RalnoVan.View
{
    /// <summary>
    /// The report texts of a chart; the other IReportable members are in SpectrumAnalyzerView.cs.
    /// </summary>
    public partial class SpectrumAnalyzerView
    {
        private string _reportText;

        /// <summary>
        /// Falls back to the default text until a text is set.
        /// </summary>
        public virtual string ReportText
        {
            get { return _reportText ?? DefaultReportText; }
            set { _reportText = value; }
        }

        public virtual string DefaultReportText
        {
            get { return string.Empty; }
        }

        public virtual string DisplayedName
        {
            get { return Name; }
        }

        public virtual string[][] GetReportHtmlTable()
        {
            return null;
        }

        public virtual bool IsReportable()
        {
            return true;
        }
    }
}
