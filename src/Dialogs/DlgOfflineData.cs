/*
 * Lists the offline notes held in the SollaTro's offList as a column of OfflineDataPanel rows
 * inside a scrolling panel. On OK it asks every row to start its transfer and disables Cancel.
 * CheckTransferComplete closes the dialog with OK once every row's isTransferComplete is true.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Agent.Models;
using Agent.Panels.Left;
using MetroFramework.Forms;
using Melrirel.Net;

namespace Agent.Dialogs
{
    public class DlgOfflineData : MetroForm
    {
        private SollaTro data;
        private Label labelTitle;
        private Label labelPenName;
        private MetroFramework.Controls.MetroCheckBox cbCheckAll;
        private List<OfflineDataNote> offlineDataList = new List<OfflineDataNote>();
        private System.ComponentModel.IContainer components = null;
        private Panel panelDataList;
        private Label labelNotice;
        private Button btnCancel;
        private Button btnOK;

        public DlgOfflineData(SollaTro data)
        {
            InitializeComponent();
            this.data = data;

            // Adds one row per entry of offList. Each row gets an OfflineDataNote with the entry's
            // section, owner and note (book), which DataTransferStart asks the pen for.
            foreach (var item in data.offList)
            {
                var newData = new OfflineDataNote { section = item.Section, owner = item.Owner, book = item.Note };
                Add(newData);
            }
            // Empties the note list after the rows are built. The rows themselves stay in
            // panelDataList, which is what btnOK_Click and CheckTransferComplete walk.
            offlineDataList.Clear();
        }

        private void DlgOfflineData_Load(object sender, EventArgs e)
        {
            MainFrm.GetInstance().SetLanguage(Settings.Instance.Language,
                                              Thread.CurrentThread);
            labelTitle.Text = Str.DLG_PenDataTransfer;
            labelPenName.Text = data.profileName;
            labelNotice.Text = Str.DLG_PenDataNotice;

            labelTitle.Font = MainFrm.GetInstance().title;
            labelPenName.Font = MainFrm.GetInstance().h3;
            labelNotice.Font = MainFrm.GetInstance().c2;
            labelTitle.ForeColor = MainFrm.GetInstance().f1;
            labelPenName.ForeColor = MainFrm.GetInstance().f2;
            labelNotice.ForeColor = MainFrm.GetInstance().f3;

            Util.SetBtnOption(ref btnCancel, Util.BUTTON_SIZE.MEDIUM, Util.BUTTON_THEME.GRAY);
            Util.SetBtnOption(ref btnOK, Util.BUTTON_SIZE.MEDIUM, Util.BUTTON_THEME.BLUE);

            panelDataList.BorderStyle = BorderStyle.FixedSingle;
            // Scrolls when the rows run past the panel's designed height of 200.
            panelDataList.AutoScroll = true;
        }

        /// <summary>
        /// Stacks each new row under the earlier ones using the list count: with rows 50 high, the
        /// third row added goes at y = 100.
        /// </summary>
        public void Add(OfflineDataNote note)
        {
            var item = new OfflineDataPanel(this, data, note);
            item.Location = new Point(0, item.Size.Height * offlineDataList.Count);
            offlineDataList.Add(note);

            panelDataList.Controls.Add(item);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            btnCancel.Enabled = false;
            // The loop casts every child of panelDataList to OfflineDataPanel, so that panel must
            // hold only rows added by Add.
            foreach (OfflineDataPanel item in panelDataList.Controls)
            {
                item.DataTransferStart();
            }
        }

        /// <summary>
        /// Closes with OK only when no row reports an unfinished transfer. With no rows at all,
        /// result stays true and the dialog closes at once.
        /// </summary>
        public void CheckTransferComplete()
        {
            bool result = true;
            foreach (OfflineDataPanel item in panelDataList.Controls)
            {
                if (item.isTransferComplete == false)
                {
                    result = false;
                    break;
                }
            }
            if (result)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }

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
            this.labelTitle = new System.Windows.Forms.Label();
            this.labelPenName = new System.Windows.Forms.Label();
            this.cbCheckAll = new MetroFramework.Controls.MetroCheckBox();
            this.panelDataList = new System.Windows.Forms.Panel();
            this.labelNotice = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.Location = new System.Drawing.Point(40, 40);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(85, 12);
            this.labelTitle.TabIndex = 0;
            this.labelTitle.Text = "펜 데이터 이동";
            // 
            // labelPenName
            // 
            this.labelPenName.AutoSize = true;
            this.labelPenName.Location = new System.Drawing.Point(40, 81);
            this.labelPenName.Name = "labelPenName";
            this.labelPenName.Size = new System.Drawing.Size(62, 12);
            this.labelPenName.TabIndex = 0;
            this.labelPenName.Text = "Dimo Pink";
            // 
            // cbCheckAll
            // 
            this.cbCheckAll.AutoSize = true;
            this.cbCheckAll.Location = new System.Drawing.Point(42, 118);
            this.cbCheckAll.Name = "cbCheckAll";
            this.cbCheckAll.Size = new System.Drawing.Size(74, 15);
            this.cbCheckAll.TabIndex = 1;
            this.cbCheckAll.Text = "전체 선택";
            this.cbCheckAll.UseSelectable = true;
            // 
            // panelDataList
            // 
            this.panelDataList.Location = new System.Drawing.Point(42, 139);
            this.panelDataList.Name = "panelDataList";
            this.panelDataList.Size = new System.Drawing.Size(470, 200);
            this.panelDataList.TabIndex = 2;
            // 
            // labelNotice
            // 
            this.labelNotice.AutoSize = true;
            this.labelNotice.Location = new System.Drawing.Point(40, 342);
            this.labelNotice.Name = "labelNotice";
            this.labelNotice.Size = new System.Drawing.Size(361, 12);
            this.labelNotice.TabIndex = 0;
            this.labelNotice.Text = "* 이동된 데이터는 모바일 앱 Neo Studio에서 확인할 수 있습니다.";
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(220, 370);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(140, 40);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "닫기";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(370, 370);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(140, 40);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "모두 이동";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // DlgOfflineData
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(550, 450);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.panelDataList);
            this.Controls.Add(this.cbCheckAll);
            this.Controls.Add(this.labelNotice);
            this.Controls.Add(this.labelPenName);
            this.Controls.Add(this.labelTitle);
            this.MaximizeBox = false;
            this.Name = "DlgOfflineData";
            this.Resizable = false;
            this.Style = MetroFramework.MetroColorStyle.White;
            this.Load += new System.EventHandler(this.DlgOfflineData_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
