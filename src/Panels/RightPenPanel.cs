/*
 * Shows the registered pens on the right side. Connected pens appear as rows at the top, and
 * disconnected pens sit in a sub-panel below them. When there are no pens at all, an empty-state
 * image and message appear instead. Load builds the controls and calls RefreshPanels, which
 * re-applies the language text and recomputes positions from MainFrm's right panel size; Paint
 * calls it as well. SetPenList rebuilds the rows from MainFrm.penList after Clear disposes the old
 * ones, and it also refills LeftPenPanel with the connected pens.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using MetroFramework.Controls;
using Agent.Models;
using Agent.Properties;
using SentryDotnetDiagnostics;

namespace Agent.Panels
{
    public class RightPenPanel : MetroUserControl
    {
        /// <summary>
        /// Created lazily by GetInstance; the private constructor makes this the one shared panel.
        /// </summary>
        private static RightPenPanel instance;
        private Label title;
        private PictureBox imgNoDevice = new PictureBox();
        private Label labelNoDevice = new Label();

        /// <summary>
        /// Holds the disconnected pen rows as one block inside penListPanel, placed after the
        /// connected rows.
        /// </summary>
        private MetroPanel panelRegisterdPen = new MetroPanel();
        /// <summary>
        /// Row controls are kept here so Clear can dispose them and SetSize and the wheel handler
        /// can reach each one.
        /// </summary>
        private List<PenSimplePanel> connectedList = new List<PenSimplePanel>();
        private List<PenLightPanel> disconnectedList = new List<PenLightPanel>();
        private PictureBox btnScroll = new PictureBox();

        private SentryService sentry = SentryService.Instance;

        /// <summary>
        /// 기본 생성자
        /// </summary>
        private RightPenPanel()
        {
            InitializeComponent();
            AutoScaleMode = AutoScaleMode.None;
            this.Dock = DockStyle.Fill;

            this.Size = MainFrm.GetInstance().sizeRightPanel;
            // Dock Fill cannot stretch the panel beyond this starting size.
            this.MaximumSize = MainFrm.GetInstance().sizeRightPanel;

            // RightPanel finds this control by this Name when it brings it to the front.
            this.Name = nameof(RightPenPanel);

            this.UseCustomBackColor = true;
            this.BackColor = MainFrm.GetInstance().bg1;
        }

        /// <summary>
        /// 인스턴스 반환
        /// </summary>
        /// <returns></returns>
        public static RightPenPanel GetInstance()
        {
            if (instance == null)
            {
                instance = new RightPenPanel();
            }
            return instance;
        }

        private void RightPenPanel_Load(object sender, EventArgs e)
        {
            Size s = MainFrm.GetInstance().sizeRightPanel;

            title = new Label()
            {
                AutoSize = true,
                Text = "Smart Pen",
                Font = MainFrm.GetInstance().largeTitle,
                ForeColor = MainFrm.GetInstance().colorTitle,
                Location = MainFrm.GetInstance().locationTitle,
            };

            this.Controls.Add(title);

            imgNoDevice.Image = Properties.Resources.ic_nopen;
            imgNoDevice.Size = new Size(120, 120);
            this.Controls.Add(imgNoDevice);

            labelNoDevice.AutoSize = true;
            labelNoDevice.TextAlign = ContentAlignment.TopCenter;
            labelNoDevice.Font = MainFrm.GetInstance().h1;
            labelNoDevice.ForeColor = MainFrm.GetInstance().f2;
            this.Controls.Add(labelNoDevice);

            btnScroll.Image = Properties.Resources.scroll_area;
            btnScroll.Size = new Size(19, 19);
            // Anchored at the bottom-right corner. In a 900x800 panel the 19x19 image sits at
            // (881, 781), and RefreshPanels repeats this from MainFrm's size.
            btnScroll.Location = new Point(this.Size.Width - btnScroll.Size.Width, this.Size.Height - btnScroll.Size.Height);
            btnScroll.MouseMove += MainFrm.GetInstance().MainFrm_MouseMove;
            btnScroll.MouseDown += MainFrm.GetInstance().MainFrm_MouseDown;
            btnScroll.MouseUp += MainFrm.GetInstance().MainFrm_MouseUp;

            this.Controls.Add(btnScroll);

            Util.SetBtnOption(ref btnScan, Util.BUTTON_SIZE.LARGE, 0);
            // panelRegisterdPen becomes a child of the scrolling list, so the disconnected rows
            // scroll together with the connected ones.
            penListPanel.Controls.Add(panelRegisterdPen);

            // AutoScroll is turned off first so the horizontal scroll settings below are not
            // recalculated by the panel, then back on so the list scrolls vertically.
            penListPanel.AutoScroll = false;
            penListPanel.HorizontalScroll.Enabled = false;
            penListPanel.HorizontalScroll.Visible = false;
            penListPanel.HorizontalScroll.Maximum = 0;
            penListPanel.AutoScroll = true;

            RefreshPanels();
        }

        /// <summary>
        /// 패널 언어 지원 처리
        /// </summary>
        public void RefreshPanels()
        {
            MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, System.Threading.Thread.CurrentThread);
            Size s = MainFrm.GetInstance().sizeRightPanel;

            btnScan.Text = Str.PEN_btnSearch;
            labelNoDevice.Text = Str.PEN_NoPenRegistered;

            // Measured so the label can be centred. With s at 900x800 and a text width of 200, the
            // label lands at (350, 410) and the 120x120 image above it at (390, 280).
            Size size = TextRenderer.MeasureText(labelNoDevice.Text, labelNoDevice.Font);

            labelNoDevice.Location = new Point((s.Width - size.Width) / 2, s.Height / 2 + 10);
            imgNoDevice.Location = new Point((s.Width - imgNoDevice.Size.Width) / 2, s.Height / 2 - imgNoDevice.Size.Height);

            // Keeps a 40-pixel margin from the bottom-right corner; a 147x27 button in 900x800
            // goes to (713, 733).
            btnScan.Location = new Point(s.Width - btnScan.Width - 40, s.Height - btnScan.Size.Height - 40);

            btnScroll.Location = new Point(s.Width - btnScroll.Size.Width, s.Height - btnScroll.Size.Height);

            // The empty state depends only on the count of MainFrm.penList, whether the pens are
            // connected or not.
            if (MainFrm.GetInstance().penList.Count == 0)
            {
                imgNoDevice.BringToFront();
                imgNoDevice.Visible = true;

                labelNoDevice.BringToFront();
                labelNoDevice.Visible = true;
            }
            else
            {
                imgNoDevice.Visible = false;
                labelNoDevice.Visible = false;
            }
        }

        /// <summary>
        /// 패널 데이터 초기화
        /// </summary>
        public void Clear()
        {
            panelRegisterdPen.Controls.Clear();
            // This also removes panelRegisterdPen, which is added back at the end so the next
            // build can fill it.
            penListPanel.Controls.Clear();
            // The removed rows are disposed, so each rebuild releases their window handles.
            foreach (var panel in connectedList)
                panel.Dispose();
            foreach (var panel in disconnectedList)
                panel.Dispose();
            connectedList.Clear();
            disconnectedList.Clear();

            penListPanel.Controls.Add(panelRegisterdPen);
        }

        /// <summary>
        /// 필기구 정보 리스트 데이터, UI 세팅
        /// </summary>
        public void SetPenList()
        {
            int cIndex = 0;
            int rIndex = 0;
            // Counted before the loop so the disconnected block can be sized in one step
            // afterwards.
            int rcount = MainFrm.GetInstance().penList.Count(n => !n.isConnected);

            Clear();
            // The left-side pen list is rebuilt in step with this one and receives only the
            // connected pens.
            LeftPenPanel.GetInstance().Clear();

            foreach (var pen in MainFrm.GetInstance().penList)
            {
                if (pen.isConnected)
                {
                    PenSimplePanel cPenPanel = new PenSimplePanel(pen);

                    LeftPenPanel.GetInstance().Add(pen);

                    // Rows are spaced by their height plus 10 pixels, so the third row (cIndex 2)
                    // starts at 2*height+20.
                    cPenPanel.Location = new Point(0, cPenPanel.Size.Height * cIndex + 10 * cIndex);
                    connectedList.Add(cPenPanel);

                    // If adding the row fails, the error is reported and the loop goes on. The row
                    // stays in connectedList and the index still advances.
                    try
                    {
                        penListPanel.Controls.Add(cPenPanel);
                    }
                    catch (Win32Exception ex)
                    {
                        sentry.Capture(ex);
                    }

                    cIndex++;
                }
                else
                {
                    PenLightPanel dcPenPanel = new PenLightPanel(pen);

                    // Disconnected rows are stacked with no gap, positioned within
                    // panelRegisterdPen rather than the list.
                    dcPenPanel.Location = new Point(0, dcPenPanel.Size.Height * rIndex);
                    disconnectedList.Add(dcPenPanel);

                    try
                    {
                        panelRegisterdPen.Controls.Add(dcPenPanel);
                    }
                    catch (Win32Exception ex)
                    {
                        sentry.Capture(ex);
                    }

                    rIndex++;
                }
            }

            // Sizes come from fixed figures, not from the row sizes. With 3 connected and 2
            // disconnected pens, the block is 820x88 and starts at y 288.
            panelRegisterdPen.Size = new Size(820, rcount * 44);
            panelRegisterdPen.Location = new Point(0, cIndex * 96);

            panelRegisterdPen.Refresh();

            // The detail page is refreshed only while RightPanel is showing it, so a new list also
            // updates an open pen detail.
            if (RightPanel.GetInstance().GetState() == RightPanel.STATE.PEN)
            {
                RightPenDetailPanel.GetInstance().RefreshPanels();
            }

            RefreshPanels();
        }

        /// <summary>
        /// 필기구 찾기 버튼 클릭 이벤트
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnScan_Click(object sender, EventArgs e)
        {
            // The button stays disabled until EnableScan runs.
            btnScan.Enabled = false;
            MainFrm.GetInstance().Scan();
        }

        /// <summary>
        /// 필기구 찾기 버튼 활성화, 비활성화 처리
        /// </summary>
        public void EnableScan()
        {
            btnScan.Enabled = true;
        }

        private void OnPenListPanelMouseWheel(object sender, MouseEventArgs args)
        {
            // Logs the horizontal scroll position, then calls ShowScroll on every row, connected
            // or not.
            Console.WriteLine("pen list panel scroll x: " + penListPanel.HorizontalScroll.Value);

            foreach (var panel in connectedList)
            {
                panel.ShowScroll();
            }

            foreach (var item in disconnectedList)
            {
                item.ShowScroll();
            }
        }

        private void RightPenPanel_Paint(object sender, PaintEventArgs e)
        {
            // Each repaint re-runs RefreshPanels, so the layout and language follow the current
            // MainFrm size and settings.
            RefreshPanels();
        }

        /// <summary>
        /// 패널 크기 세팅
        /// </summary>
        /// <param name="newSize"></param>
        public void SetSize(Size newSize)
        {
            this.Size = new Size(newSize.Width, newSize.Height);

            // The list area is the panel less 80 pixels in width and 240 in height; 900x800 gives
            // 820x560.
            Size sizeScroll = new Size(newSize.Width - 80, newSize.Height - 240);
            penListPanel.Size = sizeScroll;

            // Rows resize themselves through their own SetSize, which takes no size argument.
            foreach (var panel in connectedList)
                panel.SetSize();

            foreach (var panel in disconnectedList)
                panel.SetSize();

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
            this.btnScan = new System.Windows.Forms.Button();
            this.penListPanel = new MetroFramework.Controls.MetroPanel();
            this.SuspendLayout();
            // 
            // btnScan
            // 
            this.btnScan.Location = new System.Drawing.Point(660, 715);
            this.btnScan.Name = "btnScan";
            this.btnScan.Size = new System.Drawing.Size(147, 27);
            this.btnScan.TabIndex = 1;
            this.btnScan.Text = "기기찾기";
            this.btnScan.UseVisualStyleBackColor = true;
            this.btnScan.Click += new System.EventHandler(this.btnScan_Click);
            // 
            // penListPanel
            // 
            this.penListPanel.AutoScroll = true;
            this.penListPanel.HorizontalScrollbarBarColor = false;
            this.penListPanel.HorizontalScrollbarHighlightOnWheel = false;
            this.penListPanel.HorizontalScrollbarSize = 10;
            this.penListPanel.Location = new System.Drawing.Point(40, 105);
            this.penListPanel.Name = "penListPanel";
            this.penListPanel.Size = new System.Drawing.Size(820, 562);
            this.penListPanel.TabIndex = 0;
            this.penListPanel.UseCustomBackColor = true;
            this.penListPanel.VerticalScrollbar = true;
            this.penListPanel.VerticalScrollbarBarColor = true;
            this.penListPanel.VerticalScrollbarHighlightOnWheel = false;
            this.penListPanel.VerticalScrollbarSize = 10;
            // 
            // RightPenPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.btnScan);
            this.Controls.Add(this.penListPanel);
            this.Name = "RightPenPanel";
            this.Size = new System.Drawing.Size(900, 800);
            this.Load += new System.EventHandler(this.RightPenPanel_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.RightPenPanel_Paint);
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        private MetroFramework.Controls.MetroPanel penListPanel;
        private System.Windows.Forms.Button btnScan;
    }
}
