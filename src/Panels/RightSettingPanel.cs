/*
 * Shows and edits the app's settings as one shared panel. Values flow from Settings.Instance into
 * check boxes, toggles, a language list and a save-folder box, and each control's change handler
 * writes its value straight back. The constructor builds the controls through InitializeComponent.
 * The Load handler then applies MainFrm's fonts and colours and adds the title, help icon, sync
 * button and corner grip. SetDataPanel pushes stored values into the controls, and RefreshPanels
 * relabels everything and redraws the sync status. Most handlers record Sentry breadcrumbs, and
 * the sync button and auto-sync toggle start MainFrm.DataSync on a background task.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Sentry;
using SentryDotnetDiagnostics;
using MetroFramework.Controls;
using BrareNor.Util;

namespace Agent.Panels
{
    public class RightSettingPanel : MetroUserControl
    {
        /// <summary>
        /// Set on the first GetInstance call. The constructor has no access modifier, so it is
        /// private and every caller shares this one panel.
        /// </summary>
        private static RightSettingPanel instance = null;
        private Label title;
        private IContainer components = null;
        private Label labelGeneral;
        private Label labelAutoSync;
        private Label labelMinimizeNoti;
        private Label labelBattery;
        private Label labelBGM;
        private Label labelSaveLocation;
        private MetroCheckBox cbAutoStart;
        private MetroCheckBox cbTrayEnable;
        private MetroCheckBox cbUpR100Connect;
        private MetroToggle mtAutoSync;
        private MetroToggle mtMinimizeNoti;
        private MetroToggle mtAlertBattery;
        private MetroToggle mtBGM;
        private MetroTextBox tbSaveLocation;
        private Label labelLang;
        private Label labelBackup;
        private Label labelNotice;
        private MetroComboBox comboLanguage;
        private Label labelLastSync;
        private PictureBox btnSaveLocation;
        /// <summary>
        /// btnSync, imgSyncHelp, toolTipSyncHelp and btnScroll are created with the object rather
        /// than in InitializeComponent. The Load handler only gives them images, sizes and handlers
        /// and adds them to a parent.
        /// </summary>
        private PictureBox btnSync = new PictureBox();
        private PictureBox imgSyncHelp = new PictureBox();
        private ToolTip toolTipSyncHelp = new ToolTip();
        private MetroPanel panelMain;
        private LinkLabel linkLabelOpenSource;
        private LinkLabel linkLabelPrivateInfo;
        private LinkLabel linkLabelLicense;
        private LinkLabel linkLabelTerm;
        private Label labelAppVersion;
        private Label labelVersion;
        private Label labelLaw;
        private PictureBox btnScroll = new PictureBox();
        private LinkLabel linkLabelOpenLocation;
        private Label labelSync;
        private Label labelSyncError;
        private Label labelBattery2;

        /// <summary>
        /// One static SentryService shared by every handler in this class for breadcrumbs.
        /// </summary>
        public static SentryService sentry = SentryService.Instance;

        /// <summary>
        /// Creates the panel on the first call and returns that same object on every later call.
        /// The first call runs the constructor, which reads MainFrm.GetInstance(), so the main form
        /// must already be reachable.
        /// </summary>
        public static RightSettingPanel GetInstance()
        {
            if (instance == null) { instance = new RightSettingPanel(); }
            return instance;
        }

        /// <summary>
        /// Read only by mtAutoSync_CheckedChanged, which recomputes it before reading it and resets
        /// it to false on every path except the guest early return.
        /// </summary>
        bool isFirstSetting = true;

        RightSettingPanel()
        {
            InitializeComponent();
            // InitializeComponent has already run and set AutoScaleMode to Font; this replaces it
            // with None for the panel.
            AutoScaleMode = AutoScaleMode.None;
            Dock = DockStyle.Fill;
            // The starting size comes from MainFrm.sizeRightPanel rather than the 900x903 designer
            // size. RefreshPanels later lays out from the same sizeRightPanel value.
            this.Size = MainFrm.GetInstance().sizeRightPanel;
            this.Name = "RightSettingPanel";
            this.UseCustomBackColor = true;
            this.BackColor = MainFrm.GetInstance().bg1;
        }

        // ----------------
        // 설정 화면 로드 작업
        // ----------------
        private void RightSettingPanel_Load(object sender, EventArgs e)
        {
            // 우측 패널 초기 셋팅
            MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, Thread.CurrentThread);

            // 타이틀 라벨
            title = new Label()
            {
                AutoSize = true,
                Text = Str.SET_Settings,
                Font = MainFrm.GetInstance().largeTitle,
                ForeColor = MainFrm.GetInstance().colorTitle,
                Location = MainFrm.GetInstance().locationTitle
            };
            // The title goes on the panel itself, not on panelMain, so it stays put while
            // panelMain scrolls underneath.
            this.Controls.Add(title);

            // Replaces the designer position (17,82). RefreshPanels subtracts this same 105 plus
            // 20 from the parent height when sizing panelMain, so the two numbers must change
            // together.
            panelMain.Location = new Point(0, 105);
            panelMain.BackColor = MainFrm.GetInstance().bg1;

            imgSyncHelp.Image = Agent.Properties.Resources.ic_questionmark;
            // The icon is sized to its image here, but its position is set in RefreshPanels,
            // because it depends on labelSync's width after the label text changes.
            imgSyncHelp.Size = imgSyncHelp.Image.Size;
            imgSyncHelp.Click += new EventHandler(imgSyncHelp_Click);
            imgSyncHelp.MouseHover += new EventHandler(imgSyncHelp_Hover);
            imgSyncHelp.Cursor = Cursors.Hand;
            panelMain.Controls.Add(imgSyncHelp);
      
            btnSync.Image = Agent.Properties.Resources.ic_backup;
            btnSync.Click += new EventHandler(btnSync_Click);
            btnSync.Cursor = Cursors.Hand;
            btnSync.Size = btnSync.Image.Size;
            // Placed inside panelMain at a fixed point, so the sync button scrolls with the rest
            // of the settings.
            btnSync.Location = new Point(660,  397);
            panelMain.Controls.Add(btnSync);
   
            // 폰트 설정
            labelGeneral.Font = MainFrm.GetInstance().h1;
            labelLang.Font = MainFrm.GetInstance().h1;
            labelBackup.Font = MainFrm.GetInstance().h1;
            labelNotice.Font = MainFrm.GetInstance().h1;
            labelLaw.Font = MainFrm.GetInstance().h1;
            labelVersion.Font = MainFrm.GetInstance().h1;

            // Item labels and check boxes take h2, section headings above take h1, and secondary
            // lines (last sync, sync error, battery hint, open-folder link) take c2.
            cbAutoStart.Font = MainFrm.GetInstance().h2;
            cbTrayEnable.Font = MainFrm.GetInstance().h2;
            cbUpR100Connect.Font = MainFrm.GetInstance().h2;
            labelSaveLocation.Font = MainFrm.GetInstance().h2;
            labelSync.Font = MainFrm.GetInstance().h2;
            labelLastSync.Font = MainFrm.GetInstance().c2;
            labelSyncError.Font = MainFrm.GetInstance().c2;
            labelAutoSync.Font = MainFrm.GetInstance().h2;
            labelMinimizeNoti.Font = MainFrm.GetInstance().h2;
            labelBattery.Font = MainFrm.GetInstance().h2;
            labelBattery2.Font = MainFrm.GetInstance().c2;

            labelBGM.Font = MainFrm.GetInstance().h2;
            linkLabelOpenLocation.Font = MainFrm.GetInstance().c2;
            linkLabelTerm.Font = MainFrm.GetInstance().h2;
            linkLabelPrivateInfo.Font = MainFrm.GetInstance().h2;
            linkLabelLicense.Font = MainFrm.GetInstance().h2;
            linkLabelOpenSource.Font = MainFrm.GetInstance().h2;
            labelAppVersion.Font = MainFrm.GetInstance().h2;

            comboLanguage.Font = MainFrm.GetInstance().c2;
            tbSaveLocation.Font = MainFrm.GetInstance().c2;

            // 배경색 설정
            labelGeneral.BackColor = MainFrm.GetInstance().bg1;
            labelNotice.BackColor = MainFrm.GetInstance().bg1;
            labelSync.BackColor = MainFrm.GetInstance().bg1;
            labelLastSync.BackColor = MainFrm.GetInstance().bg1;
            labelSyncError.BackColor = MainFrm.GetInstance().bg1;
            labelAutoSync.BackColor = MainFrm.GetInstance().bg1;
            labelMinimizeNoti.BackColor = MainFrm.GetInstance().bg1;
            labelBattery.BackColor = MainFrm.GetInstance().bg1;
            labelBattery2.BackColor = MainFrm.GetInstance().bg1;

            labelBGM.BackColor = MainFrm.GetInstance().bg1;
            labelSaveLocation.BackColor = MainFrm.GetInstance().bg1;
            labelLang.BackColor = MainFrm.GetInstance().bg1;
            labelBackup.BackColor = MainFrm.GetInstance().bg1;
            labelLaw.BackColor = MainFrm.GetInstance().bg1;
            labelVersion.BackColor = MainFrm.GetInstance().bg1;
            linkLabelOpenLocation.BackColor = MainFrm.GetInstance().bg1;
            linkLabelTerm.BackColor = MainFrm.GetInstance().bg1;
            linkLabelPrivateInfo.BackColor = MainFrm.GetInstance().bg1;
            linkLabelLicense.BackColor = MainFrm.GetInstance().bg1;
            linkLabelOpenSource.BackColor = MainFrm.GetInstance().bg1;
            labelAppVersion.BackColor = MainFrm.GetInstance().bg1;

            // 폰트 색상
            labelGeneral.ForeColor = MainFrm.GetInstance().f2;
            labelNotice.ForeColor = MainFrm.GetInstance().f2;
            labelSync.ForeColor = MainFrm.GetInstance().f2;
            labelLastSync.ForeColor = MainFrm.GetInstance().f3;
            labelSyncError.ForeColor = Color.Red;
            labelAutoSync.ForeColor = MainFrm.GetInstance().f2;
            labelMinimizeNoti.ForeColor = MainFrm.GetInstance().f2;
            labelBattery.ForeColor = MainFrm.GetInstance().f2;
            labelBattery2.ForeColor = MainFrm.GetInstance().f3;

            labelBGM.ForeColor = MainFrm.GetInstance().f2;
            labelSaveLocation.ForeColor = MainFrm.GetInstance().f2;
            labelLang.ForeColor = MainFrm.GetInstance().f2;
            labelBackup.ForeColor = MainFrm.GetInstance().f2;
            labelLaw.ForeColor = MainFrm.GetInstance().f2;
            labelVersion.ForeColor = MainFrm.GetInstance().f2;
            linkLabelOpenLocation.ForeColor = MainFrm.GetInstance().f2;
            linkLabelTerm.ForeColor = MainFrm.GetInstance().f2;
            linkLabelPrivateInfo.ForeColor = MainFrm.GetInstance().f2;
            linkLabelLicense.ForeColor = MainFrm.GetInstance().f2;
            linkLabelOpenSource.ForeColor = MainFrm.GetInstance().f2;
            labelAppVersion.ForeColor = MainFrm.GetInstance().f2;
            
            // 링크 색상
            linkLabelOpenLocation.LinkColor =  MainFrm.GetInstance().f2;
            linkLabelTerm.LinkColor =  MainFrm.GetInstance().f2;
            linkLabelPrivateInfo.LinkColor =  MainFrm.GetInstance().f2;
            linkLabelLicense.LinkColor =  MainFrm.GetInstance().f2;
            linkLabelOpenSource.LinkColor =  MainFrm.GetInstance().f2;
            // Active and visited link colours are also f2, so a clicked link looks the same as one
            // never clicked.
            linkLabelOpenLocation.ActiveLinkColor =  MainFrm.GetInstance().f2;
            linkLabelTerm.ActiveLinkColor =  MainFrm.GetInstance().f2;
            linkLabelPrivateInfo.ActiveLinkColor =  MainFrm.GetInstance().f2;
            linkLabelLicense.ActiveLinkColor =  MainFrm.GetInstance().f2;
            linkLabelOpenSource.ActiveLinkColor =  MainFrm.GetInstance().f2;
            linkLabelOpenLocation.VisitedLinkColor =  MainFrm.GetInstance().f2;
            linkLabelTerm.VisitedLinkColor =  MainFrm.GetInstance().f2;
            linkLabelPrivateInfo.VisitedLinkColor =  MainFrm.GetInstance().f2;
            linkLabelLicense.VisitedLinkColor =  MainFrm.GetInstance().f2;
            linkLabelOpenSource.VisitedLinkColor =  MainFrm.GetInstance().f2;
            
            comboLanguage.ForeColor = MainFrm.GetInstance().lnb_f3;
            tbSaveLocation.BackColor = MainFrm.GetInstance().bg2;
            tbSaveLocation.ForeColor = MainFrm.GetInstance().f3;

            // Clearing first keeps the list at two entries if Load runs again. The item order must
            // match Settings.SETTING_LANGUAGE: SetDataPanel casts the enum to an index, and the
            // handlers cast SelectedIndex back to the enum, so index 0 must be the Korean value
            // and 1 the English one.
            comboLanguage.Items.Clear();
            comboLanguage.Items.Add("한국어 (KR)");
            comboLanguage.Items.Add("ENGLISH (EN)");

            btnScroll.Image = Agent.Properties.Resources.scroll_area;
            btnScroll.Size = new Size(19, 19);
            // Pins the 19x19 grip to the bottom-right corner. With the designer size 900x903 it
            // lands at (881,884). RefreshPanels re-places it from sizeRightPanel.
            btnScroll.Location = new Point(Size.Width - btnScroll.Size.Width, Size.Height - btnScroll.Size.Height);
            // The grip's mouse events go to MainFrm's own handlers, so dragging this corner runs
            // the main form's drag logic, not anything in this panel.
            btnScroll.MouseMove += new MouseEventHandler(MainFrm.GetInstance().MainFrm_MouseMove);
            btnScroll.MouseDown += new MouseEventHandler(MainFrm.GetInstance().MainFrm_MouseDown);
            btnScroll.MouseUp += new MouseEventHandler(MainFrm.GetInstance().MainFrm_MouseUp);
            this.Controls.Add(btnScroll);


            sentry.AddBreadcrumb("right setting panel loaded");
        }

        /// <summary>
        /// Rebuilds every visible text and position from the current language and
        /// Settings.Instance. SetLanguage runs before any Str text is read. The method finishes by
        /// refreshing LeftSettingPanel, so both halves of the settings screen change together.
        /// </summary>
        public void RefreshPanels()
        {
            Size parentPanelSize = MainFrm.GetInstance().sizeRightPanel;
            MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, Thread.CurrentThread);
            // Fills the parent width and leaves 105 px above for the title and 20 px below. A
            // parent of 900x903 gives panelMain 900x778.
            panelMain.Size = new Size(parentPanelSize.Width, parentPanelSize.Height - 105 - 20);
            title.Text = Str.SET_Settings;
            labelGeneral.Text = Str.SET_General;
            labelLang.Text = Str.SET_Lang;
            labelNotice.Text = Str.SET_Notice;
            labelSync.Text = Str.SET_Sync;
            cbAutoStart.Text = Str.SET_AutoStart;
            cbTrayEnable.Text = Str.SET_ExitButton;
            cbUpR100Connect.Text = Str.SET_Reco;
            labelMinimizeNoti.Text = Str.SET_MinimizeNoti;
            labelBattery.Text = Str.SET_Battery;
            labelBattery2.Text = Str.SET_Battery2;
            labelBGM.Text = Str.SET_BGM;
            labelAutoSync.Text = Str.SET_DataAutoSync;
            labelBackup.Text = Str.SET_BackupSetting;
            labelSaveLocation.Text = Str.SET_SaveLocation;
            labelLaw.Text = Str.SET_Law;
            linkLabelOpenLocation.Text = Str.SET_OpenLocation;
            linkLabelTerm.Text = Str.SET_Terms;
            linkLabelLicense.Text = Str.SET_License;
            linkLabelPrivateInfo.Text = Str.SET_Privacy;
            linkLabelOpenSource.Text = Str.SET_Opensource;
            labelVersion.Text = Str.SET_Version;
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            // The version shown is the running assembly's version, so the designer text in
            // InitializeComponent is always replaced.
            labelAppVersion.Text = "Pen Manager Ver " + version;
            btnScroll.Location = new Point(parentPanelSize.Width - btnScroll.Size.Width, parentPanelSize.Height - btnScroll.Size.Height);
            // Right-aligns the open-folder link so its right edge sits at x=684 whatever the
            // translated text length. A 53 px wide link gets X = 631.
            linkLabelOpenLocation.Location = new Point(684 - linkLabelOpenLocation.ClientSize.Width, linkLabelOpenLocation.Location.Y);
            // The help icon sits right after the end of labelSync and 2 px lower, so it follows
            // the label when a new language changes its width.
            imgSyncHelp.Location = new Point(labelSync.Location.X + labelSync.ClientSize.Width, labelSync.Location.Y + 2);

            // 경우의 수
            // 1. 게스트 (X)
            // 2. 동기화 정상적으로 완료됐을 때 (V)
            // 3. 동기화 정상적으로 계산중 (X)
            // 4. 동기화 오류 발생
            if (Settings.Instance.IsGuestLogOn)
            {
                // Guest logon is checked first, so it wins over any SyncState. The guest message
                // goes in labelLastSync and the sync button is hidden and disabled.
                labelLastSync.Text = Str.SYNC_ErrorGuest ?? "";
                labelSyncError.Text = "";
                btnSync.Visible = false;
                btnSync.Enabled = false;
            }
            else if (Settings.Instance.SyncState == 0)
            {
                // SyncState 0 shows the stored SyncTime converted by Util.SavedTimeToDisplayTime
                // and allows a manual sync.
                labelLastSync.Text = Str.SET_LatestSync + " : " + Util.SavedTimeToDisplayTime(Settings.Instance.SyncTime);
                labelSyncError.Text = "";
                btnSync.Visible = true;
                btnSync.Enabled = true;
            }
            else if (Settings.Instance.SyncState == -1)
            {
                // SyncState -1 shows the syncing text and keeps the button visible but disabled.
                // btnSaveLocation_Click also returns early in this state.
                labelLastSync.Text = Str.SET_Syncing ?? "";
                labelSyncError.Text = "";
                btnSync.Visible = true;
                btnSync.Enabled = false;
            }
            else if (Settings.Instance.SyncState == 100)
            {
                // Each of the ten listed codes, 1 through 512, picks one message. Any other code
                // leaves labelSyncError with whatever text it had before.
                switch (Settings.Instance.SyncErrorCode)
                {
                    case 1:
                        labelSyncError.Text = Str.SYNC_ErrorGuest ?? "";
                        break;
                    case 2:
                        labelSyncError.Text = Str.SYNC_ErrorNetwork ?? "";
                        break;
                    case 4:
                        labelSyncError.Text = Str.SYNC_ErrorSession ?? "";
                        break;
                    case 8:
                        labelSyncError.Text = Str.SYNC_ErrorServerComm ?? "";
                        break;
                    case 16:
                        labelSyncError.Text = Str.SYNC_ErrorServer ?? "";
                        break;
                    case 32:
                        labelSyncError.Text = Str.SYNC_ErrorSrtokeDownload ?? "";
                        break;
                    case 64:
                        labelSyncError.Text = Str.SYNC_ErrorFileDownload ?? "";
                        break;
                    case 128:
                        labelSyncError.Text = Str.SYNC_ErrorSrtokeUpload ?? "";
                        break;
                    case 256:
                        labelSyncError.Text = Str.SYNC_ErrorFileUpload ?? "";
                        break;
                    case 512:
                        labelSyncError.Text = Str.SYNC_ErrorMetadataUpload ?? "";
                        break;
                }
                // labelLastSync and labelSyncError share the location (339,428), so each branch
                // leaves text in only one of them. For a non-guest, a SyncState other than 0, -1
                // or 100 changes neither label nor the button.
                labelLastSync.Text = "";
                btnSync.Visible = true;
                btnSync.Enabled = true;
            }

            Size p = TextRenderer.MeasureText(labelLastSync.Text, labelLastSync.Font);
            // Keeps the left settings panel in step. comboLanguage_SelectedIndexChanged calls this
            // too, so LeftSettingPanel refreshes twice on a language change.
            LeftSettingPanel.GetInstance().RefreshPanels();
        }

        /// <summary>
        /// Settings.Instance의 값을 우측 패널에 적용
        /// </summary>
        public void SetDataPanel()
        {
            // 시작프로그램 적용상태
            Util.RegisterStartUpApplication(Settings.Instance.IsStartUp);

            // 설정화면 기본값
            cbAutoStart.Checked = Settings.Instance.IsStartUp;
            // Assigning Checked or SelectedIndex fires that control's change handler only when the
            // value differs from the current one. The handler writes the same value back to
            // Settings.Instance and adds a breadcrumb.
            cbTrayEnable.Checked = Settings.Instance.IsTrayEnabled;
            cbUpR100Connect.Checked = Settings.Instance.IsUpR100;
            // Relies on the list order set up in the Load handler. The cast turns the stored enum
            // into a list index, which fires comboLanguage_SelectedIndexChanged when the index
            // differs.
            comboLanguage.SelectedIndex = (int)Settings.Instance.Language;
            tbSaveLocation.Text = Settings.Instance.SaveLocation;
            // Turning the toggle on here reaches mtAutoSync_CheckedChanged with the setting
            // already true, which creates the timer but skips the immediate sync.
            mtAutoSync.Checked = Settings.Instance.IsAutoSyncEnabled;
            mtMinimizeNoti.Checked = Settings.Instance.CanNotifyOnConnect;
            mtAlertBattery.Checked = Settings.Instance.IsBatteryAlertEnabled;
            mtBGM.Checked = Settings.Instance.IsBGMEnabled;
            // Labels and sync status are redrawn last, after every control holds its stored value.
            RefreshPanels();
        }

        // ----------------
        // 이벤트 핸들러
        // ----------------
        #region EventHandler
        public void SetGuest(bool isGuest)
        {
            // Guests cannot change the save folder or auto-sync. The search icon is disabled along
            // with the read-only path box.
            tbSaveLocation.Enabled = !isGuest;
            btnSaveLocation.Enabled = !isGuest;
            mtAutoSync.Enabled = !isGuest;
            if (isGuest)
            {
                // Unchecking fires mtAutoSync_CheckedChanged, which stores false in
                // IsAutoSyncEnabled and disposes MainFrm's sync timer if one exists.
                mtAutoSync.Checked = false;
            }
            RefreshPanels();
        }

        private void btnSaveLocation_Click(object sender, EventArgs e)
        {
            sentry.AddClickBreadcrumb("btn-save-location clicked");
            MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, Thread.CurrentThread);
            // While SyncState is -1, the folder dialog does not open, so the save folder is never
            // changed during a sync.
            if (Settings.Instance.SyncState == -1)
            {
                return;
            }

            using FolderBrowserDialog folderDialog = new FolderBrowserDialog();
            DialogResult result = folderDialog.ShowDialog();

            if (result == DialogResult.OK)
            {
                // Util.hasWriteAccessToFolder must accept the chosen folder. Otherwise only the
                // no-write-permission message is shown and nothing is stored.
                if (Util.hasWriteAccessToFolder(folderDialog.SelectedPath))
                {
                    // Yes copies the existing data to the new folder before switching. No switches
                    // to the new folder without copying. Cancel, or closing the box, leaves
                    // everything as it is.
                    DialogResult confirmResult = MainFrm.GetInstance().MessageBoxShow(Str.DLG_MovingOK, MessageBoxButtons.YesNoCancel);
                    if (confirmResult == DialogResult.No)
                    {
                        string oldSavePath = Settings.Instance.SaveLocation;

                        // The No branch stores the new path in Settings.Instance and the text box,
                        // shows the completion message, and then calls MainFrm.Exit.
                        Settings.Instance.SaveLocation = folderDialog.SelectedPath;
                        tbSaveLocation.Text = folderDialog.SelectedPath;
                        string newSavePath = Settings.Instance.SaveLocation;
                        sentry.AddBreadcrumb("save-location changed", null, BreadcrumbTypes.DEFAULT, BreadcrumbLevel.Info, new Dictionary<string, string>()
                        {
                            {"is-moving-okay", "no"},
                            {"old-location", oldSavePath},
                            {"new-location", newSavePath}
                        });
                        MainFrm.GetInstance().MessageBoxShow(Str.DLG_MovingComplete, MessageBoxButtons.OK);
                        MainFrm.GetInstance().Exit();
                    }
                    else if (confirmResult == DialogResult.Yes)
                    {
                        // The spinner is shown for the whole Yes branch and hidden at its end,
                        // after the copy, on both outcomes.
                        MainFrm.GetInstance().Spinner(true);
                        // 파일 복사 작업
                        string oldSavePath = Settings.Instance.SaveLocation;
                        string newSavePath = folderDialog.SelectedPath;

                        // The copy runs only when Util.IsParentFolder(oldSavePath, newSavePath) is
                        // false. Otherwise the move is refused with DLG_MovingFailed and the
                        // setting is left alone.
                        if (!Util.IsParentFolder(oldSavePath, newSavePath))
                        {
                            if (!Util.DirectoryCopy(oldSavePath, newSavePath, true))
                            {
                                // When Util.DirectoryCopy returns false, MainFrm.ErrorProcess gets
                                // code 400 and SaveLocation keeps the old path.
                                MainFrm.GetInstance().ErrorProcess(400, null, "");
                            }
                            else
                            {
                                // Only after a successful copy is the new path stored, shown,
                                // saved with MainFrm.SaveSettings, and the app exited.
                                Settings.Instance.SaveLocation = newSavePath;
                                tbSaveLocation.Text = newSavePath;
                                MainFrm.GetInstance().MessageBoxShow(Str.DLG_MovingComplete, MessageBoxButtons.OK);
                                MainFrm.GetInstance().SaveSettings();
                                MainFrm.GetInstance().Exit();
                            }

                            // This breadcrumb is recorded after both the failed and the successful
                            // copy, with the same old and new paths.
                            sentry.AddBreadcrumb("save-location changed", null, BreadcrumbTypes.DEFAULT, BreadcrumbLevel.Info, new Dictionary<string, string>()
                        {
                            {"is-moving-okay", "yes"},
                            {"old-location", oldSavePath},
                            {"new-location", newSavePath}
                        });
                        }
                        else
                        {
                            sentry.AddBreadcrumb("parent location selected");
                            MainFrm.GetInstance().MessageBoxShow(Str.DLG_MovingFailed, MessageBoxButtons.OK);
                            Console.WriteLine("Old location include New location!!!");
                        }
                        MainFrm.GetInstance().Spinner(false);
                    }
                }
                else
                {
                    MainFrm.GetInstance().MessageBoxShow(Str.SET_no_write_auth, MessageBoxButtons.OK);
                }
            }
        }

        private void btnSync_Click(object sender, EventArgs e)
        {
            sentry.AddClickBreadcrumb("btn-sync clicked");
            // Guests are ignored here as well as by the hidden button.
            if (Settings.Instance.IsGuestLogOn)
            {
                return;
            }
            // DataSync runs on a thread-pool task, so the click handler returns at once and the UI
            // thread is not held for the sync.
            Task.Run(() => {
                MainFrm.GetInstance().DataSync(true);
            });
        }

        private void imgSyncHelp_Click(object sender, EventArgs e)
        {
            sentry.AddClickBreadcrumb("btn-sync-help clicked");
            // The language comes from the list's current index, not from
            // Settings.Instance.Language, so the help link follows whatever the list shows.
            MainFrm.GetInstance().SetLanguage((Settings.SETTING_LANGUAGE)this.comboLanguage.SelectedIndex, Thread.CurrentThread);
            Util.ShowURL(Str.URL_SyncHelp);
        }

        public void imgSyncHelp_Hover(object sender, EventArgs e)
        {
            MainFrm.GetInstance().SetLanguage((Settings.SETTING_LANGUAGE)this.comboLanguage.SelectedIndex, Thread.CurrentThread);
            // The tooltip text is set again on every hover, so it picks up a language change
            // without re-registering the tooltip.
            toolTipSyncHelp.SetToolTip(this.imgSyncHelp, Str.SET_SyncHelp);
        }

        private void tbSaveLocation_Paint(object sender, PaintEventArgs e)
        {
            int borderWidth = 1;
            
            Color borderColor = MainFrm.GetInstance().l2;
            // Draws a 1 px border in colour l2 on all four sides of the box.
            ControlPaint.DrawBorder(e.Graphics, tbSaveLocation.ClientRectangle, borderColor, borderWidth, ButtonBorderStyle.Solid, borderColor, borderWidth, ButtonBorderStyle.Solid, borderColor, borderWidth, ButtonBorderStyle.Solid, borderColor, borderWidth, ButtonBorderStyle.Solid);
        }

        private void cbAutoStart_CheckedChanged(object sender, EventArgs e)
        {
            sentry.AddBreadcrumb("auto start changed", null, BreadcrumbTypes.DEFAULT, BreadcrumbLevel.Info, new Dictionary<string, string>()
            {
                { "checked", $"{cbAutoStart.Checked}" }
            });
            // 프로그램 시작시 자동실행
            Settings.Instance.IsStartUp = cbAutoStart.Checked;
            // Registration follows the new value at once, as well as being stored in
            // Settings.Instance.
            Util.RegisterStartUpApplication(Settings.Instance.IsStartUp);
        }

        private void cbTrayEnable_CheckedChanged(object sender, EventArgs e)
        {
            sentry.AddBreadcrumb("tray-enable changed", null, BreadcrumbTypes.DEFAULT, BreadcrumbLevel.Info, new Dictionary<string, string>()
            {
                { "checked", $"{cbTrayEnable.Checked}" }
            });
            // 닫기 버튼 클릭시 Tray로 최소화
            Settings.Instance.IsTrayEnabled = cbTrayEnable.Checked;
        }
        private void cbUpR100Connect_CheckedChanged(object sender, EventArgs e)
        {
            sentry.AddBreadcrumb("r100-connect changed", null, BreadcrumbTypes.DEFAULT, BreadcrumbLevel.Info, new Dictionary<string, string>()
            {
                { "checked", $"{cbUpR100Connect.Checked}" }
            });
            // R100 연결시 화면 위로 올리기
            Settings.Instance.IsUpR100 = cbUpR100Connect.Checked;
        }

        private void comboLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The breadcrumb logs the enum name cast from the new index, not the index number.
            sentry.AddBreadcrumb("language changed", null, BreadcrumbTypes.DEFAULT, BreadcrumbLevel.Info, new Dictionary<string, string>()
            {
                { "language", $"{(Settings.SETTING_LANGUAGE)comboLanguage.SelectedIndex}" }
            });
            // The language is set before the refresh calls below, so each panel rebuilds its texts
            // in the new language. The account list is refreshed in MainFrm and this panel last.
            MainFrm.GetInstance().SetLanguage((Settings.SETTING_LANGUAGE)comboLanguage.SelectedIndex, Thread.CurrentThread);
            LeftCSPanel.GetInstance().RefreshPanels();
            LeftSettingPanel.GetInstance().RefreshPanels();
            MainFrm.GetInstance().RefreshAccountList();
            RefreshPanels();
        }

        /// <summary>
        /// Wired to mtMinimizeNoti in InitializeComponent, so it stores that toggle's state in
        /// CanNotifyOnConnect.
        /// </summary>
        private void mtAlertDeviceConnect_CheckedChanged(object sender, EventArgs e)
        {
            sentry.AddBreadcrumb("alert device connect changed", null, BreadcrumbTypes.DEFAULT, BreadcrumbLevel.Info, new Dictionary<string, string>()
            {
                { "checked", $"{mtMinimizeNoti.Checked}" }
            });
            // R100 연결시 Aler 알림
            Settings.Instance.CanNotifyOnConnect = mtMinimizeNoti.Checked;
        }

        private void mtAlertBattery_CheckedChanged(object sender, EventArgs e)
        {
            sentry.AddBreadcrumb("alert battery changed", null, BreadcrumbTypes.DEFAULT, BreadcrumbLevel.Info, new Dictionary<string, string>()
            {
                { "checked", $"{mtAlertBattery.Checked}" }
            });
            Settings.Instance.IsBatteryAlertEnabled = mtAlertBattery.Checked;
        }

        private void mtBGM_CheckedChanged(object sender, EventArgs e)
        {
            sentry.AddBreadcrumb("bgm changed", null, BreadcrumbTypes.DEFAULT, BreadcrumbLevel.Info, new Dictionary<string, string>()
            {
                { "checked", $"{mtBGM.Checked}" }
            });
            Settings.Instance.IsBGMEnabled = mtBGM.Checked;
        }

        private void mtAutoSync_CheckedChanged(object sender, EventArgs e)
        {
            sentry.AddBreadcrumb("auto sync changed", null, BreadcrumbTypes.DEFAULT, BreadcrumbLevel.Info, new Dictionary<string, string>()
            {
                { "checked", $"{mtAutoSync.Checked}" }
            });
            // 초기 설정은 연결 후 바로 동기화하지 않기 위한 코드
            isFirstSetting = (Settings.Instance.IsAutoSyncEnabled == mtAutoSync.Checked) && mtAutoSync.Checked;

            // isFirstSetting was computed just above, from the setting before this overwrite.
            // Loading a stored true turns the toggle from false to true while the setting is
            // already true, so isFirstSetting is true and no sync starts. A user switching the
            // toggle on compares false with true, so isFirstSetting is false and a sync starts at
            // once.
            Settings.Instance.IsAutoSyncEnabled = mtAutoSync.Checked;

            if (Settings.Instance.IsAutoSyncEnabled)
            {
                // 게스트 계정 로그온시 실행 안함
                if (Settings.Instance.IsGuestLogOn)
                {
                    // For a guest the enabled flag is already stored, but no timer is created and
                    // no sync runs.
                    return;
                }

                // 백그라운드 동기화 타이머 설정
                if (MainFrm.GetInstance().syncTimer != null)
                {
                    // The old timer is unhooked and disposed before being replaced, so
                    // OnTimerAutoSync is never wired to two live timers at once.
                    MainFrm.GetInstance().syncTimer.Elapsed -= new System.Timers.ElapsedEventHandler(MainFrm.GetInstance().OnTimerAutoSync);
                    MainFrm.GetInstance().syncTimer.Dispose();
                }

                // The constructor argument autoSyncTime is overwritten on the next line by
                // Settings.Instance.AutoSyncInterval, so the stored interval decides the period.
                MainFrm.GetInstance().syncTimer = new System.Timers.Timer(MainFrm.GetInstance().autoSyncTime);
                MainFrm.GetInstance().syncTimer.Interval = Settings.Instance.AutoSyncInterval;
                MainFrm.GetInstance().syncTimer.Stop();
                // Setting Enabled to true starts the timer, which then raises Elapsed on the
                // interval and calls MainFrm.OnTimerAutoSync.
                MainFrm.GetInstance().syncTimer.Enabled = true;
                MainFrm.GetInstance().syncTimer.Elapsed += new System.Timers.ElapsedEventHandler(MainFrm.GetInstance().OnTimerAutoSync);

                // 백그라운드 동기화 시행
                if (!isFirstSetting)
                {
                    // The immediate sync runs on a thread-pool task, like the manual sync button.
                    Task.Run(() => {
                        MainFrm.GetInstance().DataSync(true);
                    });
                }
            }
            else if (MainFrm.GetInstance().syncTimer != null)
            {
                // Turning auto-sync off unhooks, stops and disposes the timer and clears
                // MainFrm.syncTimer. The null check at the start of this branch means this does
                // nothing when no timer exists.
                MainFrm.GetInstance().syncTimer.Elapsed -= new System.Timers.ElapsedEventHandler(MainFrm.GetInstance().OnTimerAutoSync);
                MainFrm.GetInstance().syncTimer.Stop();
                MainFrm.GetInstance().syncTimer.Dispose();
                MainFrm.GetInstance().syncTimer = null;
            }
            isFirstSetting = false;
        }

        /// <summary>
        /// Copies the given size to the panel and then re-lays out through RefreshPanels. Positions
        /// there come from MainFrm.sizeRightPanel, not from this size.
        /// </summary>
        public void SetSize(Size newSize) {
            this.Size = new Size(newSize.Width, newSize.Height);
            RefreshPanels();
        }

        private void linkLabelTerm_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The language is set before Str.URL_Terms is read, so the page opened follows
            // Settings.Instance.Language. The three link handlers below work the same way with
            // their own URLs.
            MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, Thread.CurrentThread);
            Util.ShowURL(Str.URL_Terms);
        }

        private void linkLabelPrivateInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, Thread.CurrentThread);
            Util.ShowURL(Str.URL_Privacy);
        }

        private void linkLabelLicense_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, Thread.CurrentThread);
            Util.ShowURL(Str.URL_License);
        }

        private void linkLabelOpenSource_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, Thread.CurrentThread);
            Util.ShowURL(Str.URL_Opensource);
        }

        private void comboLanguage_MouseWheel(object sender, MouseEventArgs e)
        {
            ((System.Windows.Forms.HandledMouseEventArgs)e).Handled = true;
        }
        private void linkLabelOpenLocation_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The account folder name is the account email encrypted with MainFrm.encryptKey. The
            // guest account uses the literal name GUEST instead.
            string email = Encryption.EncryptAccount(Settings.Instance.CurrentAccount.email, MainFrm.GetInstance().encryptKey);
            if (Settings.Instance.CurrentAccount.email == "GUEST")
            {
                email = "GUEST";
            }
            // The path joins SaveLocation, "//" and the folder name. A SaveLocation of D:\Notes
            // for a guest gives D:\Notes//GUEST.
            string folderpath = Settings.Instance.SaveLocation + "//" + email;
            
            // If the folder does not exist yet, the click does nothing.
            if (Directory.Exists(folderpath))
            {
                Util.ShowURL(folderpath);
            }
        }
        #endregion

        // ----------------
        // 생성자 & 소멸자
        // ----------------
        #region InitializeComponent & Dispose
        protected override void Dispose(bool disposing)
        {
            // Disposes the components container only when called from Dispose, not from a
            // finalizer; base.Dispose then releases the child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates every settings control and wires each change handler, so handlers can fire as
        /// soon as SetDataPanel assigns values. Nearly all the controls go into panelMain, which
        /// scrolls on its own. The Korean and sample texts set here are placeholders that
        /// RefreshPanels and SetDataPanel replace.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelGeneral = new System.Windows.Forms.Label();
            this.labelAutoSync = new System.Windows.Forms.Label();
            this.labelMinimizeNoti = new System.Windows.Forms.Label();
            this.labelBattery = new System.Windows.Forms.Label();
            this.labelBGM = new System.Windows.Forms.Label();
            this.labelSaveLocation = new System.Windows.Forms.Label();
            this.cbAutoStart = new MetroFramework.Controls.MetroCheckBox();
            this.cbTrayEnable = new MetroFramework.Controls.MetroCheckBox();
            this.cbUpR100Connect = new MetroFramework.Controls.MetroCheckBox();
            this.mtAutoSync = new MetroFramework.Controls.MetroToggle();
            this.mtMinimizeNoti = new MetroFramework.Controls.MetroToggle();
            this.mtAlertBattery = new MetroFramework.Controls.MetroToggle();
            this.mtBGM = new MetroFramework.Controls.MetroToggle();
            this.tbSaveLocation = new MetroFramework.Controls.MetroTextBox();
            this.labelLang = new System.Windows.Forms.Label();
            this.labelBackup = new System.Windows.Forms.Label();
            this.labelNotice = new System.Windows.Forms.Label();
            this.comboLanguage = new MetroFramework.Controls.MetroComboBox();
            this.labelLastSync = new System.Windows.Forms.Label();
            this.panelMain = new MetroFramework.Controls.MetroPanel();
            this.labelBattery2 = new System.Windows.Forms.Label();
            this.labelSync = new System.Windows.Forms.Label();
            this.labelSyncError = new System.Windows.Forms.Label();
            this.linkLabelOpenLocation = new System.Windows.Forms.LinkLabel();
            this.linkLabelOpenSource = new System.Windows.Forms.LinkLabel();
            this.linkLabelPrivateInfo = new System.Windows.Forms.LinkLabel();
            this.linkLabelLicense = new System.Windows.Forms.LinkLabel();
            this.linkLabelTerm = new System.Windows.Forms.LinkLabel();
            this.labelAppVersion = new System.Windows.Forms.Label();
            this.labelVersion = new System.Windows.Forms.Label();
            this.labelLaw = new System.Windows.Forms.Label();
            this.btnSaveLocation = new System.Windows.Forms.PictureBox();
            this.panelMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnSaveLocation)).BeginInit();
            this.SuspendLayout();
            // 
            // labelGeneral
            // 
            this.labelGeneral.AutoSize = true;
            this.labelGeneral.Location = new System.Drawing.Point(40, 7);
            this.labelGeneral.Name = "labelGeneral";
            this.labelGeneral.Size = new System.Drawing.Size(57, 12);
            this.labelGeneral.TabIndex = 1;
            this.labelGeneral.Text = "일반 설정";
            // 
            // labelAutoSync
            // 
            this.labelAutoSync.AutoSize = true;
            this.labelAutoSync.Location = new System.Drawing.Point(338, 363);
            this.labelAutoSync.Name = "labelAutoSync";
            this.labelAutoSync.Size = new System.Drawing.Size(145, 12);
            this.labelAutoSync.TabIndex = 4;
            this.labelAutoSync.Text = "데이터 백그라운드 동기화";
            // 
            // labelMinimizeNoti
            // 
            this.labelMinimizeNoti.AutoSize = true;
            this.labelMinimizeNoti.Location = new System.Drawing.Point(338, 488);
            this.labelMinimizeNoti.Name = "labelMinimizeNoti";
            this.labelMinimizeNoti.Size = new System.Drawing.Size(85, 12);
            this.labelMinimizeNoti.TabIndex = 6;
            this.labelMinimizeNoti.Text = "기기 연결 알림";
            // 
            // labelBattery
            // 
            this.labelBattery.AutoSize = true;
            this.labelBattery.Location = new System.Drawing.Point(338, 528);
            this.labelBattery.Name = "labelBattery";
            this.labelBattery.Size = new System.Drawing.Size(97, 12);
            this.labelBattery.TabIndex = 7;
            this.labelBattery.Text = "배터리 상태 알림";
            // 
            // labelBGM
            // 
            this.labelBGM.AutoSize = true;
            this.labelBGM.Location = new System.Drawing.Point(338, 583);
            this.labelBGM.Name = "labelBGM";
            this.labelBGM.Size = new System.Drawing.Size(69, 12);
            this.labelBGM.TabIndex = 8;
            this.labelBGM.Text = "알림 효과음";
            // 
            // labelSaveLocation
            // 
            this.labelSaveLocation.AutoSize = true;
            this.labelSaveLocation.Location = new System.Drawing.Point(338, 244);
            this.labelSaveLocation.Name = "labelSaveLocation";
            this.labelSaveLocation.Size = new System.Drawing.Size(57, 12);
            this.labelSaveLocation.TabIndex = 9;
            this.labelSaveLocation.Text = "저장 위치";
            // 
            // cbAutoStart
            // 
            this.cbAutoStart.AutoSize = true;
            this.cbAutoStart.Cursor = System.Windows.Forms.Cursors.Hand;
            this.cbAutoStart.FontSize = MetroFramework.MetroCheckBoxSize.Medium;
            this.cbAutoStart.Location = new System.Drawing.Point(343, 11);
            this.cbAutoStart.Name = "cbAutoStart";
            this.cbAutoStart.Size = new System.Drawing.Size(173, 19);
            this.cbAutoStart.TabIndex = 10;
            this.cbAutoStart.Text = "시작 프로그램으로 등록";
            this.cbAutoStart.UseCustomBackColor = true;
            this.cbAutoStart.UseCustomForeColor = true;
            this.cbAutoStart.UseSelectable = true;
            this.cbAutoStart.CheckedChanged += new System.EventHandler(this.cbAutoStart_CheckedChanged);
            // 
            // cbTrayEnable
            // 
            this.cbTrayEnable.AutoSize = true;
            this.cbTrayEnable.Cursor = System.Windows.Forms.Cursors.Hand;
            this.cbTrayEnable.FontSize = MetroFramework.MetroCheckBoxSize.Medium;
            this.cbTrayEnable.Location = new System.Drawing.Point(343, 52);
            this.cbTrayEnable.Name = "cbTrayEnable";
            this.cbTrayEnable.Size = new System.Drawing.Size(269, 19);
            this.cbTrayEnable.TabIndex = 11;
            this.cbTrayEnable.Text = "종료 버튼 클릭시 트레이 아이콘 최소화";
            this.cbTrayEnable.UseCustomBackColor = true;
            this.cbTrayEnable.UseCustomForeColor = true;
            this.cbTrayEnable.UseSelectable = true;
            this.cbTrayEnable.CheckedChanged += new System.EventHandler(this.cbTrayEnable_CheckedChanged);
            // 
            // cbUpR100Connect
            // 
            this.cbUpR100Connect.AutoSize = true;
            this.cbUpR100Connect.Cursor = System.Windows.Forms.Cursors.Hand;
            this.cbUpR100Connect.FontSize = MetroFramework.MetroCheckBoxSize.Medium;
            this.cbUpR100Connect.Location = new System.Drawing.Point(343, 93);
            this.cbUpR100Connect.Name = "cbUpR100Connect";
            this.cbUpR100Connect.Size = new System.Drawing.Size(202, 19);
            this.cbUpR100Connect.TabIndex = 12;
            this.cbUpR100Connect.Text = "RECO 연결시 화면 바로 띄움";
            this.cbUpR100Connect.UseCustomBackColor = true;
            this.cbUpR100Connect.UseCustomForeColor = true;
            this.cbUpR100Connect.UseSelectable = true;
            this.cbUpR100Connect.CheckedChanged += new System.EventHandler(this.cbUpR100Connect_CheckedChanged);
            // 
            // mtAutoSync
            // 
            this.mtAutoSync.AutoSize = true;
            this.mtAutoSync.Cursor = System.Windows.Forms.Cursors.Hand;
            this.mtAutoSync.Location = new System.Drawing.Point(604, 363);
            this.mtAutoSync.Name = "mtAutoSync";
            this.mtAutoSync.Size = new System.Drawing.Size(80, 16);
            this.mtAutoSync.TabIndex = 13;
            this.mtAutoSync.Text = "Off";
            this.mtAutoSync.UseCustomBackColor = true;
            this.mtAutoSync.UseCustomForeColor = true;
            this.mtAutoSync.UseSelectable = true;
            this.mtAutoSync.CheckedChanged += new System.EventHandler(this.mtAutoSync_CheckedChanged);
            // 
            // mtMinimizeNoti
            // 
            this.mtMinimizeNoti.AutoSize = true;
            this.mtMinimizeNoti.Cursor = System.Windows.Forms.Cursors.Hand;
            this.mtMinimizeNoti.Location = new System.Drawing.Point(603, 488);
            this.mtMinimizeNoti.Name = "mtMinimizeNoti";
            this.mtMinimizeNoti.Size = new System.Drawing.Size(80, 16);
            this.mtMinimizeNoti.TabIndex = 15;
            this.mtMinimizeNoti.Text = "Off";
            this.mtMinimizeNoti.UseCustomBackColor = true;
            this.mtMinimizeNoti.UseCustomForeColor = true;
            this.mtMinimizeNoti.UseSelectable = true;
            this.mtMinimizeNoti.CheckedChanged += new System.EventHandler(this.mtAlertDeviceConnect_CheckedChanged);
            // 
            // mtAlertBattery
            // 
            this.mtAlertBattery.AutoSize = true;
            this.mtAlertBattery.Cursor = System.Windows.Forms.Cursors.Hand;
            this.mtAlertBattery.Location = new System.Drawing.Point(603, 528);
            this.mtAlertBattery.Name = "mtAlertBattery";
            this.mtAlertBattery.Size = new System.Drawing.Size(80, 16);
            this.mtAlertBattery.TabIndex = 16;
            this.mtAlertBattery.Text = "Off";
            this.mtAlertBattery.UseCustomBackColor = true;
            this.mtAlertBattery.UseCustomForeColor = true;
            this.mtAlertBattery.UseSelectable = true;
            this.mtAlertBattery.CheckedChanged += new System.EventHandler(this.mtAlertBattery_CheckedChanged);
            // 
            // mtBGM
            // 
            this.mtBGM.AutoSize = true;
            this.mtBGM.Cursor = System.Windows.Forms.Cursors.Hand;
            this.mtBGM.Location = new System.Drawing.Point(603, 583);
            this.mtBGM.Name = "mtBGM";
            this.mtBGM.Size = new System.Drawing.Size(80, 16);
            this.mtBGM.TabIndex = 17;
            this.mtBGM.Text = "Off";
            this.mtBGM.UseCustomBackColor = true;
            this.mtBGM.UseCustomForeColor = true;
            this.mtBGM.UseSelectable = true;
            this.mtBGM.CheckedChanged += new System.EventHandler(this.mtBGM_CheckedChanged);
            // 
            // tbSaveLocation
            // 
            // 
            // 
            // 
            this.tbSaveLocation.CustomButton.Image = null;
            this.tbSaveLocation.CustomButton.Location = new System.Drawing.Point(316, 1);
            this.tbSaveLocation.CustomButton.Name = "";
            this.tbSaveLocation.CustomButton.Size = new System.Drawing.Size(23, 23);
            this.tbSaveLocation.CustomButton.Style = MetroFramework.MetroColorStyle.Blue;
            this.tbSaveLocation.CustomButton.TabIndex = 1;
            this.tbSaveLocation.CustomButton.Theme = MetroFramework.MetroThemeStyle.Light;
            this.tbSaveLocation.CustomButton.UseSelectable = true;
            this.tbSaveLocation.CustomButton.Visible = false;
            this.tbSaveLocation.Lines = new string[] {
        "metroTextBox1"};
            this.tbSaveLocation.Location = new System.Drawing.Point(343, 283);
            this.tbSaveLocation.MaxLength = 32767;
            this.tbSaveLocation.Name = "tbSaveLocation";
            this.tbSaveLocation.PasswordChar = '\0';
            this.tbSaveLocation.ReadOnly = true;
            this.tbSaveLocation.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.tbSaveLocation.SelectedText = "";
            this.tbSaveLocation.SelectionLength = 0;
            this.tbSaveLocation.SelectionStart = 0;
            this.tbSaveLocation.ShortcutsEnabled = true;
            this.tbSaveLocation.Size = new System.Drawing.Size(340, 25);
            this.tbSaveLocation.TabIndex = 18;
            this.tbSaveLocation.Text = "metroTextBox1";
            this.tbSaveLocation.UseCustomBackColor = true;
            this.tbSaveLocation.UseCustomForeColor = true;
            this.tbSaveLocation.UseSelectable = true;
            this.tbSaveLocation.WaterMarkColor = System.Drawing.Color.FromArgb(((int)(((byte)(109)))), ((int)(((byte)(109)))), ((int)(((byte)(109)))));
            this.tbSaveLocation.WaterMarkFont = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel);
            this.tbSaveLocation.Paint += new System.Windows.Forms.PaintEventHandler(this.tbSaveLocation_Paint);
            // 
            // labelLang
            // 
            this.labelLang.AutoSize = true;
            this.labelLang.Location = new System.Drawing.Point(40, 163);
            this.labelLang.Name = "labelLang";
            this.labelLang.Size = new System.Drawing.Size(57, 12);
            this.labelLang.TabIndex = 21;
            this.labelLang.Text = "언어 설정";
            // 
            // labelBackup
            // 
            this.labelBackup.AutoSize = true;
            this.labelBackup.Location = new System.Drawing.Point(40, 243);
            this.labelBackup.Name = "labelBackup";
            this.labelBackup.Size = new System.Drawing.Size(85, 12);
            this.labelBackup.TabIndex = 22;
            this.labelBackup.Text = "저장 및 동기화";
            // 
            // labelNotice
            // 
            this.labelNotice.AutoSize = true;
            this.labelNotice.Location = new System.Drawing.Point(40, 488);
            this.labelNotice.Name = "labelNotice";
            this.labelNotice.Size = new System.Drawing.Size(57, 12);
            this.labelNotice.TabIndex = 23;
            this.labelNotice.Text = "알림 설정";
            // 
            // comboLanguage
            // 
            this.comboLanguage.Cursor = System.Windows.Forms.Cursors.Hand;
            this.comboLanguage.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.comboLanguage.FontSize = MetroFramework.MetroComboBoxSize.Small;
            this.comboLanguage.FormattingEnabled = true;
            this.comboLanguage.ItemHeight = 19;
            this.comboLanguage.Location = new System.Drawing.Point(343, 165);
            this.comboLanguage.Name = "comboLanguage";
            this.comboLanguage.Size = new System.Drawing.Size(340, 25);
            this.comboLanguage.TabIndex = 24;
            this.comboLanguage.UseCustomBackColor = true;
            this.comboLanguage.UseCustomForeColor = true;
            this.comboLanguage.UseSelectable = true;
            this.comboLanguage.UseStyleColors = true;
            this.comboLanguage.SelectedIndexChanged += new System.EventHandler(this.comboLanguage_SelectedIndexChanged);
            this.comboLanguage.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.comboLanguage_MouseWheel);
            // 
            // labelLastSync
            // 
            this.labelLastSync.AutoSize = true;
            this.labelLastSync.Location = new System.Drawing.Point(339, 428);
            this.labelLastSync.Name = "labelLastSync";
            this.labelLastSync.Size = new System.Drawing.Size(173, 12);
            this.labelLastSync.TabIndex = 25;
            this.labelLastSync.Text = "최종 동기화 : 2020-05-19 19:20";
            // 
            // panelMain
            // 
            this.panelMain.AutoScroll = true;
            this.panelMain.Controls.Add(this.labelBattery2);
            this.panelMain.Controls.Add(this.labelBattery);
            this.panelMain.Controls.Add(this.mtAlertBattery);
            this.panelMain.Controls.Add(this.labelSync);
            this.panelMain.Controls.Add(this.mtAutoSync);
            this.panelMain.Controls.Add(this.labelSyncError);
            this.panelMain.Controls.Add(this.labelLastSync);
            this.panelMain.Controls.Add(this.linkLabelOpenLocation);
            this.panelMain.Controls.Add(this.labelAutoSync);
            this.panelMain.Controls.Add(this.linkLabelOpenSource);
            this.panelMain.Controls.Add(this.linkLabelPrivateInfo);
            this.panelMain.Controls.Add(this.linkLabelLicense);
            this.panelMain.Controls.Add(this.linkLabelTerm);
            this.panelMain.Controls.Add(this.labelAppVersion);
            this.panelMain.Controls.Add(this.labelVersion);
            this.panelMain.Controls.Add(this.labelLaw);
            this.panelMain.Controls.Add(this.btnSaveLocation);
            this.panelMain.Controls.Add(this.labelNotice);
            this.panelMain.Controls.Add(this.mtBGM);
            this.panelMain.Controls.Add(this.labelGeneral);
            this.panelMain.Controls.Add(this.mtMinimizeNoti);
            this.panelMain.Controls.Add(this.comboLanguage);
            this.panelMain.Controls.Add(this.cbAutoStart);
            this.panelMain.Controls.Add(this.labelBGM);
            this.panelMain.Controls.Add(this.cbTrayEnable);
            this.panelMain.Controls.Add(this.labelBackup);
            this.panelMain.Controls.Add(this.labelMinimizeNoti);
            this.panelMain.Controls.Add(this.cbUpR100Connect);
            this.panelMain.Controls.Add(this.labelLang);
            this.panelMain.Controls.Add(this.tbSaveLocation);
            this.panelMain.Controls.Add(this.labelSaveLocation);
            this.panelMain.HorizontalScrollbar = true;
            this.panelMain.HorizontalScrollbarBarColor = false;
            this.panelMain.HorizontalScrollbarHighlightOnWheel = false;
            this.panelMain.HorizontalScrollbarSize = 10;
            this.panelMain.Location = new System.Drawing.Point(17, 82);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(829, 780);
            this.panelMain.TabIndex = 28;
            this.panelMain.UseCustomBackColor = true;
            this.panelMain.VerticalScrollbar = true;
            this.panelMain.VerticalScrollbarBarColor = true;
            this.panelMain.VerticalScrollbarHighlightOnWheel = false;
            this.panelMain.VerticalScrollbarSize = 5;
            // 
            // labelBattery2
            //  
            this.labelBattery2.AutoSize = true;
            this.labelBattery2.Location = new System.Drawing.Point(339, 553);
            this.labelBattery2.Name = "labelBattery2";
            this.labelBattery2.Size = new System.Drawing.Size(247, 12);
            this.labelBattery2.TabIndex = 7;
            this.labelBattery2.Text = "펜 배터리가 30% 이하일 때 알림을 받습니다.";
            // 
            // labelSync
            // 
            this.labelSync.AutoSize = true;
            this.labelSync.Location = new System.Drawing.Point(338, 403);
            this.labelSync.Name = "labelSync";
            this.labelSync.Size = new System.Drawing.Size(41, 12);
            this.labelSync.TabIndex = 32;
            this.labelSync.Text = "동기화";
            // 
            // labelSyncError
            // 
            this.labelSyncError.AutoSize = true;
            this.labelSyncError.ForeColor = System.Drawing.Color.Red;
            this.labelSyncError.Location = new System.Drawing.Point(339, 428);
            this.labelSyncError.Name = "labelSyncError";
            this.labelSyncError.Size = new System.Drawing.Size(109, 12);
            this.labelSyncError.TabIndex = 25;
            this.labelSyncError.Text = "동기화 오류 메세지";
            // 
            // linkLabelOpenLocation
            // 
            this.linkLabelOpenLocation.AutoSize = true;
            this.linkLabelOpenLocation.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.linkLabelOpenLocation.Location = new System.Drawing.Point(681, 263);
            this.linkLabelOpenLocation.Name = "linkLabelOpenLocation";
            this.linkLabelOpenLocation.Size = new System.Drawing.Size(53, 12);
            this.linkLabelOpenLocation.TabIndex = 31;
            this.linkLabelOpenLocation.TabStop = true;
            this.linkLabelOpenLocation.Text = "바로가기";
            this.linkLabelOpenLocation.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelOpenLocation_LinkClicked);
            // 
            // linkLabelOpenSource
            // 
            this.linkLabelOpenSource.AutoSize = true;
            this.linkLabelOpenSource.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.linkLabelOpenSource.Location = new System.Drawing.Point(336, 763);
            this.linkLabelOpenSource.Name = "linkLabelOpenSource";
            this.linkLabelOpenSource.Size = new System.Drawing.Size(117, 12);
            this.linkLabelOpenSource.TabIndex = 30;
            this.linkLabelOpenSource.TabStop = true;
            this.linkLabelOpenSource.Text = "오픈소스 라이브러리";
            this.linkLabelOpenSource.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelOpenSource_LinkClicked);
            // 
            // linkLabelPrivateInfo
            // 
            this.linkLabelPrivateInfo.AutoSize = true;
            this.linkLabelPrivateInfo.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.linkLabelPrivateInfo.Location = new System.Drawing.Point(336, 683);
            this.linkLabelPrivateInfo.Name = "linkLabelPrivateInfo";
            this.linkLabelPrivateInfo.Size = new System.Drawing.Size(101, 12);
            this.linkLabelPrivateInfo.TabIndex = 30;
            this.linkLabelPrivateInfo.TabStop = true;
            this.linkLabelPrivateInfo.Text = "개인정보처리방침";
            this.linkLabelPrivateInfo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelPrivateInfo_LinkClicked);
            // 
            // linkLabelLicense
            // 
            this.linkLabelLicense.AutoSize = true;
            this.linkLabelLicense.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.linkLabelLicense.Location = new System.Drawing.Point(336, 723);
            this.linkLabelLicense.Name = "linkLabelLicense";
            this.linkLabelLicense.Size = new System.Drawing.Size(81, 12);
            this.linkLabelLicense.TabIndex = 30;
            this.linkLabelLicense.TabStop = true;
            this.linkLabelLicense.Text = "라이선스 정보";
            this.linkLabelLicense.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelLicense_LinkClicked);
            // 
            // linkLabelTerm
            // 
            this.linkLabelTerm.AutoSize = true;
            this.linkLabelTerm.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.linkLabelTerm.Location = new System.Drawing.Point(336, 643);
            this.linkLabelTerm.Name = "linkLabelTerm";
            this.linkLabelTerm.Size = new System.Drawing.Size(53, 12);
            this.linkLabelTerm.TabIndex = 30;
            this.linkLabelTerm.TabStop = true;
            this.linkLabelTerm.Text = "이용약관";
            this.linkLabelTerm.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelTerm_LinkClicked);
            // 
            // labelAppVersion
            // 
            this.labelAppVersion.AutoSize = true;
            this.labelAppVersion.Location = new System.Drawing.Point(336, 808);
            this.labelAppVersion.Name = "labelAppVersion";
            this.labelAppVersion.Size = new System.Drawing.Size(144, 12);
            this.labelAppVersion.TabIndex = 29;
            this.labelAppVersion.Text = "Pen Manager Ver 1.1.3.8";
            // 
            // labelVersion
            // 
            this.labelVersion.AutoSize = true;
            this.labelVersion.Location = new System.Drawing.Point(40, 808);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(57, 12);
            this.labelVersion.TabIndex = 29;
            this.labelVersion.Text = "버전 정보";
            // 
            // labelLaw
            // 
            this.labelLaw.AutoSize = true;
            this.labelLaw.Location = new System.Drawing.Point(40, 643);
            this.labelLaw.Name = "labelLaw";
            this.labelLaw.Size = new System.Drawing.Size(57, 12);
            this.labelLaw.TabIndex = 28;
            this.labelLaw.Text = "법률 정보";
            // 
            // btnSaveLocation
            // 
            this.btnSaveLocation.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnSaveLocation.Image = global::Agent.Properties.Resources.ic_search;
            this.btnSaveLocation.Location = new System.Drawing.Point(663, 289);
            this.btnSaveLocation.Name = "btnSaveLocation";
            this.btnSaveLocation.Size = new System.Drawing.Size(13, 14);
            this.btnSaveLocation.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.btnSaveLocation.TabIndex = 27;
            this.btnSaveLocation.TabStop = false;
            this.btnSaveLocation.Click += new System.EventHandler(this.btnSaveLocation_Click);
            // 
            // RightSettingPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panelMain);
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Name = "RightSettingPanel";
            this.Size = new System.Drawing.Size(900, 903);
            this.Load += new System.EventHandler(this.RightSettingPanel_Load);
            this.panelMain.ResumeLayout(false);
            this.panelMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnSaveLocation)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
