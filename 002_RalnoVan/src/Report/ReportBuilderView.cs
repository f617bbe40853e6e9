using Ionic.Zip;
using RalnoVan.Properties;
using RalnoVan.View;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace RalnoVan.Report
{
    /// <summary>
    /// Builds a report from the views of a ViewCollection, one block per view added, and writes it
    /// as HTML with its images, as RTF and as a zip of the XML report and its images.
    /// </summary>
    public sealed class ReportBuilderView : Form
    {
        #region Fields

        private ComboBox viewComboBox;
        private TextBox titleTextBox;
        private TextBox preparedByTextBox;
        private TextBox preparedForTextBox;
        private TextBox siteInfoTextBox;
        private TableLayoutPanel blocksPanel;

        #endregion

        #region Constructors

        public ReportBuilderView(ViewCollection viewCollection)
        {
            MyViewCollection = viewCollection;
            InitializeComponent();
            FillViewList(this, EventArgs.Empty);
            MyViewCollection.ViewCollectionChangedEvent += FillViewList;
        }

        #endregion

        #region Properties

        public ViewCollection MyViewCollection { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a block for the view: a table block for a table, an image block otherwise.
        /// </summary>
        public AbstractReportBlock AddBlock(IReportable view)
        {
            AbstractReportBlock block = view.ReportType() == ReportType.Table ? (AbstractReportBlock)new TableBlock(this, view) : new ImageBlock(this, view);
            blocksPanel.Controls.Add(block);
            HandleAutoRefresh();
            return block;
        }

        /// <summary>
        /// Shows the blocks' current titles and descriptions.
        /// </summary>
        public void HandleAutoRefresh()
        {
            foreach (AbstractReportBlock block in blocksPanel.Controls)
            {
                block.Refresh();
            }
        }

        /// <summary>
        /// Writes directory/baseName .html (with .png images beside it), .rtf and .zip, opens the
        /// preview of the HTML and returns the three paths.
        /// </summary>
        public string[] WriteReport(string directory, string baseName)
        {
            var args = new ReportOutputArgs(titleTextBox.Text, directory, baseName, null, siteInfoTextBox.Text, preparedByTextBox.Text, preparedForTextBox.Text, blocksPanel.Controls);
            string basePath = Path.Combine(args.SaveLocation, args.SaveAsName);
            string[] paths = { basePath + ".html", basePath + ".rtf", basePath + ".zip" };
            File.WriteAllText(paths[0], GetHtml(args, basePath), Encoding.UTF8);
            if (RTFGenerator.Generate(paths[0], paths[1]) != 0)
            {
                throw new IOException("The RTF report could not be written.");
            }

            using (var zip = new ZipFile())
            using (var xml = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(xml, new XmlWriterSettings { Indent = true }))
                {
                    writer.WriteStartElement("Report");
                    writer.WriteElementString(Settings.Default.XmlTag_Report_Title, args.Title);
                    foreach (AbstractReportBlock block in args.Blocks)
                    {
                        block.WriteXml(writer, zip, Settings.Default.ReportImagesDir + "/");
                    }
                    writer.WriteEndElement();
                }
                zip.AddEntry(args.SaveAsName + ".xml", xml.ToArray());
                zip.Save(paths[2]);
            }

            var preview = new ReportPreviewView(paths[0]);
            preview.Show();
            preview.RefreshPage();
            return paths;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            MyViewCollection.ViewCollectionChangedEvent -= FillViewList;
            base.OnFormClosed(e);
        }

        private static string GetHtml(ReportOutputArgs args, string basePath)
        {
            var html = new StringBuilder("<html><head><meta charset=\"utf-8\"><title>" + Encode(args.Title) + "</title></head><body>");
            html.Append("<h1>" + Encode(args.Title) + "</h1><p>Prepared by: " + Encode(args.PreparedBy) + "<br>Prepared for: " + Encode(args.PreparedFor)
                + "<br>Date: " + Encode(args.PreparedDate) + "</p><p>" + Encode(args.SiteInfo) + "</p>");
            int imageCount = 0;
            foreach (AbstractReportBlock block in args.Blocks)
            {
                html.Append("<h2>" + Encode(block.MyTitle) + "</h2><p>" + (block.MyHtmlDescription ?? "").Replace("\n", "<br>") + "</p>");
                var imageBlock = block as ImageBlock;
                var tableBlock = block as TableBlock;
                if (imageBlock != null)
                {
                    string image = basePath + "_" + ++imageCount + ".png";
                    imageBlock.MyImage.Save(image, ImageFormat.Png);
                    html.Append("<p><img src=\"" + Encode(Uri.EscapeDataString(Path.GetFileName(image))) + "\"></p>");
                }
                else if (tableBlock != null && tableBlock.MyTableContents != null)
                {
                    html.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                    foreach (string[] row in tableBlock.MyTableContents.Where(r => r != null))
                    {
                        string cell = row == tableBlock.MyTableContents[0] ? "th" : "td";
                        html.Append("<tr>" + string.Concat(row.Select(c => "<" + cell + ">" + Encode(c) + "</" + cell + ">")) + "</tr>");
                    }
                    html.Append("</table>");
                }
            }
            return html.Append("</body></html>").ToString();
        }

        private static string Encode(string text)
        {
            return WebUtility.HtmlEncode(text ?? "");
        }

        private void FillViewList(object sender, EventArgs e)
        {
            viewComboBox.Items.Clear();
            foreach (ChanalyzerBaseView view in MyViewCollection.Where(v => v.IsReportable()))
            {
                // The overview gives no image itself; its two charts do.
                var overview = view as OverviewUnit;
                viewComboBox.Items.AddRange(overview != null ? new object[] { overview.MyDensityView, overview.MyWaterfallView } : new object[] { view });
            }
            if (viewComboBox.Items.Count > 0) { viewComboBox.SelectedIndex = 0; }
        }

        private void AddButton_Click(object sender, EventArgs e)
        {
            if (viewComboBox.SelectedItem != null) { AddBlock((IReportable)viewComboBox.SelectedItem); }
        }

        private void WriteButton_Click(object sender, EventArgs e)
        {
            using (var dialog = new SaveFileDialog { Filter = "HTML report (*.html)|*.html", FileName = "Report" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    WriteReport(Path.GetDirectoryName(dialog.FileName), Path.GetFileNameWithoutExtension(dialog.FileName));
                }
            }
        }

        private static Label Caption(string text)
        {
            return new Label { Text = text, AutoSize = true, Margin = new Padding(3, 7, 0, 0) };
        }

        private void InitializeComponent()
        {
            var headerPanel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(4) };
            viewComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "DisplayedName", Width = 220 };
            var addButton = new Button { Text = "Add block", AutoSize = true };
            var writeButton = new Button { Text = "Write report...", AutoSize = true };
            titleTextBox = new TextBox { Width = 220 };
            preparedByTextBox = new TextBox { Width = 150 };
            preparedForTextBox = new TextBox { Width = 150 };
            siteInfoTextBox = new TextBox { Width = 560 };
            blocksPanel = new TableLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, ColumnCount = 1, GrowStyle = TableLayoutPanelGrowStyle.AddRows };
            addButton.Click += AddButton_Click;
            writeButton.Click += WriteButton_Click;
            SuspendLayout();
            headerPanel.Controls.AddRange(new Control[] { Caption("View:"), viewComboBox, addButton, writeButton, Caption("Title:"), titleTextBox,
                Caption("Prepared by:"), preparedByTextBox, Caption("for:"), preparedForTextBox, Caption("Site:"), siteInfoTextBox });
            headerPanel.SetFlowBreak(writeButton, true);
            headerPanel.SetFlowBreak(preparedForTextBox, true);
            Controls.Add(blocksPanel);
            Controls.Add(headerPanel);
            ClientSize = new Size(700, 600);
            StartPosition = FormStartPosition.CenterParent;
            Text = "Report Builder";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
