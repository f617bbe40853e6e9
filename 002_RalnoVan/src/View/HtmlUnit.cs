using System;
using System.Windows.Forms;
using RalnoVan.HTML;

namespace RalnoVan.View
{
    /// <summary>
    /// News or showcase panel: shows a local HTML file in an HtmlControl and passes clicks on
    /// recording links on to the window. The addresses are not needed here: the ViewCollection
    /// downloads the news file itself.
    /// </summary>
    public sealed class HtmlUnit : ChanalyzerBaseView
    {
        private readonly HtmlControl _myHtmlControl = new HtmlControl();
        private readonly ReportType _myReportType;

        public HtmlUnit(string localFileName, string url, ReportType reportType, string url2)
        {
            _myReportType = reportType;
            _myHtmlControl.Dock = DockStyle.Fill;
            _myHtmlControl.LocalFileName = localFileName;
            _myHtmlControl.RecordingLinkClicked += (sender, e) => RecordingLinkClicked?.Invoke(this, e);
            Controls.Add(_myHtmlControl);
            // The control opens LocalFileName once its first document has completed.
            _myHtmlControl.Navigate("about:blank");
        }

        public event EventHandler<RecordingLinkEventArgs> RecordingLinkClicked;

        public string LocalFileName
        {
            get { return _myHtmlControl.LocalFileName; }
        }

        public override string DisplayedName
        {
            get { return _myReportType.ToString(); }
        }

        public override ReportType ReportType()
        {
            return _myReportType;
        }

        /// <summary>
        /// Shows the file, or shows it again after it was downloaded anew.
        /// </summary>
        public void RefreshHTML(string file)
        {
            _myHtmlControl.LocalFileName = file;
        }
    }
}
