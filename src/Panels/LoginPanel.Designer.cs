namespace Agent.Panels
{
    partial class LoginPanel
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
            this.labelLoginTitle = new System.Windows.Forms.Label();
            this.labelFirst = new System.Windows.Forms.Label();
            this.labelServiceInfo = new System.Windows.Forms.Label();
            this.labelCopyright = new System.Windows.Forms.Label();
            this.linkLabelGuest = new System.Windows.Forms.LinkLabel();
            this.btnGoogleLogin = new System.Windows.Forms.Panel();
            this.labelGoogleLogin = new System.Windows.Forms.Label();
            this.imgGoogle = new System.Windows.Forms.PictureBox();
            this.imgLogo = new System.Windows.Forms.PictureBox();
            this.btnClose = new System.Windows.Forms.PictureBox();
            this.btnAppleLogin = new System.Windows.Forms.Panel();
            this.labelAppleLogin = new System.Windows.Forms.Label();
            this.imgApple = new System.Windows.Forms.PictureBox();
            this.btnGoogleLogin.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgGoogle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgLogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnClose)).BeginInit();
            this.btnAppleLogin.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgApple)).BeginInit();
            this.SuspendLayout();
            // 
            // labelLoginTitle
            // 
            this.labelLoginTitle.AutoSize = true;
            this.labelLoginTitle.Location = new System.Drawing.Point(543, 224);
            this.labelLoginTitle.Name = "labelLoginTitle";
            this.labelLoginTitle.Size = new System.Drawing.Size(109, 12);
            this.labelLoginTitle.TabIndex = 0;
            this.labelLoginTitle.Text = "Example 통합 로그인";
            // 
            // labelFirst
            // 
            this.labelFirst.AutoSize = true;
            this.labelFirst.Location = new System.Drawing.Point(496, 272);
            this.labelFirst.Name = "labelFirst";
            this.labelFirst.Size = new System.Drawing.Size(87, 12);
            this.labelFirst.TabIndex = 1;
            this.labelFirst.Text = "처음 오셨나요?";
            // 
            // labelServiceInfo
            // 
            this.labelServiceInfo.AutoSize = true;
            this.labelServiceInfo.Cursor = System.Windows.Forms.Cursors.Hand;
            this.labelServiceInfo.Location = new System.Drawing.Point(629, 272);
            this.labelServiceInfo.Name = "labelServiceInfo";
            this.labelServiceInfo.Size = new System.Drawing.Size(69, 12);
            this.labelServiceInfo.TabIndex = 2;
            this.labelServiceInfo.Text = "서비스 안내";
            this.labelServiceInfo.Click += new System.EventHandler(this.labelServiceInfo_Click);
            // 
            // labelCopyright
            // 
            this.labelCopyright.AutoSize = true;
            this.labelCopyright.Location = new System.Drawing.Point(375, 516);
            this.labelCopyright.Name = "labelCopyright";
            this.labelCopyright.Size = new System.Drawing.Size(417, 12);
            this.labelCopyright.TabIndex = 2;
            this.labelCopyright.Text = "Copyright © 2020 By Example Company. All rights reserved.";
            // 
            // linkLabelGuest
            // 
            this.linkLabelGuest.AutoSize = true;
            this.linkLabelGuest.Location = new System.Drawing.Point(397, 473);
            this.linkLabelGuest.Name = "linkLabelGuest";
            this.linkLabelGuest.Size = new System.Drawing.Size(78, 12);
            this.linkLabelGuest.TabIndex = 3;
            this.linkLabelGuest.TabStop = true;
            this.linkLabelGuest.Text = "Guest 로그인";
            // 
            // btnGoogleLogin
            // 
            this.btnGoogleLogin.Controls.Add(this.labelGoogleLogin);
            this.btnGoogleLogin.Controls.Add(this.imgGoogle);
            this.btnGoogleLogin.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnGoogleLogin.Location = new System.Drawing.Point(420, 343);
            this.btnGoogleLogin.Name = "btnGoogleLogin";
            this.btnGoogleLogin.Size = new System.Drawing.Size(280, 45);
            this.btnGoogleLogin.TabIndex = 4;
            // 
            // labelGoogleLogin
            // 
            this.labelGoogleLogin.AutoSize = true;
            this.labelGoogleLogin.Location = new System.Drawing.Point(123, 18);
            this.labelGoogleLogin.Name = "labelGoogleLogin";
            this.labelGoogleLogin.Size = new System.Drawing.Size(85, 12);
            this.labelGoogleLogin.TabIndex = 7;
            this.labelGoogleLogin.Text = "Google 로그인";
            // 
            // imgGoogle
            // 
            this.imgGoogle.Location = new System.Drawing.Point(54, 8);
            this.imgGoogle.Name = "imgGoogle";
            this.imgGoogle.Size = new System.Drawing.Size(28, 34);
            this.imgGoogle.TabIndex = 6;
            this.imgGoogle.TabStop = false;
            // 
            // imgLogo
            // 
            this.imgLogo.Location = new System.Drawing.Point(25, 16);
            this.imgLogo.Name = "imgLogo";
            this.imgLogo.Size = new System.Drawing.Size(268, 92);
            this.imgLogo.TabIndex = 5;
            this.imgLogo.TabStop = false;
            // 
            // btnClose
            // 
            this.btnClose.Image = global::Agent.Properties.Resources.ic_tray_close;
            this.btnClose.Location = new System.Drawing.Point(1210, 10);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(30, 30);
            this.btnClose.TabIndex = 6;
            this.btnClose.TabStop = false;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnAppleLogin
            // 
            this.btnAppleLogin.Controls.Add(this.labelAppleLogin);
            this.btnAppleLogin.Controls.Add(this.imgApple);
            this.btnAppleLogin.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnAppleLogin.Location = new System.Drawing.Point(420, 391);
            this.btnAppleLogin.Name = "btnAppleLogin";
            this.btnAppleLogin.Size = new System.Drawing.Size(280, 45);
            this.btnAppleLogin.TabIndex = 8;
            // 
            // labelAppleLogin
            // 
            this.labelAppleLogin.AutoSize = true;
            this.labelAppleLogin.Location = new System.Drawing.Point(123, 18);
            this.labelAppleLogin.Name = "labelAppleLogin";
            this.labelAppleLogin.Size = new System.Drawing.Size(77, 12);
            this.labelAppleLogin.TabIndex = 7;
            this.labelAppleLogin.Text = "Apple 로그인";
            // 
            // imgApple
            // 
            this.imgApple.Location = new System.Drawing.Point(54, 8);
            this.imgApple.Name = "imgApple";
            this.imgApple.Size = new System.Drawing.Size(28, 34);
            this.imgApple.TabIndex = 6;
            this.imgApple.TabStop = false;
            // 
            // LoginPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnAppleLogin);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.imgLogo);
            this.Controls.Add(this.btnGoogleLogin);
            this.Controls.Add(this.linkLabelGuest);
            this.Controls.Add(this.labelCopyright);
            this.Controls.Add(this.labelServiceInfo);
            this.Controls.Add(this.labelFirst);
            this.Controls.Add(this.labelLoginTitle);
            this.Name = "LoginPanel";
            this.Size = new System.Drawing.Size(1250, 900);
            this.Load += new System.EventHandler(this.LoginPanel_Load);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.LoginPanel_MouseDown);
            this.btnGoogleLogin.ResumeLayout(false);
            this.btnGoogleLogin.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgGoogle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgLogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnClose)).EndInit();
            this.btnAppleLogin.ResumeLayout(false);
            this.btnAppleLogin.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgApple)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label labelLoginTitle;
        private System.Windows.Forms.Label labelFirst;
        private System.Windows.Forms.Label labelServiceInfo;
        private System.Windows.Forms.Label labelCopyright;
        private System.Windows.Forms.LinkLabel linkLabelGuest;
        private System.Windows.Forms.Panel btnGoogleLogin;
        private System.Windows.Forms.Label labelGoogleLogin;
        private System.Windows.Forms.PictureBox imgGoogle;
        private System.Windows.Forms.PictureBox imgLogo;
        private System.Windows.Forms.PictureBox btnClose;
        private System.Windows.Forms.Panel btnAppleLogin;
        private System.Windows.Forms.Label labelAppleLogin;
        private System.Windows.Forms.PictureBox imgApple;
    }
}
