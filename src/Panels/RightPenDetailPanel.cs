/*
 * Shows details of one connected pen in the main window's right-hand area and lets the user change
 * its name and password, disconnect it, or calibrate it. A single instance is created on first
 * request and reused; SetData binds a pen object and RefreshPanels redraws every label, icon and
 * layout value from that pen's fields. Load builds the runtime-only parts (title label, icons,
 * scroll grip) once, and RefreshPanels relies on them existing. Button handlers call back into the
 * bound pen and the main form, and the password handler also writes the encrypted new password to
 * the local SQLite database.
 */
using System;
using System.ComponentModel;
using System.Data.SQLite;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Agent.Dialogs;
using Agent.Models;
using BrareNor.Util;

namespace Agent.Panels
{
    public class RightPenDetailPanel : UserControl
    {
        /// <summary>
        /// Holds the one shared panel; GetInstance creates it on the first call and returns the
        /// same object on later calls.
        /// </summary>
        private static RightPenDetailPanel instance;
        public static RightPenDetailPanel GetInstance()
        {
            if(instance == null)
            {
                instance = new RightPenDetailPanel();
            }
            return instance;
        }
        /// <summary>
        /// The pen whose data the panel shows; it starts as a placeholder object and is replaced
        /// through SetData.
        /// </summary>
        private SollaTro BindedPen { get; set; } = new SollaTro(false);

        /// <summary>
        /// Created in Load rather than in InitializeComponent, so RefreshPanels and
        /// btnNewName_Click need Load to have run before they touch it.
        /// </summary>
        Label title;

        /// <summary>
        /// Icons added to the panels at Load; the level, graph and firmware-state icons get new
        /// images or positions on each refresh.
        /// </summary>
        PictureBox imgBattery = new PictureBox();
        PictureBox imgBatteryLevel = new PictureBox();
        PictureBox imgStorage = new PictureBox();
        PictureBox imgFreeStorage = new PictureBox();
        PictureBox imgFirmware = new PictureBox();
        PictureBox imgNewFirmware = new PictureBox();
        PictureBox imgFirmDown = new PictureBox();
        PictureBox imgFirmComplete = new PictureBox();

        /// <summary>
        /// Small grip image kept in the bottom-right corner; it forwards mouse events to the main
        /// form like the panel itself.
        /// </summary>
        PictureBox btnScroll = new PictureBox();

        /// <summary>
        /// Filled from the password dialog on OK and passed straight to the pen's ChangePassword.
        /// </summary>
        string oldPassword;
        string newPassword;

        /// <summary>
        /// Holds the most recent calibration dialog so SetCalibrationPoint can forward incoming
        /// dots to it.
        /// </summary>
        Dialogs.DlgCalibration dlgCalibration;

        private IContainer components = null;
        private Panel panelSpace;
        private Label labelFreePercent;
        private Label labelFreeSpace;
        private Label labelStorageSpace;
        private Panel panelFirmware;
        private Label labelFirmVersion;
        private Label labelFirmUpdate;
        private Panel panelBattery;
        private Label labelBatteryPercent;
        private Label labelBatteryLevel;
        private Label labelChangeName;
        private Label labelChangePassword;
        private Panel panelPenSetting;
        private MetroFramework.Controls.MetroTextBox tbNewPassword;
        private MetroFramework.Controls.MetroTextBox tbNewName;
        private Button btnBack;
        private Button btnDataTransfer;
        private Button btnDisconnect;
        private Label labelMacAddress;
        private Button btnNewPassword;
        private Button btnNewName;
        private Button btnSetCalibration;
        private Button btnInitCalibration;

        /// <summary>
        /// Private so that GetInstance is the only way to create the panel.
        /// </summary>
        private RightPenDetailPanel()
        {
            InitializeComponent();
            // Overrides the Font scaling mode set inside InitializeComponent, so the fixed pixel
            // sizes used by the layout code are not rescaled.
            AutoScaleMode = AutoScaleMode.None;
            Dock = DockStyle.Fill;
            Size = MainFrm.GetInstance().sizeRightPanel;
            Name = nameof(RightPenDetailPanel);
            BackColor = MainFrm.GetInstance().bg1;
            // Forwarding mouse events to the main form's handlers lets dragging on this panel act
            // the same as dragging on the main window.
            MouseMove += MainFrm.GetInstance().MainFrm_MouseMove;
            MouseDown += MainFrm.GetInstance().MainFrm_MouseDown;
            MouseUp += MainFrm.GetInstance().MainFrm_MouseUp;
        }
        private void RightPenDetailPanel_Load(object sender, EventArgs e)
        {
            // The placeholder text is only visible until RefreshPanels replaces it with the pen's
            // profile name.
            title = new Label
            {
                AutoSize = true,
                Text = "{Pen.profileName}",
                Font = MainFrm.GetInstance().title,
                ForeColor = MainFrm.GetInstance().colorTitle,
                Location = MainFrm.GetInstance().locationTitle
            };
            Controls.Add(title);

            // The password box only displays a masked marker or a not-in-use message; changes go
            // through btnNewPassword_Click.
            this.tbNewPassword.Enabled = false;

            Util.SetBtnOption(ref btnSetCalibration, Util.BUTTON_SIZE.SMALL, 1);
            Util.SetBtnOption(ref btnInitCalibration, Util.BUTTON_SIZE.SMALL, 1);
            Util.SetBtnOption(ref btnDisconnect, Util.BUTTON_SIZE.SMALL, 1);
            Util.SetBtnOption(ref btnNewName, Util.BUTTON_SIZE.SMALL, 0); 
            Util.SetBtnOption(ref btnNewPassword, Util.BUTTON_SIZE.SMALL, 0);
            Util.SetBtnOption(ref btnBack, Util.BUTTON_SIZE.LARGE, 1); 
            Util.SetBtnOption(ref btnDataTransfer, Util.BUTTON_SIZE.LARGE, 0);




            Size s = MainFrm.GetInstance().sizeRightPanel;
            // The transfer button stays hidden even though RefreshPanels still sets its text and
            // enabled state.
            this.btnDataTransfer.Visible = false;

            // Anchors the back button 40 px from the right and bottom edges of the right panel
            // area.
            btnBack.Location = new Point(s.Width - btnBack.Size.Width - 40, s.Height - btnBack.Size.Height - 40);
            this.btnSetCalibration.Location = new Point(750, 35);
            this.btnInitCalibration.Location = new Point(600, 35);

            labelMacAddress.Font = MainFrm.GetInstance().c1;
            labelBatteryLevel.Font = MainFrm.GetInstance().h1;
            labelBatteryPercent.Font = MainFrm.GetInstance().c1;
            labelStorageSpace.Font = MainFrm.GetInstance().h1;
            labelFreeSpace.Font = MainFrm.GetInstance().c1;
            labelFreePercent.Font = MainFrm.GetInstance().c2b;
            labelFirmUpdate.Font = MainFrm.GetInstance().h1;
            labelFirmVersion.Font = MainFrm.GetInstance().c1;
            labelChangeName.Font = MainFrm.GetInstance().h2;
            labelChangePassword.Font = MainFrm.GetInstance().h2;

            labelMacAddress.ForeColor = MainFrm.GetInstance().f3;
            labelBatteryLevel.ForeColor = MainFrm.GetInstance().f2;
            labelBatteryPercent.ForeColor = MainFrm.GetInstance().f3;
            labelStorageSpace.ForeColor = MainFrm.GetInstance().f2;
            labelFreeSpace.ForeColor = MainFrm.GetInstance().f3;
            labelFreePercent.ForeColor = MainFrm.GetInstance().f1;
            labelFreePercent.BackColor = Color.Transparent;
            labelFirmUpdate.ForeColor = MainFrm.GetInstance().f2;
            labelFirmVersion.ForeColor = MainFrm.GetInstance().f3;
            labelChangeName.ForeColor = MainFrm.GetInstance().f2;
            labelChangePassword.ForeColor = MainFrm.GetInstance().f2;

            imgBattery.Image = Properties.Resources.ic_con_battery;
            imgBattery.BackColor = MainFrm.GetInstance().bg2;
            imgBattery.Size = new Size(60, 60);
            imgBattery.Location = new Point(10, 10);
            this.panelBattery.Controls.Add(imgBattery);

            imgBatteryLevel.Image = MainFrm.GetInstance().ic_battery_b[0];
            imgBatteryLevel.BackColor = MainFrm.GetInstance().bg2;
            imgBatteryLevel.Size = new Size(60, 60);
            imgBatteryLevel.Location = new Point(320, 10);
            this.panelBattery.Controls.Add(imgBatteryLevel);

            imgStorage.Image = Properties.Resources.ic_con_storage;
            imgStorage.BackColor = MainFrm.GetInstance().bg2;
            imgStorage.Size = new Size(60, 60);
            imgStorage.Location = new Point(10, 10);
            this.panelSpace.Controls.Add(imgStorage);

            imgFreeStorage.Image = MainFrm.GetInstance().ic_graph[0];
            imgFreeStorage.BackColor = MainFrm.GetInstance().bg2;
            imgFreeStorage.Size = new Size(60, 60);
            imgFreeStorage.Location = new Point(320, 10);
            // The percent label is moved inside the graph icon so it can be drawn on top of it;
            // RefreshPanels centres it there.
            imgFreeStorage.Controls.Add(labelFreePercent);
            this.panelSpace.Controls.Add(imgFreeStorage);

            imgFirmware.Image = Properties.Resources.ic_con_firmware;
            imgFirmware.BackColor = MainFrm.GetInstance().bg2;
            imgFirmware.Size = new Size(60, 60);
            imgFirmware.Location = new Point(10, 10);
            this.panelFirmware.Controls.Add(imgFirmware);

            // RefreshPanels shows one of the two update icons.
            imgFirmDown.Image = Properties.Resources.btn_firmware_down;
            imgFirmDown.BackColor = MainFrm.GetInstance().bg2;
            imgFirmDown.Size = new Size(60, 60);
            imgFirmDown.Location = new Point(740, 10);
            this.panelFirmware.Controls.Add(imgFirmDown);

            imgFirmComplete.Image = Properties.Resources.btn_firmware_complete;
            imgFirmComplete.BackColor = MainFrm.GetInstance().bg2;
            imgFirmComplete.Size = new Size(60, 60);
            imgFirmComplete.Location = new Point(740, 10);
            this.panelFirmware.Controls.Add(imgFirmComplete);

            this.panelPenSetting.Size = new Size(840, 175);

            // Shows a masked marker when the pen has a password and nothing otherwise;
            // RefreshPanels later uses the localised not-in-use text instead.
            tbNewPassword.Text = string.IsNullOrEmpty(BindedPen.password) ? "" : "●●●●";

            btnScroll.Image = Properties.Resources.scroll_area;
            btnScroll.Size = new Size(19, 19);
            // Placed flush with the bottom-right corner using the current control size;
            // RefreshPanels moves it again with the right panel size.
            btnScroll.Location = new Point(this.Size.Width - btnScroll.Size.Width, this.Size.Height - btnScroll.Size.Height);
            btnScroll.MouseMove += MainFrm.GetInstance().MainFrm_MouseMove;
            btnScroll.MouseDown += MainFrm.GetInstance().MainFrm_MouseDown;
            btnScroll.MouseUp += MainFrm.GetInstance().MainFrm_MouseUp;
            this.Controls.Add(btnScroll);
        }
        /// <summary>
        /// Rebuilds layout and content from BindedPen; returns at once when the pen is not
        /// connected, so a disconnected pen leaves the previous values on screen.
        /// </summary>
        public void RefreshPanels()
        {

            if (BindedPen.isConnected == false)
            {
                return;
            }
            // Reloads the localised strings so the texts assigned below follow the current
            // language setting.
            MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, Thread.CurrentThread);
            Size s = MainFrm.GetInstance().sizeRightPanel;
            this.panelFirmware.Size = new Size(s.Width - 80, this.panelFirmware.Size.Height);
            this.panelPenSetting.Size = new Size(s.Width - 80, this.panelPenSetting.Size.Height);
            // Battery and storage panels share the width left after the 40 px side margins and a
            // 20 px gap: for a width of 900 each gets (900 - 100) / 2 = 400, and the storage panel
            // starts at 40 + 400 + 20 = 460.
            this.panelBattery.Size = new Size((s.Width - 80 - 20) / 2, this.panelBattery.Size.Height);
            this.panelSpace.Size = new Size((s.Width - 80 - 20) / 2, this.panelSpace.Size.Height);
            this.panelSpace.Location = new Point(40 + panelBattery.Size.Width + 20, panelSpace.Location.Y);



            this.btnBack.Location = new Point(s.Width - btnBack.Size.Width - 40, s.Height - btnBack.Size.Height - 40);

            // Each field is 60 px narrower than its half: with width 900 the name box is 400 - 60
            // = 340, and with a setting panel 820 wide the name button sits at (820 - 20) / 2 -
            // 110 - 30 = 260.
            this.tbNewName.Size = new Size(((s.Width - 80 - 20) / 2) - 60, this.tbNewName.Size.Height);
            this.btnNewName.Location = new Point(((this.panelPenSetting.Width - 20) / 2) - this.btnNewName.Size.Width - 30, this.btnNewName.Location.Y);

            this.tbNewPassword.Size = new Size(((s.Width - 80 - 20) / 2) - 60, this.tbNewPassword.Size.Height);
            // The password column starts 50 px past the middle of the setting panel: (820 - 20) /
            // 2 + 50 = 450 for an 820 px panel.
            this.tbNewPassword.Location = new Point(((this.panelPenSetting.Width - 20) / 2) + 20 + 30, this.tbNewPassword.Location.Y);
            this.labelChangePassword.Location = new Point(((this.panelPenSetting.Width - 20) / 2) + 20 + 30, this.labelChangePassword.Location.Y);
            this.btnNewPassword.Location = new Point(this.panelPenSetting.Width - this.btnNewPassword.Size.Width - 30, this.btnNewPassword.Location.Y);



            // Drops one trailing character at a time until the name fits in the width minus 350
            // px, then appends an ellipsis if anything was removed; the ellipsis is added after
            // the check, so the final text can be slightly wider than the limit.
            title.Text = BindedPen.profileName;
            Size sz = TextRenderer.MeasureText(title.Text, title.Font);
            while (sz.Width > s.Width - 350)
            {
                title.Text = title.Text.Substring(0, title.Text.Length - 1);
                sz = TextRenderer.MeasureText(title.Text, title.Font);
            }
            if (title.Text != BindedPen.profileName)
            {
                title.Text += "...";
                sz = TextRenderer.MeasureText(title.Text, title.Font);
            }


            this.btnDisconnect.Text = Str.PEN_btnDisconnect;
            this.btnDisconnect.Location = new Point(s.Width - this.btnDisconnect.Size.Width - 40, btnDisconnect.Location.Y);

            labelMacAddress.Text = BindedPen.mac;
            // The MAC label follows the right edge of the measured title, ellipsis included, and
            // is pulled up 17 px from the title's bottom.
            labelMacAddress.Location = new Point(title.Location.X + sz.Width, title.Location.Y + sz.Height - 17);

            // Values of 128 or more replace the percent text with the charging text.
            labelBatteryPercent.Text = string.Format("{0} %", BindedPen.battery);
            if(BindedPen.battery >= 128)
            {
                labelBatteryPercent.Text = Str.DLG_Charging;
            }
            // Picks the level icon: below 40 uses index 0, 40 to 79 index 1, 80 to 127 index 2,
            // and 128 or more index 3 for charging; for example 100 shows "100 %" with icon 2.
            if (BindedPen.battery < 40)
            {
                imgBatteryLevel.Image = MainFrm.GetInstance().ic_battery_b[0];
            }
            else if (BindedPen.battery < 80)
            {
                imgBatteryLevel.Image = MainFrm.GetInstance().ic_battery_b[1];
            }
            else if(BindedPen.battery >= 128)
            {
                imgBatteryLevel.Image = MainFrm.GetInstance().ic_battery_b[3];
            }
            else
            {
                imgBatteryLevel.Image = MainFrm.GetInstance().ic_battery_b[2];
            }
            // Keeps the level icon 20 px from the right edge of the battery panel, which is
            // resized above.
            imgBatteryLevel.Location = new Point(panelBattery.Size.Width - 20 - 60, imgBatteryLevel.Location.Y);


            // Free share of memory, turned into used space and rounded half up: 37 free of 100
            // gives 63 used, plus 0.5 is 63.5, shown as 63. When both values are 0 the division
            // gives NaN, which counts as 0 free, so the panel shows 100 % used.
            float percent = ((float)BindedPen.memoryFree / (float)BindedPen.memoryTotal * 100.0f);
            if (float.IsNaN(percent))
            {
                percent = 0.0f;
            }
            percent = (100.0f - percent + 0.5f);
            labelFreeSpace.Text = string.Format("{0} / 100 %", (int)percent);
            labelFreePercent.Text = string.Format("{0} %", (int)percent);

            // Centres the label in the 60x60 graph icon: a label 30 px wide and 12 px high lands
            // at (15, 24).
            sz = TextRenderer.MeasureText(labelFreePercent.Text, labelFreePercent.Font);
            labelFreePercent.Location = new Point((30 - sz.Width / 2), (30 - sz.Height / 2));

            // With free memory no larger than total, the used value stays between 0.5 and 100.5,
            // so the step is 0 to 10: only a full pen (or the NaN case) gives 100, step 10, so
            // ic_graph is indexed up to 10.
            int step = (int)(percent / 10f);
            imgFreeStorage.Image = MainFrm.GetInstance().ic_graph[step];
            imgFreeStorage.Location = new Point(panelSpace.Size.Width - 20 - 60, imgFreeStorage.Location.Y);
            // Reasserts the parent so the label stays inside the graph icon after the image
            // change.
            labelFreePercent.Parent = imgFreeStorage;

            labelFirmVersion.Text = "v " + BindedPen.firmVersion;
            imgFirmDown.Location = new Point(panelFirmware.Size.Width - 80, imgFirmDown.Location.Y);
            imgFirmComplete.Location = new Point(panelFirmware.Size.Width - 80, imgFirmComplete.Location.Y);

            // Shows the download icon only when the installed version number is lower than the
            // latest one; equal or higher versions show the complete icon.
            if (Util.GetVersionNum(BindedPen.firmVersion, '.', 100L) < Util.GetVersionNum(BindedPen.lastFirmVersion, '.', 100L))
            {
                imgFirmDown.Visible = true;
                imgFirmComplete.Visible = false;
            }
            else
            {
                imgFirmDown.Visible = false;
                imgFirmComplete.Visible = true;
            }

            // Enabled only when the pen holds at least one offline item, while the button itself
            // stays hidden from Load onward.
            btnDataTransfer.Enabled = BindedPen.offList.Count != 0;

            tbNewName.Text = BindedPen.profileName;



            // Captions are reassigned on every refresh so they pick up the language loaded above.
            this.labelChangeName.Text = Str.PEN_SetName;
            this.labelChangePassword.Text = Str.PEN_SetPassword;
            this.btnNewName.Text = Str.PEN_Modify;
            this.btnNewPassword.Text = Str.PEN_Modify;
            this.btnBack.Text = Str.PEN_btnBack;
            this.btnDataTransfer.Text = Str.RECO_btnDataTransfer;
            tbNewPassword.Text = string.IsNullOrEmpty(BindedPen.password) ? Str.PEN_PasswordNotUsing : "●●●●";
            btnScroll.Location = new Point(s.Width - btnScroll.Size.Width, s.Height - btnScroll.Size.Height);

            // Bluetooth pens get the disconnect button and the name and password settings; HID
            // pens get the two calibration buttons instead.
            btnDisconnect.Visible = SollaTro.TYPE.BT == BindedPen.type;
            panelPenSetting.Visible = SollaTro.TYPE.BT == BindedPen.type;
            btnSetCalibration.Visible = SollaTro.TYPE.HID == BindedPen.type;
            btnSetCalibration.Location = new Point(s.Width - btnSetCalibration.Size.Width - 40, btnSetCalibration.Location.Y);
            btnInitCalibration.Visible = SollaTro.TYPE.HID == BindedPen.type;
            // Places the reset button 10 px left of the set button, on the set button's row.
            btnInitCalibration.Location = new Point(s.Width - btnSetCalibration.Size.Width - 40 -btnInitCalibration.Size.Width - 10, btnSetCalibration.Location.Y);
        }
        /// <summary>
        /// Binds a new pen and redraws; the redraw is skipped while that pen is not connected.
        /// </summary>
        public void SetData(SollaTro penData)
        {
            BindedPen = penData;
            RefreshPanels();
        }
        public SollaTro GetData()
        {
            return BindedPen;
        }
        /// <summary>
        /// Returns the MAC as last drawn, which RefreshPanels only updates for a connected pen.
        /// </summary>
        public string GetDisplayMac()
        {
            return labelMacAddress.Text;
        }
        /// <summary>
        /// After the user confirms, disconnects the pen, shows a three-second notice if the setting
        /// allows it, and switches the main form back to the pen menu.
        /// </summary>
        private void btnDisconnect_Click(object sender, EventArgs e)
        {
            DialogResult result = MainFrm.GetInstance().MessageBoxShow(Str.DLG_DlgDisconnect, MessageBoxButtons.YesNo, MessageBoxIcon.None);
            if (result == DialogResult.Yes)
            {
                BindedPen.Disconnect(false);
                if (Settings.Instance.CanNotifyOnConnect)
                {
                    MainFrm.GetInstance().ShowNotification(Str.DLG_Disconnected, 3000);
                }
                MainFrm.GetInstance().SetState((int)MainFrm.MENU.BTN_PEN);                
            }
        }

        /// <summary>
        /// Each click builds a new calibration dialog bound to the pen and centres it over the main
        /// form: a form at (100, 50) sized 1000x800 with a 400x300 dialog gives (400, 300).
        /// </summary>
        private void btnSetCalibration_Click(object sender, EventArgs e)
        {
            this.dlgCalibration = new DlgCalibration();
            dlgCalibration.SetParent(BindedPen);

            int ParentedLeft = MainFrm.GetInstance().Location.X;
            int ParentedTop = MainFrm.GetInstance().Location.Y;
            int ParentedWidth = MainFrm.GetInstance().Size.Width;
            int ParentedHeight = MainFrm.GetInstance().Size.Height;

            int ToShowWidth = this.dlgCalibration.Size.Width;
            int ToShowHeight = this.dlgCalibration.Size.Height;

            this.dlgCalibration.StartPosition = FormStartPosition.Manual;
            this.dlgCalibration.Location = new Point(ParentedLeft + ParentedWidth / 2 - ToShowWidth / 2, ParentedTop + ParentedHeight / 2 - ToShowHeight / 2);


            // Calibration mode is started on the pen before the modal dialog opens, so dots
            // reaching SetCalibrationPoint while it is open go to this dialog.
            BindedPen.SetCalibrationStart();
            BindedPen.isOnSettingCalibration = true;

            if(this.dlgCalibration.ShowDialog() == DialogResult.OK)
            {
                MainFrm.GetInstance().MessageBoxShow("캘리브레이션 설정 완료", MessageBoxButtons.OK, MessageBoxIcon.None);
            } else
            {
                MainFrm.GetInstance().MessageBoxShow("캘리브레이션 설정 취소", MessageBoxButtons.OK, MessageBoxIcon.None);
            }
            // Runs whether the dialog was confirmed or cancelled, so the pen always leaves
            // calibration mode before the dialog is disposed.
            BindedPen.isOnSettingCalibration = false;
            BindedPen.SetCalibrationEnd();

            this.dlgCalibration.Dispose();
        }

        /// <summary>
        /// Forwards a dot to the current calibration dialog; does nothing until a dialog has been
        /// created.
        /// </summary>
        public void SetCalibrationPoint(CDot dot)
        {
            this.dlgCalibration?.SetPoint(dot);
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            MainFrm.GetInstance().SetState((int)MainFrm.MENU.BTN_PEN);
        }

        /// <summary>
        /// The rename dialog starts with the current name; on success the new name is written to
        /// the pen object, the text box and the title, and the refresh then truncates the title
        /// again.
        /// </summary>
        private void btnNewName_Click(object sender, EventArgs e)
        {
            DlgNewName dlg = new DlgNewName(tbNewName.Text);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                if (BindedPen.ChangePenName(dlg.newName))
                {
                    BindedPen.profileName = dlg.newName;
                    tbNewName.Text = dlg.newName;
                    title.Text = dlg.newName;
                }
                else
                {
                    MainFrm.GetInstance().MessageBoxShow(Str.DLG_PenSettingError, MessageBoxButtons.OK, MessageBoxIcon.None);
                }
                // Runs after success and failure alike, redrawing from the pen's current data.
                RefreshPanels();
            }
        }

        /// <summary>
        /// Loads the language first so the password dialog opens with the current localised texts.
        /// </summary>
        private void btnNewPassword_Click(object sender, EventArgs e)
        {
            MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, Thread.CurrentThread);
            DlgPassword dlg = new DlgPassword(BindedPen, DlgPassword.MODE.CHANGE);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                oldPassword = dlg.oldPassword;
                newPassword = dlg.newPassword;
                if (BindedPen.ChangePassword(oldPassword, newPassword))
                {
                    // An empty new password turns password use off, so the box shows the
                    // not-in-use text instead of the mask.
                    tbNewPassword.Text = string.IsNullOrEmpty(newPassword) ? Str.PEN_PasswordNotUsing : "●●●●";
                    new ToastMessage(Str.DLG_ChangePasswordComplete, 1500, true);
                    // The database row is updated only after the pen accepted the change, and only
                    // when the main form has an open connection; the row is matched by the pen's
                    // MAC.
                    if (MainFrm.GetInstance().PrimaryDbConn != null)
                    {
                        using SQLiteCommand cmd = new SQLiteCommand(MainFrm.GetInstance().PrimaryDbConn);
                        // Stores the encrypted new password, never the plain one, using the main
                        // form's settings key; values are passed as parameters, not built into the
                        // SQL text.
                        string encryptedPwd = Encryption.Encrypt(newPassword, MainFrm.GetInstance().encryptKeySettings);
                        cmd.CommandText = "UPDATE pens SET password = @password WHERE mac = @mac";
                        cmd.Parameters.AddWithValue("@password", encryptedPwd);
                        cmd.Parameters.AddWithValue("@mac", BindedPen.mac);
                        cmd.ExecuteNonQuery();
                    }
                }
                else
                {
                    MainFrm.GetInstance().MessageBoxShow(Str.DLG_PenSettingError, MessageBoxButtons.OK, MessageBoxIcon.None);
                }
            }
        }
        /// <summary>
        /// Applies the new size and redraws; the layout inside still follows the main form's right
        /// panel size, not this value.
        /// </summary>
        public void SetSize(Size newSize)
        {
            Size = new Size(newSize.Width, newSize.Height);
            
            RefreshPanels();
        }

        /// <summary>
        /// Resets the pen's stored calibration without asking for confirmation, then shows a
        /// message owned by this panel.
        /// </summary>
        private void btnInitCalibration_Click(object sender, EventArgs e)
        {
            BindedPen.ClearCalibration();
            MainFrm.GetInstance().MessageBoxShow(this, "캘리프레이션 세팅이 초기화 되었습니다.", MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        /// <summary>
        /// Frees the designer component container when disposing from code.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and places the designer controls and wires their click and Load handlers; the
        /// sample texts and positions set here are overwritten in Load and RefreshPanels.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelSpace = new Panel();
            this.labelFreePercent = new Label();
            this.labelFreeSpace = new Label();
            this.labelStorageSpace = new Label();
            this.panelFirmware = new Panel();
            this.labelFirmVersion = new Label();
            this.labelFirmUpdate = new Label();
            this.panelBattery = new Panel();
            this.labelBatteryPercent = new Label();
            this.labelBatteryLevel = new Label();
            this.labelChangeName = new Label();
            this.labelChangePassword = new Label();
            this.panelPenSetting = new Panel();
            this.btnNewPassword = new Button();
            this.btnNewName = new Button();
            this.tbNewPassword = new MetroFramework.Controls.MetroTextBox();
            this.tbNewName = new MetroFramework.Controls.MetroTextBox();
            this.btnBack = new Button();
            this.btnDataTransfer = new Button();
            this.btnDisconnect = new Button();
            this.labelMacAddress = new Label();
            this.btnSetCalibration = new Button();
            this.btnInitCalibration = new Button();
            this.panelSpace.SuspendLayout();
            this.panelFirmware.SuspendLayout();
            this.panelBattery.SuspendLayout();
            this.panelPenSetting.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelSpace
            // 
            this.panelSpace.BackColor = Color.White;
            this.panelSpace.Controls.Add(this.labelFreePercent);
            this.panelSpace.Controls.Add(this.labelFreeSpace);
            this.panelSpace.Controls.Add(this.labelStorageSpace);
            this.panelSpace.Location = new Point(460, 110);
            this.panelSpace.Name = "panelSpace";
            this.panelSpace.Size = new Size(400, 80);
            this.panelSpace.TabIndex = 7;
            // 
            // labelFreePercent
            // 
            this.labelFreePercent.AutoSize = true;
            this.labelFreePercent.Location = new Point(238, 31);
            this.labelFreePercent.Name = "labelFreePercent";
            this.labelFreePercent.Size = new Size(27, 12);
            this.labelFreePercent.TabIndex = 8;
            this.labelFreePercent.Text = "63%";
            // 
            // labelFreeSpace
            // 
            this.labelFreeSpace.AutoSize = true;
            this.labelFreeSpace.Location = new Point(78, 46);
            this.labelFreeSpace.Name = "labelFreeSpace";
            this.labelFreeSpace.Size = new Size(59, 12);
            this.labelFreeSpace.TabIndex = 6;
            this.labelFreeSpace.Text = "62 / 100%";
            // 
            // labelStorageSpace
            // 
            this.labelStorageSpace.AutoSize = true;
            this.labelStorageSpace.Location = new Point(76, 15);
            this.labelStorageSpace.Name = "labelStorageSpace";
            this.labelStorageSpace.Size = new Size(73, 12);
            this.labelStorageSpace.TabIndex = 5;
            this.labelStorageSpace.Text = "Used space";
            // 
            // panelFirmware
            // 
            this.panelFirmware.BackColor = Color.White;
            this.panelFirmware.Controls.Add(this.labelFirmVersion);
            this.panelFirmware.Controls.Add(this.labelFirmUpdate);
            this.panelFirmware.Location = new Point(40, 210);
            this.panelFirmware.Name = "panelFirmware";
            this.panelFirmware.Size = new Size(820, 80);
            this.panelFirmware.TabIndex = 6;
            // 
            // labelFirmVersion
            // 
            this.labelFirmVersion.AutoSize = true;
            this.labelFirmVersion.Location = new Point(78, 46);
            this.labelFirmVersion.Name = "labelFirmVersion";
            this.labelFirmVersion.Size = new Size(41, 12);
            this.labelFirmVersion.TabIndex = 7;
            this.labelFirmVersion.Text = "v 1.0.5";
            // 
            // labelFirmUpdate
            // 
            this.labelFirmUpdate.AutoSize = true;
            this.labelFirmUpdate.Location = new Point(76, 15);
            this.labelFirmUpdate.Name = "labelFirmUpdate";
            this.labelFirmUpdate.Size = new Size(103, 12);
            this.labelFirmUpdate.TabIndex = 6;
            this.labelFirmUpdate.Text = "Firmware version";
            // 
            // panelBattery
            // 
            this.panelBattery.BackColor = Color.White;
            this.panelBattery.Controls.Add(this.labelBatteryPercent);
            this.panelBattery.Controls.Add(this.labelBatteryLevel);
            this.panelBattery.Location = new Point(40, 110);
            this.panelBattery.Name = "panelBattery";
            this.panelBattery.Size = new Size(400, 80);
            this.panelBattery.TabIndex = 9;
            // 
            // labelBatteryPercent
            // 
            this.labelBatteryPercent.AutoSize = true;
            this.labelBatteryPercent.Location = new Point(78, 46);
            this.labelBatteryPercent.Name = "labelBatteryPercent";
            this.labelBatteryPercent.Size = new Size(27, 12);
            this.labelBatteryPercent.TabIndex = 6;
            this.labelBatteryPercent.Text = "54%";
            // 
            // labelBatteryLevel
            // 
            this.labelBatteryLevel.AutoSize = true;
            this.labelBatteryLevel.Location = new Point(76, 15);
            this.labelBatteryLevel.Name = "labelBatteryLevel";
            this.labelBatteryLevel.Size = new Size(74, 12);
            this.labelBatteryLevel.TabIndex = 5;
            this.labelBatteryLevel.Text = "Battery level";
            // 
            // labelChangeName
            // 
            this.labelChangeName.AutoSize = true;
            this.labelChangeName.Location = new Point(27, 30);
            this.labelChangeName.Name = "labelChangeName";
            this.labelChangeName.Size = new Size(85, 12);
            this.labelChangeName.TabIndex = 6;
            this.labelChangeName.Text = "기기 이름 변경";
            // 
            // labelChangePassword
            // 
            this.labelChangePassword.AutoSize = true;
            this.labelChangePassword.Location = new Point(447, 30);
            this.labelChangePassword.Name = "labelChangePassword";
            this.labelChangePassword.Size = new Size(109, 12);
            this.labelChangePassword.TabIndex = 7;
            this.labelChangePassword.Text = "기기 비밀번호 변경";
            // 
            // panelPenSetting
            // 
            this.panelPenSetting.BackColor = Color.White;
            this.panelPenSetting.Controls.Add(this.btnNewPassword);
            this.panelPenSetting.Controls.Add(this.btnNewName);
            this.panelPenSetting.Controls.Add(this.tbNewPassword);
            this.panelPenSetting.Controls.Add(this.tbNewName);
            this.panelPenSetting.Controls.Add(this.labelChangePassword);
            this.panelPenSetting.Controls.Add(this.labelChangeName);
            this.panelPenSetting.Location = new Point(40, 310);
            this.panelPenSetting.Name = "panelPenSetting";
            this.panelPenSetting.Size = new Size(820, 175);
            this.panelPenSetting.TabIndex = 8;
            // 
            // btnNewPassword
            // 
            this.btnNewPassword.Location = new Point(679, 115);
            this.btnNewPassword.Name = "btnNewPassword";
            this.btnNewPassword.Size = new Size(110, 30);
            this.btnNewPassword.TabIndex = 23;
            this.btnNewPassword.Text = "변경사항 저장";
            this.btnNewPassword.UseVisualStyleBackColor = true;
            this.btnNewPassword.Click += new EventHandler(this.btnNewPassword_Click);
            // 
            // btnNewName
            // 
            this.btnNewName.Location = new Point(260, 115);
            this.btnNewName.Name = "btnNewName";
            this.btnNewName.Size = new Size(110, 30);
            this.btnNewName.TabIndex = 23;
            this.btnNewName.Text = "변경사항 저장";
            this.btnNewName.UseVisualStyleBackColor = true;
            this.btnNewName.Click += new EventHandler(this.btnNewName_Click);
            // 
            // tbNewPassword
            // 
            this.tbNewPassword.CustomButton.Image = null;
            this.tbNewPassword.CustomButton.Location = new Point(316, 1);
            this.tbNewPassword.CustomButton.Name = "";
            this.tbNewPassword.CustomButton.Size = new Size(23, 23);
            this.tbNewPassword.CustomButton.Style = MetroFramework.MetroColorStyle.Blue;
            this.tbNewPassword.CustomButton.TabIndex = 1;
            this.tbNewPassword.CustomButton.Theme = MetroFramework.MetroThemeStyle.Light;
            this.tbNewPassword.CustomButton.UseSelectable = true;
            this.tbNewPassword.CustomButton.Visible = false;
            this.tbNewPassword.Enabled = false;
            this.tbNewPassword.Lines = new string[] { "●●●●" };
            this.tbNewPassword.Location = new Point(450, 69);
            this.tbNewPassword.MaxLength = 32767;
            this.tbNewPassword.Name = "tbNewPassword";
            this.tbNewPassword.PasswordChar = '\0';
            this.tbNewPassword.ReadOnly = true;
            this.tbNewPassword.ScrollBars = ScrollBars.None;
            this.tbNewPassword.SelectedText = "";
            this.tbNewPassword.SelectionLength = 0;
            this.tbNewPassword.SelectionStart = 0;
            this.tbNewPassword.ShortcutsEnabled = true;
            this.tbNewPassword.Size = new Size(340, 25);
            this.tbNewPassword.TabIndex = 20;
            this.tbNewPassword.Text = "●●●●";
            this.tbNewPassword.TextAlign = HorizontalAlignment.Center;
            this.tbNewPassword.UseCustomBackColor = true;
            this.tbNewPassword.UseCustomForeColor = true;
            this.tbNewPassword.UseSelectable = true;
            this.tbNewPassword.WaterMarkColor = Color.FromArgb(109, 109, 109);
            this.tbNewPassword.WaterMarkFont = new Font("Segoe UI", 12F, FontStyle.Italic, GraphicsUnit.Pixel);
            // 
            // tbNewName
            // 
            this.tbNewName.CustomButton.Image = null;
            this.tbNewName.CustomButton.Location = new Point(316, 1);
            this.tbNewName.CustomButton.Name = "";
            this.tbNewName.CustomButton.Size = new Size(23, 23);
            this.tbNewName.CustomButton.Style = MetroFramework.MetroColorStyle.Blue;
            this.tbNewName.CustomButton.TabIndex = 1;
            this.tbNewName.CustomButton.Theme = MetroFramework.MetroThemeStyle.Light;
            this.tbNewName.CustomButton.UseSelectable = true;
            this.tbNewName.CustomButton.Visible = false;
            this.tbNewName.Enabled = false;
            this.tbNewName.Lines = new string[] { "metroTextBox1" };
            this.tbNewName.Location = new Point(30, 69);
            this.tbNewName.MaxLength = 32767;
            this.tbNewName.Name = "tbNewName";
            this.tbNewName.PasswordChar = '\0';
            this.tbNewName.ScrollBars = ScrollBars.None;
            this.tbNewName.SelectedText = "";
            this.tbNewName.SelectionLength = 0;
            this.tbNewName.SelectionStart = 0;
            this.tbNewName.ShortcutsEnabled = true;
            this.tbNewName.Size = new Size(340, 25);
            this.tbNewName.TabIndex = 19;
            this.tbNewName.Text = "metroTextBox1";
            this.tbNewName.TextAlign = HorizontalAlignment.Center;
            this.tbNewName.UseCustomBackColor = true;
            this.tbNewName.UseCustomForeColor = true;
            this.tbNewName.UseSelectable = true;
            this.tbNewName.WaterMarkColor = Color.FromArgb(109, 109, 109);
            this.tbNewName.WaterMarkFont = new Font("Segoe UI", 12F, FontStyle.Italic, GraphicsUnit.Pixel);
            // 
            // btnBack
            // 
            this.btnBack.Location = new Point(450, 715);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new Size(200, 45);
            this.btnBack.TabIndex = 10;
            this.btnBack.Text = "뒤로 가기";
            this.btnBack.UseVisualStyleBackColor = true;
            this.btnBack.Click += new EventHandler(this.btnBack_Click);
            // 
            // btnDataTransfer
            // 
            this.btnDataTransfer.Location = new Point(660, 715);
            this.btnDataTransfer.Name = "btnDataTransfer";
            this.btnDataTransfer.Size = new Size(200, 45);
            this.btnDataTransfer.TabIndex = 11;
            this.btnDataTransfer.Text = "데이터 이동";
            this.btnDataTransfer.UseVisualStyleBackColor = true;
            // 
            // btnDisconnect
            // 
            this.btnDisconnect.Location = new Point(750, 35);
            this.btnDisconnect.Name = "btnDisconnect";
            this.btnDisconnect.Size = new Size(110, 30);
            this.btnDisconnect.TabIndex = 12;
            this.btnDisconnect.Text = "연결해제";
            this.btnDisconnect.UseVisualStyleBackColor = true;
            this.btnDisconnect.Click += new EventHandler(this.btnDisconnect_Click);
            // 
            // labelMacAddress
            // 
            this.labelMacAddress.AutoSize = true;
            this.labelMacAddress.Location = new Point(151, 42);
            this.labelMacAddress.Name = "labelMacAddress";
            this.labelMacAddress.Size = new Size(97, 12);
            this.labelMacAddress.TabIndex = 13;
            this.labelMacAddress.Text = "11:22:33:44:55:66";
            // 
            // btnSetCalibration
            // 
            this.btnSetCalibration.Location = new Point(600, 42);
            this.btnSetCalibration.Name = "btnSetCalibration";
            this.btnSetCalibration.Size = new Size(115, 30);
            this.btnSetCalibration.TabIndex = 12;
            this.btnSetCalibration.Text = "캘리브레이션 설정";
            this.btnSetCalibration.UseVisualStyleBackColor = true;
            this.btnSetCalibration.Click += new EventHandler(this.btnSetCalibration_Click);
            // 
            // btnInitCalibration
            // 
            this.btnInitCalibration.Location = new Point(478, 42);
            this.btnInitCalibration.Name = "btnInitCalibration";
            this.btnInitCalibration.Size = new Size(116, 30);
            this.btnInitCalibration.TabIndex = 14;
            this.btnInitCalibration.Text = "캘리브레이션 삭제";
            this.btnInitCalibration.UseVisualStyleBackColor = true;
            this.btnInitCalibration.Click += new EventHandler(this.btnInitCalibration_Click);
            // 
            // RightPenDetailPanel
            // 
            this.AutoScaleDimensions = new SizeF(7F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.btnInitCalibration);
            this.Controls.Add(this.labelMacAddress);
            this.Controls.Add(this.btnSetCalibration);
            this.Controls.Add(this.btnDisconnect);
            this.Controls.Add(this.btnDataTransfer);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.panelPenSetting);
            this.Controls.Add(this.panelBattery);
            this.Controls.Add(this.panelSpace);
            this.Controls.Add(this.panelFirmware);
            this.Name = "RightPenDetailPanel";
            this.Size = new Size(900, 800);
            this.Load += new EventHandler(this.RightPenDetailPanel_Load);
            this.panelSpace.ResumeLayout(false);
            this.panelSpace.PerformLayout();
            this.panelFirmware.ResumeLayout(false);
            this.panelFirmware.PerformLayout();
            this.panelBattery.ResumeLayout(false);
            this.panelBattery.PerformLayout();
            this.panelPenSetting.ResumeLayout(false);
            this.panelPenSetting.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
