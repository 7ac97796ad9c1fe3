/*
 * Builds the single settings tile for the left menu and keeps its label and extra indicator up to
 * date. GetInstance hands out one shared instance. Its Load handler creates the tile, and
 * RefreshPanels re-reads the language and Settings to update the label and decide whether the
 * extra is shown. SetSelect changes the tile's selected flag and then reuses RefreshPanels.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Agent.Models;
using Agent.Properties;

namespace Agent.Panels
{
    public class LeftSettingPanel : BasePanel
    {
        /// <summary>
        /// Lazily created by GetInstance; the constructor is private, so every caller shares this
        /// object.
        /// </summary>
        private static LeftSettingPanel instance;
        /// <summary>
        /// Created in SettingPanel_Load, so RefreshPanels and SetSelect need the panel to have
        /// loaded first.
        /// </summary>
        private BaseButton tileSetting;

        /// <summary>
        /// 기본 생성자
        /// </summary>
        private LeftSettingPanel()
        {
            InitializeComponent();
            // Replaces the Font scaling that InitializeComponent just set, so sizes are not
            // rescaled by font.
            AutoScaleMode = AutoScaleMode.None;

            // Mouse events on this panel go to MainFrm's handlers, the same ones the divider panel
            // uses.
            this.MouseMove += MainFrm.GetInstance().MainFrm_MouseMove;
            this.MouseDown += MainFrm.GetInstance().MainFrm_MouseDown;
            this.MouseUp += MainFrm.GetInstance().MainFrm_MouseUp;
        }

        /// <summary>
        /// 인스턴스 반환
        /// </summary>
        /// <returns></returns>
        public static LeftSettingPanel GetInstance()
        {
            if (instance == null)
            {
                instance = new LeftSettingPanel();
            }
            return instance;
        }

        private void SettingPanel_Load(object sender, EventArgs e)
        {
            tileSetting = new BaseButton((int)MainFrm.MENU.BTN_SETTING);

            tileSetting.SetImage(Resources.ic_setting_on, Resources.ic_setting_off);

            // Applied before Str is read so the label text comes from the configured language.
            MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, System.Threading.Thread.CurrentThread);
            tileSetting.label.Text = Str.SET_Settings;

            tileSetting.SetExtra(Resources.ic_error, "", "", 0, 0, true);

            this.Controls.Add(tileSetting);

            RefreshPanels();
        }

        /// <summary>
        /// 패널 언어 지원 처리
        /// </summary>
        public void RefreshPanels()
        {
            MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, System.Threading.Thread.CurrentThread);

            tileSetting.label.Text = Str.SET_Settings;

            // Guests never see the extra. For other users it is shown when SyncState equals
            // exactly 100, so a value of 99 hides it.
            if (Settings.Instance.IsGuestLogOn)
            {
                tileSetting.SetExtraVisible(false);
            }
            else
            {
                tileSetting.SetExtraVisible(Settings.Instance.SyncState == 100);
            }

            tileSetting.RefreshData();
        }

        /// <summary>
        /// 설정 패널 선택 사항 체크 패널 보여주기 처리
        /// </summary>
        /// <param name="isOK"></param>
        public void SetSelect(bool isOK)
        {
            tileSetting.isSelect = isOK;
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

        #region 구성 요소 디자이너에서 생성한 코드

        /// <summary> 
        /// 디자이너 지원에 필요한 메서드입니다. 
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // LeftSettingPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "LeftSettingPanel";
            this.Load += new System.EventHandler(this.SettingPanel_Load);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Never assigned in this class, so the check in Dispose skips it and only the base
        /// disposal runs.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
    }
}
