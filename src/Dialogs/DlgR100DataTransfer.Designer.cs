namespace Agent.Dialogs
{
    partial class DlgR100DataTransfer
    {
        /// <summary>
        /// 필수 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 사용 중인 모든 리소스를 정리합니다.
        /// </summary>
        /// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form 디자이너에서 생성한 코드

        /// <summary>
        /// 디자이너 지원에 필요한 메서드입니다. 이 메서드의 내용을
        /// 코드 편집기로 수정하지 마세요.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnClose = new System.Windows.Forms.PictureBox();
            this.labelTitle = new System.Windows.Forms.Label();
            this.panelMain = new System.Windows.Forms.Panel();
            this.labelNotice0 = new System.Windows.Forms.Label();
            this.imgComplete = new System.Windows.Forms.PictureBox();
            this.labelLocation2 = new System.Windows.Forms.Label();
            this.labelLocation = new System.Windows.Forms.Label();
            this.labelComplete = new System.Windows.Forms.Label();
            this.labelNotice1 = new System.Windows.Forms.Label();
            this.labelFileCount = new System.Windows.Forms.Label();
            this.labelPercent = new System.Windows.Forms.Label();
            this.labelNotice2 = new System.Windows.Forms.Label();
            this.progressBar = new MetroFramework.Controls.MetroProgressBar();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.btnClose)).BeginInit();
            this.panelMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgComplete)).BeginInit();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            this.btnClose.Image = global::Agent.Properties.Resources.ic_close;
            this.btnClose.Location = new System.Drawing.Point(730, 10);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(60, 60);
            this.btnClose.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.btnClose.TabIndex = 0;
            this.btnClose.TabStop = false;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.Location = new System.Drawing.Point(40, 40);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(107, 12);
            this.labelTitle.TabIndex = 1;
            this.labelTitle.Text = "RECO 데이터 이동";
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.labelNotice0);
            this.panelMain.Controls.Add(this.imgComplete);
            this.panelMain.Controls.Add(this.labelLocation2);
            this.panelMain.Controls.Add(this.labelLocation);
            this.panelMain.Controls.Add(this.labelComplete);
            this.panelMain.Controls.Add(this.labelNotice1);
            this.panelMain.Controls.Add(this.labelFileCount);
            this.panelMain.Controls.Add(this.labelPercent);
            this.panelMain.Controls.Add(this.labelNotice2);
            this.panelMain.Controls.Add(this.progressBar);
            this.panelMain.Location = new System.Drawing.Point(40, 117);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(720, 283);
            this.panelMain.TabIndex = 2;
            this.panelMain.Paint += new System.Windows.Forms.PaintEventHandler(this.panelMain_Paint);
            // 
            // labelNotice0
            // 
            this.labelNotice0.AutoSize = true;
            this.labelNotice0.Location = new System.Drawing.Point(58, 172);
            this.labelNotice0.Name = "labelNotice0";
            this.labelNotice0.Size = new System.Drawing.Size(199, 12);
            this.labelNotice0.TabIndex = 6;
            this.labelNotice0.Text = "* 필기 데이터를 변환하는 중입니다.";
            // 
            // imgComplete
            // 
            this.imgComplete.Image = global::Agent.Properties.Resources.ic_checkmark;
            this.imgComplete.Location = new System.Drawing.Point(322, 47);
            this.imgComplete.Name = "imgComplete";
            this.imgComplete.Size = new System.Drawing.Size(79, 84);
            this.imgComplete.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.imgComplete.TabIndex = 5;
            this.imgComplete.TabStop = false;
            // 
            // labelLocation2
            // 
            this.labelLocation2.AutoSize = true;
            this.labelLocation2.Location = new System.Drawing.Point(479, 211);
            this.labelLocation2.Name = "labelLocation2";
            this.labelLocation2.Size = new System.Drawing.Size(191, 12);
            this.labelLocation2.TabIndex = 5;
            this.labelLocation2.Text = "C:\\USER\\SAMPLEUSER\\MelroVex";
            // 
            // labelLocation
            // 
            this.labelLocation.AutoSize = true;
            this.labelLocation.Location = new System.Drawing.Point(411, 211);
            this.labelLocation.Name = "labelLocation";
            this.labelLocation.Size = new System.Drawing.Size(65, 12);
            this.labelLocation.TabIndex = 5;
            this.labelLocation.Text = "저장 위치 :";
            // 
            // labelComplete
            // 
            this.labelComplete.AutoSize = true;
            this.labelComplete.Location = new System.Drawing.Point(210, 147);
            this.labelComplete.Name = "labelComplete";
            this.labelComplete.Size = new System.Drawing.Size(121, 12);
            this.labelComplete.TabIndex = 5;
            this.labelComplete.Text = "데이터 가져오기 완료";
            // 
            // labelNotice1
            // 
            this.labelNotice1.AutoSize = true;
            this.labelNotice1.Location = new System.Drawing.Point(58, 199);
            this.labelNotice1.Name = "labelNotice1";
            this.labelNotice1.Size = new System.Drawing.Size(311, 12);
            this.labelNotice1.TabIndex = 5;
            this.labelNotice1.Text = "* 데이터 백업 도중 USB 연결 해제시 작업이 중단됩니다.";
            // 
            // labelFileCount
            // 
            this.labelFileCount.AutoSize = true;
            this.labelFileCount.Location = new System.Drawing.Point(620, 169);
            this.labelFileCount.Name = "labelFileCount";
            this.labelFileCount.Size = new System.Drawing.Size(37, 12);
            this.labelFileCount.TabIndex = 4;
            this.labelFileCount.Text = "1 / 60";
            this.labelFileCount.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelPercent
            // 
            this.labelPercent.AutoSize = true;
            this.labelPercent.Location = new System.Drawing.Point(340, 87);
            this.labelPercent.Name = "labelPercent";
            this.labelPercent.Size = new System.Drawing.Size(27, 12);
            this.labelPercent.TabIndex = 4;
            this.labelPercent.Text = "94%";
            // 
            // labelNotice2
            // 
            this.labelNotice2.AutoSize = true;
            this.labelNotice2.Location = new System.Drawing.Point(58, 227);
            this.labelNotice2.Name = "labelNotice2";
            this.labelNotice2.Size = new System.Drawing.Size(211, 12);
            this.labelNotice2.TabIndex = 3;
            this.labelNotice2.Text = "* 완료될 때까지 잠시만 기다려주세요.";
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(60, 152);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(600, 5);
            this.progressBar.TabIndex = 2;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(656, 434);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(104, 30);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "확인";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(499, 434);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(104, 30);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "취소";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // DlgR100DataTransfer
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(800, 500);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.btnClose);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgR100DataTransfer";
            this.Resizable = false;
            this.Style = MetroFramework.MetroColorStyle.White;
            this.TopMost = true;
            this.Load += new System.EventHandler(this.DlgR100DataTransfer_Load);
            this.Shown += new System.EventHandler(this.DlgR100DataTransfer_Shown);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.DlgR100DataTransfer_Paint);
            ((System.ComponentModel.ISupportInitialize)(this.btnClose)).EndInit();
            this.panelMain.ResumeLayout(false);
            this.panelMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgComplete)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox btnClose;
        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.Label labelNotice1;
        private System.Windows.Forms.Label labelPercent;
        private System.Windows.Forms.Label labelNotice2;
        private MetroFramework.Controls.MetroProgressBar progressBar;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.PictureBox imgComplete;
        private System.Windows.Forms.Label labelLocation2;
        private System.Windows.Forms.Label labelLocation;
        private System.Windows.Forms.Label labelComplete;
        private System.Windows.Forms.Label labelFileCount;
        private System.Windows.Forms.Label labelNotice0;
    }
}
