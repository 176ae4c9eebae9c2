namespace OffhostValidationTools.Ui.Wizard.Pages
{
    partial class HvValidationToolsDetailsCtrl
    {
        /// <summary> 
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Cyleno.Backup.Common.UI.Controls.ListViewEx _listLog;
        private System.Windows.Forms.ColumnHeader _chAction;
        private System.Windows.Forms.ColumnHeader _chDuration;
        private System.Windows.Forms.ProgressBar _progress;
        private System.Windows.Forms.Label _lblJobProgressLabel;
        private System.Windows.Forms.Label _lblHostsCounts;
        private System.Windows.Forms.ContextMenuStrip _contextMenu;
        private System.Windows.Forms.ToolStripMenuItem copyToClipboardToolStripMenuItem;
        private System.Windows.Forms.Label _lblLog;
        private System.Windows.Forms.LinkLabel _lblCancel;
        private System.Windows.Forms.Label _lblProgress;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._progress = new System.Windows.Forms.ProgressBar();
            this._lblJobProgressLabel = new System.Windows.Forms.Label();
            this._lblHostsCounts = new System.Windows.Forms.Label();
            this._contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyToClipboardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._listLog = new Cyleno.Backup.Common.UI.Controls.ListViewEx();
            this._chAction = new System.Windows.Forms.ColumnHeader();
            this._chDuration = new System.Windows.Forms.ColumnHeader();
            this._lblLog = new System.Windows.Forms.Label();
            this._lblCancel = new System.Windows.Forms.LinkLabel();
            this._lblProgress = new System.Windows.Forms.Label();
            this._contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // _progress
            // 
            this._progress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this._progress.Location = new System.Drawing.Point(0, 17);
            this._progress.Name = "_progress";
            this._progress.Size = new System.Drawing.Size(486, 21);
            this._progress.TabIndex = 12;
            // 
            // _lblJobProgressLabel
            // 
            this._lblJobProgressLabel.AutoSize = true;
            this._lblJobProgressLabel.Location = new System.Drawing.Point(-3, 0);
            this._lblJobProgressLabel.Name = "_lblJobProgressLabel";
            this._lblJobProgressLabel.Size = new System.Drawing.Size(130, 13);
            this._lblJobProgressLabel.TabIndex = 13;
            this._lblJobProgressLabel.Text = "[TBD] Validation progress:";
            // 
            // _lblHostsCounts
            // 
            this._lblHostsCounts.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._lblHostsCounts.Location = new System.Drawing.Point(333, 0);
            this._lblHostsCounts.Name = "_lblHostsCounts";
            this._lblHostsCounts.Size = new System.Drawing.Size(153, 13);
            this._lblHostsCounts.TabIndex = 14;
            this._lblHostsCounts.Text = "0 of 0 Host (s)";
            this._lblHostsCounts.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // _contextMenu
            // 
            this._contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToClipboardToolStripMenuItem});
            this._contextMenu.Name = "_contextMenu";
            this._contextMenu.Size = new System.Drawing.Size(175, 26);
            this._contextMenu.VisibleChanged += new System.EventHandler(this.ContextMenuVisibleChanged);
            // 
            // copyToClipboardToolStripMenuItem
            // 
            this.copyToClipboardToolStripMenuItem.Name = "copyToClipboardToolStripMenuItem";
            this.copyToClipboardToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
            this.copyToClipboardToolStripMenuItem.Text = "Copy To Clipboard";
            this.copyToClipboardToolStripMenuItem.Click += new System.EventHandler(this.CopyToClipboardToolStripMenuItemClick);
            // 
            // _listLog
            // 
            this._listLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this._listLog.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._chAction,
            this._chDuration});
            this._listLog.ContextMenuStrip = this._contextMenu;
            this._listLog.FullRowSelect = true;
            this._listLog.GridLines = true;
            this._listLog.Location = new System.Drawing.Point(0, 62);
            this._listLog.Name = "_listLog";
            this._listLog.Size = new System.Drawing.Size(486, 253);
            this._listLog.TabIndex = 0;
            this._listLog.UseCompatibleStateImageBehavior = false;
            this._listLog.View = System.Windows.Forms.View.Details;
            this._listLog.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ListLogKeyDown);
            // 
            // _chAction
            // 
            this._chAction.Text = "Action";
            this._chAction.Width = 393;
            // 
            // _chDuration
            // 
            this._chDuration.Text = "Duration";
            this._chDuration.Width = 70;
            // 
            // _lblLog
            // 
            this._lblLog.AutoSize = true;
            this._lblLog.Location = new System.Drawing.Point(-3, 43);
            this._lblLog.Name = "_lblLog";
            this._lblLog.Size = new System.Drawing.Size(59, 13);
            this._lblLog.TabIndex = 15;
            this._lblLog.Text = "[TBD] Log:";
            // 
            // _lblCancel
            // 
            this._lblCancel.AutoSize = true;
            this._lblCancel.Enabled = false;
            this._lblCancel.LinkColor = System.Drawing.Color.FromArgb(0, 102, 255);
            this._lblCancel.Location = new System.Drawing.Point(420, 43);
            this._lblCancel.Name = "_lblCancel";
            this._lblCancel.Size = new System.Drawing.Size(63, 13);
            this._lblCancel.TabIndex = 16;
            this._lblCancel.TabStop = true;
            this._lblCancel.Text = "Cancel task";
            this._lblCancel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LblCancelLinkClicked);
            // 
            // _lblProgress
            // 
            this._lblProgress.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._lblProgress.Location = new System.Drawing.Point(0, 17);
            this._lblProgress.Name = "_lblProgress";
            this._lblProgress.Size = new System.Drawing.Size(486, 21);
            this._lblProgress.TabIndex = 17;
            this._lblProgress.Text = "label2";
            this._lblProgress.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this._lblProgress.Visible = false;
            // 
            // HvValidationToolsDetailsCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._progress);
            this.Controls.Add(this._lblProgress);
            this.Controls.Add(this._lblCancel);
            this.Controls.Add(this._lblLog);
            this.Controls.Add(this._lblHostsCounts);
            this.Controls.Add(this._lblJobProgressLabel);
            this.Controls.Add(this._listLog);
            this.Name = "HvValidationToolsDetailsCtrl";
            this.Size = new System.Drawing.Size(486, 317);
            this._contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
