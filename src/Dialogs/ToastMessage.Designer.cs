using System.Windows.Forms;

namespace Agent.Dialogs
{
    partial class ToastMessage
    {
        /// <summary>
        /// 필수 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 사용 중인 모든 리소스를 정리합니다.
        /// </summary>
        /// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// 디자이너 지원에 필요한 메서드입니다. 
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마세요.
        /// </summary>
        private void InitializeComponent()
        {
            this.label_msg = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label_msg
            // 
            this.label_msg.Font = new System.Drawing.Font("굴림", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.label_msg.Location = new System.Drawing.Point(12, 9);
            this.label_msg.Name = "label_msg";
            this.label_msg.Size = new System.Drawing.Size(475, 49);
            this.label_msg.TabIndex = 0;
            this.label_msg.Text = "Mesage";
            this.label_msg.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ToastMessage
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(499, 67);
            this.ControlBox = false;
            this.Controls.Add(this.label_msg);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ToastMessage";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ToastMessage";
            this.TopMost = true;
            this.ResumeLayout(false);

        }
        #endregion
        private System.Windows.Forms.Label label_msg;
    }
}
