/*
 * Runs a four-point calibration. A borderless marker window is shown near each screen corner in
 * turn, and the pen dots passed to SetPoint are stored as the corners, in the order top-left,
 * bottom-left, top-right, bottom-right. SetPoint advances step from 0 to 4, moving the marker and
 * re-centring the prompt label at each step. At step 4 the OK button is enabled, and clicking it
 * hands the dot array to the parent SollaTro through SetCalibration. SetParent has to run before
 * OK is clicked, because btnOK_Click uses parent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Agent.Models;

namespace Agent.Dialogs
{
    public class DlgCalibration : MetroFramework.Forms.MetroForm
    {
        private SollaTro parent = null;
        private System.ComponentModel.IContainer components = null;
        private Button btnCancel;
        private Button btnOK;
        private Label labelTitle;
        private Label labelDirection;


        /// <summary>
        /// Counts the corners accepted so far, from 0 to 4. SetPoint uses it to choose which slot
        /// the next dot fills, and btnOK_Click acts only at 4.
        /// </summary>
        private int step = 0;
        /// <summary>
        /// Slots by position: 0 top-left, 1 top-right, 2 bottom-left, 3 bottom-right, matching
        /// where the marker sits when each is filled. They are filled in the order 0, 2, 1, 3.
        /// </summary>
        private CDot[] dots = new CDot[4] { null, null, null, null };
        /// <summary>
        /// Created with the dialog and shown in Load; it is closed at step 4, on cancel, and when
        /// this dialog closes.
        /// </summary>
        DlgCalibrationMark dlgMark = new DlgCalibrationMark();
        private Rectangle rectClient;
        public DlgCalibration()
        {
            InitializeComponent();
        }

        public void SetParent(SollaTro parent) { this.parent = parent; }

        private void DlgCalibration_Load(object sender, EventArgs e)
        {
            labelTitle.Font = MainFrm.GetInstance().title;
            labelDirection.Font = MainFrm.GetInstance().h1;
            labelTitle.ForeColor = MainFrm.GetInstance().f1;
            labelDirection.ForeColor = MainFrm.GetInstance().f2;

            Util.SetBtnOption(ref btnCancel, Util.BUTTON_SIZE.SMALL, Util.BUTTON_THEME.GRAY);
            Util.SetBtnOption(ref btnOK, Util.BUTTON_SIZE.SMALL, Util.BUTTON_THEME.BLUE);

            btnCancel.Enabled = true;
            // OK stays disabled until SetPoint accepts the fourth corner.
            btnOK.Enabled = false;


            step = 0;

            labelDirection.Text = "좌상단을 찍어주세용";

            // Marker positions are fractions of the primary screen, not of this form.
            rectClient = Screen.PrimaryScreen.Bounds;

            // Centres the marker one twentieth in from the left and top. On a 1920x1080 screen
            // that is (96, 54), and the 19/20 positions used later are 1824 and 1026.
            dlgMark.SetLocation(rectClient.Width / 20,
                                rectClient.Height / 20);
            dlgMark.Show();

            var title_size = TextRenderer.MeasureText(labelTitle.Text, labelTitle.Font);
            // Centres the label horizontally: with a form 650 wide and text 200 wide, x = (650 -
            // 200) / 2 = 225. The same formula is repeated wherever labelDirection.Text changes.
            labelTitle.Location = new Point((this.Size.Width - title_size.Width) / 2, 85);
            title_size = TextRenderer.MeasureText(labelDirection.Text, labelDirection.Font);
            labelDirection.Location = new Point((this.Size.Width - title_size.Width) / 2, 220);
        }



        private void btnOK_Click(object sender, EventArgs e)
        {
            // Clicks before all four corners are in do nothing.
            if (step == 4)
            {
                // Passes the dots array itself, so the parent gets the same four CDot objects that
                // GetPoints returns.
                parent.SetCalibration(dots);
                // Resets the step and prompt before closing, the same reset that btnCancel_Click
                // does.
                step = 0;

                labelDirection.Text = "좌상단을 찍어주세용";
                var title_size = TextRenderer.MeasureText(labelDirection.Text, labelDirection.Font);
                labelDirection.Location = new Point((this.Size.Width - title_size.Width) / 2, 220);

                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            step = 0;

            labelDirection.Text = "좌상단을 찍어주세용";
            dlgMark.Close();
            var title_size = TextRenderer.MeasureText(labelDirection.Text, labelDirection.Font);
            labelDirection.Location = new Point((this.Size.Width - title_size.Width) / 2, 220);

            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void DlgCalibration_FormClosed(object sender, FormClosedEventArgs e)
        {
            // However the dialog closes, the mark window that Load opened goes with it.
            dlgMark.Close();
        }

        public void SetPoint(CDot dot)
        {
            // The update is queued to the main form's UI thread with BeginInvoke, so SetPoint
            // returns at once and the labels and marker are touched only on that thread. step is
            // read when the delegate runs, not when SetPoint is called.
            MainFrm.GetInstance().BeginInvoke(new MethodInvoker(() =>
            {
                switch (step)
                {
                    // The first dot is taken without checks and becomes the page reference: later
                    // dots must share its Section, Owner, Note and Page to be accepted.
                    case 0:
                        dots[0] = dot;
                        step = 1;
                        labelDirection.Text = "좌하단을 찍어주세용";

                        dlgMark.SetLocation(rectClient.Width / 20,
                                            rectClient.Height * 19 / 20);
                        break;
                    case 1:
                        // A dot is not accepted when it lies within 5 units of the previous corner
                        // on both axes, or when it is on a different section, owner, note or page
                        // than dots[0]; it then replaces the previous corner instead of advancing.
                        // With dots[0] at (100, 100), a dot at (103, 98) replaces dots[0], while
                        // (100, 300) on the same page becomes dots[2].
                        if ((Math.Abs(dot.X - dots[0].X) < 5 && Math.Abs(dot.Y - dots[0].Y) < 5) || (dot.Section != dots[0].Section || dot.Owner != dots[0].Owner || dot.Note != dots[0].Note || dot.Page != dots[0].Page))
                        {
                            dots[0] = dot;
                        }
                        else
                        {
                            dots[2] = dot;
                            step = 2;
                            labelDirection.Text = "우상단을 찍어주세용";

                            dlgMark.SetLocation(rectClient.Width * 19 / 20,
                                                rectClient.Height / 20);
                        }
                        break;
                    case 2:
                        // Same test against dots[2]. Unlike step 1, a dot from another page
                        // replaces dots[2] here, so dots[0] keeps defining the page.
                        if ((Math.Abs(dot.X - dots[2].X) < 5 && Math.Abs(dot.Y - dots[2].Y) < 5) || (dot.Section != dots[0].Section || dot.Owner != dots[0].Owner || dot.Note != dots[0].Note || dot.Page != dots[0].Page))
                        {
                            dots[2] = dot;
                        }
                        else
                        {
                            dots[1] = dot;
                            step = 3;
                            labelDirection.Text = "우하단을 찍어주세용";

                            dlgMark.SetLocation(rectClient.Width * 19 / 20,
                                                rectClient.Height * 19 / 20);
                        }
                        break;
                    case 3:
                        if ((Math.Abs(dot.X - dots[1].X) < 5 && Math.Abs(dot.Y - dots[1].Y) < 5) || (dot.Section != dots[0].Section || dot.Owner != dots[0].Owner || dot.Note != dots[0].Note || dot.Page != dots[0].Page))
                        {
                            dots[1] = dot;
                        }
                        else
                        {
                            // The fourth corner fills the last slot; the dialog now waits for OK,
                            // with Cancel disabled.
                            dots[3] = dot;
                            step = 4;
                            labelDirection.Text = "입력 완료";

                            btnOK.Enabled = true;
                            btnCancel.Enabled = false;

                            dlgMark.Close();
                        }
                        break;
                }
                // Re-centres the prompt for whatever text the switch left, including when nothing
                // advanced.
                var title_size = TextRenderer.MeasureText(labelDirection.Text, labelDirection.Font);
                labelDirection.Location = new Point((this.Size.Width - title_size.Width) / 2, 220);
            }));
        }

        /// <summary>
        /// Returns the live array, not a copy; slots not yet reached are null.
        /// </summary>
        public CDot[] GetPoints()
        {
            return dots;
        }


        /// <summary>
        /// 사용 중인 모든 리소스를 정리합니다.
        /// </summary>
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
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.labelTitle = new System.Windows.Forms.Label();
            this.labelDirection = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(401, 400);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(104, 30);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "취소";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(523, 400);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(104, 30);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "확인";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.Location = new System.Drawing.Point(247, 80);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(157, 12);
            this.labelTitle.TabIndex = 7;
            this.labelTitle.Text = "캘리브레이션을 설정합니다.";
            this.labelTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelDirection
            // 
            this.labelDirection.AutoSize = true;
            this.labelDirection.Location = new System.Drawing.Point(304, 220);
            this.labelDirection.Name = "labelDirection";
            this.labelDirection.Size = new System.Drawing.Size(41, 12);
            this.labelDirection.TabIndex = 7;
            this.labelDirection.Text = "설명란";
            this.labelDirection.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // DlgCalibration
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(650, 450);
            this.Controls.Add(this.labelDirection);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgCalibration";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Style = MetroFramework.MetroColorStyle.White;
            this.TopMost = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DlgCalibration_FormClosed);
            this.Load += new System.EventHandler(this.DlgCalibration_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }

    /// <summary>
    /// A borderless, topmost window that shows only the calibration mark image. White is both its
    /// back colour and its transparency key, so white areas let the desktop show through.
    /// </summary>
    public class DlgCalibrationMark : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;
        private PictureBox imgMark = new PictureBox();

        public DlgCalibrationMark()
        {
            InitializeComponent();

            this.BackColor = Color.White;
            this.TransparencyKey = Color.White;
            this.FormBorderStyle = FormBorderStyle.None;

            imgMark.Image = Properties.Resources.calibration_mark;
            imgMark.Size = Properties.Resources.calibration_mark.Size;
            imgMark.Location = new Point(0, 0);

            // The window size equals the image size, so SetLocation can centre it by half of that
            // size.
            this.Size = imgMark.Image.Size;

            this.Controls.Add(imgMark);
            ShowInTaskbar = false;
        }

        /// <summary>
        /// Places the window so the image centre lands on (x, y). With a 40x40 image,
        /// SetLocation(96, 54) puts the top-left corner at (76, 34).
        /// </summary>
        public void SetLocation(int x, int y)
        {
            this.Location = new Point(x - (imgMark.Image.Size.Width / 2), y - (imgMark.Image.Size.Height / 2));
        }

        /// <summary>
        /// 사용 중인 모든 리소스를 정리합니다.
        /// </summary>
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
            // 
            // DlgCalibrationMark
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(250, 178);
            this.ControlBox = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgCalibrationMark";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.TopMost = true;
            this.TransparencyKey = System.Drawing.Color.White;
            this.ResumeLayout(false);

        }
    }
}
