/*
 * Provides a blank strip that forwards mouse move, down and up to the main form's handlers. It
 * shows one of two main-form background colors: lnb_bg1 on load and whenever SetSelect is passed
 * false, and lnb_bg2 when SetSelect is passed true.
 */
using Agent.Dialogs;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Agent.Panels
{
    public class SidePanel : UserControl
    {
        private IContainer components;

        public SidePanel()
        {
            InitializeComponent();
            // Overrides the Font scaling set by InitializeComponent, so the strip is not rescaled.
            this.AutoScaleMode = AutoScaleMode.None;

            this.MouseMove += MainFrm.GetInstance().MainFrm_MouseMove;
            this.MouseDown += MainFrm.GetInstance().MainFrm_MouseDown;
            this.MouseUp += MainFrm.GetInstance().MainFrm_MouseUp;
        }

        private void SidePanel_Load(object sender, EventArgs e)
        {
            this.BackColor = MainFrm.GetInstance().lnb_bg1;
            // Sets the strip's size on load, since the designer code sets no size.
            this.Size = new Size(300, 10);
        }

        public void SetSelect(bool isSet)
        {
            this.BackColor = isSet ? MainFrm.GetInstance().lnb_bg2 : MainFrm.GetInstance().lnb_bg1;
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
            this.Name = "SidePanel";
            this.Load += new EventHandler(this.SidePanel_Load);
            this.ResumeLayout(false);
        }
    }
}
