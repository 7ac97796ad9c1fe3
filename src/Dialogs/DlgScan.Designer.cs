using MetroFramework;
using MetroFramework.Forms;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Agent;

namespace Agent.Dialogs
{
    partial class DlgScan
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// 필수 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region 디자이너에서 생성한 코드

        /// <summary>
        /// 디자이너 지원에 필요한 메서드입니다. 
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마세요.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelLoading = new System.Windows.Forms.Label();
            this.progressSpinner = new MetroFramework.Controls.MetroProgressSpinner();
            this.btnClose = new System.Windows.Forms.PictureBox();
            this.btnScan = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.labelScannedDevice = new System.Windows.Forms.Label();
            this.labelNoDevice = new System.Windows.Forms.Label();
            this.panelScanList = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.btnClose)).BeginInit();
            this.SuspendLayout();
            // 
            // labelLoading
            // 
            this.labelLoading.AutoSize = true;
            this.labelLoading.Font = new System.Drawing.Font("맑은 고딕", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.labelLoading.Location = new System.Drawing.Point(400, 72);
            this.labelLoading.Name = "labelLoading";
            this.labelLoading.Size = new System.Drawing.Size(69, 21);
            this.labelLoading.TabIndex = 5;
            this.labelLoading.Text = "Loading";
            // 
            // progressSpinner
            // 
            this.progressSpinner.Location = new System.Drawing.Point(374, 73);
            this.progressSpinner.Maximum = 100;
            this.progressSpinner.Name = "progressSpinner";
            this.progressSpinner.Size = new System.Drawing.Size(20, 20);
            this.progressSpinner.TabIndex = 6;
            this.progressSpinner.UseSelectable = true;
            // 
            // btnClose
            // 
            this.btnClose.Image = global::Agent.Properties.Resources.ic_close;
            this.btnClose.Location = new System.Drawing.Point(730, 10);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(60, 60);
            this.btnClose.TabIndex = 4;
            this.btnClose.TabStop = false;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnScan
            // 
            this.btnScan.Location = new System.Drawing.Point(530, 441);
            this.btnScan.Name = "btnScan";
            this.btnScan.Size = new System.Drawing.Size(109, 32);
            this.btnScan.TabIndex = 7;
            this.btnScan.Text = "재검색";
            this.btnScan.UseVisualStyleBackColor = true;
            this.btnScan.Click += new System.EventHandler(this.btnScan_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(651, 441);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(109, 32);
            this.btnOK.TabIndex = 7;
            this.btnOK.Text = "연결";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // labelScannedDevice
            // 
            this.labelScannedDevice.AutoSize = true;
            this.labelScannedDevice.Location = new System.Drawing.Point(38, 40);
            this.labelScannedDevice.Name = "labelScannedDevice";
            this.labelScannedDevice.Size = new System.Drawing.Size(69, 12);
            this.labelScannedDevice.TabIndex = 8;
            this.labelScannedDevice.Text = "검색된 기기";
            // 
            // labelNoDevice
            // 
            this.labelNoDevice.AutoSize = true;
            this.labelNoDevice.Location = new System.Drawing.Point(231, 40);
            this.labelNoDevice.Name = "labelNoDevice";
            this.labelNoDevice.Size = new System.Drawing.Size(427, 12);
            this.labelNoDevice.TabIndex = 9;
            this.labelNoDevice.Text = "검색된 스마트펜이 없습니다.\n기기 전원을 켜고 재검색 버튼을 클릭해주세요";
            // 
            // panelScanList
            // 
            this.panelScanList.Location = new System.Drawing.Point(40, 117);
            this.panelScanList.Name = "panelScanList";
            this.panelScanList.Size = new System.Drawing.Size(720, 283);
            this.panelScanList.TabIndex = 10;
            // 
            // DlgScan
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(800, 500);
            this.Controls.Add(this.labelNoDevice);
            this.Controls.Add(this.panelScanList);
            this.Controls.Add(this.progressSpinner);
            this.Controls.Add(this.labelScannedDevice);
            this.Controls.Add(this.labelLoading);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnScan);
            this.Controls.Add(this.btnClose);
            this.DoubleBuffered = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgScan";
            this.Resizable = false;
            this.Style = MetroFramework.MetroColorStyle.White;
            this.Load += new System.EventHandler(this.DlgScan_Load);
            ((System.ComponentModel.ISupportInitialize)(this.btnClose)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.PictureBox btnClose;
        private Label labelLoading;
        private MetroFramework.Controls.MetroProgressSpinner progressSpinner;
        private Button btnScan;
        private Button btnOK;
        private Label labelScannedDevice;
        private Label labelNoDevice;
        private Panel panelScanList;
    }
}
