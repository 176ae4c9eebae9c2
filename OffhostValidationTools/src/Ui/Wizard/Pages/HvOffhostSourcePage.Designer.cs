namespace OffhostValidationTools.Ui.Wizard.Pages
{
    partial class HvOffhostSourcePage
    {
        private System.ComponentModel.IContainer components = null;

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
            this._lblOffhostName = new System.Windows.Forms.Label();
            this._lblHosts = new System.Windows.Forms.Label();
            this._hvOffhostCtrl = new OffhostValidationTools.Ui.Controls.HvOffhostCtrl();
            this._hvHostBrowserCtrl = new OffhostValidationTools.Ui.Controls.HvHostBrowserCtrl();
            this.SuspendLayout();
            // 
            // _lblOffhostName
            // 
            this._lblOffhostName.AutoSize = true;
            this._lblOffhostName.Location = new System.Drawing.Point(-3, 0);
            this._lblOffhostName.Name = "_lblOffhostName";
            this._lblOffhostName.Size = new System.Drawing.Size(75, 13);
            this._lblOffhostName.TabIndex = 0;
            this._lblOffhostName.Text = "[TBD] &Offhost:";
            // 
            // _lblHosts
            // 
            this._lblHosts.AutoSize = true;
            this._lblHosts.Location = new System.Drawing.Point(-3, 43);
            this._lblHosts.Name = "_lblHosts";
            this._lblHosts.Size = new System.Drawing.Size(68, 13);
            this._lblHosts.TabIndex = 2;
            this._lblHosts.Text = "[TBD] &Hosts:";
            // 
            // _hvOffhostCtrl
            // 
            this._hvOffhostCtrl.Location = new System.Drawing.Point(0, 17);
            this._hvOffhostCtrl.Name = "_hvOffhostCtrl";
            this._hvOffhostCtrl.Size = new System.Drawing.Size(486, 21);
            this._hvOffhostCtrl.TabIndex = 1;
            // 
            // _hvHostBrowserCtrl
            // 
            this._hvHostBrowserCtrl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._hvHostBrowserCtrl.Location = new System.Drawing.Point(0, 62);
            this._hvHostBrowserCtrl.Name = "_hvHostBrowserCtrl";
            this._hvHostBrowserCtrl.Size = new System.Drawing.Size(486, 253);
            this._hvHostBrowserCtrl.TabIndex = 3;
            // 
            // HvOffhostSourcePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._lblHosts);
            this.Controls.Add(this._hvOffhostCtrl);
            this.Controls.Add(this._hvHostBrowserCtrl);
            this.Controls.Add(this._lblOffhostName);
            this.Name = "HvOffhostSourcePage";
            this.Size = new System.Drawing.Size(486, 317);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label _lblOffhostName;
        private OffhostValidationTools.Ui.Controls.HvHostBrowserCtrl _hvHostBrowserCtrl;
        private OffhostValidationTools.Ui.Controls.HvOffhostCtrl _hvOffhostCtrl;
        private System.Windows.Forms.Label _lblHosts;
    }
}
