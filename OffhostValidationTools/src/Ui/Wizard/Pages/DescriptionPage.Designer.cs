namespace OffhostValidationTools.Ui.Wizard.Pages
{
    partial class DescriptionPage
    {
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code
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

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._chbSkipNext = new System.Windows.Forms.CheckBox();
            this._lblHeader = new System.Windows.Forms.Label();
            this._lblDescription = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _chbSkipNext
            // 
            this._chbSkipNext.AutoSize = true;
            this._chbSkipNext.Location = new System.Drawing.Point(0, 298);
            this._chbSkipNext.Name = "_chbSkipNext";
            this._chbSkipNext.Size = new System.Drawing.Size(181, 17);
            this._chbSkipNext.TabIndex = 0;
            this._chbSkipNext.Text = "[TBD] &Don't show this step again";
            this._chbSkipNext.UseVisualStyleBackColor = true;
            this._chbSkipNext.CheckedChanged += new System.EventHandler(this.ChbSkipNextCheckedChanged);
            // 
            // _lblHeader
            // 
            this._lblHeader.AutoSize = true;
            this._lblHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this._lblHeader.Location = new System.Drawing.Point(0, 9);
            this._lblHeader.Name = "_lblHeader";
            this._lblHeader.Size = new System.Drawing.Size(249, 20);
            this._lblHeader.TabIndex = 1;
            this._lblHeader.Text = "[TBD] Offhost validation tools:";
            // 
            // _lblDescription
            // 
            this._lblDescription.Location = new System.Drawing.Point(0, 43);
            this._lblDescription.Name = "_lblDescription";
            this._lblDescription.Size = new System.Drawing.Size(469, 55);
            this._lblDescription.TabIndex = 2;
            this._lblDescription.Text = "[TBD] This wizard runs validation tests to determine that yours Hyper-V servers is configured correctly to support backup across Hyper-V offhost proxy.";
            // 
            // DescriptionPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._lblDescription);
            this.Controls.Add(this._lblHeader);
            this.Controls.Add(this._chbSkipNext);
            this.Name = "DescriptionPage";
            this.Size = new System.Drawing.Size(486, 317);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.CheckBox _chbSkipNext;
        private System.Windows.Forms.Label _lblHeader;
        private System.Windows.Forms.Label _lblDescription;
    }
}
