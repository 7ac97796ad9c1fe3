using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using MetroFramework;
using MetroFramework.Forms;

namespace Agent.Dialogs
{
    partial class DlgNewName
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
            this.tbNewName = new MetroFramework.Controls.MetroTextBox();
            this.labelNewName = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.PictureBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.labelErrorMsg = new MetroFramework.Controls.MetroLabel();
            ((System.ComponentModel.ISupportInitialize)(this.btnClose)).BeginInit();
            this.SuspendLayout();
            // 
            // tbNewName
            // 
            // 
            // 
            // 
            this.tbNewName.CustomButton.Image = null;
            this.tbNewName.CustomButton.Location = new System.Drawing.Point(312, 2);
            this.tbNewName.CustomButton.Name = "";
            this.tbNewName.CustomButton.Size = new System.Drawing.Size(25, 25);
            this.tbNewName.CustomButton.Style = MetroFramework.MetroColorStyle.Blue;
            this.tbNewName.CustomButton.TabIndex = 1;
            this.tbNewName.CustomButton.Theme = MetroFramework.MetroThemeStyle.Light;
            this.tbNewName.CustomButton.UseSelectable = true;
            this.tbNewName.CustomButton.Visible = false;
            this.tbNewName.FontSize = MetroFramework.MetroTextBoxSize.Medium;
            // 
            // 
            // 
            this.tbNewName.Lines = new string[0];
            this.tbNewName.Location = new System.Drawing.Point(40, 117);
            this.tbNewName.MaxLength = 32767;
            this.tbNewName.Name = "tbNewName";
            this.tbNewName.PasswordChar = '\0';
            this.tbNewName.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.tbNewName.SelectedText = "";
            this.tbNewName.SelectionLength = 0;
            this.tbNewName.SelectionStart = 0;
            this.tbNewName.ShortcutsEnabled = true;
            this.tbNewName.Size = new System.Drawing.Size(340, 30);
            this.tbNewName.TabIndex = 12;
            this.tbNewName.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.tbNewName.UseCustomForeColor = true;
            this.tbNewName.UseSelectable = true;
            this.tbNewName.WaterMarkColor = System.Drawing.Color.FromArgb(((int)(((byte)(109)))), ((int)(((byte)(109)))), ((int)(((byte)(109)))));
            this.tbNewName.WaterMarkFont = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel);
            this.tbNewName.TextChanged += new System.EventHandler(this.tbNewName_TextChanged);
            this.tbNewName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbNewName_KeyPress);
            // 
            // labelNewName
            // 
            this.labelNewName.AutoSize = true;
            this.labelNewName.Location = new System.Drawing.Point(23, 43);
            this.labelNewName.Name = "labelNewName";
            this.labelNewName.Size = new System.Drawing.Size(85, 12);
            this.labelNewName.TabIndex = 11;
            this.labelNewName.Text = "기기 이름 설정";
            // 
            // btnClose
            // 
            this.btnClose.Image = global::Agent.Properties.Resources.ic_close;
            this.btnClose.Location = new System.Drawing.Point(350, 10);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(60, 60);
            this.btnClose.TabIndex = 10;
            this.btnClose.TabStop = false;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(201, 191);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(181, 67);
            this.btnOK.TabIndex = 9;
            this.btnOK.Text = "확인";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // labelErrorMsg
            // 
            this.labelErrorMsg.AutoSize = true;
            this.labelErrorMsg.FontSize = MetroFramework.MetroLabelSize.Small;
            this.labelErrorMsg.FontWeight = MetroFramework.MetroLabelWeight.Regular;
            this.labelErrorMsg.ForeColor = System.Drawing.Color.Red;
            this.labelErrorMsg.Location = new System.Drawing.Point(25, 155);
            this.labelErrorMsg.Name = "labelErrorMsg";
            this.labelErrorMsg.Size = new System.Drawing.Size(115, 15);
            this.labelErrorMsg.TabIndex = 8;
            this.labelErrorMsg.Text = "(Retry : 99, Reset: 99)";
            this.labelErrorMsg.UseCustomForeColor = true;
            // 
            // DlgNewName
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(420, 278);
            this.Controls.Add(this.tbNewName);
            this.Controls.Add(this.labelNewName);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.labelErrorMsg);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgNewName";
            this.Resizable = false;
            this.Style = MetroFramework.MetroColorStyle.White;
            this.Load += new System.EventHandler(this.NewName_Load);
            ((System.ComponentModel.ISupportInitialize)(this.btnClose)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private MetroFramework.Controls.MetroTextBox tbNewName;
        private Label labelNewName;
        private System.Windows.Forms.PictureBox btnClose;
        private Button btnOK;
        private MetroFramework.Controls.MetroLabel labelErrorMsg;
    }
}
