using System.Windows.Forms;
using Cyleno.Backup.Common.UI.Controls;

namespace OffhostValidationTools.Ui.Controls
{
   partial class HvOffhostCtrl
   {
      /// <summary> 
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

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
          this._cbOffHosts = new ComboBoxEx();
          this.SuspendLayout();
          // 
          // _cbOffHosts
          // 
          this._cbOffHosts.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)  
            | AnchorStyles.Left)
            | AnchorStyles.Right)); 
          this._cbOffHosts.DropDownStyle = ComboBoxStyle.DropDownList;
          this._cbOffHosts.FormattingEnabled = true;
          this._cbOffHosts.Location = new System.Drawing.Point(0, 0);
          this._cbOffHosts.Name = "_cbOffHosts";
          this._cbOffHosts.Size = new System.Drawing.Size(486, 21);
          this._cbOffHosts.TabIndex = 0;
          this._cbOffHosts.SelectedIndexChanged += new System.EventHandler(this.CbOffHostsSelectedIndexChanged);
          // 
          // HvOffhostCtrl
          // 
          this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
          this.Controls.Add(this._cbOffHosts);
          this.Name = "HvOffhostCtrl";
          this.Size = new System.Drawing.Size(486, 21);
          this.ResumeLayout(false);
      }

      #endregion

      private ComboBoxEx _cbOffHosts;
   }
}
