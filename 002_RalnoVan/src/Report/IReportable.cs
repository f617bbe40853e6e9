/*
 * Contract for items that can be placed in a report. They expose head and tail times, editable
 * text with a default, a timestamp and a display name, an image drawn at a given width and height,
 * and an HTML table given as rows of cells.
 */
using System;
using System.Drawing;
using System.Linq;
using RalnoVan.View;

namespace RalnoVan.Report
{
  public interface IReportable
  {
    DateTime ReportHeadTime { get; }
    DateTime ReportTailTime { get; }
    string ReportText { get; set; }
    string DefaultReportText { get; }
    string ReportTimeStamp { get; }
    string DisplayedName { get; }

    Image GetReportImage(bool xAxisVisible, ColorScheme printScheme, int w, int h);
    string[][] GetReportHtmlTable();

    ReportType ReportType(); //ex. table, chart, or text from view's perspective
    bool IsReportable();
  }
}
