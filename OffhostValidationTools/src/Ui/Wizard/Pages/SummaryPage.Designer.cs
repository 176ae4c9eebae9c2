namespace OffhostValidationTools.Ui.Wizard.Pages
{
    partial class SummaryPage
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
            this._lblViewReport = new System.Windows.Forms.LinkLabel();
            this._listSummary = new Cyleno.Backup.Common.UI.Controls.ListViewEx();
            this._colHosts = new System.Windows.Forms.ColumnHeader();
            this._colResult = new System.Windows.Forms.ColumnHeader();
            this._lblOffhostName = new System.Windows.Forms.Label();
            this._pbResult = new System.Windows.Forms.PictureBox();
            this._lblResult = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this._pbResult)).BeginInit();
            this.SuspendLayout();
            // 
            // _lblViewReport
            // 
            this._lblViewReport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._lblViewReport.AutoSize = true;
            this._lblViewReport.LinkColor = System.Drawing.Color.FromArgb(0, 102, 255);
            this._lblViewReport.Location = new System.Drawing.Point(358, 304);
            this._lblViewReport.Name = "_lblViewReport";
            this._lblViewReport.Size = new System.Drawing.Size(128, 13);
            this._lblViewReport.TabIndex = 1;
            this._lblViewReport.TabStop = true;
            this._lblViewReport.Text = "Report to get more details";
            this._lblViewReport.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LblViewReportLinkClicked);
            // 
            // _listSummary
            // 
            this._listSummary.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._listSummary.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._colHosts,
            this._colResult});
            this._listSummary.FullRowSelect = true;
            this._listSummary.GridLines = true;
            this._listSummary.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this._listSummary.Location = new System.Drawing.Point(0, 45);
            this._listSummary.Name = "_listSummary";
            this._listSummary.Size = new System.Drawing.Size(486, 256);
            this._listSummary.TabIndex = 2;
            this._listSummary.UseCompatibleStateImageBehavior = false;
            this._listSummary.View = System.Windows.Forms.View.Details;
            // 
            // _colHosts
            // 
            this._colHosts.Text = "Host";
            this._colHosts.Width = 150;
            // 
            // _colResult
            // 
            this._colResult.Text = "Result";
            this._colResult.Width = 310;
            // 
            // _lblOffhostName
            // 
            this._lblOffhostName.AutoSize = true;
            this._lblOffhostName.Location = new System.Drawing.Point(-3, 29);
            this._lblOffhostName.Name = "_lblOffhostName";
            this._lblOffhostName.Size = new System.Drawing.Size(90, 13);
            this._lblOffhostName.TabIndex = 3;
            this._lblOffhostName.Text = "Offhost name: {0}";
            // 
            // _pbResult
            // 
            this._pbResult.Location = new System.Drawing.Point(0, 0);
            this._pbResult.Name = "_pbResult";
            this._pbResult.Size = new System.Drawing.Size(16, 16);
            this._pbResult.TabIndex = 9;
            this._pbResult.TabStop = false;
            // 
            // _lblResult
            // 
            this._lblResult.Location = new System.Drawing.Point(19, 0);
            this._lblResult.Name = "_lblResult";
            this._lblResult.Size = new System.Drawing.Size(449, 29);
            this._lblResult.TabIndex = 10;
            this._lblResult.Text = "[TBD] Validation was successful, but one or some hosts had warnings. See the report to get details.";
            // 
            // SummaryPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._lblResult);
            this.Controls.Add(this._pbResult);
            this.Controls.Add(this._lblOffhostName);
            this.Controls.Add(this._listSummary);
            this.Controls.Add(this._lblViewReport);
            this.Name = "SummaryPage";
            this.Size = new System.Drawing.Size(486, 317);
            ((System.ComponentModel.ISupportInitialize)(this._pbResult)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.LinkLabel _lblViewReport;
        private Cyleno.Backup.Common.UI.Controls.ListViewEx _listSummary;
        private System.Windows.Forms.ColumnHeader _colHosts;
        private System.Windows.Forms.ColumnHeader _colResult;
        private System.Windows.Forms.Label _lblOffhostName;
        private System.Windows.Forms.PictureBox _pbResult;
        private System.Windows.Forms.Label _lblResult;
    }
}
