/*
 * Draws one selectable row in the pen-scan dialog, showing a found pen's profile name and MAC
 * address. Mouse move, down and up are handed to the main form's handlers. The hover handlers
 * switch the background between bg3 and bg2. A click marks the row selected and passes its pen
 * data to the parent DlgScan. A double-click does the same and then asks the parent to connect.
 * OnPaint draws a border only while the row is selected. The isSelected flag is the state shared
 * between SetSelect and painting.
 */
using Agent.Dialogs;
using Agent.Models;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Agent.Panels
{
    public class ScannedPenPanel : UserControl
    {
        private DlgScan parent;
        /// <summary>
        /// Read by OnPaint. It is cleared on Load and by SetSelect(false).
        /// </summary>
        public bool isSelected;
        public SollaTro data;

        private IContainer components;

        private Label labelProfileName = new Label();
        private Label labelMacAddress = new Label();

        public ScannedPenPanel(DlgScan parent, SollaTro data)
        {
            InitializeComponent();

            this.AutoScaleMode = AutoScaleMode.None;
            // These handlers are bound to the main form's instance. The panel itself adds no logic
            // for these events.
            this.MouseMove += MainFrm.GetInstance().MainFrm_MouseMove;
            this.MouseDown += MainFrm.GetInstance().MainFrm_MouseDown;
            this.MouseUp += MainFrm.GetInstance().MainFrm_MouseUp;

            this.parent = parent;
            this.data = data;
        }

        private void ScannedPenPanel_Load(object sender, EventArgs e)
        {
            isSelected = false;
            this.Size = new Size(718, 44);

            labelProfileName.AutoSize = true;
            labelMacAddress.AutoSize = true;

            labelProfileName.Font = MainFrm.GetInstance().h3;
            labelMacAddress.Font = MainFrm.GetInstance().c2;
            labelProfileName.ForeColor = MainFrm.GetInstance().f2;
            labelMacAddress.ForeColor = MainFrm.GetInstance().f3;

            // Only the profile label gets a fixed position. RefreshPanels places the MAC label
            // relative to it.
            labelProfileName.Location = new Point(17, 13);

            this.Controls.Add(labelProfileName);
            this.Controls.Add(labelMacAddress);

            this.Paint += OnPaint;
            this.Click += OnClick;
            this.DoubleClick += OnDoubleClick;
            this.MouseEnter += OnMouseEnter;
            this.MouseLeave += OnMouseLeave;

            // Runs after both labels are added, so hovering or clicking on either label's text
            // behaves like hovering or clicking the row. Moving onto a child label raises the
            // panel's MouseLeave, and the label's MouseEnter then restores the hover color.
            for (int i = 0; i < this.Controls.Count; i++)
            {
                this.Controls[i].MouseEnter += OnMouseEnter;
                this.Controls[i].Click += OnClick;
            }

            RefreshPanels();
        }

        private void RefreshPanels()
        {
            labelProfileName.Text = data.profileName;
            labelMacAddress.Text = data.mac;

            // The MAC label starts right after the measured profile text and sits 4 pixels lower.
            // For example, a text width of 120 gives X = 17 + 120 = 137 and Y = 13 + 4 = 17.
            Size size = TextRenderer.MeasureText(labelProfileName.Text, labelProfileName.Font);
            labelMacAddress.Location = new Point(labelProfileName.Location.X + size.Width, labelProfileName.Location.Y + 4);
        }

        #region Drawing
        private void OnPaint(object sender, PaintEventArgs e)
        {
            // A selected row is forced to bg3 and gets a 1-pixel l1 border on all four sides. An
            // unselected row keeps whatever color the hover handlers last set.
            if (isSelected == true)
            {
                this.BackColor = MainFrm.GetInstance().bg3;

                int borderWidth = 1;
                Color borderColor = MainFrm.GetInstance().l1;
                ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle,
                borderColor, borderWidth, ButtonBorderStyle.Solid, borderColor, borderWidth, ButtonBorderStyle.Solid,
                borderColor, borderWidth, ButtonBorderStyle.Solid, borderColor, borderWidth, ButtonBorderStyle.Solid);
            }
        }
        #endregion

        #region  Event Handling
        private void OnClick(object sender, EventArgs e)
        {
            SetSelect(true);
        }

        private void OnDoubleClick(object sender, EventArgs e)
        {
            // The parent receives this pen through SetSelect before TryConnect is called.
            SetSelect(true);
            parent.TryConnect();
        }

        private void OnMouseEnter(object sender, EventArgs e)
        {
            this.BackColor = MainFrm.GetInstance().bg3;
        }

        private void OnMouseLeave(object sender, EventArgs e)
        {
            this.BackColor = MainFrm.GetInstance().bg2;
        }
        #endregion

        /// <summary>
        /// True marks the row and notifies the parent with this pen's data. False only clears the
        /// flag and color locally, with no call to the parent. Refresh repaints at once, so the
        /// border appears or disappears immediately.
        /// </summary>
        public void SetSelect(bool isOK)
        {
            if (isOK == true)
            {
                isSelected = true;
                parent.SetSelect(data);
            }
            else
            {
                isSelected = false;
                this.BackColor = MainFrm.GetInstance().bg2;
            }

            this.Refresh();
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
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(7F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "ScannedPenPanel";
            this.Size = new Size(718, 44);
            this.Load += new EventHandler(this.ScannedPenPanel_Load);
            this.ResumeLayout(false);
        }
    }
}
