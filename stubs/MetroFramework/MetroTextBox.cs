// Stand-in for the MetroFramework WinForms library (not served by NuGet): MetroTextBox, a flat
// bordered box around a plain TextBox. While the text is empty it shows WaterMark (or PromptText)
// in WaterMarkFont/WaterMarkColor. CustomButton is a plain Button laid over the box.
using System;
using System.Drawing;
using System.Windows.Forms;
using MetroFramework.Drawing;

namespace MetroFramework.Controls
{
    /// <summary>
    /// Wraps a borderless TextBox, 3 pixels in from the left and centred vertically, in a control
    /// that paints a grey outline and passes Text, selection, MaxLength, ReadOnly and the like
    /// straight through. A Label over the box shows WaterMark, or PromptText when WaterMark is
    /// empty, only while the text is empty; clicking it focuses the box, and it uses WaterMarkFont
    /// and WaterMarkColor (grey by default). The box's TextChanged and KeyPress are raised again
    /// here, focus passes on to the box, and colour changes are copied to box and label.
    /// CustomButton starts hidden and is never placed.
    /// </summary>
    public class MetroTextBox : Control
    {
        /// <summary>The button a MetroTextBox can show at its right end.</summary>
        public class MetroTextButton : Button
        {
            public MetroColorStyle Style { get; set; }
            public MetroThemeStyle Theme { get; set; }
            public bool UseSelectable { get; set; }
        }

        private readonly TextBox box = new TextBox();
        private readonly Label hint = new Label();
        private readonly MetroTextButton button = new MetroTextButton();
        private MetroTextBoxSize fontSize;
        private bool useCustomBackColor;
        private bool useCustomForeColor;
        private string waterMark = "";
        private string promptText = "";
        private Font waterMarkFont;

        public MetroTextBox()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            TabStop = false;
            box.BorderStyle = BorderStyle.None;
            box.TextChanged += (s, e) => { UpdateHint(); OnTextChanged(e); };
            box.KeyPress += (s, e) => OnKeyPress(e);
            hint.ForeColor = Color.Gray;
            hint.TextAlign = ContentAlignment.MiddleLeft;
            hint.Click += (s, e) => box.Focus();
            button.Visible = false;
            Controls.Add(button);
            Controls.Add(hint);
            Controls.Add(box);
            Font = MetroPaint.GetFont(MetroPaint.Medium);
            SyncColors();
            UpdateHint();
        }

        protected override Size DefaultSize
        {
            get { return new Size(125, 23); }
        }

        public MetroTextButton CustomButton
        {
            get { return button; }
        }

        public MetroTextBoxSize FontSize
        {
            get { return fontSize; }
            set { fontSize = value; Font = MetroPaint.GetFont(MetroPaint.Medium); }
        }

        public bool UseSelectable { get; set; }

        public string WaterMark
        {
            get { return waterMark; }
            set { waterMark = value ?? ""; UpdateHint(); }
        }

        public string PromptText
        {
            get { return promptText; }
            set { promptText = value ?? ""; UpdateHint(); }
        }

        public Color WaterMarkColor
        {
            get { return hint.ForeColor; }
            set { hint.ForeColor = value; }
        }

        public Font WaterMarkFont
        {
            get { return waterMarkFont ?? Font; }
            set { waterMarkFont = value; hint.Font = value; }
        }

        public bool UseCustomBackColor
        {
            get { return useCustomBackColor; }
            set { useCustomBackColor = value; OnBackColorChanged(EventArgs.Empty); }
        }

        public bool UseCustomForeColor
        {
            get { return useCustomForeColor; }
            set { useCustomForeColor = value; OnForeColorChanged(EventArgs.Empty); }
        }

        public override Color BackColor
        {
            get { return useCustomBackColor ? base.BackColor : MetroPaint.BackColor; }
            set { base.BackColor = value; }
        }

        public override Color ForeColor
        {
            get { return useCustomForeColor ? base.ForeColor : MetroPaint.ForeColor; }
            set { base.ForeColor = value; }
        }

        public override string Text
        {
            get { return box.Text; }
            set { box.Text = value; }
        }

        public string[] Lines
        {
            get { return box.Lines; }
            set { box.Lines = value; }
        }

        public int MaxLength
        {
            get { return box.MaxLength; }
            set { box.MaxLength = value; }
        }

        public char PasswordChar
        {
            get { return box.PasswordChar; }
            set { box.PasswordChar = value; }
        }

        public bool ReadOnly
        {
            get { return box.ReadOnly; }
            set { box.ReadOnly = value; }
        }

        public ScrollBars ScrollBars
        {
            get { return box.ScrollBars; }
            set { box.ScrollBars = value; }
        }

        public string SelectedText
        {
            get { return box.SelectedText; }
            set { box.SelectedText = value; }
        }

        public int SelectionLength
        {
            get { return box.SelectionLength; }
            set { box.SelectionLength = value; }
        }

        public int SelectionStart
        {
            get { return box.SelectionStart; }
            set { box.SelectionStart = value; }
        }

        public bool ShortcutsEnabled
        {
            get { return box.ShortcutsEnabled; }
            set { box.ShortcutsEnabled = value; }
        }

        public HorizontalAlignment TextAlign
        {
            get { return box.TextAlign; }
            set
            {
                box.TextAlign = value;
                hint.TextAlign = value == HorizontalAlignment.Center ? ContentAlignment.MiddleCenter
                               : value == HorizontalAlignment.Right ? ContentAlignment.MiddleRight
                               : ContentAlignment.MiddleLeft;
            }
        }

        public void SelectAll()
        {
            box.SelectAll();
        }

        private void UpdateHint()
        {
            hint.Text = waterMark.Length > 0 ? waterMark : promptText;
            hint.Visible = box.Text.Length == 0 && hint.Text.Length > 0;
        }

        private void SyncColors()
        {
            box.BackColor = BackColor;
            box.ForeColor = ForeColor;
            hint.BackColor = BackColor;
        }

        private void LayoutParts()
        {
            box.Location = new Point(3, Math.Max(1, (Height - box.Height) / 2));
            box.Width = Math.Max(1, Width - 6);
            hint.Bounds = new Rectangle(1, 1, Math.Max(1, Width - 2), Math.Max(1, Height - 2));
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            SyncColors();
        }

        protected override void OnForeColorChanged(EventArgs e)
        {
            base.OnForeColorChanged(e);
            SyncColors();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            LayoutParts();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            LayoutParts();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            box.Focus();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);
            using (var pen = new Pen(MetroPaint.BorderColor))
            {
                e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
            }
            base.OnPaint(e);
        }
    }
}
