/*
 * Base left-menu panel: a MetroUserControl painted in MainFrm's lnb_bg1 color, using custom colors
 * and no automatic scaling.
 */
using MetroFramework.Controls;
using System.Drawing;
using System.Windows.Forms;

namespace Agent.Panels
{
    // 좌측 LNB 의 Panel 기본틀
    public class BasePanel : MetroUserControl
    {
        private System.ComponentModel.IContainer components = null;

        public BasePanel()
        {
            InitializeComponent();
            // Set after InitializeComponent so it overrides the Font scaling mode set there.
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = MainFrm.GetInstance().lnb_bg1;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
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
            this.Name = "BasePanel";
            this.Size = new Size(350, 40);
            this.UseCustomBackColor = true;
            this.UseCustomForeColor = true;
            this.ResumeLayout(false);
        }
    }
}
