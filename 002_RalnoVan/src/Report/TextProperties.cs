using System;
using System.Drawing;
using System.Windows.Forms;

namespace RalnoVan.Report
{
    /// <summary>
    /// Edits the title and description of a report block. OK keeps the edits and calls back the
    /// block; Cancel drops them.
    /// </summary>
    public sealed class TextProperties : Form
    {
        #region Fields

        private readonly Action<bool> _updateInfoCallback;
        private Action<string> _saveUserDescription;
        private Func<string> _fetchDefaultDescription;
        private string _defaultDescription = string.Empty;
        private string _title = string.Empty;
        private string _description;
        private TextBox titleTextBox;
        private TextBox descriptionTextBox;

        #endregion

        #region Constructors

        public TextProperties(Action<bool> updateInfoCallback, string htmlDescription)
        {
            InitializeComponent();
            _updateInfoCallback = updateInfoCallback;
            _description = htmlDescription;
        }

        #endregion

        #region Properties

        public string MyTitle
        {
            get { return _title; }
            set { _title = titleTextBox.Text = value; }
        }

        public string MyHtmlDescription
        {
            get { return _description; }
        }

        #endregion

        #region Methods

        public void SetDefaultDescriptionCallbacks(Action<string> saveUserDescription, Func<string> fetchDefaultDescription)
        {
            _saveUserDescription = saveUserDescription;
            _fetchDefaultDescription = fetchDefaultDescription;
        }

        /// <summary>
        /// Sets the description shown, which "Use default" also returns to when no default callback is set.
        /// </summary>
        public void SetDefaultDescription(string description)
        {
            _description = _defaultDescription = description;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            if (Visible)
            {
                titleTextBox.Text = _title;
                descriptionTextBox.Text = _description;
            }
            base.OnVisibleChanged(e);
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            _title = titleTextBox.Text;
            _description = descriptionTextBox.Text;
            if (_saveUserDescription != null) { _saveUserDescription(_description); }
            _updateInfoCallback(true);
        }

        private void DefaultButton_Click(object sender, EventArgs e)
        {
            descriptionTextBox.Text = _fetchDefaultDescription != null ? _fetchDefaultDescription() : _defaultDescription;
        }

        private void InitializeComponent()
        {
            var titleLabel = new Label { Text = "Title:", Location = new Point(12, 15), AutoSize = true };
            var descriptionLabel = new Label { Text = "Description:", Location = new Point(12, 44), AutoSize = true };
            titleTextBox = new TextBox { Location = new Point(90, 12), Size = new Size(330, 20) };
            descriptionTextBox = new TextBox { Location = new Point(90, 41), Size = new Size(330, 120), Multiline = true, ScrollBars = ScrollBars.Vertical };
            var defaultButton = new Button { Text = "Use default", Location = new Point(90, 172), Size = new Size(90, 24) };
            var okButton = new Button { Text = "OK", Location = new Point(264, 172), Size = new Size(75, 24), DialogResult = DialogResult.OK };
            var cancelButton = new Button { Text = "Cancel", Location = new Point(345, 172), Size = new Size(75, 24), DialogResult = DialogResult.Cancel };
            defaultButton.Click += DefaultButton_Click;
            okButton.Click += OkButton_Click;
            SuspendLayout();
            Controls.AddRange(new Control[] { titleLabel, descriptionLabel, titleTextBox, descriptionTextBox, defaultButton, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new Size(434, 206);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Block Properties";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
