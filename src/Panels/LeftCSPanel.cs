/*
 * A single panel holding one BaseButton for the BTN_CS menu entry. The tile is created in the Load
 * handler, so RefreshPanels and SetSelect depend on Load having run. Before each use of
 * Str.SET_FAQ, it calls MainFrm.SetLanguage with the current language setting, then reads the
 * text.
 */
using System;
using System.Windows.Forms;

namespace Agent.Panels
{
    public class LeftCSPanel : UserControl
    {
        private static LeftCSPanel instance = null;
        private BaseButton tileCS;
        private System.ComponentModel.IContainer components = null;

        public static LeftCSPanel GetInstance()
        {
            if (instance == null)
            {
                instance = new LeftCSPanel();
            }
            return instance;
        }
        private LeftCSPanel()
        {
            InitializeComponent();
            this.AutoScaleMode = AutoScaleMode.None;

            // Mouse events are passed to MainFrm's handlers, the same as in LeftAppPanel.
            this.MouseMove += MainFrm.GetInstance().MainFrm_MouseMove;
            this.MouseDown += MainFrm.GetInstance().MainFrm_MouseDown;
            this.MouseUp += MainFrm.GetInstance().MainFrm_MouseUp;
        }
        private void LeftCSPanel_Load(object sender, EventArgs e)
        {
            Size = MainFrm.GetInstance().sizeMenu;

            tileCS = new BaseButton((int)MainFrm.MENU.BTN_CS);
            tileCS.SetImage(Properties.Resources.ic_cs_on, Properties.Resources.ic_cs_off);
            MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, System.Threading.Thread.CurrentThread);
            tileCS.label.Text = Str.SET_FAQ;
            this.Controls.Add(tileCS);
        }

        public void RefreshPanels()
        {
            MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, System.Threading.Thread.CurrentThread);
            tileCS.label.Text = Str.SET_FAQ;
            tileCS.RefreshData();
        }

        public void SetSelect(bool isOK)
        {
            // Changes the selection and refreshes at once, so the image and colors switch right
            // away.
            tileCS.isSelect = isOK;
            RefreshPanels();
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
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "LeftCSPanel";
            this.Load += new EventHandler(this.LeftCSPanel_Load);
            this.ResumeLayout(false);
        }
    }
}
