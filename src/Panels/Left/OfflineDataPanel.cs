/*
 * Draws one row of the offline-data dialog for one stored note. The row has a download checkbox, a
 * thumbnail, the note's name, its page count and a hidden spinner. Load fills the row from the
 * OfflineDataNote, applies the main form's fonts and colors, and lays out the labels. The owner
 * then calls DataTransferStart, which asks the pen to download that note only when the box is
 * ticked. Later DataTransferDone hides the spinner and sets isTransferComplete.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Agent.Dialogs;
using Agent.Models;
using MetroFramework.Controls;

namespace Agent.Panels.Left
{
    public class OfflineDataPanel : UserControl
    {
        private DlgOfflineData parent;
        private OfflineDataNote offData;
        private SollaTro penData;

        /// <summary>
        /// Becomes true only in DataTransferDone. It starts false and is never reset.
        /// </summary>
        public bool isTransferComplete;

        private IContainer components;
        private MetroCheckBox cbDown;
        private PictureBox picTitle;
        private Label labelNoteName;
        private Label labelTotalPages;
        private MetroProgressSpinner spinner;

        public OfflineDataPanel(DlgOfflineData parent, SollaTro penData, OfflineDataNote note)
        {
            InitializeComponent();
            // Runs after InitializeComponent set Font scaling, which turns automatic scaling off
            // for this row.
            this.AutoScaleMode = AutoScaleMode.None;

            this.parent = parent;
            this.offData = note;
            this.penData = penData;
            this.isTransferComplete = false;
        }

        private void OfflineDataPanel_Load(object sender, EventArgs e)
        {
            // Runs before Str.DLG_TotalPages is read below.
            MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, Thread.CurrentThread);

            cbDown.Text = "";
            cbDown.Checked = true;
            picTitle.Image = offData.img;
            labelNoteName.Text = offData.name;
            labelTotalPages.Text = string.Format("{0} {1}", offData.pages, Str.DLG_TotalPages);

            spinner.Visible = false;

            labelNoteName.Font = MainFrm.GetInstance().h3;
            labelTotalPages.Font = MainFrm.GetInstance().h3;
            labelNoteName.ForeColor = MainFrm.GetInstance().f2;
            labelTotalPages.ForeColor = MainFrm.GetInstance().f2;

            // Centres the label vertically in the 40-pixel row after the font change. For example,
            // a label height of 12 gives Y = (40 - 12) / 2 = 14.
            labelNoteName.Location = new Point(labelNoteName.Location.X, (40 - labelNoteName.ClientSize.Height) / 2);
            // Places the page count 10 pixels to the right of the note name's measured width.
            labelTotalPages.Location = new Point(labelNoteName.Location.X + labelNoteName.ClientSize.Width + 10, (40 - labelTotalPages.ClientSize.Height) / 2);

            this.Controls.Add(cbDown);
            this.Controls.Add(picTitle);
            this.Controls.Add(labelNoteName);
            this.Controls.Add(labelTotalPages);
            this.Controls.Add(spinner);
        }

        /// <summary>
        /// Does nothing for unticked rows. The spinner is shown before the download request is
        /// sent.
        /// </summary>
        public void DataTransferStart()
        {
            if (cbDown.Checked)
            {
                spinner.Spinning = true;
                spinner.Visible = true;
                penData.DownloadOfflineData(offData.section, offData.owner, offData.book);
            }
        }

        public void DataTransferDone()
        {
            // Only hides the spinner. Its Spinning flag is left set.
            spinner.Visible = false;
            isTransferComplete = true;
        }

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
            this.cbDown = new MetroCheckBox();
            this.picTitle = new PictureBox();
            this.labelNoteName = new Label();
            this.labelTotalPages = new Label();
            this.spinner = new MetroProgressSpinner();
            ((ISupportInitialize)(this.picTitle)).BeginInit();
            this.SuspendLayout();
            // 
            // cbDown
            // 
            this.cbDown.AutoSize = true;
            this.cbDown.Location = new Point(15, 13);
            this.cbDown.Name = "cbDown";
            this.cbDown.Size = new Size(26, 15);
            this.cbDown.TabIndex = 0;
            this.cbDown.Text = " ";
            this.cbDown.UseCustomBackColor = true;
            this.cbDown.UseSelectable = true;
            // 
            // picTitle
            // 
            this.picTitle.Location = new Point(56, 5);
            this.picTitle.Name = "picTitle";
            this.picTitle.Size = new Size(45, 30);
            this.picTitle.TabIndex = 1;
            this.picTitle.TabStop = false;
            // 
            // labelNoteName
            // 
            this.labelNoteName.AutoSize = true;
            this.labelNoteName.Location = new Point(136, 14);
            this.labelNoteName.Name = "labelNoteName";
            this.labelNoteName.Size = new Size(141, 12);
            this.labelNoteName.TabIndex = 2;
            this.labelNoteName.Text = "N College noteboook_01";
            // 
            // labelTotalPages
            // 
            this.labelTotalPages.AutoSize = true;
            this.labelTotalPages.Location = new Point(283, 14);
            this.labelTotalPages.Name = "labelTotalPages";
            this.labelTotalPages.Size = new Size(61, 12);
            this.labelTotalPages.TabIndex = 2;
            this.labelTotalPages.Text = " 10 페이지";
            // 
            // spinner
            // 
            this.spinner.Location = new Point(422, 5);
            this.spinner.Maximum = 100;
            this.spinner.Name = "spinner";
            this.spinner.Size = new Size(30, 30);
            this.spinner.TabIndex = 3;
            this.spinner.UseCustomBackColor = true;
            this.spinner.UseSelectable = true;
            // 
            // OfflineDataPanel
            // 
            this.AutoScaleDimensions = new SizeF(7F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.spinner);
            this.Controls.Add(this.labelTotalPages);
            this.Controls.Add(this.labelNoteName);
            this.Controls.Add(this.picTitle);
            this.Controls.Add(this.cbDown);
            this.Name = "OfflineDataPanel";
            this.Size = new Size(470, 40);
            this.Load += new EventHandler(this.OfflineDataPanel_Load);
            ((ISupportInitialize)(this.picTitle)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
