/*
 * Asks the user for a new name, starting from the name passed in, and hands it back through the
 * public newName field with DialogResult.OK. Both the OK button and Enter in the text box run the
 * same check, which trims the text and accepts only 1 to 24 characters. The close button returns
 * Cancel and leaves newName unset.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using MetroFramework;
using MetroFramework.Forms;
using Agent;
using Agent.Models;
using Agent.Properties;

namespace Agent.Dialogs
{
    public partial class DlgNewName : MetroForm
    {
        /// <summary>
        /// Filled only when OKProcess accepts the input; read it after the dialog returns OK.
        /// </summary>
        public String newName;

        public DlgNewName(String initialName)
        {
            InitializeComponent();
            tbNewName.Text = initialName;
            // Applies the configured language before Load reads the Str texts.
            MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, System.Threading.Thread.CurrentThread);
            this.Icon = Resources.logo;
        }

        private void NewName_Load(object sender, EventArgs e)
        {
            labelNewName.Text = Str.PEN_SetName;
            btnOK.Text = Str.OK;
            this.ActiveControl = tbNewName;
            // The whole preset name starts selected, so typing replaces it.
            tbNewName.SelectAll();

            labelNewName.AutoSize = true;
            labelErrorMsg.AutoSize = true;

            labelNewName.Font = MainFrm.GetInstance().title;
            labelErrorMsg.Font = MainFrm.GetInstance().c2;
            btnOK.Font = MainFrm.GetInstance().c1;

            labelNewName.ForeColor = MainFrm.GetInstance().f1;
            labelErrorMsg.ForeColor = MainFrm.GetInstance().r1;
            btnOK.ForeColor = MainFrm.GetInstance().bg2;

            labelErrorMsg.Visible = false;

            labelErrorMsg.Location = new Point(40, 152);
            btnOK.Location = new Point(240, 198);
            tbNewName.ForeColor = MainFrm.GetInstance().f1;

            Util.SetBtnOption(ref btnOK, Util.BUTTON_SIZE.MEDIUM, 0);

        }

        private void tbNewName_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter submits the same way as the OK button.
            if (e.KeyChar == '\r')
            {
                OKProcess();
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            OKProcess();
        }

        private void OKProcess()
        {
            tbNewName.Text = tbNewName.Text.Trim();
            // Checked after trimming, so "  Pen 1 " becomes "Pen 1" (5 characters) and passes,
            // while blank input or 25 characters fails, clears the box and shows the error.
            if (tbNewName.Text == "" || tbNewName.Text.Length > 24)
            {
                tbNewName.Text = "";
                labelErrorMsg.Visible = true;
                labelErrorMsg.Text = Str.DLG_NewNameError;
                return;
            }
            newName = tbNewName.Text;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void tbNewName_TextChanged(object sender, EventArgs e)
        {
            // Drops leading whitespace as it is typed; trailing spaces are kept until OKProcess
            // trims them.
            tbNewName.Text = tbNewName.Text.TrimStart();
        }
    }
}
