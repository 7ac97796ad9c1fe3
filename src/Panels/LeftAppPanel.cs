/*
 * A single panel showing a "Quick Access" caption above app tiles, stored by menu id. Its Load
 * handler creates the caption, adds the InkLink tile and lays out the column. AddApp rejects a
 * duplicate id or name, builds a BaseButton, adds it and refreshes both this panel and LeftPanel.
 * AddApp and RefreshPanels move themselves onto the UI thread when called from another thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Agent.Panels
{
    public class LeftAppPanel : BasePanel
    {
        /// <summary>
        /// Created on the first GetInstance call; the constructor is private.
        /// </summary>
        private static LeftAppPanel instance = null;
        private Label labelQuickAccess;
        private System.ComponentModel.IContainer components = null;

        // 싱글톤
        public static LeftAppPanel GetInstance()
        {
            if (instance == null)
            {
                instance = new LeftAppPanel();
            }
            return instance;
        }

        /// <summary>
        /// Keyed by menu id; each value is also a child control of this panel.
        /// </summary>
        public Dictionary<int, BaseButton> listTileApps = new Dictionary<int, BaseButton>(); // 버튼 리스트       
        private LeftAppPanel()
        {
            InitializeComponent();
            this.AutoScaleMode = AutoScaleMode.None;

            // The panel's mouse events go to MainFrm's handlers, so they behave as they do on the
            // main form.
            this.MouseMove += MainFrm.GetInstance().MainFrm_MouseMove;
            this.MouseDown += MainFrm.GetInstance().MainFrm_MouseDown;
            this.MouseUp += MainFrm.GetInstance().MainFrm_MouseUp;
        }
        private void AppPanel_Load(object sender, EventArgs e)
        {
            Size = MainFrm.GetInstance().sizeMenu;

            labelQuickAccess = new Label()
            {
                Text = "Quick Access",
                Location = new Point(20, 0),
                Size = new Size(300, 25),
                Font = MainFrm.GetInstance().c2,
                ForeColor = MainFrm.GetInstance().lnb_f4,
            };
            this.Controls.Add(labelQuickAccess);

            List<string> listApps = new List<string>();
            // Runs after the caption exists, because RefreshPanels reads its height.
            AddApp("InkLink", Properties.Resources.logo_ink_on, Properties.Resources.logo_ink_off, (int)MainFrm.MENU.BTN_INKLINK);

            RefreshPanels();
        }

        public void RefreshPanels()
        {
            // Called off the UI thread, it runs itself again through Invoke and returns.
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)delegate {
                    RefreshPanels();
                });
                return;
            }

            // 위치 갱신
            int posY = 0;
            // Tiles stack under the caption: a caption 25 high and a row height of 50 put two
            // tiles at y 25 and 75 and make the panel 125 high.
            posY += labelQuickAccess.Size.Height;

            Size sizeLeft = MainFrm.GetInstance().sizeMenu;

            foreach (var item in listTileApps)
            {
                item.Value.Location = new Point(0, posY);
                posY += sizeLeft.Height;
            }

            // 크기 조정
            Size = new Size(Size.Width, posY);
        }

        // 앱 추가
        public bool AddApp(string appName, Bitmap iconOn, Bitmap iconOff, int id)
        {
            if (this.InvokeRequired)
            {
                // Invoke waits for the UI-thread call and returns its bool; that nested call has
                // already refreshed the layout.
                return (bool)this.Invoke((Func<bool>)delegate {
                    return AddApp(appName, iconOn, iconOff, id);
                });          
            }
            else
            {
                // A duplicate id or label text returns false without adding or refreshing
                // anything.
                if (listTileApps.ContainsKey(id))
                {
                    return false;
                }

                foreach (KeyValuePair<int, BaseButton> item in listTileApps)
                {
                    if (item.Value.label.Text == appName)
                    {
                        return false;
                    }
                }

                BaseButton tile = new BaseButton(id);
                tile.SetTextColor(MainFrm.GetInstance().bg2, MainFrm.GetInstance().lnb_f2);
                tile.SetImage(iconOn, iconOff);
                // Both back colors are lnb_bg1, so selecting a tile changes only its image and
                // text color.
                tile.SetBackColor(
                    MainFrm.GetInstance().lnb_bg1
                    , MainFrm.GetInstance().lnb_bg1
                    );
                // Only InkLink gets the question-mark icon with per-language help links, raised
                // one pixel, and tooltips.
                if (appName == "InkLink")
                {
                    tile.SetExtra(
                        Properties.Resources.ic_questionmark,
                        "https://help.example/pen-manager/help/inklink",
                        "https://help.example/pen-manager-support/help/inklink",
                        0, -1, true);
                    tile.SetToolTip("InkLink", "InkLink 도움말", "InkLink Guide");
                }

                // The text must be set before RefreshData, which measures it to place the extra
                // icon.
                tile.label.Text = appName;
                tile.RefreshData();

                listTileApps.Add(id, tile);
                this.Controls.Add(tile);
            }

            RefreshPanels();
            LeftPanel.GetInstance().RefreshPanels();

            return true;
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
            this.Name = "LeftAppPanel";
            this.Load += new EventHandler(this.AppPanel_Load);
            this.ResumeLayout(false);
        }
    }
}
