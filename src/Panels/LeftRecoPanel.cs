/*
 * Shows the RECO header tile of the left column as a single shared panel. The tile is created in
 * Load, so RefreshPanels and SetSelect need Load to have run first. SetSelect stores the selection
 * flag on the tile and redraws it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using static Agent.MainFrm;

namespace Agent.Panels
{
    public partial class LeftRecoPanel : BasePanel
    {
        /// <summary>
        /// Shared instance, created on the first GetInstance call.
        /// </summary>
        private static LeftRecoPanel instance;
        public static LeftRecoPanel GetInstance()
        {
            if (instance == null)
            {
                instance = new LeftRecoPanel();
            }
            return instance;
        }

        BaseButton tileReco;

        private LeftRecoPanel()
        {
            InitializeComponent();

            this.AutoScaleMode = AutoScaleMode.None;
            
            // Mouse events go to the main form's handlers, as in the other left sections.
            this.MouseMove += new MouseEventHandler(MainFrm.GetInstance().MainFrm_MouseMove);
            this.MouseDown += new MouseEventHandler(MainFrm.GetInstance().MainFrm_MouseDown);
            this.MouseUp += new MouseEventHandler(MainFrm.GetInstance().MainFrm_MouseUp);
        }

        private void RecoPanel_Load(object sender, EventArgs e)
        {
            // Uses the same menu size as the pen section's header.
            this.Size = MainFrm.GetInstance().sizeMenu;

            tileReco = new BaseButton((int)MainFrm.MENU.BTN_R100);
            tileReco.SetImage(Properties.Resources.lnb_reco_on, Properties.Resources.lnb_reco_off);
            tileReco.label.Text = "RECO";
            this.Controls.Add(tileReco);
        }

        public void RefreshPanels()
        {
            tileReco.RefreshData();
        }

        public void SetSelect(bool isOK)
        {
            tileReco.isSelect = isOK;
            RefreshPanels();
        }
    }
}
