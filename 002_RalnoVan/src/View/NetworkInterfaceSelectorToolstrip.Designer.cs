namespace RalnoVan.View
{
    public sealed partial class NetworkInterfaceSelectorToolstrip : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip MyToolStrip;
        private System.Windows.Forms.ToolStripButton ScanButton;
        private System.Windows.Forms.ToolStripDropDownButton NetworkInterfaceDropDown;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NetworkInterfaceSelectorToolstrip));
            this.MyToolStrip = new System.Windows.Forms.ToolStrip();
            this.ScanButton = new System.Windows.Forms.ToolStripButton();
            this.NetworkInterfaceDropDown = new System.Windows.Forms.ToolStripDropDownButton();
            this.MyToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // MyToolStrip
            // 
            this.MyToolStrip.AutoSize = false;
            this.MyToolStrip.CanOverflow = false;
            this.MyToolStrip.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MyToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.MyToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ScanButton,
            this.NetworkInterfaceDropDown});
            this.MyToolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.MyToolStrip.Location = new System.Drawing.Point(0, 0);
            this.MyToolStrip.Name = "MyToolStrip";
            this.MyToolStrip.Size = new System.Drawing.Size(525, 24);
            this.MyToolStrip.TabIndex = 0;
            this.MyToolStrip.Text = "toolStrip1";
            // 
            // ScanButton
            // 
            this.ScanButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.ScanButton.AutoSize = false;
            this.ScanButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ScanButton.Image = global::RalnoVan.Properties.Resources.wifiPlay;
            this.ScanButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ScanButton.Name = "ScanButton";
            this.ScanButton.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.ScanButton.Size = new System.Drawing.Size(60, 21);
            this.ScanButton.Text = "SCAN_START_BUTTON";
            this.ScanButton.Click += new System.EventHandler(this.ScanButton_Click);
            // 
            // NetworkInterfaceDropDown
            // 
            this.NetworkInterfaceDropDown.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.NetworkInterfaceDropDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.NetworkInterfaceDropDown.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.NetworkInterfaceDropDown.Image = ((System.Drawing.Image)(resources.GetObject("NetworkInterfaceDropDown.Image")));
            this.NetworkInterfaceDropDown.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.NetworkInterfaceDropDown.Name = "NetworkInterfaceDropDown";
            this.NetworkInterfaceDropDown.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.NetworkInterfaceDropDown.Size = new System.Drawing.Size(127, 21);
            this.NetworkInterfaceDropDown.Text = "Network Interface";
            this.NetworkInterfaceDropDown.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.NetworkInterfaceDropDown.ToolTipText = "Network Interface";
            this.NetworkInterfaceDropDown.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.NetworkInterface_DropDownItemClicked);
            // 
            // NetworkInterfaceSelectorToolstrip
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.MyToolStrip);
            this.Name = "NetworkInterfaceSelectorToolstrip";
            this.Size = new System.Drawing.Size(525, 24);
            this.MyToolStrip.ResumeLayout(false);
            this.MyToolStrip.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
