/*
 * Converts an HTML file into a Letter-size RTF file carrying a fixed footer, using the SautinSoft
 * HtmlToRtf converter in one stateless call.
 */
using RalnoVan.Properties;
using SautinSoft;

namespace RalnoVan.Report
{
    /// <summary>
    /// Represents the class used to convert an HTML file to an RTF format.
    /// </summary>
    public static class RTFGenerator
    {
        #region Public Methods

        public static int Generate(string htmlFile, string rtfFile)
        {
            HtmlToRtf h = new HtmlToRtf();
            h.Serial = "<HTMLTORTF_SERIAL>";
            h.OutputFormat = HtmlToRtf.eOutputFormat.Rtf;
            h.Encoding = HtmlToRtf.eEncoding.AutoDetect;
            h.PageStyle.PageSize.Letter();

            // The footer must be assigned before ConvertFile runs for it to be applied.
            HtmlToRtf.CHeaderFooter footer = new HtmlToRtf.CHeaderFooter();
            footer.Text("Created with RalnoVan WiFiView ");
            h.Footer = footer;

            // The converter's integer result is returned unchanged.
            return h.ConvertFile(htmlFile, rtfFile);
        }

        #endregion Public Methods
    }
}
