/*
 * A clickable left-menu row with an icon, a text label and an optional small extra icon on a
 * themed panel. It keeps on and off images, text colors and back colors. The setters only store
 * values. RefreshData applies the set that matches isSelect and places the extra icon, so it must
 * run after any setter call or any change to isSelect or the label text. Clicks on the panel, the
 * icon or the label send the button's id to MainFrm.SetState. The extra icon opens a URL for the
 * current language, or acts as a row click when that URL is empty.
 */
using MetroFramework.Controls;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Agent.Panels
{
    public class BaseButton : MetroPanel
    {
        /// <summary>
        /// Menu id handed to MainFrm.SetState when the row is clicked.
        /// </summary>
        private int id;
        private PictureBox extraIcon = new PictureBox();
        public PictureBox icon;
        public Label label;
        public bool isSelect;
        private Bitmap imgOn;
        private Bitmap imgOff;
        private Color textOn;
        private Color textOff;
        private Color backOn;
        private Color backOff;

        /// <summary>
        /// Per-language extra icon data: Settings.Instance.Language 0 selects the _KO fields and
        /// any other value selects the _EN fields.
        /// </summary>
        private string extraURL_KO;
        private string extraURL_EN;
        private string extraHover_KO;
        private string extraHover_EN;
        /// <summary>
        /// Added to the extra icon position that RefreshData computes from the label width.
        /// </summary>
        private Point extraOffset;
        /// <summary>
        /// Desired visibility, copied to extraIcon.Visible only inside RefreshData.
        /// </summary>
        private bool extraVisible;

        private ToolTip toolTip = new ToolTip();
        private IContainer components = null;

        // 생성자
        public BaseButton(int id)
        {
            InitializeComponent();

            // MainFrame - LNB (button)
            textOn = MainFrm.GetInstance().bg2;
            textOff = MainFrm.GetInstance().lnb_f2;
            backOn = MainFrm.GetInstance().lnb_bg2;
            backOff = MainFrm.GetInstance().lnb_bg1;
            isSelect = false;

            // Panel
            this.Size = MainFrm.GetInstance().sizeMenu;
            UseCustomBackColor = true;
            this.BackColor = backOff;

            // Icon
            icon = new PictureBox()
            {
                Size = new Size(40, 40),
                Location = new Point(15, 0),
            };
            // The icon, the label and the panel itself all route to OnClick, so clicking anywhere
            // on the row except the extra icon does the same thing.
            icon.Click += new System.EventHandler(this.OnClick);

            // Text
            label = new Label()
            {
                AutoSize = true,
                Font = MainFrm.GetInstance().h3,
                ForeColor = textOff
            };

            // Measuring sample text gives the font's line height, which is used to centre the
            // label vertically in the panel: a panel 40 high with text 15 high gives y = (40 - 15)
            // / 2 = 12.
            Size siz = TextRenderer.MeasureText("Dummy", label.Font);
            label.Location = new Point(56, (Size.Height - siz.Height) / 2 + 0);
            label.Click += new System.EventHandler(this.OnClick);

            // Extra Icon
            extraIcon = new PictureBox()
            {
                Size = new Size(13, 13),
                Location = new Point(label.Location.X + siz.Width, 12),
            };
            extraIcon.Click += OnClickExtraIcon;
            extraIcon.MouseHover += OnHoverExtraIcon;
            // Hidden until SetExtra or SetExtraVisible turns extraVisible on and RefreshData runs;
            // this first position uses the sample text width and is recomputed later from the real
            // text.
            extraVisible = false;
            extraOffset = new Point(0, 0);
            extraIcon.Visible = extraVisible;

            // 화면에 추가           
            this.Controls.Add(icon);
            this.Controls.Add(label);
            this.Controls.Add(extraIcon);
            this.Click += OnClick;
            this.Cursor = Cursors.Hand;
            this.id = id;
        }

        // 상태 변경 클릭
        public virtual void OnClick(object sender, EventArgs e)
        {
            // Does not touch isSelect; the row's look changes only after isSelect is set and
            // RefreshData is called.
            MainFrm.GetInstance().SetState(this.id);
        }

        // 추가 버튼 클릭
        public void OnClickExtraIcon(object sender, EventArgs e)
        {
            // When no URL is set for the current language, the extra icon behaves like a click on
            // the row.
            if (Settings.Instance.Language == 0)
            {
                if(!string.IsNullOrEmpty(extraURL_KO))
                {
                    Util.ShowURL(extraURL_KO);
                }
                else
                {
                    OnClick(sender, e);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(extraURL_EN))
                {
                    Util.ShowURL(extraURL_EN);
                }
                else
                {
                    OnClick(sender, e);
                }
            }
        }

        // 추가 버튼 호버
        public void OnHoverExtraIcon(object sender, EventArgs e)
        {
            // The tooltip text is chosen on each hover, so it follows the language setting at that
            // moment.
            if (Settings.Instance.Language == 0)
            {
                toolTip.SetToolTip(extraIcon, extraHover_KO);
            }
            else
            {
                toolTip.SetToolTip(extraIcon, extraHover_EN);
            }
        }

        // OnOff 이미지 세팅
        public void SetImage(Bitmap on, Bitmap off)
        {
            imgOn = on;
            imgOff = off;
        }

        // OnOff 문자 색 세팅
        public void SetTextColor(Color on, Color off)
        {
            textOn = on;
            textOff = off;
        }

        // OnOff 배경 색 세팅
        public void SetBackColor(Color on, Color off)
        {
            backOn = on;
            backOff = off;
        }

        // 추가 아이콘 세팅
        public void SetExtra(Bitmap icon, string ko, string en, int ox = 0, int oy = 0, bool initialSet = true)
        {
            // The image shows at once, but visibility and offset take effect only on the next
            // RefreshData; initialSet defaults to true, so the icon appears then.
            extraIcon.Image = icon;
            extraVisible = initialSet;
            extraURL_KO = ko;
            extraURL_EN = en;
            extraOffset = new Point(ox, oy);
        }

        // 추가 아이콘 Visible 세팅
        public void SetExtraVisible(bool isOK)
        {
            extraVisible = isOK;
        }

        // 추가 아이콘 사용자 정의 툴팁
        public void SetToolTip(string title, string ko, string en)
        {
            // Texts read by OnHoverExtraIcon for each language.
            extraHover_KO = ko;
            extraHover_EN = en;
        }

        // 데이터 갱신용 (버튼)
        public void RefreshData()
        {
            // isSelect picks the on or off image, back color and text color together.
            if (isSelect == true)
            {
                icon.Image = imgOn;
                this.BackColor = backOn;
                label.ForeColor = textOn;
            }
            else
            {
                icon.Image = imgOff;
                this.BackColor = backOff;
                label.ForeColor = textOff;
            }

            // Places the extra icon just after the rendered label text: label X 56, text width 60
            // and offset (0, -1) give (116, 12).
            Size siz = TextRenderer.MeasureText(label.Text, label.Font);
            extraIcon.Location = new Point(label.Location.X + siz.Width + extraOffset.X, 13 + extraOffset.Y);
            extraIcon.Visible = extraVisible;
        }

        protected override void Dispose(bool disposing)
        {
            // components is created in InitializeComponent and disposed with the button.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
