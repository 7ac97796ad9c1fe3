/*
 * Provides one shared, empty panel that fills the right-hand area. RightPanel finds it by name
 * when it switches to its CS state.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using MetroFramework.Controls;

namespace Agent.Panels
{
    public class RightCSPanel : MetroUserControl
    {
        private static RightCSPanel instance;

        /// <summary>
        /// 기본 생성자
        /// </summary>
        private RightCSPanel()
        {
            InitializeComponent();
            // Turns off the Font scaling chosen in InitializeComponent so the size taken from
            // MainFrm is kept.
            AutoScaleMode = AutoScaleMode.None;
            this.Dock = DockStyle.Fill;
            
            this.BackColor = Color.Red;
            this.Size = MainFrm.GetInstance().sizeRightPanel;
            // RightPanel looks this panel up by the key "RightCSPanel", so this Name has to match
            // it.
            this.Name = "RightCSPanel"; 
        }

        /// <summary>
        /// 인스턴스 반환
        /// </summary>
        /// <returns></returns>
        public static RightCSPanel GetInstance()
        {
            if (instance == null)
            {
                instance = new RightCSPanel();
            }
            return instance;
        }

        /// <summary>
        /// Has no work to do at load; the constructor already set docking, colour, size and name.
        /// </summary>
        private void RightCSPanel_Load(object sender, EventArgs e)
        {
            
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
            // RightCSPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "RightCSPanel";
            this.Load += new System.EventHandler(this.RightCSPanel_Load);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Never assigned here, so Dispose has only the base class to release.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
    }
}
