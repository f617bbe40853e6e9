using Ionic.Zip;
using RalnoVan.Properties;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace RalnoVan.Report
{
    /// <summary>
    /// One block of a report: a thumbnail of the view it was snapped from, its title and description,
    /// a button that snaps the view again and one that edits the title and description.
    /// </summary>
    public abstract class AbstractReportBlock : UserControl
    {
        #region Fields

        protected Panel thumbnailPanel;
        private Label titleLabel;
        private Label descriptionLabel;
        private Button snapButton;
        private Button editPropertiesButton;

        #endregion

        #region Constructors

        protected AbstractReportBlock(ReportBuilderView rp, IReportable baseView, bool showSnap)
        {
            MyReportBuilderView = rp;
            MyBaseView = baseView;
            InitializeComponent();
            ShowSnapBtn(showSnap);
        }

        #endregion

        #region Properties

        public virtual string MyHtmlDescription { get; set; }

        public string MyTitle
        {
            get { return titleLabel.Text; }
            set { titleLabel.Text = value; }
        }

        /// <summary>
        /// Gets the view this block was snapped from; null for a block read back from a report file.
        /// </summary>
        public IReportable MyBaseView { get; private set; }

        public ReportBuilderView MyReportBuilderView { get; private set; }

        protected string MyDefaultDescription
        {
            get { return MyBaseView == null ? string.Empty : MyBaseView.DefaultReportText; }
        }

        /// <summary>
        /// Gets the block kind written to the report file.
        /// </summary>
        protected string TableType
        {
            get { return GetType().Name; }
        }

        #endregion

        #region Methods

        public void ShowSnapBtn(bool show)
        {
            snapButton.Visible = show;
        }

        /// <summary>
        /// Shows the current title and description.
        /// </summary>
        public override void Refresh()
        {
            descriptionLabel.Text = MyHtmlDescription;
            base.Refresh();
        }

        public abstract void WriteXml(XmlWriter writer, ZipFile zip, string imagesOutputDir);

        public void WriteTemplateXml(XmlWriter writer, ZipFile zip, string imagesOutputDir)
        {
            WriteBlockStart(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Starts the block's element with its kind and view name; the caller ends it.
        /// </summary>
        protected void WriteBlockStart(XmlWriter writer)
        {
            writer.WriteStartElement(Settings.Default.XmlTag_Report_Block);
            writer.WriteAttributeString(Settings.Default.XmlAttribute_Report_Type, TableType);
            writer.WriteAttributeString(Settings.Default.XmlAttribute_Report_BaseViewName, MyBaseView.DisplayedName);
        }

        protected Image ScaleImage(int width, int height, Image image)
        {
            return new Bitmap(image, Math.Max(1, width), Math.Max(1, height));
        }

        protected virtual void EditPropertiesButton_Click(object sender, EventArgs e)
        {
        }

        protected virtual void Resnap()
        {
            Refresh();
        }

        private void InitializeComponent()
        {
            thumbnailPanel = new Panel();
            titleLabel = new Label();
            descriptionLabel = new Label();
            snapButton = new Button();
            editPropertiesButton = new Button();
            SuspendLayout();
            thumbnailPanel.BackgroundImageLayout = ImageLayout.Zoom;
            thumbnailPanel.BorderStyle = BorderStyle.FixedSingle;
            thumbnailPanel.Location = new Point(4, 4);
            thumbnailPanel.Size = new Size(200, 112);
            titleLabel.Font = new Font(Font, FontStyle.Bold);
            titleLabel.Location = new Point(212, 4);
            titleLabel.Size = new Size(420, 18);
            descriptionLabel.Location = new Point(212, 26);
            descriptionLabel.Size = new Size(420, 60);
            snapButton.Location = new Point(212, 90);
            snapButton.Size = new Size(75, 24);
            snapButton.Text = "Snap";
            snapButton.Click += (s, e) => Resnap();
            editPropertiesButton.Location = new Point(293, 90);
            editPropertiesButton.Size = new Size(75, 24);
            editPropertiesButton.Text = "Edit...";
            editPropertiesButton.Click += (s, e) => EditPropertiesButton_Click(s, e);
            BorderStyle = BorderStyle.FixedSingle;
            Controls.AddRange(new Control[] { thumbnailPanel, titleLabel, descriptionLabel, snapButton, editPropertiesButton });
            Size = new Size(640, 122);
            ResumeLayout(false);
        }

        #endregion
    }
}
