using Ionic.Zip;
using RalnoVan.Properties;
using RalnoVan.View;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;

namespace RalnoVan.Report
{
    /// <summary>
    /// A chart in the report: the view's report image in print colours, taken when the block is snapped.
    /// </summary>
    public sealed class ImageBlock : AbstractReportBlock
    {
        #region Constructors

        public ImageBlock(ReportBuilderView rp, IReportable myBaseView)
            : base(rp, myBaseView, true)
        {
            MyTitle = myBaseView.DisplayedName;
            MyHtmlDescription = myBaseView.ReportText;
            MyPropertiesEditForm = new TextProperties(UpdateInfoCallback, MyHtmlDescription) { MyTitle = MyTitle };
            MyPropertiesEditForm.SetDefaultDescriptionCallbacks(s => MyBaseView.ReportText = s, () => MyDefaultDescription);
            Resnap();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the report image at full size.
        /// </summary>
        public Image MyImage { get; private set; }

        private TextProperties MyPropertiesEditForm { get; set; }

        #endregion

        #region Methods

        private void UpdateInfoCallback(bool b)
        {
            MyTitle = MyPropertiesEditForm.MyTitle;
            MyHtmlDescription = MyPropertiesEditForm.MyHtmlDescription;
            MyReportBuilderView.HandleAutoRefresh();
        }

        protected override void EditPropertiesButton_Click(object sender, EventArgs e)
        {
            MyPropertiesEditForm.ShowDialog();
        }

        protected override void Resnap()
        {
            MyImage = MyBaseView.GetReportImage(true, new PrintColorScheme(), 720, 360);
            thumbnailPanel.BackgroundImage = ScaleImage(200, 100, MyImage);
            base.Resnap();
        }

        public override void WriteXml(XmlWriter writer, ZipFile zip, string imagesOutputDir)
        {
            WriteBlockStart(writer);
            writer.WriteElementString(Settings.Default.XmlTag_Report_Title, MyTitle);
            writer.WriteElementString(Settings.Default.XmlTag_Report_Description, MyHtmlDescription);
            string imageName = Path.GetRandomFileName() + ".png";
            writer.WriteElementString(Settings.Default.XmlTag_Report_Image, imagesOutputDir + imageName);
            MyImage.Save(Path.GetTempPath() + imageName, ImageFormat.Png);
            zip.AddFile(Path.GetTempPath() + imageName, Settings.Default.ReportImagesDir);
            writer.WriteEndElement();
        }

        #endregion
    }
}
