/*
 * Draws a plain divider strip whose colour and size come from MainFrm when it loads.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Agent.Models;
using Agent.Properties;

namespace Agent.Panels
{
    public class SpliterPanel : BasePanel
    {
        /// <summary>
        /// 기본 생성자
        /// </summary>
        public SpliterPanel()
        {
            // Unlike the other panels here, this one has a public constructor, so each caller gets
            // a new divider.
            InitializeComponent();
            AutoScaleMode = AutoScaleMode.None;

            // Mouse events over the divider go to MainFrm's handlers, as on the left settings
            // panel.
            this.MouseMove += MainFrm.GetInstance().MainFrm_MouseMove;
            this.MouseDown += MainFrm.GetInstance().MainFrm_MouseDown;
            this.MouseUp += MainFrm.GetInstance().MainFrm_MouseUp;
        }

        private void SpliterPanel_Load(object sender, EventArgs e)
        {
            // Set at Load rather than in the constructor, so MainFrm's values at display time are
            // used.
            this.BackColor = MainFrm.GetInstance().lnb_bg2;
            this.Size = MainFrm.GetInstance().sizeSplit;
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
            // SpliterPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "SpliterPanel";
            this.Load += new System.EventHandler(this.SpliterPanel_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components = null;
    }
}
