namespace PatchProgram
{
    partial class Preconfig
    {
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Preconfig));
            this.spath = new System.Windows.Forms.TextBox();
            this.PictureBox1 = new System.Windows.Forms.PictureBox();
            this.preptext = new System.Windows.Forms.Label();
            this.ProgressBar1 = new System.Windows.Forms.ProgressBar();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // spath
            // 
            this.spath.Location = new System.Drawing.Point(225, 72);
            this.spath.Name = "spath";
            this.spath.Size = new System.Drawing.Size(100, 20);
            this.spath.TabIndex = 34;
            this.spath.Visible = false;
            // 
            // PictureBox1
            // 
            this.PictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.PictureBox1.Image = global::PatchProgram.Properties.Resources.favicon;
            this.PictureBox1.Location = new System.Drawing.Point(12, 12);
            this.PictureBox1.Name = "PictureBox1";
            this.PictureBox1.Size = new System.Drawing.Size(540, 119);
            this.PictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.PictureBox1.TabIndex = 33;
            this.PictureBox1.TabStop = false;
            // 
            // preptext
            // 
            this.preptext.AutoSize = true;
            this.preptext.Location = new System.Drawing.Point(12, 150);
            this.preptext.Name = "preptext";
            this.preptext.Size = new System.Drawing.Size(178, 13);
            this.preptext.TabIndex = 32;
            this.preptext.Text = "Preparing to execute Patch Program";
            // 
            // ProgressBar1
            // 
            this.ProgressBar1.Location = new System.Drawing.Point(12, 137);
            this.ProgressBar1.Name = "ProgressBar1";
            this.ProgressBar1.Size = new System.Drawing.Size(541, 10);
            this.ProgressBar1.TabIndex = 31;
            // 
            // Preconfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(567, 173);
            this.Controls.Add(this.spath);
            this.Controls.Add(this.PictureBox1);
            this.Controls.Add(this.preptext);
            this.Controls.Add(this.ProgressBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Preconfig";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.Preconfig_Load);
            this.Shown += new System.EventHandler(this.Preconfig_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        internal System.Windows.Forms.TextBox spath;
        internal System.Windows.Forms.Label preptext;
        internal System.Windows.Forms.ProgressBar ProgressBar1;
        protected internal System.Windows.Forms.PictureBox PictureBox1;
    }
}
