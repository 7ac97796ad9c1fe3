/*
 * Shows one pen's summary row: its profile name, battery percentage or charging text, a battery
 * icon, its MAC address, and a disconnect button that appears only for BT pens. The constructor
 * stores the pen and fits the row's width to the main frame's right panel. Load routes the child
 * controls' clicks and hover to the panel's own handlers, applies fonts and colors, and then calls
 * RefreshPanels. RefreshPanels places the labels left to right by measuring their text, so it
 * depends on the fonts already being set. SetData and SetSize let the owner swap the pen or refit
 * the row later.
 */
using Agent.Models;
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Agent.Panels
{
    public partial class PenSimplePanel : UserControl
    {
        /// <summary>
        /// Pen whose details are shown. RefreshPanels reads it directly, so it must be set before
        /// Load or SetData runs.
        /// </summary>
        private SollaTro data = null;

        public PenSimplePanel(SollaTro data)
        {
            InitializeComponent();

            // Turns off automatic scaling so the fixed pixel positions used in the layout below
            // stay as written.
            this.AutoScaleMode = AutoScaleMode.None;

            this.data = data;
            this.BackColor = MainFrm.GetInstance().bg2;

            Size size = MainFrm.GetInstance().sizeRightPanel;
            // Only the width follows the right panel; the height stays the designer's 86. For
            // example, a right panel 800 wide gives a row 720 wide.
            this.Size = new Size(size.Width - 80, this.Size.Height);
        }

        private void PenSimplePanel_Load(object sender, EventArgs e)
        {
            // Child controls get their own clicks, so each one forwards to the panel's handler,
            // making the whole row clickable.
            this.labelProfileName.Click += new EventHandler(this.PenSimplePanel_Click);
            this.labelBattery1.Click += new EventHandler(this.PenSimplePanel_Click);
            this.labelBattery2.Click += new EventHandler(this.PenSimplePanel_Click);
            this.labelMacAddress.Click += new EventHandler(this.PenSimplePanel_Click);
            this.imgBattery.Click += new EventHandler(this.PenSimplePanel_Click);

            labelProfileName.Font = MainFrm.GetInstance().h3;
            labelBattery1.Font = MainFrm.GetInstance().h3;
            labelBattery2.Font = MainFrm.GetInstance().h3;
            labelMacAddress.Font = MainFrm.GetInstance().c1;

            labelProfileName.ForeColor = MainFrm.GetInstance().f2;
            labelBattery1.ForeColor = MainFrm.GetInstance().f2;
            labelBattery2.ForeColor = MainFrm.GetInstance().f2;
            labelMacAddress.ForeColor = MainFrm.GetInstance().f3;

            // Only MouseEnter is forwarded. Moving from the panel onto a child raises the panel's
            // MouseLeave, and the child's MouseEnter then restores the highlight.
            labelProfileName.MouseEnter += new EventHandler(PenSimplePanel_MouseEnter);
            labelBattery1.MouseEnter += new EventHandler(PenSimplePanel_MouseEnter);
            labelBattery2.MouseEnter += new EventHandler(PenSimplePanel_MouseEnter);
            labelMacAddress.MouseEnter += new EventHandler(PenSimplePanel_MouseEnter);

            btnDisconnect.MouseEnter += new EventHandler(PenSimplePanel_MouseEnter);
            btnDataTransfer.MouseEnter += new EventHandler(PenSimplePanel_MouseEnter);

            Size size = MainFrm.GetInstance().sizeRightPanel;
            // Right-aligns the button 20 px from the row's edge: with a width of 720 and a button
            // 110 wide, it lands at x 590.
            btnDisconnect.Location = new Point(this.Size.Width - btnDisconnect.Size.Width - 20, 28);

            Util.SetBtnOption(ref this.btnDisconnect, Util.BUTTON_SIZE.SMALL, 1);
            Util.SetBtnOption(ref this.btnDataTransfer, Util.BUTTON_SIZE.SMALL, 0);
            // Runs after the fonts are set, because the layout measures text in those fonts.
            RefreshPanels();
        }

        private void RefreshPanels()
        {
            // Called before any Str text is read below.
            MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, Thread.CurrentThread);

            btnDisconnect.Text = Str.PEN_btnDisconnect;
            btnDataTransfer.Text = Str.RECO_btnDataTransfer;

            // A name that is blank after trimming falls back to subName, both in the local data
            // and through ChangePenName.
            if (String.IsNullOrEmpty(data.profileName.Trim()))
            {
                data.profileName = data.subName;
                data.ChangePenName(data.subName);
            }

            labelProfileName.Text = data.profileName;

            // Each control starts where the previous one's measured text ends. For example, a name
            // at x 18 that measures 50 px puts the battery label at x 68.
            Size size1 = TextRenderer.MeasureText(labelProfileName.Text, labelProfileName.Font);
            labelBattery1.Text = String.Format("( {0}%", data.battery);
            labelBattery2.Text = ")";

            // A value of 128 or more replaces the percentage with the charging text.
            if (data.battery >= 128)
            {
                labelBattery1.Text = "( " + Str.DLG_Charging;
                labelBattery2.Text = ")";
            }

            labelBattery1.Location = new Point(this.labelProfileName.Location.X + size1.Width, this.labelBattery1.Location.Y);
            Size size2 = TextRenderer.MeasureText(labelBattery1.Text, labelBattery1.Font);

            imgBattery.Location = new Point(labelBattery1.Location.X + size2.Width, labelBattery1.Location.Y);
            labelMacAddress.Text = data.mac == null ? "" : data.mac;

            // The ranges are tested in order. 128 and up (charging) gets the charging icon [3], and
            // every other value above 80 gets [2].
            if (data.battery <= 30)
            {
                imgBattery.Image = MainFrm.GetInstance().ic_battery_s[0];
            }
            else if (data.battery <= 80)
            {
                imgBattery.Image = MainFrm.GetInstance().ic_battery_s[1];
            }
            else if (data.battery >= 128)
            {
                imgBattery.Image = MainFrm.GetInstance().ic_battery_s[3];
            }
            else
            {
                imgBattery.Image = MainFrm.GetInstance().ic_battery_s[2];
            }

            // Uses the icon's width, so the icon image must be chosen before this line.
            labelBattery2.Location = new Point(labelBattery1.Location.X + size2.Width + imgBattery.Image.Size.Width, labelBattery1.Location.Y);

            // Only BT-type pens get a visible disconnect button.
            btnDisconnect.Visible = data.type == SollaTro.TYPE.BT;
        }

        /// <summary>
        /// Replaces the shown pen and re-runs the whole layout, since the new name can have a
        /// different width.
        /// </summary>
        public void SetData(SollaTro data)
        {
            this.data = data;
            RefreshPanels();
        }

        private void btnDisconnect_Click(object sender, EventArgs e)
        {
            // The disconnect runs only after the user confirms. The main view then returns to the
            // pen list.
            if (MainFrm.GetInstance().MessageBoxShow(Str.DLG_DlgDisconnect, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                this.data.Disconnect(false);

                if (Settings.Instance.CanNotifyOnConnect)
                    MainFrm.GetInstance().ShowNotification(Str.DLG_Disconnected, time: 3000);

                MainFrm.GetInstance().SetState((int)MainFrm.MENU.BTN_PEN);
            }
        }

        private void btnDataTransfer_Click(object sender, EventArgs e)
        {
            // Only shows a message box; the designer starts this button hidden.
            MessageBox.Show("데이터 이동\n필기 앱과 잉크서버에서 준비되면 그 때 해야 함!!");
        }

        private void PenSimplePanel_MouseEnter(object sender, EventArgs e)
        {
            // The hover color also acts as the flag that the Paint handler tests to decide whether
            // to draw a border.
            this.BackColor = MainFrm.GetInstance().bg3;   
        }

        private void PenSimplePanel_MouseLeave(object sender, EventArgs e)
        {
            this.BackColor = MainFrm.GetInstance().bg2;
        }

        private void btnDisconnect_Paint(object sender, PaintEventArgs e)
        {
            ControlPaint.DrawBorder(e.Graphics, e.ClipRectangle, MainFrm.GetInstance().l2, 1, ButtonBorderStyle.Solid,
                                        MainFrm.GetInstance().l2, 1, ButtonBorderStyle.Solid,
                                        MainFrm.GetInstance().l2, 1, ButtonBorderStyle.Solid,
                                        MainFrm.GetInstance().l2, 1, ButtonBorderStyle.Solid);
        }

        private void PenSimplePanel_Paint(object sender, PaintEventArgs e)
        {
            // A border is drawn only while the row has the hover background.
            if(this.BackColor == MainFrm.GetInstance().bg3)
            {
                ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle, MainFrm.GetInstance().l1, 1, ButtonBorderStyle.Solid,
                                            MainFrm.GetInstance().l1, 1, ButtonBorderStyle.Solid,
                                            MainFrm.GetInstance().l1, 1, ButtonBorderStyle.Solid,
                                            MainFrm.GetInstance().l1, 1, ButtonBorderStyle.Solid);
            }                                    
        }

        /// <summary>
        /// Switches the left panel to its pen view, selects this pen by its MAC address, and then
        /// switches the right panel to its pen view.
        /// </summary>
        private void PenSimplePanel_Click(object sender, EventArgs e)
        {
            LeftPanel.GetInstance().SetState(LeftPanel.STATE.PEN);
            LeftPenPanel.GetInstance().SetSelectPen(data.mac);
            RightPanel.GetInstance().SetState(RightPanel.STATE.PEN);
        }

        /// <summary>
        /// Repeats the constructor's width rule and Load's right-alignment of the button, without
        /// re-running RefreshPanels.
        /// </summary>
        public void SetSize()
        {
            Size size = MainFrm.GetInstance().sizeRightPanel;
            this.Size = new Size(size.Width - 80, this.Size.Height);

            btnDisconnect.Location = new Point(this.Size.Width - btnDisconnect.Size.Width - 20, 28);
        }

        public void ShowScroll()
        {
            // Writes the current horizontal scroll position to the console.
            Console.WriteLine("connected pen : " + HorizontalScroll.Value);
        }
    }
}
