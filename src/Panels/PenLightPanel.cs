/*
 * Displays one pen as a row in MainFrm's right panel: its profile name, its MAC address for
 * non-HID pens and, for Bluetooth pens, deregister and connect buttons. The row holds a SollaTro
 * object; SetData swaps it and RefreshPanels rewrites the text and positions from it, while
 * SetSize realigns the buttons when the right panel's size changes. Clicking connect disables the
 * button and starts data.Connect, and Ready returns the button to its idle look. Hovering sets the
 * background to bg3, which Paint uses as the signal to draw a one-pixel border.
 */
using System;
using System.Windows.Forms;
using Agent.Models;
using System.Threading;
using System.Drawing;

namespace Agent.Panels
{
    public partial class PenLightPanel : UserControl
    {
        /// <summary>
        /// The pen shown by this row; RefreshPanels may rename it when its profile name is blank.
        /// </summary>
        public SollaTro data;

        public PenLightPanel(SollaTro data)
        {
            InitializeComponent();

            AutoScaleMode = AutoScaleMode.None;
            this.data = data;
            Size size = MainFrm.GetInstance().sizeRightPanel;
            // Width follows the right panel minus 80 pixels, while the height keeps the designer's
            // 44.
            Size = new Size(size.Width - 80, Size.Height);
            BackColor = MainFrm.GetInstance().bg2;
        }

        private void PenLightPanel_Load(object sender, EventArgs e)
        {
            MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, Thread.CurrentThread);

            labelProfileName.Font = MainFrm.GetInstance().h3;
            labelMacAddress.Font = MainFrm.GetInstance().c2;

            labelProfileName.ForeColor = MainFrm.GetInstance().f2;
            labelMacAddress.ForeColor = MainFrm.GetInstance().f3;

            btnDelete.ForeColor = MainFrm.GetInstance().f3;
            btnConnect.ForeColor = MainFrm.GetInstance().f4;

            btnDelete.Font = MainFrm.GetInstance().c2;
            btnConnect.Font = MainFrm.GetInstance().c2;

            for (int i = 0; i < this.Controls.Count; i++)
            {
                // Child labels cover most of the row, and entering one raises the row's
                // MouseLeave; hooking each child's MouseEnter restores the hover color right
                // after.
                this.Controls[i].MouseEnter += PenLightPanel_MouseEnter;
            }
            RefreshPanels();
        }

        private void RefreshPanels()
        {
            MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, Thread.CurrentThread);

            // A blank or whitespace-only profile name falls back to subName, which is also passed
            // to ChangePenName.
            if (string.IsNullOrEmpty(data.profileName.Trim()))
            {
                data.profileName = data.subName;
                data.ChangePenName(data.subName);
            }

            // Only Bluetooth pens get connect and deregister buttons; for HID pens the MAC label
            // is also left empty.
            btnConnect.Visible = data.type == SollaTro.TYPE.BT;
            btnDelete.Visible = data.type == SollaTro.TYPE.BT;

            labelProfileName.Text = data.profileName;
            labelMacAddress.Text = data.type == SollaTro.TYPE.HID ? "" : data.mac;

            btnConnect.Text = Str.PEN_btnConnect;
            btnDelete.Text = Str.PEN_btnDeregister;

            Size size = TextRenderer.MeasureText(labelProfileName.Text, labelProfileName.Font);
            // The MAC label starts right after the measured width of the name and sits 4 pixels
            // lower.
            labelMacAddress.Location = new Point(labelProfileName.Location.X + size.Width, labelProfileName.Location.Y + 4);
            btnConnect.Location = new Point(Size.Width - btnConnect.Size.Width - 20, btnConnect.Location.Y);
            // With the designer width of 720 and both buttons 53 wide, connect sits at 720 - 53 -
            // 20 = 647 and deregister at 647 - 53 - 30 = 564, so the pair is right-aligned with a
            // 30-pixel gap.
            btnDelete.Location = new Point(Size.Width - btnConnect.Size.Width - 20 - btnDelete.Size.Width - 30, btnConnect.Location.Y);
        }

        public void SetData(SollaTro data)
        {
            this.data = data;
            this.RefreshPanels();
        }

        public SollaTro GetData()
        {
            return this.data;
        }

        /// <summary>
        /// Puts the connect button back into the enabled, f4-colored state that btnConnect_Click
        /// leaves disabled.
        /// </summary>
        public void Ready()
        {
            MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, Thread.CurrentThread);
            btnConnect.Text = Str.PEN_btnConnect;
            btnConnect.Enabled = true;
            btnConnect.ForeColor = MainFrm.GetInstance().f4;
            this.Refresh();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // Only a Yes answer removes the pen through MainFrm and shows the notification.
            if (MainFrm.GetInstance().MessageBoxShow(Str.DLG_DlgRemove, MessageBoxButtons.YesNo, MessageBoxIcon.None) == DialogResult.Yes)
            {
                MainFrm.GetInstance().RemovePen(data);
                MainFrm.GetInstance().ShowNotification(Str.DLG_Unregistered, 3000);
            }
        }

        private void btnConnect_Click(object sender, EventArgs e)
        {
            MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, Thread.CurrentThread);
            btnConnect.Text = Str.PEN_btnConnecting;
            btnConnect.Enabled = false;
            btnConnect.ForeColor = MainFrm.GetInstance().f3;

            // The button stays disabled with the connecting text until Ready is called.
            data.Connect(false);
            this.Refresh();
        }

        private void PenLightPanel_MouseEnter(object sender, EventArgs e)
        {
            BackColor = MainFrm.GetInstance().bg3;
        }

        private void PenLightPanel_MouseLeave(object sender, EventArgs e)
        {
            BackColor = MainFrm.GetInstance().bg2;
        }

        private void PenLightPanel_Paint(object sender, PaintEventArgs e)
        {
            // The border is drawn only while the hover color is set; changing BackColor repaints
            // the control, so the border appears and disappears with it.
            if (BackColor == MainFrm.GetInstance().bg3)
            {
                int borderWidth = 1;
                Color borderColor = MainFrm.GetInstance().l1;
                ControlPaint.DrawBorder(e.Graphics, ClientRectangle, borderColor, borderWidth, ButtonBorderStyle.Solid, borderColor, borderWidth, ButtonBorderStyle.Solid, borderColor, borderWidth, ButtonBorderStyle.Solid, borderColor, borderWidth, ButtonBorderStyle.Solid);
            }
        }

        public void SetSize()
        {
            Size size = MainFrm.GetInstance().sizeRightPanel;
            Size = new Size(size.Width - 80, Size.Height);
            // Only the row width and the button positions are updated; the name and MAC labels
            // keep their places.
            btnConnect.Location = new Point(Size.Width - btnConnect.Size.Width - 20, btnConnect.Location.Y);
            btnDelete.Location = new Point(Size.Width - btnConnect.Size.Width - 20 - btnDelete.Size.Width - 30, btnConnect.Location.Y);
        }
        public void ShowScroll()
        {
            // Writes the current horizontal scroll value to the console.
            Console.WriteLine("disconnected pen : " + this.HorizontalScroll.Value);
        }
    }
}
