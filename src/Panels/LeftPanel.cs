/*
 * Builds and lays out the left-hand navigation column: a logo, the pen, RECO, setting, CS and app
 * sections, six thin side strips between them and a split line. A single shared instance comes
 * from GetInstance. Its Load handler creates the strips, adds the section singletons, sets the PEN
 * state and lays everything out. RefreshPanels stacks the sections top to bottom by accumulated
 * height; it runs again whenever the pen section changes height and when SetSize is called.
 * SetState picks which strips and which section are highlighted and passes a pen index on to the
 * pen section.
 */
using Agent.Models;
using Agent.Panels;
using System;
using System.Drawing;
using System.Windows.Forms;
using static Agent.MainFrm;

namespace Agent.Panels
{
    public partial class LeftPanel : MetroFramework.Controls.MetroUserControl
    {
        /// <summary>
        /// Shared instance, created on the first GetInstance call. The constructor is private, so
        /// this is the only way to get a LeftPanel.
        /// </summary>
        private static LeftPanel instance;
        public static LeftPanel GetInstance()
        {
            if (instance == null)
            {
                instance = new LeftPanel();
            }
            return instance;
        }

        /// <summary>
        /// Horizontal divider placed between the RECO and setting sections; it is sized and colored
        /// in Load.
        /// </summary>
        BasePanel splitLine = new BasePanel();
        /// <summary>
        /// Six strips: above the pen section, between pen and RECO, below RECO, above setting,
        /// between setting and CS, and below CS. The elements stay null until Load creates them, so
        /// RefreshPanels and SetState need Load to have run.
        /// </summary>
        SidePanel[] side = new SidePanel[6];

        private LeftPanel()
        {
            InitializeComponent();

            // Replaces the designer's font scaling so the pixel sizes set here and in
            // RefreshPanels are used as given.
            this.AutoScaleMode = AutoScaleMode.None;
            this.Dock = DockStyle.None;

            this.BackColor = MainFrm.GetInstance().lnb_bg1;
            this.Size = MainFrm.GetInstance().sizeLeftPanel;

            // Mouse events on the panel and on its logo go to the main form's own handlers, so
            // pressing and moving over this area acts as it would on the main form.
            this.MouseMove += new MouseEventHandler(MainFrm.GetInstance().MainFrm_MouseMove);
            this.MouseDown += new MouseEventHandler(MainFrm.GetInstance().MainFrm_MouseDown);
            this.MouseUp += new MouseEventHandler(MainFrm.GetInstance().MainFrm_MouseUp);

            imgLogo.MouseMove += new MouseEventHandler(MainFrm.GetInstance().MainFrm_MouseMove);
            imgLogo.MouseDown += new MouseEventHandler(MainFrm.GetInstance().MainFrm_MouseDown);
            imgLogo.MouseUp += new MouseEventHandler(MainFrm.GetInstance().MainFrm_MouseUp);
        }

        /// <summary>
        /// Which section is highlighted. APP and NONE fall to the default case of SetState, which
        /// clears every strip and changes nothing else.
        /// </summary>
        public enum STATE
        {
            PEN, R100, SETTING, CS, APP, NONE
        }
        public STATE state;

        /// <summary>
        /// The app section is added but hidden. state is set directly rather than through SetState,
        /// so no strip or section highlighting is applied here.
        /// </summary>
        private void LeftPanel_Load(object sender, EventArgs e)
        {
            splitLine.Size = new System.Drawing.Size(260, 1);
            splitLine.BackColor = MainFrm.GetInstance().lnb_l2;
            for (int i = 0; i < 6; i++)
            {
                side[i] = new SidePanel();
                side[i].BackColor = MainFrm.GetInstance().lnb_l2;
                side[i].Size = new System.Drawing.Size(300, 10);
                this.Controls.Add(side[i]);
            }

            this.Controls.Add(LeftPenPanel.GetInstance());
            this.Controls.Add(LeftRecoPanel.GetInstance());
            this.Controls.Add(splitLine);
            this.Controls.Add(LeftCSPanel.GetInstance());
            this.Controls.Add(LeftSettingPanel.GetInstance());
            this.Controls.Add(LeftAppPanel.GetInstance());

            LeftAppPanel.GetInstance().Visible = false;

            this.state = STATE.PEN;
            RefreshPanels();
        }

        /// <summary>
        /// Places each child by a running total of heights, starting at y=118 below the logo. With
        /// 10-tall strips, side[0] sits at 118 and the pen section at 128; if the pen section is H
        /// tall, side[1] goes to 128+H. After side[2] there is a 20-pixel gap, then the split line
        /// indented by 20, then another 20 pixels.
        /// </summary>
        public void RefreshPanels()
        {
            int accumHeight = 118;

            /** Side Panel. */
            side[0].Location = new Point(0, accumHeight);
            accumHeight += side[0].Size.Height;

            /** Pen Panel. */
            LeftPenPanel.GetInstance().Location = new Point(0, accumHeight);
            accumHeight += LeftPenPanel.GetInstance().Size.Height;

            /** Side Panel. */
            side[1].Location = new Point(0, accumHeight);
            accumHeight += side[1].Size.Height;

            /** Reco Panel. */
            LeftRecoPanel.GetInstance().Location = new Point(0, accumHeight);
            accumHeight += LeftRecoPanel.GetInstance().Size.Height;

            /** Side Panel. */
            side[2].Location = new Point(0, accumHeight);
            accumHeight += side[2].Size.Height;
            accumHeight += 20;

            /** Split line. */
            splitLine.Location = new Point(20, accumHeight);
            accumHeight += 20;

            /** Side Panel. */
            side[3].Location = new Point(0, accumHeight);
            accumHeight += side[3].Size.Height;

            /** Setting Panel. */
            LeftSettingPanel.GetInstance().Location = new Point(0, accumHeight);
            accumHeight += LeftSettingPanel.GetInstance().Size.Height;

            /** Side Panel. */
            side[4].Location = new Point(0, accumHeight);
            accumHeight += side[4].Size.Height;

            /** CS Panel. */
            LeftCSPanel.GetInstance().Location = new Point(0, accumHeight);
            accumHeight += LeftCSPanel.GetInstance().Size.Height;

            /** Side Panel. */
            side[5].Location = new Point(0, accumHeight);
            // The app section is not stacked but pinned 30 pixels above the bottom. A 950-tall
            // panel with a 100-tall app section puts it at y=820, however tall the sections above
            // are.
            accumHeight = this.Size.Height - LeftAppPanel.GetInstance().Size.Height - 30;

            /** App Panel. */
            LeftAppPanel.GetInstance().Location = new Point(0, accumHeight);
        }

        /// <summary>
        /// Clears every strip, then lights the two strips around the chosen section and marks only
        /// that section selected. PEN passes -2 to the pen list, which matches no pen but still
        /// gives every pen tile the selected background. The other states pass -1, which deselects
        /// all pens and leaves their background as it is.
        /// </summary>
        public void SetState(STATE state)
        {
            this.state = state;
            for (int i = 0; i < side.Length; i++)
            {
                side[i].SetSelect(false);
            }

            switch (this.state)
            {
                case STATE.PEN:
                    {
                        /** Set side tiles. */
                        side[0].SetSelect(true);
                        side[1].SetSelect(true);

                        /** Set visibility. */
                        LeftPenPanel.GetInstance().SetSelect(true);
                        LeftRecoPanel.GetInstance().SetSelect(false);
                        LeftSettingPanel.GetInstance().SetSelect(false);
                        LeftCSPanel.GetInstance().SetSelect(false);

                        SetSelectPen(-2);
                        break;
                    }
                case STATE.R100:
                    {
                        side[1].SetSelect(true);
                        side[2].SetSelect(true);

                        LeftPenPanel.GetInstance().SetSelect(false);
                        LeftRecoPanel.GetInstance().SetSelect(true);
                        LeftSettingPanel.GetInstance().SetSelect(false);
                        LeftCSPanel.GetInstance().SetSelect(false);

                        SetSelectPen(-1);
                        break;
                    }
                case STATE.SETTING:
                    {
                        side[3].SetSelect(true);
                        side[4].SetSelect(true);

                        LeftPenPanel.GetInstance().SetSelect(false);
                        LeftRecoPanel.GetInstance().SetSelect(false);
                        LeftSettingPanel.GetInstance().SetSelect(true);
                        LeftCSPanel.GetInstance().SetSelect(false);

                        SetSelectPen(-1);
                        break;
                    }
                case STATE.CS:
                    {
                        side[4].SetSelect(true);
                        side[5].SetSelect(true);

                        LeftPenPanel.GetInstance().SetSelect(false);
                        LeftRecoPanel.GetInstance().SetSelect(false);
                        LeftSettingPanel.GetInstance().SetSelect(false);
                        LeftCSPanel.GetInstance().SetSelect(true);

                        SetSelectPen(-1);
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        public void SetSelectPen(int index)
        {
            LeftPenPanel.GetInstance().SetSelectPen(index);
        }

        /// <summary>
        /// Resizing redoes the layout at once, which mainly moves the app section kept near the
        /// bottom.
        /// </summary>
        public void SetSize(Size newSize)
        {
            this.Size = newSize;
            RefreshPanels();
        }
    }
}
