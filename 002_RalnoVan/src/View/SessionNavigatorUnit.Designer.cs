namespace RalnoVan.View
{
	public sealed partial class SessionNavigatorUnit
	{
		#region Fields

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ComboBox settingsComboBox;
        private System.Windows.Forms.Button nextSettingsButton;
        private System.Windows.Forms.Button prevSettingsButton;
        private System.Windows.Forms.Label label1;

        #endregion

		#region Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.settingsComboBox = new System.Windows.Forms.ComboBox();
            this.nextSettingsButton = new System.Windows.Forms.Button();
            this.prevSettingsButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // settingsComboBox
            // 
            this.settingsComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.settingsComboBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.settingsComboBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.settingsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.settingsComboBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.settingsComboBox.ForeColor = System.Drawing.Color.Gray;
            this.settingsComboBox.FormattingEnabled = true;
            this.settingsComboBox.Location = new System.Drawing.Point(61, 22);
            this.settingsComboBox.Name = "settingsComboBox";
            this.settingsComboBox.Size = new System.Drawing.Size(160, 21);
            this.settingsComboBox.TabIndex = 11;
            this.settingsComboBox.SelectedIndexChanged += new System.EventHandler(this.SettingsComboBox_SelectedIndexChanged);
            // 
            // nextSettingsButton
            // 
            this.nextSettingsButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.nextSettingsButton.BackColor = System.Drawing.Color.Transparent;
            this.nextSettingsButton.FlatAppearance.BorderSize = 0;
            this.nextSettingsButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(120)))), ((int)(((byte)(120))))); ;
            this.nextSettingsButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(60)))), ((int)(((byte)(60)))), ((int)(((byte)(60))))); ;
            this.nextSettingsButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.nextSettingsButton.ForeColor = System.Drawing.Color.Transparent;
            this.nextSettingsButton.Image = RalnoVan.Properties.Resources.arrow_next;
            this.nextSettingsButton.Location = new System.Drawing.Point(32, 20);
            this.nextSettingsButton.Name = "nextSettingsButton";
            this.nextSettingsButton.Size = new System.Drawing.Size(23, 23);
            this.nextSettingsButton.TabIndex = 1;
            this.nextSettingsButton.UseVisualStyleBackColor = false;
            this.nextSettingsButton.Click += new System.EventHandler(this.NextSettingsButton_Click);
            // 
            // prevSettingsButton
            // 
            this.prevSettingsButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.prevSettingsButton.BackColor = System.Drawing.Color.Transparent;
            this.prevSettingsButton.FlatAppearance.BorderSize = 0;
            this.prevSettingsButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(120)))), ((int)(((byte)(120))))); ;
            this.prevSettingsButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(60)))), ((int)(((byte)(60)))), ((int)(((byte)(60))))); ;
            this.prevSettingsButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.prevSettingsButton.ForeColor = System.Drawing.Color.Transparent;
            this.prevSettingsButton.Image = RalnoVan.Properties.Resources.arrow_back;
            this.prevSettingsButton.Location = new System.Drawing.Point(4, 20);
            this.prevSettingsButton.Name = "prevSettingsButton";
            this.prevSettingsButton.Size = new System.Drawing.Size(23, 23);
            this.prevSettingsButton.TabIndex = 2;
            this.prevSettingsButton.UseVisualStyleBackColor = false;
            this.prevSettingsButton.Click += new System.EventHandler(this.PrevSettingsButton_Click);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(102)))), ((int)(((byte)(102)))), ((int)(((byte)(102)))));
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.label1.Size = new System.Drawing.Size(231, 15);
            this.label1.TabIndex = 3;
            this.label1.Text = "Select Settings File";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // SettingsNavigatorUnit
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.prevSettingsButton);
            this.Controls.Add(this.nextSettingsButton);
            this.Controls.Add(this.settingsComboBox);
            this.Name = "SettingsNavigatorUnit";
            this.Size = new System.Drawing.Size(231, 48);
            this.ResumeLayout(false);
        }

        #endregion

        #endregion
    }
}
