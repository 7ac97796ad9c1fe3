namespace Agent.Panels
{
    partial class PenLightPanel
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

        private void InitializeComponent()
        {
            this.labelProfileName = new System.Windows.Forms.Label();
            this.labelMacAddress = new System.Windows.Forms.Label();
            this.btnDelete = new System.Windows.Forms.Label();
            this.btnConnect = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelProfileName
            // 
            this.labelProfileName.AutoSize = true;
            this.labelProfileName.Location = new System.Drawing.Point(19, 11);
            this.labelProfileName.Name = "labelProfileName";
            this.labelProfileName.Size = new System.Drawing.Size(38, 12);
            this.labelProfileName.TabIndex = 0;
            this.labelProfileName.Text = "label1";
            // 
            // labelMacAddress
            // 
            this.labelMacAddress.AutoSize = true;
            this.labelMacAddress.Location = new System.Drawing.Point(89, 16);
            this.labelMacAddress.Name = "labelMacAddress";
            this.labelMacAddress.Size = new System.Drawing.Size(38, 12);
            this.labelMacAddress.TabIndex = 1;
            this.labelMacAddress.Text = "label1";
            // 
            // btnDelete
            // 
            this.btnDelete.AutoSize = true;
            this.btnDelete.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnDelete.Location = new System.Drawing.Point(680, 15);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(53, 12);
            this.btnDelete.TabIndex = 2;
            this.btnDelete.Text = "등록해제";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnConnect
            // 
            this.btnConnect.AutoSize = true;
            this.btnConnect.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnConnect.Location = new System.Drawing.Point(755, 15);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(53, 12);
            this.btnConnect.TabIndex = 3;
            this.btnConnect.Text = "연결하기";
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // PenLightPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnConnect);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.labelMacAddress);
            this.Controls.Add(this.labelProfileName);
            this.Name = "PenLightPanel";
            this.Size = new System.Drawing.Size(720, 44);
            this.Load += new System.EventHandler(this.PenLightPanel_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.PenLightPanel_Paint);
            this.MouseEnter += new System.EventHandler(this.PenLightPanel_MouseEnter);
            this.MouseLeave += new System.EventHandler(this.PenLightPanel_MouseLeave);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label labelProfileName;
        private System.Windows.Forms.Label labelMacAddress;
        private System.Windows.Forms.Label btnDelete;
        private System.Windows.Forms.Label btnConnect;
    }
}
