/*
 * Hosts the right-hand content panels as children in one area and shows one of them at a time
 * according to a page state. Load adds the pen list, pen detail, R100, settings and CS panel
 * singletons. SetState records the chosen STATE, fills or refreshes the matching panel and brings
 * it to the front by control name. GetState lets other panels, such as the pen list, check which
 * page is showing, and SetSize passes a new size on to the children.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Agent.Models;

namespace Agent.Panels
{
    public class RightPanel : BasePanel
    {
        private static RightPanel instance;

        /// <summary>
        /// Page states handled by SetState; each one maps to a single child panel.
        /// </summary>
        public enum STATE
        {
            PEN_ALL,
            PEN,
            R100,
            CS,
            SETTING,
        }
        /// <summary>
        /// Holds the last value passed to SetState; before any call it holds the default, PEN_ALL.
        /// </summary>
        private STATE state;

        /// <summary>
        /// 기본 생성자
        /// </summary>
        private RightPanel()
        {
            InitializeComponent();
            AutoScaleMode = AutoScaleMode.None;
            this.Dock = DockStyle.Fill;
            this.BackColor = MainFrm.GetInstance().bg1;
            this.Size = MainFrm.GetInstance().sizeRightPanel;
        }

        /// <summary>
        /// 인스턴스 반환
        /// </summary>
        /// <returns></returns>
        public static RightPanel GetInstance()
        {
            if (instance == null)
            {
                instance = new RightPanel();
            }
            return instance;
        }

        private void RightPanel_Load(object sender, EventArgs e)
        {
            // The children share this area, and SetState chooses the visible one by calling
            // BringToFront.
            this.Controls.Add(RightPenPanel.GetInstance());
            this.Controls.Add(RightPenDetailPanel.GetInstance());
            this.Controls.Add(RightR100Panel.GetInstance());
            this.Controls.Add(RightSettingPanel.GetInstance());
            this.Controls.Add(RightCSPanel.GetInstance());
        }

        /// <summary>
        /// 페이지 상태 세팅
        /// </summary>
        /// <param name="state"></param>
        public void SetState(STATE state)
        {
            this.state = state;
            switch (state)
            {
                case STATE.PEN_ALL:
                    // The lookup uses each child's Name. ContainsKey guards the indexer if the
                    // child has not been added yet, and the refresh below still runs.
                    if (this.Controls.ContainsKey("RightPenPanel"))
                    {
                        this.Controls["RightPenPanel"]?.BringToFront();
                    }
                    RightPenPanel.GetInstance().RefreshPanels();

                 


                    break;

                case STATE.PEN:
                    if (this.Controls.ContainsKey("RightPenDetailPanel"))
                    {
                        this.Controls["RightPenDetailPanel"]?.BringToFront();
                    }

                    RightPenDetailPanel.GetInstance().RefreshPanels();
                    break;

                case STATE.R100:
                    // Reads the first entry of MainFrm.r100List only while an R100 is reported
                    // connected, so that list needs at least one entry then. The panel is
                    // refreshed in either case.
                    if (Settings.Instance.IsR100Connected)
                    {
                        RightR100Panel.GetInstance().SetData(MainFrm.GetInstance().r100List[0]);
                    }
                    RightR100Panel.GetInstance().RefreshPanels();

                    if (this.Controls.ContainsKey("RightR100Panel"))
                    {
                        this.Controls["RightR100Panel"]?.BringToFront();
                    }
                    break;

                case STATE.CS:
                    
                    // Only brings the CS panel forward; no data is set or refreshed for it.
                    if (this.Controls.ContainsKey("RightCSPanel"))
                    {
                        this.Controls["RightCSPanel"]?.BringToFront();
                    }


                    break;

                case STATE.SETTING:
                    // Fills the settings panel with data before it becomes visible.
                    RightSettingPanel.GetInstance().SetDataPanel();

                    if (this.Controls.ContainsKey("RightSettingPanel"))
                    {
                        this.Controls["RightSettingPanel"]?.BringToFront();
                    }
                    break;
            }
        }

        /// <summary>
        /// 현재 페이지 상태 반환
        /// </summary>
        /// <returns></returns>
        public STATE GetState()
        {
            // RightPenPanel.SetPenList reads this to decide whether the pen detail page needs a
            // refresh.
            return state;
        }

        /// <summary>
        /// 필기구 데이터 set
        /// </summary>
        /// <param name="data"></param>
        public void SetPenData(SollaTro data)
        {
            // Passes the pen to the detail panel without changing the state; SetState(STATE.PEN)
            // brings that panel forward.
            RightPenDetailPanel.GetInstance().SetData(data);
        }

        /// <summary>
        /// 패널 사이즈 세팅
        /// </summary>
        /// <param name="newSize"></param>
        public void SetSize(Size newSize)
        {
            this.Size = newSize;

            // Every child except RightCSPanel receives the new size here.
            RightPenPanel.GetInstance().SetSize(newSize);
            RightPenDetailPanel.GetInstance().SetSize(newSize);
            RightR100Panel.GetInstance().SetSize(newSize);
            RightSettingPanel.GetInstance().SetSize(newSize);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 구성 요소 디자이너에서 생성한 코드

        /// <summary> 
        /// 디자이너 지원에 필요한 메서드입니다. 
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // RightPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "RightPanel";
            this.Size = new System.Drawing.Size(1050, 740);
            this.Load += new System.EventHandler(this.RightPanel_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components = null;
    }
}
