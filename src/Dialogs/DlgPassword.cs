/*
 * Collects a four-digit pen password in one of two modes. In INPUT mode the entry goes to the
 * parent's EnterPassword. In CHANGE mode changeStep walks through the old password, the new one
 * and a confirmation, leaving newPassword, and oldPassword when step 0 ran, for the caller to read
 * after the dialog closes with OK. Code outside can report a wrong entry through SetRetryCount and
 * then SetErrorMode, and can end the dialog with CloseForm. The key filter and MaxLength limit
 * input to four digits, and Enter works like the OK button.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Agent.Models;
using MetroFramework.Forms;

namespace Agent.Dialogs
{
    public class DlgPassword : MetroForm
    {
        private SollaTro parent;
        private int resetCount;
        /// <summary>
        /// The attempt number shown in the error text; SetErrorMode closes the dialog when it
        /// equals 10.
        /// </summary>
        private int retryCount;
        public MODE formMode;
        public string oldPassword;
        public string newPassword;
        /// <summary>
        /// The CHANGE-mode position: 0 old password, 1 new password, 2 confirmation.
        /// </summary>
        private int changeStep;
        private System.ComponentModel.IContainer components = null;
        private MetroFramework.Controls.MetroLabel labelErrorMsg;
        private Button btnOK;
        private PictureBox btnClose;
        private Label labelPasswordTitle;
        private MetroFramework.Controls.MetroTextBox tbPassword;

        public DlgPassword(SollaTro parent, MODE mode = MODE.INPUT)
        {
            InitializeComponent();
            resetCount = 0;
            retryCount = 0;
            this.parent = parent;
            Icon = Properties.Resources.logo;
            tbPassword.WaterMark = Str.DLG_PasswordEnter4;
            tbPassword.UseCustomForeColor = true;
            tbPassword.WaterMarkColor = MainFrm.GetInstance().lnb_f2;
            tbPassword.WaterMarkFont = MainFrm.GetInstance().h2;
            // Replaces the designer's MaxLength of 32767, so at most four characters can be typed.
            tbPassword.MaxLength = 4;
            formMode = mode;
            MainFrm.GetInstance().SetLanguage(Settings.Instance.Language,
                                              Thread.CurrentThread);
            this.TopMost = false;
        }

        private void DlgPassword_Load(object sender, EventArgs e)
        {
            if (formMode == MODE.INPUT)
            {
                labelPasswordTitle.Text = Str.PEN_PasswordTitle;
            }
            else
            {
                // With no current password there is nothing to verify, so the change starts at the
                // new-password step.
                if (string.IsNullOrEmpty(parent.password))
                {
                    changeStep = 1;
                    labelPasswordTitle.Text = Str.DLG_ChangePasswordTitle2;
                }
                else
                {
                    labelPasswordTitle.Text = Str.DLG_ChangePasswordTitle1;
                }
            }

            tbPassword.WaterMark = Str.DLG_PasswordEnter4;
            ActiveControl = tbPassword;
            labelPasswordTitle.AutoSize = true;
            labelErrorMsg.AutoSize = true;
            labelPasswordTitle.Font = MainFrm.GetInstance().title;
            labelErrorMsg.Font = MainFrm.GetInstance().c2;
            btnOK.Font = MainFrm.GetInstance().c1;
            labelPasswordTitle.ForeColor = MainFrm.GetInstance().f1;
            labelErrorMsg.ForeColor = MainFrm.GetInstance().r1;
            btnOK.ForeColor = MainFrm.GetInstance().bg2;

            labelErrorMsg.Visible = false;
            labelErrorMsg.Location = new System.Drawing.Point(34, 152);
            btnOK.Location = new System.Drawing.Point(240, 198);
            tbPassword.ForeColor = MainFrm.GetInstance().f1;
            btnOK.Text = Str.OK;
            Util.SetBtnOption(ref btnOK, Util.BUTTON_SIZE.MEDIUM, Util.BUTTON_THEME.BLUE);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            OKProcess();
            ActiveControl = tbPassword;
        }

        private void OKProcess()
        {
            if (formMode == MODE.INPUT)
            {
                if (string.IsNullOrEmpty(tbPassword.Text))
                {
                    labelErrorMsg.Text = Str.DLG_PasswordErrorEmpty;
                    labelErrorMsg.Visible = true;
                }
                else if (tbPassword.Text.Length != 4)
                {
                    labelErrorMsg.Text = Str.DLG_PasswordError4;
                    labelErrorMsg.Visible = true;
                }
                else if (tbPassword.Text == "0000")
                {
                    // "0000" is refused and the box cleared; step 1 refuses the same value as a
                    // new password.
                    tbPassword.Text = "";
                    labelErrorMsg.Visible = true;
                    labelErrorMsg.Text = Str.DLG_ChangePasswordError0000;
                }
                else if (!parent.EnterPassword(tbPassword.Text))
                {
                    // When EnterPassword returns false, the dialog shows the disconnected message
                    // and closes with OK. On true nothing happens here: the dialog stays open
                    // until SetErrorMode or CloseForm is called.
                    MainFrm.GetInstance().MessageBoxShow(Str.DLG_Disconnected, MessageBoxButtons.OK);
                    DialogResult = DialogResult.OK;
                    Clear();
                    this.Close();
                }
            }
            else
            {
                switch (changeStep)
                {
                    // Only a four-digit entry equal to parent.password moves on. A mismatch clears
                    // the box, while empty or short entries keep their text.
                    case 0: //oldpass
                        if (string.IsNullOrEmpty(tbPassword.Text))
                        {
                            labelErrorMsg.Visible = true;
                            labelErrorMsg.Text = Str.DLG_PasswordErrorEmpty;
                        }
                        else if (tbPassword.Text.Length != 4)
                        {
                            labelErrorMsg.Visible = true;
                            labelErrorMsg.Text = Str.DLG_PasswordError4;
                        }
                        else if (parent.password != tbPassword.Text)
                        {
                            tbPassword.Text = "";
                            labelErrorMsg.Visible = true;
                            labelErrorMsg.Text = Str.DLG_ChangePasswordOld;
                        }
                        else
                        {
                            labelErrorMsg.Visible = false;
                            // Kept for the caller together with newPassword.
                            oldPassword = tbPassword.Text;
                            changeStep = 1;
                            labelPasswordTitle.Text = Str.DLG_ChangePasswordTitle2;
                            tbPassword.Text = "";
                            ActiveControl = tbPassword;
                        }
                        break;
                    case 1: //newpass

                        if (string.IsNullOrEmpty(tbPassword.Text))
                        {
                            // An empty new password asks whether to use no password at all;
                            // answering No leaves the step unchanged.
                            var result = MainFrm.GetInstance().MessageBoxShow(
                                Str.DLG_UseNoPassword, MessageBoxButtons.YesNo);
                            if (result == DialogResult.Yes)
                            {
                                // After Yes there is no break, so execution continues below. Those
                                // lines copy the text Clear has already emptied into newPassword,
                                // which stays empty, and set changeStep to 2.
                                newPassword = "";
                                DialogResult = DialogResult.OK;
                                Clear();
                                this.Close();
                            }
                            else
                            {
                                break;
                            }
                        }
                        else if (tbPassword.Text == "0000")
                        {
                            // "0000" is checked before the length. Unlike step 0, both this error
                            // and the length error clear the box.
                            tbPassword.Text = "";
                            labelErrorMsg.Visible = true;
                            labelErrorMsg.Text = Str.DLG_ChangePasswordError0000;
                            break;
                        }
                        else if (tbPassword.Text.Length != 4)
                        {
                            tbPassword.Text = "";
                            labelErrorMsg.Visible = true;
                            labelErrorMsg.Text = Str.DLG_PasswordError4;
                            break;
                        }
                        labelErrorMsg.Visible = false;
                        newPassword = tbPassword.Text;
                        changeStep = 2;
                        labelPasswordTitle.Text = Str.DLG_ChangePasswordTitle3;
                        tbPassword.Text = "";
                        ActiveControl = tbPassword;
                        break;
                    case 2: //renewpass
                        if (string.IsNullOrEmpty(tbPassword.Text))
                        {
                            labelErrorMsg.Visible = true;
                            labelErrorMsg.Text = Str.DLG_PasswordErrorEmpty;
                        }
                        else if (tbPassword.Text.Length != 4)
                        {
                            labelErrorMsg.Visible = true;
                            labelErrorMsg.Text = Str.DLG_PasswordError4;
                        }
                        else if (newPassword != tbPassword.Text)
                        {
                            // A confirmation that differs sends the user back to choose the new
                            // password again. The earlier newPassword stays until step 1
                            // overwrites it.
                            tbPassword.Text = "";
                            labelErrorMsg.Visible = true;
                            labelPasswordTitle.Text = Str.DLG_ChangePasswordTitle2;
                            labelErrorMsg.Text = Str.DLG_ChangePasswordErrorReEnter;
                            changeStep = 1;
                        }
                        else
                        {
                            // Only a matching confirmation closes with OK; newPassword then holds
                            // the chosen value.
                            DialogResult = DialogResult.OK;
                            Clear();
                            this.Close();
                        }

                        break;
                }
            }
        }

        public void SetResetCount(int count)
        {
            resetCount = count;
        }

        public void SetRetryCount(int count)
        {
            retryCount = count;
        }

        /// <summary>
        /// Re-applies the language setting to the current thread and resets the box and the error
        /// line. Every Close call in this class comes right after a Clear.
        /// </summary>
        public void Clear()
        {
            MainFrm.GetInstance().SetLanguage(Settings.Instance.Language,
                                              Thread.CurrentThread);
            tbPassword.Text = "";
            labelErrorMsg.Visible = false;
        }

        /// <summary>
        /// With isError true, a retryCount of 10 ends the dialog with Cancel. Any other count is
        /// written into the error format and the text turns the r1 colour. With false, only the
        /// error line is hidden and the text colour is left as it is.
        /// </summary>
        public void SetErrorMode(bool isError)
        {
            if (isError)
            {
                if (retryCount == 10)
                {
                    MainFrm.GetInstance().MessageBoxShow(Str.DLG_PasswordError10, MessageBoxButtons.OK);
                    DialogResult = DialogResult.Cancel;
                    Clear();
                    this.Close();
                }
                else
                {
                    string str = Str.DLG_PasswordErrorFormat;
                    // char.Parse needs a one-character string, so this handles counts 0 to 9. For
                    // example, 3 replaces every '#' with '3'.
                    labelErrorMsg.Text = str.Replace('#', char.Parse(retryCount.ToString()));
                    labelErrorMsg.Visible = true;
                    tbPassword.ForeColor = MainFrm.GetInstance().r1;
                }
            }
            else
            {
                labelErrorMsg.Visible = false;
            }
        }

        /// <summary>
        /// Blocks every key that is neither a control character nor a digit; '.' passes the first
        /// test and is blocked by the second. Enter ('\r') is a control character, so it goes
        /// through and runs OKProcess, though unlike the button it does not refocus the box.
        /// </summary>
        private void tbPassword_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsControl(e.KeyChar)
                && !char.IsDigit(e.KeyChar)
                && e.KeyChar != '.')
            {
                e.Handled = true;
            }

            if (e.KeyChar == '.')
            {
                e.Handled = true;
            }

            if (e.KeyChar == '\r')
            {
                OKProcess();
            }
        }

        /// <summary>
        /// Lets code outside the dialog close it with OK.
        /// </summary>
        public void CloseForm()
        {
            DialogResult = DialogResult.OK;
            Clear();
            this.Close();
        }

        /// <summary>
        /// The close image acts as a cancel button.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Clear();
            this.Close();
        }

        /// <summary>
        /// INPUT submits one password through EnterPassword; CHANGE runs the three-step change.
        /// </summary>
        public enum MODE
        {
            INPUT, CHANGE
        }

        /// <summary>
        /// 사용 중인 모든 리소스를 정리합니다.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelErrorMsg = new MetroFramework.Controls.MetroLabel();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.PictureBox();
            this.labelPasswordTitle = new System.Windows.Forms.Label();
            this.tbPassword = new MetroFramework.Controls.MetroTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.btnClose)).BeginInit();
            this.SuspendLayout();
            // 
            // labelErrorMsg
            // 
            this.labelErrorMsg.AutoSize = true;
            this.labelErrorMsg.FontSize = MetroFramework.MetroLabelSize.Small;
            this.labelErrorMsg.FontWeight = MetroFramework.MetroLabelWeight.Regular;
            this.labelErrorMsg.ForeColor = System.Drawing.Color.Red;
            this.labelErrorMsg.Location = new System.Drawing.Point(31, 152);
            this.labelErrorMsg.Name = "labelErrorMsg";
            this.labelErrorMsg.Size = new System.Drawing.Size(115, 15);
            this.labelErrorMsg.TabIndex = 2;
            this.labelErrorMsg.Text = "(Retry : 99, Reset: 99)";
            this.labelErrorMsg.UseCustomForeColor = true;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(216, 188);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(181, 67);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "확인";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnClose
            // 
            this.btnClose.Image = global::Agent.Properties.Resources.ic_close;
            this.btnClose.Location = new System.Drawing.Point(350, 10);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(60, 60);
            this.btnClose.TabIndex = 5;
            this.btnClose.TabStop = false;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // labelPasswordTitle
            // 
            this.labelPasswordTitle.AutoSize = true;
            this.labelPasswordTitle.Location = new System.Drawing.Point(34, 40);
            this.labelPasswordTitle.Name = "labelPasswordTitle";
            this.labelPasswordTitle.Size = new System.Drawing.Size(81, 12);
            this.labelPasswordTitle.TabIndex = 6;
            this.labelPasswordTitle.Text = "비밀번호 입력";
            // 
            // tbPassword
            // 
            this.tbPassword.CustomButton.Image = null;
            this.tbPassword.CustomButton.Location = new System.Drawing.Point(314, 2);
            this.tbPassword.CustomButton.Name = "";
            this.tbPassword.CustomButton.Size = new System.Drawing.Size(27, 27);
            this.tbPassword.CustomButton.Style = MetroFramework.MetroColorStyle.Blue;
            this.tbPassword.CustomButton.TabIndex = 1;
            this.tbPassword.CustomButton.Theme = MetroFramework.MetroThemeStyle.Light;
            this.tbPassword.CustomButton.UseSelectable = true;
            this.tbPassword.CustomButton.Visible = false;
            this.tbPassword.FontSize = MetroFramework.MetroTextBoxSize.Medium;
            this.tbPassword.Lines = new string[0];
            this.tbPassword.Location = new System.Drawing.Point(38, 117);
            this.tbPassword.MaxLength = 32767;
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.PasswordChar = '●';
            this.tbPassword.PromptText = "Enter 4 password";
            this.tbPassword.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.tbPassword.SelectedText = "";
            this.tbPassword.SelectionLength = 0;
            this.tbPassword.SelectionStart = 0;
            this.tbPassword.ShortcutsEnabled = true;
            this.tbPassword.Size = new System.Drawing.Size(344, 32);
            this.tbPassword.TabIndex = 7;
            this.tbPassword.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.tbPassword.UseCustomForeColor = true;
            this.tbPassword.UseSelectable = true;
            this.tbPassword.WaterMark = "Enter 4 password";
            this.tbPassword.WaterMarkColor = System.Drawing.Color.FromArgb(((int)(((byte)(109)))), ((int)(((byte)(109)))), ((int)(((byte)(109)))));
            this.tbPassword.WaterMarkFont = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbPassword.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbPassword_KeyPress);
            // 
            // DlgPassword
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(420, 278);
            this.Controls.Add(this.tbPassword);
            this.Controls.Add(this.labelPasswordTitle);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.labelErrorMsg);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgPassword";
            this.Resizable = false;
            this.Style = MetroFramework.MetroColorStyle.White;
            this.TopMost = true;
            this.Load += new System.EventHandler(this.DlgPassword_Load);
            ((System.ComponentModel.ISupportInitialize)(this.btnClose)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
