using Ionic.Zip;
using RalnoVan.Properties;
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;

namespace RalnoVan.Report
{
    /// <summary>
    /// A Table in the report that has two columns, a name column and a description column.
    /// </summary>
    public sealed class TableBlock : AbstractReportBlock
    {
        #region Public Methods

        public  TableBlock(ReportBuilderView rp, IReportable myBaseView)
            : base(rp, myBaseView, true)
        {
            Resnap();
            this.MyTitle = myBaseView.DisplayedName;
            this.MyHtmlDescription = this.MyBaseView.ReportText;
            
            MyPropertiesEditForm = new RalnoVan.Report.TextProperties(UpdateInfoCallback, MyHtmlDescription) { MyTitle = myBaseView.DisplayedName };
            MyPropertiesEditForm.SetDefaultDescriptionCallbacks(SaveUserDescriptionCallback, FetchDefaultDescription);
        }

        /// <summary>
        /// Initializes a new instance of the TableBlock class along with the header from the input parameters.
        /// </summary>
        /// <param name="rp">The parent report block.</param>
        public TableBlock(ReportBuilderView rp, string title, IReportable myBaseView, XElement x, string outputDirectory)
            : base(rp, myBaseView, true)
        {
            MyTitle = title;
            MyPropertiesEditForm = new RalnoVan.Report.TextProperties(UpdateInfoCallback, "") { MyTitle = this.MyTitle };
            // ReadXml sets the edit form's title, so the form must exist first. ReadXml joins
            // paths by plain concatenation, which is why the separator is appended.
            ReadXml(x, outputDirectory + Path.DirectorySeparatorChar);
            // This runs after ReadXml so the form's default is the loaded description.
            MyPropertiesEditForm.SetDefaultDescription(MyHtmlDescription);

            // With no base view, the block cannot resnap, and the description callbacks would
            // write to a null MyBaseView.
            if (MyBaseView == null)
            {
                this.ShowSnapBtn(false);
            }
            else
            {
                MyPropertiesEditForm.SetDefaultDescriptionCallbacks(SaveUserDescriptionCallback, FetchDefaultDescription);
            }
        }

        #endregion Public Methods

        #region Public Properties

        /// <summary>
        /// Gets or sets the contents of the table in html format.  This needs to conform to how a WebBrowserControl expects the table input to be.
        /// </summary>
        public string[][] MyTableContents { get; internal set; }

        /// <summary>
        /// Gets or sets the image of this table to be shown in the thumbnail view.
        /// </summary>
        public Image MyThumbnailImage { get { return thumbnailPanel.BackgroundImage; } set { thumbnailPanel.BackgroundImage = value; } }

        public override string MyHtmlDescription { get; set; }

        #endregion Public Properties

        #region Private Properties
        
        /// <summary>
        /// Gets or sets the form that allows the user to change the attributes of this block.
        /// </summary>
        private TextProperties MyPropertiesEditForm { get; set; }

        #endregion Private Properties

        #region Private Methods
        
        private string FetchDefaultDescription()
        {
            return MyDefaultDescription;
        }

        private void UpdateInfoCallback(bool b)
        {
            this.MyTitle = MyPropertiesEditForm.MyTitle;
            this.MyHtmlDescription = MyPropertiesEditForm.MyHtmlDescription;
            this.MyReportBuilderView.HandleAutoRefresh();
        }

        /// <summary>
        /// Saving to ReportText makes this description the starting text for blocks later built
        /// from the same view.
        /// </summary>
        private void SaveUserDescriptionCallback(string s)
        {
            this.MyBaseView.ReportText = s;
        }

        /// <summary>
        /// Probagates the Click event of the edit properties button feedback to the implementer of this abstract class.
        /// </summary>
        /// <param name="sender">The object that triggered the event.</param>
        /// <param name="e">Represents the data associated with the fired event.</param>
        protected override void EditPropertiesButton_Click(object sender, EventArgs e)
        {
            this.MyPropertiesEditForm.ShowDialog();
        }

        /// <summary>
        /// Resnaps the block to reflect the upstream resource.
        /// </summary>
        protected override void Resnap()
        {
            // We will need to update the html presentation of the table
            this.MyTableContents = MyBaseView.GetReportHtmlTable();

            // We well need to update the thumbnail presentation
            Color defaultColor = Color.White;

            Control view = null;
            if (MyReportBuilderView.MyViewCollection != null)
            {
                Rectangle r;
                string name = this.MyBaseView.DisplayedName;
                // Only the networks and channels grids get a captured thumbnail. Any other name
                // returns here, before Invalidate and base.Resnap run.
                if (name == Resources.WIFI_NETWORKS_METAINFO_NAME) { r = MyReportBuilderView.MyViewCollection.MyNetworkGridUnit.ClientRectangle; view = MyReportBuilderView.MyViewCollection.MyNetworkGridUnit; }
                else if (name == Resources.WIFI_CHANNELS_METAINFO_NAME) { r = MyReportBuilderView.MyViewCollection.MyChannelGridUnit.ClientRectangle; view = MyReportBuilderView.MyViewCollection.MyChannelGridUnit; }
                else { return; }

                // Prepare the thumbnail image
                // The full-size capture and the thumbnail it replaces are released.
                using (Bitmap thumbnail = new Bitmap(r.Width, r.Height))
                {
                    view.DrawToBitmap(thumbnail, r);
                    // The old thumbnail is disposed before it is replaced.
                    if (this.MyThumbnailImage != null) this.MyThumbnailImage.Dispose();
                    // The thumbnail is half size using integer division, e.g. 601x400 becomes
                    // 300x200.
                    this.MyThumbnailImage = ScaleImage(r.Width / 2, r.Height / 2, thumbnail);
                    // The top-left pixel is sampled to tell whether the grid drew any content.
                    defaultColor = thumbnail.GetPixel(0, 0);
                }
            }

            // Prepare the thumbnail for the case where no table has been populated.
            if (view != null && defaultColor == Color.FromArgb(255, view.BackColor))
            {
                // If that pixel equals the view's back colour at full alpha, the grid is treated
                // as empty and a stock image replaces the capture.
                this.MyThumbnailImage.Dispose();
                if (MyBaseView.DisplayedName == Resources.WIFI_NETWORKS_METAINFO_NAME) { this.MyThumbnailImage = Resources.NetworksTable; }
                if (MyBaseView.DisplayedName == Resources.WIFI_CHANNELS_METAINFO_NAME) { this.MyThumbnailImage = Resources.ChannelsTable; }
            }
            
            this.Invalidate();
            base.Resnap();
        }

        public override void WriteXml(XmlWriter writer, ZipFile zip, string imagesOutputDir)
        {
            WriteBlockStart(writer);
            writer.WriteElementString(Settings.Default.XmlTag_Report_Title, MyTitle);
            writer.WriteElementString(Settings.Default.XmlTag_Report_Description, MyHtmlDescription);

            byte[] tableBytes = GetSerializedTable();
            writer.WriteStartElement(Settings.Default.XmlTag_Report_TableContents);
            writer.WriteBase64(tableBytes, 0, tableBytes.Length);
            writer.WriteEndElement();

            // Save the thumbnail.
            string imageName = Path.GetRandomFileName();
            // The XML records imagesOutputDir plus a random name, while the file itself is saved
            // under the temp path and zipped into ReportImagesDir. The random name keeps blocks
            // from overwriting each other's images.
            writer.WriteElementString(Settings.Default.XmlTag_Report_Image, imagesOutputDir + imageName);
            this.thumbnailPanel.BackgroundImage.Save(Path.GetTempPath() + imageName);
            ZipEntry e = zip.AddFile(Path.GetTempPath() + imageName, Settings.Default.ReportImagesDir);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Layout: an Int32 row count (-1 for a null table), then for each row an Int32 cell count
        /// (-1 for a null row), then for each cell a bool flag and, only when true, a
        /// length-prefixed UTF-8 string. Example: {{"a", null}} writes 1, 2, true, "a", false.
        /// GetDeserializedTable must read in exactly this order.
        /// </summary>
        private byte[] GetSerializedTable()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms, Encoding.UTF8))
                {
                    string[][] table = this.MyTableContents;
                    bw.Write(table == null ? -1 : table.Length);
                    if (table != null)
                    {
                        foreach (string[] row in table)
                        {
                            bw.Write(row == null ? -1 : row.Length);
                            if (row == null) { continue; }
                            foreach (string cell in row)
                            {
                                bw.Write(cell != null);
                                if (cell != null) { bw.Write(cell); }
                            }
                        }
                    }
                    // Flush pushes any buffered bytes into the MemoryStream before ToArray copies
                    // it.
                    bw.Flush();
                    return ms.ToArray();
                }
            }
        }

        private void ReadXml(XElement x, string outputDirectory)
        {
            this.MyTitle = MyPropertiesEditForm.MyTitle = (string)x.Element(Settings.Default.XmlTag_Report_Title);
            this.MyHtmlDescription = (string)x.Element(Settings.Default.XmlTag_Report_Description);
            var tableContentsElement = x.Element(Settings.Default.XmlTag_Report_TableContents);
            if (tableContentsElement != null)
            {
                // If the element is absent, MyTableContents keeps its current value.
                this.MyTableContents = GetDeserializedTable(Convert.FromBase64String(tableContentsElement.Value));
            }

            // Retrieve the thumbnail.
            string imagePath = outputDirectory + (string)x.Element(Settings.Default.XmlTag_Report_Image);
            // Both paths are made absolute before comparing. The trailing separator keeps a
            // sibling folder such as "report2" from matching a base of "report". An image outside
            // the base throws InvalidDataException.
            string baseFullPath = Path.GetFullPath(outputDirectory);
            if (!baseFullPath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                baseFullPath += Path.DirectorySeparatorChar;
            }
            string imageFullPath = Path.GetFullPath(imagePath);
            if (!imageFullPath.StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException("The report image path must be located inside the report directory.");
            }
            this.thumbnailPanel.BackgroundImage = Image.FromFile(imageFullPath);
        }

        /// <summary>
        /// Reverses GetSerializedTable. A negative row count returns null, and a negative cell
        /// count leaves that row null.
        /// </summary>
        private string[][] GetDeserializedTable(byte[] data)
        {
            using (MemoryStream ms = new MemoryStream(data))
            {
                using (BinaryReader br = new BinaryReader(ms, Encoding.UTF8))
                {
                    int rowCount = br.ReadInt32();
                    if (rowCount < 0) { return null; }
                    string[][] table = new string[rowCount][];
                    for (int i = 0; i < rowCount; i++)
                    {
                        int cellCount = br.ReadInt32();
                        if (cellCount < 0) { continue; }
                        table[i] = new string[cellCount];
                        for (int j = 0; j < cellCount; j++)
                        {
                            table[i][j] = br.ReadBoolean() ? br.ReadString() : null;
                        }
                    }
                    return table;
                }
            }
        }

        #endregion Private Methods
    }
}
