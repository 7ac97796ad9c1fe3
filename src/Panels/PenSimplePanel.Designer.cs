namespace Agent.Panels
{
    partial class PenSimplePanel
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
            this.labelBattery1 = new System.Windows.Forms.Label();
            this.labelMacAddress = new System.Windows.Forms.Label();
            this.btnDisconnect = new System.Windows.Forms.Button();
            this.btnDataTransfer = new System.Windows.Forms.Button();
            this.imgBattery = new System.Windows.Forms.PictureBox();
            this.labelBattery2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.imgBattery)).BeginInit();
            this.SuspendLayout();
            // 
            // labelProfileName
            // 
            this.labelProfileName.AutoSize = true;
            this.labelProfileName.Location = new System.Drawing.Point(18, 17);
            this.labelProfileName.Name = "labelProfileName";
            this.labelProfileName.Size = new System.Drawing.Size(37, 12);
            this.labelProfileName.TabIndex = 0;
            this.labelProfileName.Text = "name";
            // 
            // labelBattery1
            // 
            this.labelBattery1.AutoSize = true;
            this.labelBattery1.Location = new System.Drawing.Point(100, 17);
            this.labelBattery1.Name = "labelBattery1";
            this.labelBattery1.Size = new System.Drawing.Size(29, 12);
            this.labelBattery1.TabIndex = 1;
            this.labelBattery1.Text = "esdf";
            // 
            // labelMacAddress
            // 
            this.labelMacAddress.AutoSize = true;
            this.labelMacAddress.Location = new System.Drawing.Point(20, 50);
            this.labelMacAddress.Name = "labelMacAddress";
            this.labelMacAddress.Size = new System.Drawing.Size(38, 12);
            this.labelMacAddress.TabIndex = 2;
            this.labelMacAddress.Text = "label1";
            // 
            // btnDisconnect
            // 
            this.btnDisconnect.Location = new System.Drawing.Point(625, 16);
            this.btnDisconnect.Name = "btnDisconnect";
            this.btnDisconnect.Size = new System.Drawing.Size(110, 33);
            this.btnDisconnect.TabIndex = 6;
            this.btnDisconnect.Text = "연결해제";
            this.btnDisconnect.UseVisualStyleBackColor = true;
            this.btnDisconnect.Click += new System.EventHandler(this.btnDisconnect_Click);
            // 
            // btnDataTransfer
            // 
            this.btnDataTransfer.Location = new System.Drawing.Point(497, 17);
            this.btnDataTransfer.Name = "btnDataTransfer";
            this.btnDataTransfer.Size = new System.Drawing.Size(110, 33);
            this.btnDataTransfer.TabIndex = 7;
            this.btnDataTransfer.Text = "데이터 이동";
            this.btnDataTransfer.UseVisualStyleBackColor = true;
            this.btnDataTransfer.Visible = false;
            this.btnDataTransfer.Click += new System.EventHandler(this.btnDataTransfer_Click);
            // 
            // imgBattery
            // 
            this.imgBattery.Location = new System.Drawing.Point(205, 23);
            this.imgBattery.Name = "imgBattery";
            this.imgBattery.Size = new System.Drawing.Size(36, 15);
            this.imgBattery.TabIndex = 5;
            this.imgBattery.TabStop = false;
            // 
            // labelBattery2
            // 
            this.labelBattery2.AutoSize = true;
            this.labelBattery2.Location = new System.Drawing.Point(396, 37);
            this.labelBattery2.Name = "labelBattery2";
            this.labelBattery2.Size = new System.Drawing.Size(29, 12);
            this.labelBattery2.TabIndex = 8;
            this.labelBattery2.Text = "esdf";
            // 
            // PenSimplePanel
            // 
            this.Controls.Add(this.labelBattery2);
            this.Controls.Add(this.btnDataTransfer);
            this.Controls.Add(this.btnDisconnect);
            this.Controls.Add(this.imgBattery);
            this.Controls.Add(this.labelMacAddress);
            this.Controls.Add(this.labelBattery1);
            this.Controls.Add(this.labelProfileName);
            this.Name = "PenSimplePanel";
            this.Size = new System.Drawing.Size(720, 86);
            this.Load += new System.EventHandler(this.PenSimplePanel_Load);
            this.Click += new System.EventHandler(this.PenSimplePanel_Click);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.PenSimplePanel_Paint);
            this.MouseEnter += new System.EventHandler(this.PenSimplePanel_MouseEnter);
            this.MouseLeave += new System.EventHandler(this.PenSimplePanel_MouseLeave);
            ((System.ComponentModel.ISupportInitialize)(this.imgBattery)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label labelProfileName;
        private System.Windows.Forms.Label labelBattery1;
        private System.Windows.Forms.Label labelMacAddress;
        private System.Windows.Forms.PictureBox imgBattery;
        private System.Windows.Forms.Button btnDisconnect;
        private System.Windows.Forms.Button btnDataTransfer;
        private System.Windows.Forms.Label labelBattery2;
    }
}
