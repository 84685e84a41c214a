namespace FenleTro
{
    partial class MainForm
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

        private System.Windows.Forms.PictureBox PictureBoxBoard;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.PictureBoxBoard = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.PictureBoxBoard)).BeginInit();
			this.SuspendLayout();
			// 
			// PictureBoxBoard
			// 
			this.PictureBoxBoard.Location = new System.Drawing.Point(12, 12);
			this.PictureBoxBoard.Name = "PictureBoxBoard";
			this.PictureBoxBoard.Size = new System.Drawing.Size(400, 400);
			this.PictureBoxBoard.TabIndex = 6;
			this.PictureBoxBoard.TabStop = false;
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(425, 424);
			this.Controls.Add(this.PictureBoxBoard);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "MainForm";
			this.Text = "NORMELOR Chess";
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.PictureBoxBoard)).EndInit();
			this.ResumeLayout(false);
        }

        #endregion
    }
}
