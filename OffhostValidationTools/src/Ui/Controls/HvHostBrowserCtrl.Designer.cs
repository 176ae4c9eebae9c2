using System.Windows.Forms;
using Cyleno.Backup.UI;

namespace OffhostValidationTools.Ui.Controls
{
    public partial class HvHostBrowserCtrl
    {
        private System.ComponentModel.IContainer components;

        private Cyleno.Backup.Common.UI.Controls.ListViewEx _lvHosts;
        private ColumnHeader _colHost;
        private ColumnHeader _colDescription;


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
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
            this._lvHosts = new Cyleno.Backup.Common.UI.Controls.ListViewEx();
            this._colHost = new System.Windows.Forms.ColumnHeader();
            this._colDescription = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // _lvHosts
            // 
            this._lvHosts.CheckBoxes = true;
            this._lvHosts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._colHost,
            this._colDescription});
            this._lvHosts.Dock = System.Windows.Forms.DockStyle.Fill;
            this._lvHosts.FullRowSelect = true;
            this._lvHosts.GridLines = true;
            this._lvHosts.Location = new System.Drawing.Point(0, 0);
            this._lvHosts.Name = "_lvHosts";
            this._lvHosts.Size = new System.Drawing.Size(486, 269);
            this._lvHosts.TabIndex = 0;
            this._lvHosts.UseCompatibleStateImageBehavior = false;
            this._lvHosts.View = System.Windows.Forms.View.Details;
            this._lvHosts.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.LvHostsItemChecked);
            // 
            // _colHost
            // 
            this._colHost.Text = "Host";
            this._colHost.Width = 160;
            // 
            // _colDescription
            // 
            this._colDescription.Text = "Description";
            this._colDescription.Width = 300;
            //
            // HvHostBrowserCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._lvHosts);
            this.Name = "HvHostBrowserCtrl";
            this.Size = new System.Drawing.Size(486, 269);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
