/*
 * Shows the Smart Pen section of the left column: a header tile, a pen-count badge, a connecting
 * indicator and a scrollable list with one tile per pen. Add appends a tile and its pen data at
 * the same index of two parallel lists, and Clear empties both. Both then call RefreshPanels,
 * which brings the list panel's controls in line with the tiles, resizes this section and asks
 * LeftPanel to restack the column. SetSelectPen picks a pen by index or by mac and sends its data
 * to RightPenDetailPanel. AddConnecting and DeleteConnecting track the macs of pens being
 * connected and run their work on the main form's thread.
 */
using Agent.Models;
using SentryDotnetDiagnostics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using static Agent.MainFrm;

namespace Agent.Panels
{
    public partial class LeftPenPanel : MetroFramework.Controls.MetroUserControl
    {
        /// <summary>
        /// Shared instance, created on the first GetInstance call.
        /// </summary>
        private static LeftPenPanel instance;
        public static LeftPenPanel GetInstance()
        {
            if (instance == null)
            {
                instance = new LeftPenPanel();
            }
            return instance;
        }

        MetroFramework.Controls.MetroPanel penListPanel = new MetroFramework.Controls.MetroPanel();
        /// <summary>
        /// Tiles and their pen data share indexes: listPen[i] shows listPenData[i].
        /// </summary>
        List<BaseButton> listPen = new List<BaseButton>();
        List<SollaTro> listPenData = new List<SollaTro>();

        BaseButton tilePen;

        PictureBox imgPenCount = new PictureBox();
        PictureBox imgConnecting = new PictureBox();
        /// <summary>
        /// Macs of pens shown as connecting. This list is only read and changed inside the
        /// BeginInvoke callbacks below.
        /// </summary>
        List<string> listConnecting = new List<string>();
        Label labelPenCount = new Label();

        /// <summary>
        /// Largest number of tile rows the list panel shows before it scrolls.
        /// </summary>
        int maxSize = 5;

        /// <summary>
        /// Sentry Service
        /// </summary>
        SentryService sentry = SentryService.Instance;

        private LeftPenPanel()
        {
            InitializeComponent();

            this.AutoScaleMode = AutoScaleMode.None;

            this.MouseMove += new MouseEventHandler(MainFrm.GetInstance().MainFrm_MouseMove);
            this.MouseDown += new MouseEventHandler(MainFrm.GetInstance().MainFrm_MouseDown);
            this.MouseUp += new MouseEventHandler(MainFrm.GetInstance().MainFrm_MouseUp);
        }

        /// <summary>
        /// The header parts are created here rather than in the constructor. tilePen is null until
        /// Load, and RefreshPanels, SetSelect and Add all use it.
        /// </summary>
        private void PenPanel_Load(object sender, EventArgs e)
        {
            this.Size = MainFrm.GetInstance().sizeMenu;

            // The header tile's id is the pen menu button value; the pen tiles get ids counting up
            // from LEFT_PEN in Add.
            tilePen = new BaseButton((int)MainFrm.MENU.BTN_PEN);
            tilePen.SetImage(Properties.Resources.lnb_smartpen_on, Properties.Resources.lnb_smartpen_off);
            tilePen.label.Text = "Smart Pen";

            imgPenCount.Image = Properties.Resources.ic_count;
            imgPenCount.Location = new Point(243, 13);
            imgPenCount.Size = new Size(27, 15);

            imgConnecting.Image = Properties.Resources.ic_connecting_012;
            imgConnecting.Location = new Point(200, 18);
            imgConnecting.Size = new Size(25, 5);
            imgConnecting.Visible = false;

            labelPenCount.Font = MainFrm.GetInstance().c3b;
            labelPenCount.ForeColor = MainFrm.GetInstance().f1;
            labelPenCount.BackColor = MainFrm.GetInstance().lnb_f2;
            labelPenCount.AutoSize = true;

            this.Controls.Add(labelPenCount);
            this.Controls.Add(imgPenCount);
            this.Controls.Add(imgConnecting);
            this.Controls.Add(tilePen);

            penListPanel.AutoScroll = true;
            this.Controls.Add(penListPanel);
        }

        /// <summary>
        /// When there are more tiles than list-panel controls, the new tiles are placed one row per
        /// index and added. When there are fewer tiles, the extra controls are removed from the
        /// end. A Win32Exception while adding or removing is sent to Sentry and the loop goes on.
        /// </summary>
        private void RefreshPanels()
        {
            tilePen.RefreshData();

            int penListCount = penListPanel.Controls.Count;
            int penCount = listPen.Count;

            if (penCount >= penListCount)
            {
                for (int i = 0; i < penListCount; i++)
                {
                    BaseButton tile = (BaseButton)penListPanel.Controls[i];
                    tile = listPen[i];
                }

                for (int i = penListCount; i < penCount; i++)
                {
                    // Row i starts at i times the tile height. For example, with 40-tall tiles the
                    // third tile (i=2) sits at y=80.
                    listPen[i].Location = new Point(0, listPen[i].Size.Height * i);
                    listPen[i].RefreshData();

                    try
                    {
                        penListPanel.Controls.Add(listPen[i]);
                    }
                    catch (Win32Exception ex)
                    {
                        sentry.Capture(ex);
                    }
                }
            }
            else if (penCount < penListCount)
            {
                for (int i = 0; i < penCount; i++)
                {
                    BaseButton tile = (BaseButton)penListPanel.Controls[i];
                    tile = listPen[i];
                }
                for (int i = penCount; i < penListCount; i++)
                {
                    try
                    {
                        // Removing at penCount each time drops the control that slid into that
                        // slot, so penListCount - penCount passes remove the tail. For example, 5
                        // controls and 2 tiles remove index 2 three times.
                        penListPanel.Controls.RemoveAt(penCount);
                    }
                    catch (Win32Exception ex)
                    {
                        sentry.Capture(ex);
                    }
                }
            }

            Size main = MainFrm.GetInstance().sizeMenu;
            Size sub = MainFrm.GetInstance().sizeLabel;

            labelPenCount.Text = listPen.Count.ToString();
            Size labelSize = TextRenderer.MeasureText(labelPenCount.Text, labelPenCount.Font);
            // Centers the count text on the badge image, one pixel lower. With a 27x15 image at
            // (243,13) and 8x12 text, the label lands at (252,15).
            labelPenCount.Location = new Point(imgPenCount.Location.X + (imgPenCount.Image.Size.Width / 2) -(labelSize.Width / 2), imgPenCount.Location.Y + (imgPenCount.Image.Size.Height / 2) -(labelSize.Height / 2) +1);

            // The list's height grows with the pen count up to maxSize rows, after which
            // AutoScroll takes over. With 30-tall rows, 7 pens give 150 pixels, 3 pens give 90 and
            // none gives 0.
            penListPanel.Size = (listPen.Count > maxSize) ? new Size(sub.Width, (sub.Height * maxSize)) : new Size(sub.Width, (sub.Height * listPen.Count));
            penListPanel.Location = new Point(0, main.Height);

            // This section's height becomes the header height plus the list height, and LeftPanel
            // then restacks the sections below it.
            this.Size = new Size(main.Width, main.Height + penListPanel.Size.Height);
            
            LeftPanel.GetInstance().RefreshPanels();
        }

        public void Clear()
        {
            // The tiles are disposed, which also takes them out of penListPanel.
            foreach (var tile in listPen)
                tile.Dispose();
            listPen.Clear();
            listPenData.Clear();
            RefreshPanels();
        }

        /// <summary>
        /// Marks the header tile selected or not, and gives every pen tile the matching selected or
        /// plain background.
        /// </summary>
        public void SetSelect(bool isOK)
        {
            if (isOK)
            {
                tilePen.isSelect = true;
                foreach (var tile in listPen)
                {
                   tile.BackColor = MainFrm.GetInstance().lnb_bg2;
                }
            }
            else
            {
                tilePen.isSelect = false;
                foreach (var tile in listPen)
                {
                    tile.BackColor = MainFrm.GetInstance().lnb_bg1;
                }
            }
            tilePen.RefreshData();
        }

        /// <summary>
        /// Marks only the tile at index selected and shows that pen's data in the right-hand detail
        /// panel; an index outside the list, such as -1 or -2, deselects every tile. Any index
        /// other than -1 also sets every tile's background to the selected color, which is how
        /// SetState(PEN) highlights the whole list by passing -2.
        /// </summary>
        public void SetSelectPen(int index)
        {
            for (int i = 0; i < listPen.Count; i++)
            {
                if (i == index)
                {
                    listPen[i].isSelect = true;
                    RightPenDetailPanel.GetInstance().SetData(listPenData[i]);
                }
                else
                {
                    listPen[i].isSelect = false;
                }
                listPen[i].RefreshData();

                if (index != -1)
                {
                    listPen[i].BackColor = MainFrm.GetInstance().lnb_bg2;
                }
            }
        }
        /// <summary>
        /// Selects the first pen whose mac matches; an unknown mac leaves the selection unchanged.
        /// </summary>
        public void SetSelectPen(string mac)
        {
            for (int i = 0; i < listPenData.Count; i++)
            {
                if (listPenData[i].mac == mac)
                {
                    SetSelectPen(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Builds a tile for one pen and appends it with its data, then refreshes the layout and
        /// marks the pen section selected.
        /// </summary>
        public void Add(SollaTro penData)
        {
            // Applies the configured language on the current thread before any tile text is built.
            MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, Thread.CurrentThread);

            // Ids follow list position: the first pen gets LEFT_PEN, the second LEFT_PEN + 1, and
            // so on. After Clear, numbering starts again from LEFT_PEN.
            BaseButton tile = new BaseButton((int)MainFrm.MENU.LEFT_PEN + listPenData.Count);
            tile.Font = MainFrm.GetInstance().c1b;
            tile.Size = MainFrm.GetInstance().sizeLabel;

            // A pen without a profile name is shown by its subName, and this also writes that name
            // back into penData.
            if (penData.profileName == null) penData.profileName = penData.subName;

            string name = Util.StringTransfer(penData.profileName, 16);
            tile.label.Text = $"{name} ( {penData.battery}% )";

            // A battery value of 128 or more replaces the percentage with the charging text.
            if (penData.battery >= 128)
                tile.label.Text = $"{name} ( { Str.DLG_Charging} )";

            tile.label.Font = MainFrm.GetInstance().c1;
            tile.SetImage(Properties.Resources.ic_connect, Properties.Resources.ic_disconnect);
            tile.SetTextColor(MainFrm.GetInstance().lnb_f3, MainFrm.GetInstance().lnb_f2);
           
            tile.label.Location = new Point(76, 9);
            tile.icon.Size = new Size(6, 6);
            tile.icon.Location = new Point(60, 15);
            listPen.Add(tile);
            listPenData.Add(penData);
            RefreshPanels();
            SetSelect(true);
        }

        public void AddConnecting(string mac)
        {
            // Queued to the main form's thread without waiting, so a caller on another thread
            // returns before the list changes.
            MainFrm.GetInstance().BeginInvoke(new MethodInvoker(delegate ()
            {
                if (listConnecting.Find(x => x == mac) == null)
                {
                    // Only pens in penList whose type is BT are tracked, and a repeated mac is
                    // ignored.
                    if (MainFrm.GetInstance().penList.Find(x => x.mac == mac) != null &&
                        MainFrm.GetInstance().penList.Find(x => x.mac == mac).type == SollaTro.TYPE.BT)
                    {
                        listConnecting.Add(mac);
                    }        
                }

                // The indicator is shown whenever any mac is tracked, even when this mac was not
                // added.
                if (listConnecting.Count > 0)
                {
                    imgConnecting.Visible = true;
                }
            }));
        }

        public void DeleteConnecting(string mac)
        {
            MainFrm.GetInstance().BeginInvoke(new MethodInvoker(delegate ()
            {
                if (listConnecting.Find(x => x == mac) != null)
                {
                    listConnecting.Remove(mac);
                }

                // Nothing is tracked any more, so the indicator is hidden.
                if (listConnecting.Count == 0)
                {
                    imgConnecting.Visible = false;
                    return;
                }

                // If none of the remaining macs belongs to a pen still in penList, the leftover
                // entries are dropped and the indicator is hidden.
                int count = 0;
                foreach (SollaTro pen in MainFrm.GetInstance().penList)
                {
                    if (listConnecting.Find(x => x == pen.mac) != null)
                    {
                        count++;
                    }
                }

                if (count == 0)
                {
                    listConnecting.Clear();
                    imgConnecting.Visible = false;
                }
            }));

        }
    }
}
