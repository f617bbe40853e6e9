using System;
using System.Drawing;
using System.Windows.Forms;
using RalnoVan.Controller;
using RalnoVan.Report;

namespace RalnoVan.View
{
    /// <summary>
    /// Base of the panels the ViewCollection holds. The defaults describe a panel with no menu
    /// items and nothing to report; the panels override what they offer.
    /// </summary>
    public class ChanalyzerBaseView : UserControl, IReportable
    {
        private string _reportText;

        public virtual ToolStripItem[] MyMenuItems
        {
            get { return new ToolStripItem[0]; }
        }

        public virtual bool AddToCollection
        {
            get { return true; }
        }

        public virtual string DisplayedName
        {
            get { return Name; }
        }

        public virtual void SwitchXAxisStyle(XAxisStylesEnum style)
        {
        }

        public virtual bool IsReportable()
        {
            return false;
        }

        public virtual ReportType ReportType()
        {
            return View.ReportType.Text;
        }

        public virtual Image GetReportImage(bool xAxisVisible, ColorScheme printScheme, int w, int h)
        {
            return null;
        }

        public virtual string[][] GetReportHtmlTable()
        {
            return null;
        }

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

        public virtual DateTime ReportHeadTime
        {
            get { return DataPlayer.Instance.MyDataWindow.MyHeadTime; }
        }

        public virtual DateTime ReportTailTime
        {
            get { return DataPlayer.Instance.MyDataWindow.MyTailTime; }
        }

        public virtual string ReportTimeStamp
        {
            get { return ReportHeadTime.ToString("G") + "-" + ReportTailTime.ToString("G"); }
        }
    }
}
