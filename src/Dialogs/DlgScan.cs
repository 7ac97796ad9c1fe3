/*
 * Lists pens found by a scan that the SollaTro object set through SetParent runs, and lets the
 * user pick one to connect. Scan results arrive through Add, which hides the loading spinner and
 * adds one ScannedPenPanel per distinct MAC address, stacked top to bottom. A panel calls
 * SetSelect, which records the MAC on the parent and enables the connect button. Connecting,
 * rescanning and cancelling are handed to the parent, and DialogOK closes the dialog with OK.
 */
using MetroFramework;
using MetroFramework.Forms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Agent;
using Agent.Models;
using Agent.Panels;
using Agent.Properties;

namespace Agent.Dialogs
{
    public partial class DlgScan : MetroForm
    {
        /// <summary>
        /// Must be set with SetParent before the dialog is used; every button handler and SetSelect
        /// dereference it.
        /// </summary>
        private SollaTro parent;
        private SollaTro selected = null;
        /// <summary>
        /// Devices in the order they were added; its count also places the next panel.
        /// </summary>
        private List<SollaTro> scannedList = new List<SollaTro>();

        public DlgScan()
        {
            InitializeComponent();
            this.Icon = Resources.logo;
        }

        public void SetParent(SollaTro parent)
        {
            this.parent = parent;
        }

        private void DlgScan_Load(object sender, EventArgs e)
        {
            MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, System.Threading.Thread.CurrentThread);

            labelNoDevice.Text = Str.RECO_labelNoDevice;
            labelScannedDevice.Text = Str.PEN_ScannedDevice;
            btnOK.Text = Str.PEN_btnConnect2;
            btnScan.Text = Str.PEN_btnRescan;

            labelScannedDevice.AutoSize = true;
            labelNoDevice.AutoSize = true;

            labelScannedDevice.Font = MainFrm.GetInstance().title;
            labelNoDevice.Font = MainFrm.GetInstance().h1;

            labelScannedDevice.ForeColor = MainFrm.GetInstance().f1;
            labelNoDevice.ForeColor = MainFrm.GetInstance().f2;

            labelScannedDevice.Location = new Point(40, 40);

            labelNoDevice.Location = new Point((panelScanList.Size.Width - labelNoDevice.Width) / 2, (panelScanList.Size.Height - labelNoDevice.Height) / 2);

            btnScan.Location = new Point(470, 420);
            btnOK.Location = new Point(620, 420);
            progressSpinner.Location = new Point(350, 250);
            labelLoading.Location = new Point(370, 250);

            Util.SetBtnOption(ref btnScan, Util.BUTTON_SIZE.MEDIUM, 1);
            Util.SetBtnOption(ref btnOK, Util.BUTTON_SIZE.MEDIUM, 0);

            progressSpinner.BringToFront();
            labelLoading.BringToFront();
            progressSpinner.Visible = true;
            labelLoading.Visible = true;
            labelNoDevice.Visible = false;

            panelScanList.BorderStyle = BorderStyle.FixedSingle;
            panelScanList.AutoScroll = true;
            panelScanList.Paint += new PaintEventHandler(OnPaint);
            // Starts from an empty list with the connect button disabled until a pen is selected.
            Clear();
        }

        public void Clear()
        {
            selected = null;
            btnOK.Enabled = false;
            scannedList.Clear();
            panelScanList.Controls.Clear();
            labelNoDevice.Text = Str.RECO_labelNoDevice;
            labelScannedDevice.Text = Str.PEN_ScannedDevice;
            btnOK.Text = Str.PEN_btnConnect2;
            btnScan.Text = Str.PEN_btnRescan;
        }

        public SollaTro GetSelected()
        {
            return selected;
        }

        public void Add(SollaTro device)
        {
            progressSpinner.Visible = false;
            labelLoading.Visible = false;

            // A device whose mac already appears is ignored, so repeated scan reports of one pen
            // add a single row.
            if (scannedList.Find(x => x.mac == device.mac) == null)
            {
                ScannedPenPanel panel = new ScannedPenPanel(this, device);
                // Rows are one panel height apart: the third device goes at y = 2 × panel height.
                panel.Location = new Point(0, panel.Size.Height * scannedList.Count); // spacing
                scannedList.Add(device);
                panelScanList.Controls.Add(panel);
            }
        }

        public void SetSelect(SollaTro data)
        {
            parent.mac = data.mac;
            selected = data;
            btnOK.Enabled = true;
            // Each control in panelScanList is a ScannedPenPanel, since only Add puts controls
            // there; every row with another MAC is deselected, and the chosen row is not touched
            // here.
            for (int i = 0; i < panelScanList.Controls.Count; i++)
            {
                ScannedPenPanel subPanel = (ScannedPenPanel)panelScanList.Controls[i];
                if (data.mac != subPanel.data.mac)
                {
                    subPanel.SetSelect(false);
                }
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Requires both a selection and a non-empty MAC on the parent; otherwise a prompt to
            // select a pen is shown.
            if (selected == null || parent.mac == "")
            {
                MainFrm.GetInstance().MessageBoxShow(this, Str.DLG_SelectPen,
                    MessageBoxButtons.OK, MessageBoxIcon.None);
            }
            else
            {
                parent.scanState = SollaTro.SCAN_STATE.SCANNING;
                // The dialog stays open while connecting; closing it with OK is left to a DialogOK
                // call.
                parent.Connect(false);
            }
        }

        /// <summary>
        /// Same check and connect sequence as the OK button, for callers outside the dialog.
        /// </summary>
        public void TryConnect()
        {
            if (selected == null || parent.mac == "")
            {
                MainFrm.GetInstance().MessageBoxShow(this, Str.DLG_SelectPen,
                              MessageBoxButtons.OK, MessageBoxIcon.None);
            }
            else
            {
                parent.scanState = SollaTro.SCAN_STATE.SCANNING;
                parent.Connect(false);
            }
        }

        public void DialogOK()
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnScan_Click(object sender, EventArgs e)
        {
            progressSpinner.BringToFront();
            labelLoading.BringToFront();
            progressSpinner.Visible = true;
            labelLoading.Visible = true;
            labelNoDevice.Visible = false;
            // Shows the spinner again before asking the parent to rescan; the list is not cleared
            // here.
            parent.Rescan();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            // Marks the scan cancelled and disconnects the parent before returning Cancel.
            parent.scanState = SollaTro.SCAN_STATE.CANCELED;
            parent.Disconnect(false);
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        void OnPaint(Object sender, PaintEventArgs e)
        {
        }
    }
}
