using System.Windows.Forms;

namespace RalnoVan.Report
{
    /// <summary>
    /// Represents the final options that will be used to create a report once the user has okayed them.
    /// </summary>
    public sealed class ReportOutputArgs
    {
        #region Public Methods

        /// <summary>
        /// A null or empty title falls back to "Ralnovan Report"; every other argument is stored as
        /// given, with no null or empty check.
        /// </summary>
        public ReportOutputArgs(string t, string loc, string saveas, string logo, string siteinfo, string preparedBy, string preparedFor, TableLayoutControlCollection blocks)
        {
            Title = string.IsNullOrEmpty(t) ? "Ralnovan Report" : t;
            SaveLocation = loc;
            SaveAsName = saveas;
            LogoPath = logo;
            SiteInfo = siteinfo;
            PreparedBy = preparedBy;
            PreparedFor = preparedFor;
            // The date is captured once, here, as a long-date string in the current culture. It
            // records when these options were created, not when the report file is later written.
            PreparedDate = System.DateTime.Now.ToLongDateString();
            // Blocks keeps the passed collection reference, so later changes to that collection
            // show up here.
            Blocks = blocks;
        }

        /// <summary>
        /// Gets the title we will use for this report.
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// Gets the location on disk where we will save this report.
        /// </summary>
        public string SaveLocation { get; private set; }

        /// <summary>
        /// Gets the name of the saved report file.
        /// </summary>
        public string SaveAsName { get; private set; }

        /// <summary>
        /// Gets the path to the file containing the logo to show up in the report.
        /// </summary>
        public string LogoPath { get; private set; }

        /// <summary>
        /// Gets the information about the Wireless site under investigation.
        /// </summary>
        public string SiteInfo { get; private set; }

        /// <summary>
        /// Gets who Prepared the report.
        /// </summary>
        public string PreparedBy { get; private set; }

        /// <summary>
        /// Gets for who the report was prepared.
        /// </summary>
        public string PreparedFor { get; private set; }

        /// <summary>
        /// Gets the date that the report was prepared.
        /// </summary>
        public string PreparedDate { get; private set; }

        /// <summary>
        /// Gets the blocks that are a part of the report.
        /// </summary>
        public TableLayoutControlCollection Blocks { get; private set; }

        #endregion Public Methods
    }
}
