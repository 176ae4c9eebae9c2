using Cyleno.Backup.Common.Wizard;
using OffhostValidationTools.Ui.Wizard.Pages;

namespace OffhostValidationTools.Ui.Wizard
{
    partial class HvOffhostWizard
    {
        #region -= Disposing =-

        // Disposing
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HvOffhostWizard));
            _wizard = new Cyleno.Backup.Common.Wizard.WizardCtrl();
            _wDescription = new Cyleno.Backup.Common.Wizard.WizardPage();
            _descriptionPage = new DescriptionPage();
            _wPageSource = new Cyleno.Backup.Common.Wizard.WizardPage();
            _hvOffhostServer = new HvOffhostSourcePage();
            _wPageDetails = new Cyleno.Backup.Common.Wizard.WizardPage();
            _hvDetailsPage = new HvValidationToolsDetailsCtrl();
            _wPageSummary = new Cyleno.Backup.Common.Wizard.WizardPage();
            _hvSummaryPage = new SummaryPage();
            _wDescription.SuspendLayout();
            _wPageSource.SuspendLayout();
            _wPageDetails.SuspendLayout();
            _wPageSummary.SuspendLayout();
            SuspendLayout();
            // 
            // _wizard
            // 
            _wizard.BackColor = System.Drawing.SystemColors.Window;
            _wizard.Dock = System.Windows.Forms.DockStyle.Fill;
            _wizard.HeaderImage = Properties.Resources.offhostValidation;
            _wizard.HelpLink = null;
            _wizard.Location = new System.Drawing.Point(0, 0);
            _wizard.Name = "_wizard";
            _wizard.NextButtonText = "&Next >";
            _wizard.Size = new System.Drawing.Size(675, 450);
            _wizard.TabIndex = 0;
            _wizard.WizardPages.AddRange(new Cyleno.Backup.Common.Wizard.WizardPage[] { _wDescription, _wPageSource, _wPageDetails, _wPageSummary });
            _wizard.BeforeSwitchPages += WizardBeforeSwitchPages;
            _wizard.AfterSwitchPages += WizardAfterSwitchPages;
            _wizard.Finish += WizardFinish;
            _wizard.Cancel += WizardCancel;
            // 
            // _wDescription
            // 
            _wDescription.AdvancedHelpLink = "/offhost_validate_tool.html";
            _wDescription.Controls.Add(_descriptionPage);
            _wDescription.Description = "[TBD] Description";
            _wDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            _wDescription.HelpLink = "/offhost_validate_tool.html";
            _wDescription.Location = new System.Drawing.Point(0, 0);
            _wDescription.Name = "_wDescription";
            _wDescription.Size = new System.Drawing.Size(514, 338);
            _wDescription.TabIndex = 0;
            _wDescription.Title = "[TBD] Description";
            // 
            // _descriptionPage
            // 
            _descriptionPage.Location = new System.Drawing.Point(16, 13);
            _descriptionPage.Name = "_descriptionPage";
            _descriptionPage.Size = new System.Drawing.Size(486, 317);
            _descriptionPage.TabIndex = 0;
            // 
            // _wPageSource
            // 
            _wPageSource.AdvancedHelpLink = "/offhost_validate_source.html";
            _wPageSource.Controls.Add(_hvOffhostServer);
            _wPageSource.Description = "[TBD] Source";
            _wPageSource.Dock = System.Windows.Forms.DockStyle.Fill;
            _wPageSource.HelpLink = "/offhost_validate_source.html";
            _wPageSource.Location = new System.Drawing.Point(0, 0);
            _wPageSource.Name = "_wPageSource";
            _wPageSource.Size = new System.Drawing.Size(514, 338);
            _wPageSource.TabIndex = 0;
            _wPageSource.Title = "[TBD] Source";
            // 
            // _hvOffhostServer
            // 
            _hvOffhostServer.Location = new System.Drawing.Point(16, 13);
            _hvOffhostServer.Name = "_hvOffhostServer";
            _hvOffhostServer.Size = new System.Drawing.Size(486, 317);
            _hvOffhostServer.TabIndex = 0;
            // 
            // _wPageDetails
            // 
            _wPageDetails.AdvancedHelpLink = "/offhost_validate_progress.html";
            _wPageDetails.Controls.Add(_hvDetailsPage);
            _wPageDetails.Description = "[TBD] Progress";
            _wPageDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            _wPageDetails.HelpLink = "/offhost_validate_progress.html";
            _wPageDetails.Location = new System.Drawing.Point(0, 0);
            _wPageDetails.Name = "_wPageDetails";
            _wPageDetails.Size = new System.Drawing.Size(514, 338);
            _wPageDetails.TabIndex = 0;
            _wPageDetails.Title = "[TBD] Progress";
            // 
            // _hvDetailsPage
            // 
            _hvDetailsPage.Location = new System.Drawing.Point(16, 13);
            _hvDetailsPage.Name = "_hvDetailsPage";
            _hvDetailsPage.Size = new System.Drawing.Size(486, 317);
            _hvDetailsPage.TabIndex = 0;
            // 
            // _wPageSummary
            // 
            _wPageSummary.AdvancedHelpLink = "/offhost_validate_summary.html";
            _wPageSummary.Controls.Add(_hvSummaryPage);
            _wPageSummary.Description = "[TBD] Summary";
            _wPageSummary.Dock = System.Windows.Forms.DockStyle.Fill;
            _wPageSummary.HelpLink = "/offhost_validate_summary.html";
            _wPageSummary.Location = new System.Drawing.Point(0, 0);
            _wPageSummary.Name = "_wPageSummary";
            _wPageSummary.Size = new System.Drawing.Size(514, 338);
            _wPageSummary.TabIndex = 0;
            _wPageSummary.Title = "[TBD] Summary";
            // 
            // _hvSummaryPage
            // 
            _hvSummaryPage.Location = new System.Drawing.Point(16, 13);
            _hvSummaryPage.Name = "_hvSummaryPage";
            _hvSummaryPage.Size = new System.Drawing.Size(486, 317);
            _hvSummaryPage.TabIndex = 0;
            // 
            // HvOffhostWizard
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(675, 450);
            Controls.Add(_wizard);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            MaximizeBox = false;
            Name = "HvOffhostWizard";
            ShowIcon = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "[TBD] Validation Hyper-V Offhost";
            FormClosing += HvOffhostWizardFormClosing;
            _wDescription.ResumeLayout(false);
            _wPageSource.ResumeLayout(false);
            _wPageDetails.ResumeLayout(false);
            _wPageSummary.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
       
        private WizardCtrl _wizard;
        private WizardPage _wPageSource;
        private HvOffhostSourcePage _hvOffhostServer;
        private WizardPage _wPageDetails;
        private HvValidationToolsDetailsCtrl _hvDetailsPage;
        private WizardPage _wPageSummary;
        private SummaryPage _hvSummaryPage;
        private WizardPage _wDescription;
        private DescriptionPage _descriptionPage;
    }
}
