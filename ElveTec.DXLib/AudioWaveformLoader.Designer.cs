namespace ElveTec.DXLib
{
    partial class AudioWaveformLoader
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.progScroll = new System.Windows.Forms.ProgressBar();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.lblDescription = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // progScroll
            // 
            this.progScroll.BackColor = System.Drawing.SystemColors.Control;
            this.progScroll.Location = new System.Drawing.Point(12, 36);
            this.progScroll.MarqueeAnimationSpeed = 50;
            this.progScroll.Name = "progScroll";
            this.progScroll.Size = new System.Drawing.Size(415, 23);
            this.progScroll.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progScroll.TabIndex = 1;
            // 
            // cmdCancel
            // 
            this.cmdCancel.Location = new System.Drawing.Point(352, 68);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 2;
            this.cmdCancel.Text = "Close";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // lblDescription
            // 
            this.lblDescription.AutoSize = true;
            this.lblDescription.Location = new System.Drawing.Point(12, 20);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(54, 13);
            this.lblDescription.TabIndex = 3;
            this.lblDescription.Text = "Loading...";
            // 
            // AudioWaveformLoader
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(439, 103);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.progScroll);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AudioWaveformLoader";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Generating Waveform";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.AudioWaveformLoader_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AudioWaveformLoader_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ProgressBar progScroll;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Label lblDescription;
    }
}
