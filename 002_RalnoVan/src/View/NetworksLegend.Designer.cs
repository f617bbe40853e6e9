namespace RalnoVan.View
{
    public sealed partial class NetworksLegend : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components;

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
            this.SuspendLayout();
            // 
            // NetworksLegend
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = ColorSchemes.Instance.MyDisplayScheme.GraphBackColor;
            this.Name = "NetworksLegend";
            this.Size = new System.Drawing.Size(162, 207);
            this.ResumeLayout(false);
        }
    }
}
