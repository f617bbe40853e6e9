/*
 * A modal dialog collects a name, email, country and a set of device checkboxes, then posts them
 * as a URL-encoded form when OK is clicked. The constructor stores the application name, and
 * GeneratePostData switches on it to choose the target address and the field codes. For any
 * unmatched name, both strings stay empty, so SendRegistration sends nothing and returns false.
 * The country list is built once, during layout, from the cultures the runtime knows. OK sends
 * synchronously and then closes; Cancel just closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace RalnoVan.View
{
	public sealed class Registration : Form
	{
        private IContainer components;
        private Label nameLabel;
        private Label emailLabel;
        private Label countryLabel;
        private Label label1;
        private CheckBox versionV1CheckBox;
        private CheckBox version24iCheckBox;
        private CheckBox version24xCheckBox;
        private CheckBox versionDBxCheckBox;
        private CheckBox version900xCheckBox;
        private TextBox nameTextBox;
        private TextBox emailTextBox;
        private ComboBox countryComboBox;
        private Button okButton;
        private Button cancelButton;

        public Registration(string appName)
        {
            InitializeComponent();
            // This must run after InitializeComponent, which sets Text to "Registration" and would
            // overwrite this title.
            Text = appName + @" Product Registration";
            // GeneratePostData switches on this exact string, so a name matching neither case
            // produces no request.
            MyApplicationName = appName;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(Registration));
            nameLabel = new Label();
            emailLabel = new Label();
            countryLabel = new Label();
            label1 = new Label();
            versionV1CheckBox = new CheckBox();
            version24iCheckBox = new CheckBox();
            version24xCheckBox = new CheckBox();
            versionDBxCheckBox = new CheckBox();
            version900xCheckBox = new CheckBox();
            nameTextBox = new TextBox();
            emailTextBox = new TextBox();
            countryComboBox = new ComboBox();
            okButton = new Button();
            cancelButton = new Button();
            SuspendLayout();
            // 
            // nameLabel
            // 
            nameLabel.AutoSize = true;
            nameLabel.Location = new Point(21, 19);
            nameLabel.Name = "nameLabel";
            nameLabel.Size = new Size(35, 13);
            nameLabel.TabIndex = 0;
            nameLabel.Text = "Name:";
            // 
            // emailLabel
            // 
            emailLabel.AutoSize = true;
            emailLabel.Location = new Point(21, 54);
            emailLabel.Name = "emailLabel";
            emailLabel.Size = new Size(32, 13);
            emailLabel.TabIndex = 1;
            emailLabel.Text = "Email:";
            // 
            // countryLabel
            // 
            countryLabel.AccessibleRole = AccessibleRole.None;
            countryLabel.AutoSize = true;
            countryLabel.Location = new Point(21, 91);
            countryLabel.Name = "countryLabel";
            countryLabel.Size = new Size(43, 13);
            countryLabel.TabIndex = 2;
            countryLabel.Text = "Country:";
            // 
            // label1
            // 
            label1.AccessibleRole = AccessibleRole.None;
            label1.AutoSize = true;
            label1.Location = new Point(21, 123);
            label1.Name = "label1";
            label1.Size = new Size(41, 13);
            label1.TabIndex = 3;
            label1.Text = "Devices:";
            // 
            // versionV1CheckBox
            // 
            versionV1CheckBox.AutoSize = true;
            versionV1CheckBox.Location = new Point(85, 123);
            versionV1CheckBox.Name = "versionV1CheckBox";
            versionV1CheckBox.Size = new Size(76, 17);
            versionV1CheckBox.TabIndex = 4;
            versionV1CheckBox.Text = "V1";
            versionV1CheckBox.UseVisualStyleBackColor = true;
            // 
            // version24iCheckBox
            // 
            version24iCheckBox.AutoSize = true;
            version24iCheckBox.Location = new Point(85, 146);
            version24iCheckBox.Name = "version24iCheckBox";
            version24iCheckBox.Size = new Size(80, 17);
            version24iCheckBox.TabIndex = 5;
            version24iCheckBox.Text = "2.4i";
            version24iCheckBox.UseVisualStyleBackColor = true;
            // 
            // version24xCheckBox
            // 
            version24xCheckBox.AutoSize = true;
            version24xCheckBox.Location = new Point(85, 169);
            version24xCheckBox.Name = "version24xCheckBox";
            version24xCheckBox.Size = new Size(83, 17);
            version24xCheckBox.TabIndex = 6;
            version24xCheckBox.Text = "2.4x";
            version24xCheckBox.UseVisualStyleBackColor = true;
            // 
            // versionDBxCheckBox
            // 
            versionDBxCheckBox.AutoSize = true;
            versionDBxCheckBox.Location = new Point(85, 192);
            versionDBxCheckBox.Name = "versionDBxCheckBox";
            versionDBxCheckBox.Size = new Size(83, 17);
            versionDBxCheckBox.TabIndex = 7;
            versionDBxCheckBox.Text = "DBx";
            versionDBxCheckBox.UseVisualStyleBackColor = true;
            // 
            // version900xCheckBox
            // 
            version900xCheckBox.AutoSize = true;
            version900xCheckBox.Location = new Point(85, 215);
            version900xCheckBox.Name = "version900xCheckBox";
            version900xCheckBox.Size = new Size(86, 17);
            version900xCheckBox.TabIndex = 8;
            version900xCheckBox.Text = "900x";
            version900xCheckBox.UseVisualStyleBackColor = true;
            // 
            // nameTextBox
            // 
            nameTextBox.Location = new Point(76, 16);
            nameTextBox.Name = "nameTextBox";
            nameTextBox.Size = new Size(187, 20);
            nameTextBox.TabIndex = 9;
            // 
            // emailTextBox
            // 
            emailTextBox.Location = new Point(76, 51);
            emailTextBox.Name = "emailTextBox";
            emailTextBox.Size = new Size(187, 20);
            emailTextBox.TabIndex = 10;
            // 
            // countryComboBox
            // 
            countryComboBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            countryComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
            countryComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            countryComboBox.FormattingEnabled = true;
            countryComboBox.Items.AddRange(GetCountryNames());
            countryComboBox.Location = new Point(76, 91);
            countryComboBox.MaxDropDownItems = 15;
            countryComboBox.Name = "countryComboBox";
            countryComboBox.Size = new Size(187, 21);
            countryComboBox.TabIndex = 11;
            // 
            // okButton
            // 
            okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(123, 244);
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 12;
            okButton.Text = "OK";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += okButton_Click;
            // 
            // cancelButton
            // 
            cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(204, 244);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 23);
            cancelButton.TabIndex = 13;
            cancelButton.Text = "Cancel";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += cancelButton_Click;
            // 
            // Registration
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(292, 276);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(countryComboBox);
            Controls.Add(emailTextBox);
            Controls.Add(nameTextBox);
            Controls.Add(version900xCheckBox);
            Controls.Add(versionDBxCheckBox);
            Controls.Add(version24xCheckBox);
            Controls.Add(version24iCheckBox);
            Controls.Add(versionV1CheckBox);
            Controls.Add(label1);
            Controls.Add(countryLabel);
            Controls.Add(emailLabel);
            Controls.Add(nameLabel);
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Registration";
            SizeGripStyle = SizeGripStyle.Hide;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Registration";
            ResumeLayout(false);
            PerformLayout();
        }

        private static object[] GetCountryNames()
        {
            // The SortedSet removes duplicates, since several cultures often share one region, and
            // it orders names by the current culture.
            var names = new SortedSet<string>(StringComparer.CurrentCulture);
            foreach (var culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                try
                {
                    // RegionInfo throws ArgumentException for a culture with no usable region;
                    // such cultures are skipped.
                    names.Add(new RegionInfo(culture.Name).EnglishName);
                }
                catch (ArgumentException)
                {
                }
            }
            // The set is copied into an object array because ComboBox.Items.AddRange takes
            // object[].
            var result = new object[names.Count];
            var index = 0;
            foreach (var name in names)
            {
                result[index++] = name;
            }
            return result;
        }

        private string MyApplicationName { get; set; }

		private void okButton_Click(object sender, EventArgs e)
		{
		    DialogResult = DialogResult.OK;
		    // The post blocks the UI thread, for up to the request timeout, before the form
		    // closes.
		    var hadResponse = SendRegistration();
			Close();
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Returns true only when the body is written and the response is read without a
		/// WebException. Returns false for an unmatched application name or a network error; other
		/// exception types reach the caller.
		/// </summary>
		public bool SendRegistration()
		{
			var encodedData = GeneratePostData();

		    if (encodedData[0] != string.Empty && 
                encodedData[1] != string.Empty) 
		    {
                var webRequest = WebRequest.Create(encodedData[0]);
		        // The timeout is in milliseconds: 3000 gives three seconds for obtaining the
		        // stream and the response.
		        webRequest.Timeout = 3000;
		        webRequest.Method = "POST";
				webRequest.ContentType = "application/x-www-form-urlencoded";
				// ContentLength must be the UTF-8 byte count; the escaped body is ASCII, so this
				// equals its character count.
				var byteData = Encoding.UTF8.GetBytes(encodedData[1]);
				webRequest.ContentLength = byteData.Length;

				try
				{
					// Submit data.
					var outputStream = webRequest.GetRequestStream();
					outputStream.Write(byteData, 0, byteData.Length);
					outputStream.Close();

					// Retrieve any response just in case.
					// The response and its stream are released even when reading fails.
					using (var response = webRequest.GetResponse())
					{
						// The response body is read to the end and discarded.
						outputStream = response.GetResponseStream();
						var inputStream = new StreamReader(outputStream);
						string output = inputStream.ReadToEnd();
						inputStream.Close();
						outputStream.Close();
						response.Close();
					}
				}
				catch (WebException)
				{
					return false;
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// Returns a two-element array: [0] is the target address and [1] is the form body; both
		/// are empty when no case matches.
		/// </summary>
		private string[] GeneratePostData()
		{
		    var outputData = string.Empty;
            var finalPostString = string.Empty; 

			switch (MyApplicationName) 
			{
			case @"Chanalyzer Pro":
				
				// EscapeDataString percent-encodes each value so that user text cannot break the
				// field structure: for example, "A&B" becomes "A%26B".
				outputData += @"Name=" + Uri.EscapeDataString(nameTextBox.Text);
				outputData += @"&email=" + Uri.EscapeDataString(emailTextBox.Text);
				outputData += @"&country=" + Uri.EscapeDataString(countryComboBox.Text);
				if (versionV1CheckBox.Checked ) { outputData += @"&y2310=1"; }
                if (version24iCheckBox.Checked ) { outputData += @"&x2410=1"; }
                if (version24xCheckBox.Checked ) { outputData += @"&x2412=1"; }
                if (versionDBxCheckBox.Checked ) { outputData += @"&x3112=1"; }
                if (version900xCheckBox.Checked ) { outputData += @"&x33a2=1"; }
                outputData += @"&x5615=89934";
				finalPostString = @"https://registration.example/submit.php?";

				break;
			case @"Chanalyzer Planner":

				outputData += @"Name=" + Uri.EscapeDataString(nameTextBox.Text);
				outputData += @"&email=" + Uri.EscapeDataString(emailTextBox.Text);
				outputData += @"&country=" + Uri.EscapeDataString(countryComboBox.Text);
				if (versionV1CheckBox.Checked ) { outputData += @"&y2310=1"; }
				if (version24iCheckBox.Checked ) { outputData += @"&x2410=1"; }
				if (version24xCheckBox.Checked ) { outputData += @"&x2412=1"; }
				if (versionDBxCheckBox.Checked ) { outputData += @"&x3112=1"; }
				// This case differs from the one above only in the code sent for the fifth
				// checkbox.
				if (version900xCheckBox.Checked ) { outputData += @"&x3412=1"; }
				outputData += @"&x5615=89934";
				finalPostString = @"https://registration.example/submit.php?";

				break;
			}
		    var output = new[] {finalPostString, outputData};
            return output;
		}
	}

}
