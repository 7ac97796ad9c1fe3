/*
 * Runs the single main window of a pen manager and wires its parts together. At load it decrypts
 * the settings file, prepares the save folder, fonts, panels and timers, checks for the removable
 * device and then logs in a saved account or shows the login panel. Login and GuestLogin open a
 * per-account SQLite store, reload saved pens, start a loopback WebSocket server and a background
 * reconnect loop. Incoming strokes are filed into notes, pages and strokes tables, and DataSync
 * later downloads remote strokes and files and uploads local ones. Logout closes the store and
 * socket; Exit waits for a running sync, saves settings and ends the process.
 */
using Agent.Dialogs;
using Agent.InkServer;
using Agent.Models;
using Agent.Models.InkServer;
using Agent.Panels;
using Agent.Properties;
using MetroFramework.Forms;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using BrareNor.Model;
using BrareNor.Util;
using PenMouse;
using SentryDotnetDiagnostics;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using Vip.Notification;

namespace Agent
{
    /// <summary>
    /// Borderless Metro form whose public fields serve as shared style and state for the panels.
    /// Those panels are reached through their own GetInstance calls, and the form is built once
    /// through GetInstance below, since the constructor is private.
    /// </summary>
    public class MainFrm : MetroForm
    {
        /// <summary>
        /// Command ids passed to SetState. Values from LEFT_PEN (100) up to, but not including,
        /// BTN_INKLINK (200) carry a pen index as an offset. For example, id 103 makes SetState
        /// call SetSelectPen(3).
        /// </summary>
        public enum MENU
        {
            BTN_PEN,
            BTN_R100,
            BTN_CS,
            BTN_SETTING,
            LEFT_PEN = 100,
            BTN_INKLINK = 200,
        }

        public enum SOUND
        {
            CONNECT,
            DISCONNECT,
            LOW_BATTERY,
            RECORD,
        }

        /// <summary>
        /// Used together with ReleaseCapture in TopPanel_MouseDown to hand a left-button press on
        /// the top panel to Windows as a caption drag.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        /// <summary>
        /// Registers font bytes with GDI for this process. FontReady calls it alongside
        /// PrivateFontCollection.AddMemoryFont on the same buffer, so both GDI and GDI+ text
        /// drawing can find the embedded families.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern IntPtr AddFontMemResourceEx(IntPtr pbFont, uint cbFont, IntPtr pdv, [In] ref uint pcFonts);

        /// <summary>
        /// Holds the one form built by GetInstance; stays null until the first call.
        /// </summary>
        private static MainFrm instance = null;
        public static SentryService sentry = SentryService.Instance;

        /// <summary>
        /// Builds the form on the first call and returns that same object on every later call.
        /// Because the constructor is private, this is the only way other code gets a MainFrm.
        /// </summary>
        public static MainFrm GetInstance()
        {
            if (instance == null)
            {
                instance = new MainFrm();
            }

            return instance;
        }

        /// <summary>
        /// Ors extended-style bit 0x02000000 into the parameters the base form supplies, every time
        /// the native window is created. Every other style value from the base class is kept as it
        /// is.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= 0x02000000;
                return cp;
            }
        }

        /// <summary>
        /// Filled in MainFrm_Load from the assembly version and shown in the About box opened with
        /// F1.
        /// </summary>
        private string appVersion;

        /// <summary>
        /// Created and started at the very end of MainFrm_Load. Exit calls EndUp on it, so it must
        /// already be set by the time Exit runs.
        /// </summary>
        public VirtualDriver mDriver;

        /// <summary>
        /// The eleven font fields below are all pixel-sized and all built by FontReady from
        /// fonts.Families[0]. They range from 30 px bold down to 11 px, and they stay null until
        /// MainFrm_Load calls FontReady.
        /// </summary>
        public Font largeTitle;
        public Font title;
        public Font h1;
        public Font h2;
        public Font h3;
        public Font c1;
        public Font c1b;
        public Font c2;
        public Font c2b;
        public Font c3b;
        public Font c3;

        public int beforeID;

        /// <summary>
        /// Limits used in two places: ResizeProcess clamps every drag result to them, and
        /// ShowMainForm grows a smaller form up to the minimum.
        /// </summary>
        public Size sizeFormMin = new Size(1000, 700);
        public Size sizeFormMax = new Size(1200, 900);

        /// <summary>
        /// Recomputed from the form size in MainFrm_Load and MainFrm_MouseUp; left width stays 300
        /// and top height 95. For a 1100x800 form, the left panel is 300x800, the top panel 800x95
        /// and the right panel 800x705.
        /// </summary>
        public Size sizeTopPanel = new Size(900, 95);
        public Size sizeRightPanel = new Size(900, 805);
        public Size sizeLeftPanel = new Size(300, 900);

        /// <summary>
        /// Shared size presets for menu rows, labels, split lines and three button sizes. Panels
        /// can read them so their controls match the form's layout.
        /// </summary>
        public Size sizeMenu = new Size(300, 40);
        public Size sizeLabel = new Size(300, 35);
        public Size sizeSplit = new Size(300, 2);

        public Size sizeBtnLarge = new Size(200, 45);
        public Size sizeBtnMedium = new Size(140, 40);
        public Size sizeBtnSmall = new Size(110, 30);

        /// <summary>
        /// Shared colour palette read by the panels. In this class, lnb_bg1 is the menu panel
        /// background, bg1 colours the top panel and the spinner, and the notification colour
        /// repeats lnb_bg1's values.
        /// </summary>
        public Color bg1 = Color.FromArgb(248, 250, 251);
        public Color bg2 = Color.FromArgb(255, 255, 255);
        public Color bg3 = Color.FromArgb(245, 251, 255);

        public Color l1 = Color.FromArgb(183, 210, 231);
        public Color l2 = Color.FromArgb(232, 232, 232);

        public Color lnb_bg1 = Color.FromArgb(53, 74, 114);
        public Color lnb_bg2 = Color.FromArgb(47, 66, 102);

        public Color lnb_l1 = Color.FromArgb(37, 52, 81);
        public Color lnb_l2 = Color.FromArgb(63, 83, 121);

        public Color lnb_f1 = Color.FromArgb(255, 255, 255);
        public Color lnb_f2 = Color.FromArgb(194, 201, 212);
        public Color lnb_f3 = Color.FromArgb(107, 175, 196);
        public Color lnb_f4 = Color.FromArgb(133, 146, 170);

        public Color btn1 = Color.FromArgb(255, 255, 255);
        public Color btn2 = Color.FromArgb(58, 68, 103);
        public Color btn3 = Color.FromArgb(81, 146, 196);
        public Color btn4 = Color.FromArgb(215, 216, 220);

        public Color f1 = Color.FromArgb(40, 58, 95);
        public Color f2 = Color.FromArgb(47, 50, 71);
        public Color f3 = Color.FromArgb(112, 115, 128);
        public Color f4 = Color.FromArgb(66, 139, 186);

        public Color r1 = Color.FromArgb(255, 76, 76);

        /// <summary>
        /// Which edge or corner a mouse drag is resizing. Within this class only SetMouseState
        /// picks a non-NONE value, and it chooses only LEFT_TOP or RIGHT_BOTTOM; ResizeProcess
        /// still handles every value.
        /// </summary>
        private enum RESIZE_STATE
        {
            NONE,
            TOP,
            LEFT,
            RIGHT,
            BOTTOM,
            LEFT_TOP,
            LEFT_BOTTOM,
            RIGHT_TOP,
            RIGHT_BOTTOM,
        }

        /// <summary>
        /// Id last passed to SetState, or -1 before the first call. Login and CheckR100 compare it
        /// to refresh the right panel that is currently on screen.
        /// </summary>
        public int currentScene = -1;

        /// <summary>
        /// Embedded font families loaded by FontReady. Disposed in Dispose before the unmanaged
        /// buffers it reads from are freed.
        /// </summary>
        private System.Drawing.Text.PrivateFontCollection fonts = new System.Drawing.Text.PrivateFontCollection();
        // GDI+ reads a memory font from its buffer for as long as the collection lives: freed at Dispose.
        private List<IntPtr> fontBuffers = new List<IntPtr>();

        /// <summary>
        /// Shared title colour and title position that panels can read; colorTitle has the same
        /// value as f1.
        /// </summary>
        public Color colorTitle = Color.FromArgb(40, 58, 95);
        public Point locationTitle = new Point(36, 30);

        /// <summary>
        /// Battery icons in two sizes. The first three entries are levels and the fourth is the
        /// charging icon, so callers pick a level by index 0 to 2, or 3 for charging.
        /// </summary>
        public Bitmap[] ic_battery_b = new Bitmap[]
        {
            Resources.ic_battery_b_01,
            Resources.ic_battery_b_02,
            Resources.ic_battery_b_03,
            Resources.ic_battery_b_charging
        };

        public Bitmap[] ic_battery_s = new Bitmap[]
        {
            Resources.ic_battery_s_01,
            Resources.ic_battery_s_02,
            Resources.ic_battery_s_03,
            Resources.ic_battery_s_charging
        };

        /// <summary>
        /// Eleven graph images in order 00 to 10; callers index them 0 to 10.
        /// </summary>
        public Bitmap[] ic_graph = new Bitmap[]
        {
            Resources.ic_graph_00,
            Resources.ic_graph_01,
            Resources.ic_graph_02,
            Resources.ic_graph_03,
            Resources.ic_graph_04,
            Resources.ic_graph_05,
            Resources.ic_graph_06,
            Resources.ic_graph_07,
            Resources.ic_graph_08,
            Resources.ic_graph_09,
            Resources.ic_graph_10
        };

        /// <summary>
        /// Known pens. The battery timer and the reconnect loop copy it to an array under pensLock
        /// before iterating, so writes should also hold pensLock to keep those copies consistent.
        /// </summary>
        public List<SollaTro> penList = new List<SollaTro>();
        public List<R100> r100List = new List<R100>();

        /// <summary>
        /// MAC addresses that RefreshPenList treats as already connected; a rebuilt pen whose mac
        /// is listed here is flagged isConnected.
        /// </summary>
        public List<string> connectMacList = new List<string>();

        /// <summary>
        /// Pen MAC mapped to the Unix-millisecond time the user disconnected it. AutoConnect does
        /// not reconnect that pen until 30 000 ms have passed since this time.
        /// </summary>
        public Dictionary<string, long> UserDisconnectPenMacList = new Dictionary<string, long>();

        public SollaTro scannerPen = new SollaTro(false);

        /// <summary>
        /// Notebook catalogue replaced by SetNoteList when it downloads a fresh list from the note
        /// server.
        /// </summary>
        public List<NoteBook> noteBookList = new List<NoteBook>();
        /// <summary>
        /// Parsed notebook definitions keyed "section.owner.book". Only WriteNoteInfo adds entries,
        /// under writeNoteInfoLock; CheckSymbol and DataSync read them.
        /// </summary>
        public Dictionary<string, NProj231> bookInfo = new Dictionary<string, NProj231>();

        /// <summary>
        /// Encryption keys. encryptKeySettings protects the settings file and stored pen passwords;
        /// encryptKey turns an account email into the name of its data folder.
        /// </summary>
        public string encryptKeyPassword = "PASSWORD_KEY_PLACEHOLDER";
        public string encryptKey = "ACCOUNT_KEY_PLACEHOLDER";
        public string encryptKeySettings = "SETTINGS_KEY_PLACEHOLDER";

        /// <summary>
        /// Handed to the Timer constructor in MainFrm_Load, but the Interval initializer then
        /// replaces it. The effective period is therefore Settings.AutoSyncInterval.
        /// </summary>
        public int autoSyncTime = 10000;

        /// <summary>
        /// Notes catalogue database "datanote". It lives directly under the save location and is
        /// shared by all accounts, unlike the per-account primary store.
        /// </summary>
        private SQLiteConnection NotesDbConn { get; set; }

        /// <summary>
        /// Per-account store opened by LoadDB and set to null by CloseDB. The note, page, stroke
        /// and pen helpers return early, or return -1, while it is null.
        /// </summary>
        public SQLiteConnection PrimaryDbConn { get; set; }

        public SQLiteCommand PrimaryDbCommand { get; set; }

        /// <summary>
        /// Battery poll timer, replaced in MainFrm_Load with a 150 000 ms (two and a half minute)
        /// timer.
        /// </summary>
        private System.Timers.Timer batteryTimer = new System.Timers.Timer();

        /// <summary>
        /// Auto-sync timer. MainFrm_Load replaces it only when auto sync is enabled, and
        /// OnTimerAutoSync is its handler.
        /// </summary>
        public System.Timers.Timer syncTimer = new System.Timers.Timer();
        /// <summary>
        /// Stopped and disposed by Logout.
        /// </summary>
        private System.Timers.Timer scanTimer = new System.Timers.Timer();

        private NotifyIcon systemTray;

        /// <summary>
        /// Size in pixels of the square grab zone at the top-left and bottom-right corners that
        /// SetMouseState tests.
        /// </summary>
        private int iconWidth = 19;

        /// <summary>
        /// Serializes file and directory work under the save location and writes of the settings
        /// file.
        /// </summary>
        private object volumeLock = new object();

        /// <summary>
        /// While false, OnFormClosing hides the form and cancels the close, so the app keeps
        /// running in the tray. Only the exit paths set it true.
        /// </summary>
        private bool allowClose = false;

        /// <summary>
        /// Disk model string that CheckR100 compares against each WMI disk drive's Model property.
        /// </summary>
        private const string modelNameR100 = "MELROVEX NPR-R100 USB Device";

        /// <summary>
        /// Loop condition for AutoConnect, checked alongside isLogin and the current event.
        /// </summary>
        private bool isRun = true;

        private WebSocketServer baseWebSocketServer;

        /// <summary>
        /// Loopback address and port for the local WebSocket server. OpenWebSocket ends the process
        /// if this port cannot be bound.
        /// </summary>
        private const string wsAddress = "127.0.0.1";
        private const int wsPort = 8899;

        /// <summary>
        /// Makes the check-then-add on bookInfo in WriteNoteInfo atomic, so one note is not
        /// downloaded or parsed twice at once.
        /// </summary>
        private object writeNoteInfoLock = new object();

        /// <summary>
        /// Set true at the end of Login and GuestLogin, false at the end of Logout. AutoConnect,
        /// OnChangedDeviceStatus and DataSync do nothing while it is false.
        /// </summary>
        public bool isLogin = false;
        private object pensLock = new object();

        private const string sqliteNotesFilename = "datanote";
        public SQLiteCommand notesCommand;
        private SQLiteCommand insertNotesCommand;

        /// <summary>
        /// Older file name of the per-account database. LoadDB renames it to sqliteFilename when
        /// only the old file exists.
        /// </summary>
        private const string sqliteOldFilename = "data.db";
        private const string sqliteFilename = "data";
        /// <summary>
        /// Separate command on the primary connection, used only by InsertStrokeFromInkServer. Sync
        /// lookups therefore do not overwrite the text of PrimaryDbCommand, which InsertStroke uses
        /// for live strokes.
        /// </summary>
        public SQLiteCommand commandStrokeSync;
        /// <summary>
        /// Prepared in LoadDB and filled by parameter position, not by name. The order of the
        /// AddWithValue calls there must match the indices used in InsertStroke and
        /// InsertStrokeFromInkServer.
        /// </summary>
        private SQLiteCommand insertCommand;
        private SQLiteCommand updateCommand;

        /// <summary>
        /// Copies of the insert and update commands kept for the sync path, so a sync filling them
        /// does not clash with live strokes filling the other pair.
        /// </summary>
        private SQLiteCommand insertCommandSync;
        private SQLiteCommand updateCommandSync;
        private SQLiteCommand updatePageCommand;

        /// <summary>
        /// Source of the notebook catalogue that SetNoteList downloads.
        /// </summary>
        private NoteServerChecker noteServerChecker;

        /// <summary>
        /// Pen object used only for the Bluetooth adapter probe in CheckBluetoothAdapter and for
        /// stopping the probe's watcher.
        /// </summary>
        public SollaTro scanTest = new SollaTro(false);

        /// <summary>
        /// Becomes true once SetNoteList finishes. Until then, WriteNoteInfo refuses to fetch note
        /// definitions and returns false.
        /// </summary>
        public bool isSetAllNote;

        /// <summary>
        /// Makes Exit run its shutdown steps at most once, even if it is reached from several
        /// handlers.
        /// </summary>
        private bool isExiting = false;

        /// <summary>
        /// Places the close and minimize buttons and the account box against the initial 900-pixel
        /// top panel. For example, close is 900-30-10 = 860, which matches the designer;
        /// MainFrm_Load repeats this once it knows the restored size.
        /// </summary>
        private MainFrm()
        {
            InitializeComponent();

            btnClose.Location = new Point(sizeTopPanel.Width - btnClose.Size.Width - 10, 10);
            btnMinimize.Location = new Point(sizeTopPanel.Width - btnMinimize.Size.Width - 50, 10);

            cbAccount.Location = new Point(sizeTopPanel.Width - cbAccount.Size.Width - 60, 65);

            // Tray icon with a double-click handler and two menu items. It stays visible, so the
            // app can still be reached while the form is hidden by close.
            systemTray = new NotifyIcon
            {
                Icon = Properties.Resources.logo,
                Text = "Pen Manager"
            };

            systemTray.MouseDoubleClick += Noti_MouseDoubleClick;
            systemTray.ContextMenuStrip = new ContextMenuStrip();
            systemTray.ContextMenuStrip.Items.Add("Pen Manager", null, Settings_Clicked);
            systemTray.ContextMenuStrip.Items.Add("Exit", null, Exit_Clicked);
            systemTray.Visible = true;
        }

        /// <summary>
        /// Held for the whole body of DataSync, so two syncs never run at the same time.
        /// </summary>
        private object dataSyncLock = new object();

        /// <summary>
        /// Startup sequence: settings, account id, folders, registry, timers, fonts, panels, update
        /// check, device check, note catalogue, login, then layout, battery timer and driver.
        /// Several steps depend on settings loaded first, so the order matters.
        /// </summary>
        private void MainFrm_Load(object sender, EventArgs e)
        {
            DebugPrint("*** " + Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyTitleAttribute>().Title + " Start!");
            appVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            DebugPrint("*** version: " + appVersion);
            // Gives the clipboard helper this window's handle.
            ClipboardController.Instance.SetHwnd(Handle);

            DebugPrint("Set setting options");
            // Settings are stored encrypted next to the executable. Any read, decrypt or parse
            // failure is reported and shows a dialog; allowClose is set so closing is not turned
            // into hiding, the tray icon is cleared and the app is asked to exit.
            if (File.Exists(Application.StartupPath + "\\settings"))
            {
                try
                {
                    string b64 = File.ReadAllText(Application.StartupPath + "\\settings");
                    string jsonData = Encryption.Decrypt(b64, encryptKeySettings);
                    Settings.Instance.Deserialize(jsonData);
                }
                catch (Exception ex)
                {
                    sentry.Capture(ex);
                    MessageBoxShow(Str.DLG_SettingsError, MessageBoxButtons.OK);
                    allowClose = true;
                    systemTray.Icon = null;
                    Application.Exit();
                }
            }

            // Registers the app to start with Windows only when the loaded settings ask for it.
            if (Settings.Instance.IsStartUp)
            {
                Util.RegisterStartUpApplication(true);
            }

            // Asks the server for an anonymous user id only when none is stored. It stores the id
            // only when errorcode is 0. Every failure is swallowed, so the id stays empty and the
            // request is tried again on the next start.
            Properties.Settings.Default.Reload();
            if (string.IsNullOrEmpty(Properties.Settings.Default.userid))
            {
                try
                {
                    string server = "https://api.vendor.example/penmanager/eula";
                    string appkey = "YOUR_APP_KEY";

                    using (WebClient wc = new WebClient())
                    {
                        wc.Headers.Add("appkey", appkey);
                        wc.Headers.Add("cmd", "userid");
                        string response = "";

                        try
                        {
                            response = wc.DownloadString(server);
                            JObject jObject = JObject.Parse(response);
                            int errorcode = int.Parse(jObject.GetValue("errorcode").ToString());
                            if (errorcode == 0)
                            {
                                string userid = jObject.GetValue("userid").ToString();
                                Properties.Settings.Default.userid = userid;
                                Properties.Settings.Default.Save();
                            }
                        }
                        catch
                        {

                        }
                    }
                }
                catch
                {

                }
            }

            try
            {
                sentry.AddBreadcrumb("check default directory");

                lock (volumeLock)
                {
                    // An empty save location defaults to a folder under the user's Documents
                    // directory. The folder is created if missing, under volumeLock.
                    if (string.IsNullOrEmpty(Settings.Instance.SaveLocation))
                        Settings.Instance.SaveLocation = Environment.GetFolderPath(
                                Environment.SpecialFolder.Personal,
                                Environment.SpecialFolderOption.Create) + @"\NeoLAB\PenManager";

                    if (!Directory.Exists(Settings.Instance.SaveLocation))
                        Directory.CreateDirectory(Settings.Instance.SaveLocation);
                }
            }
            catch (Exception ex)
            {
                sentry.Capture(ex);
                MessageBoxShow(Str.DLG_SettingsError, MessageBoxButtons.OK);
                allowClose = true;
                systemTray.Icon = null;
                Application.Exit();
            }

            // Records the save location under the current user's registry key. If that fails, the
            // same location is written as JSON into a fixed Documents subfolder instead.
            try
            {
                sentry.AddBreadcrumb("setup for migrating");
                RegistryKey neoDictKey = Registry.CurrentUser.CreateSubKey("Software").CreateSubKey("MelroVex").CreateSubKey("PenManager");
                neoDictKey.SetValue("LastPath", Settings.Instance.SaveLocation);
                sentry.AddBreadcrumb("registry key registered");
            }
            catch (Exception ex)
            {
                sentry.Capture(ex);
                sentry.AddBreadcrumb("create migrationSettings.json");

                lock (volumeLock)
                {
                    string d = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\NeoLAB\PenManager";
                    if (!Directory.Exists(d))
                    {
                        Directory.CreateDirectory(d);
                    }

                    StreamWriter sw = File.CreateText(d + "\\migrationSettings.json");
                    JObject jsonObj = new JObject
                    {
                        { "saveLocation", Settings.Instance.SaveLocation }
                    };
                    sw.Write(jsonObj.ToString());
                    sw.Close();
                }
            }

            // Restores the window size saved by ResizeProcess in a previous run.
            Size = new Size(Settings.Instance.FormWidth, Settings.Instance.FormHeight);

            // Removes the whole temp folder under the save location at every start.
            lock (volumeLock)
            {
                string tDir = Settings.Instance.SaveLocation + "\\temp\\";
                if (Directory.Exists(tDir))
                {
                    Directory.Delete(tDir, true);
                    sentry.AddBreadcrumb("remove temp location");
                }
            }

            // Replaces any existing sync timer and unhooks its handler first, so the old timer
            // cannot fire into DataSync. Setting Enabled starts the new timer at the interval
            // taken from settings.
            if (Settings.Instance.IsAutoSyncEnabled)
            {
                if (syncTimer != null)
                {
                    syncTimer.Elapsed -= OnTimerAutoSync;
                    syncTimer.Dispose();
                }

                syncTimer = new System.Timers.Timer(autoSyncTime) { Interval = Settings.Instance.AutoSyncInterval };
                syncTimer.Stop();
                syncTimer.Enabled = true;
                syncTimer.Elapsed += OnTimerAutoSync;
            }

            DebugPrint("Set fonts");
            // Has to run before anything reads the shared font fields, which are null until it
            // completes.
            FontReady();

            DebugPrint("Set forms");
            progressSpinner.UseCustomBackColor = true;
            progressSpinner.BackColor = bg1;
            progressSpinner.Visible = false;

            // Attaches the singleton panels. The login panel is added to the form itself, so it
            // can later be brought in front of everything.
            menuPanel.BackColor = lnb_bg1;
            topPanel.BackColor = bg1;

            menuPanel.Controls.Add(LeftPanel.GetInstance());
            viewPanel.Controls.Add(RightPanel.GetInstance());
            Controls.Add(LoginPanel.GetInstance());

            // Routes top-panel mouse events to the resize handlers too. The designer also attaches
            // TopPanel_MouseDown to the same panel, which starts a native window drag.
            this.topPanel.MouseMove += new MouseEventHandler(MainFrm_MouseMove);
            this.topPanel.MouseDown += new MouseEventHandler(MainFrm_MouseDown);
            this.topPanel.MouseUp += new MouseEventHandler(MainFrm_MouseUp);

            // Checks for an update only when a network is available. If UpdateCheck reports one,
            // the running process is killed.
            if (Util.IsNetworkAvailable())
            {
                bool isUpdate = UpdateCheck();

                sentry.AddBreadcrumb("check update");
                if (isUpdate)
                {
                    Process.GetCurrentProcess().Kill();
                    Close();
                    return;
                }
            }

            CheckR100();

            DebugPrint("Set note server");
            // SetNoteList is async void: it runs until its first await and returns, and the
            // catalogue download finishes later while Load continues.
            noteServerChecker = new NoteServerChecker();
            SetNoteList();

            SetState((int)MENU.BTN_PEN);

            sentry.AddBreadcrumb("start to login automatic");

            // A saved non-guest account whose token is valid or can be refreshed is logged in
            // without being added to the list again. Any other case, or an exception, shows the
            // login panel instead.
            try
            {
                if (!Settings.Instance.IsGuestLogOn && Settings.Instance.CurrentAccount != null)
                {
                    if (CheckSession(Settings.Instance.CurrentAccount))
                    {
                        Login(Settings.Instance.CurrentAccount, false);
                    }
                    else
                    {
                        Controls["LoginPanel"].BringToFront();
                        LoginPanel.GetInstance().Visible = true;
                    }
                }
                else
                {
                    Controls["LoginPanel"].BringToFront();
                    LoginPanel.GetInstance().Visible = true;
                }
            }
            catch
            {
                Controls["LoginPanel"].BringToFront();
                LoginPanel.GetInstance().Visible = true;
            }

            DebugPrint("Form load complete");

            // Recomputes panel sizes from the restored form size. For a 1200x900 form, the top
            // panel is 900x95 and the right panel 900x805, which matches the field defaults.
            sizeLeftPanel = new Size(300, Size.Height);
            sizeTopPanel = new Size(Size.Width - sizeLeftPanel.Width, 95);
            sizeRightPanel = new Size(Size.Width - sizeLeftPanel.Width, Size.Height - sizeTopPanel.Height);

            btnClose.Location = new Point(sizeTopPanel.Width - btnClose.Size.Width - 10, 10);
            btnMinimize.Location = new Point(sizeTopPanel.Width - btnMinimize.Size.Width - 50, 10);

            cbAccount.Location = new Point(sizeTopPanel.Width - cbAccount.Size.Width - 60, 65);

            LeftPanel.GetInstance().SetSize(sizeLeftPanel);
            RightPanel.GetInstance().SetSize(sizeRightPanel);
            sentry.AddBreadcrumb("initialized left,right panel");

            DebugPrint("Set battery check timer");
            // Polls the battery of connected pens every 150 000 ms. Enabled starts it, and the
            // handler runs on a thread-pool thread.
            batteryTimer = new System.Timers.Timer(150000);
            batteryTimer.Stop();
            batteryTimer.Enabled = true;
            batteryTimer.Elapsed += OnTimerBatteryCheck;
            sentry.AddBreadcrumb("initialized battery timer");

            mDriver = new VirtualDriver();
            mDriver.StartUp();
        }

        /// <summary>
        /// Copies the list under pensLock and then asks each connected pen to refresh its battery,
        /// so the network calls run outside the lock.
        /// </summary>
        private void OnTimerBatteryCheck(Object sender, ElapsedEventArgs e)
        {
            SollaTro[] pens;
            lock (pensLock)
            {
                pens = penList.ToArray();
            }

            foreach (var pen in pens)
            {
                if (pen.isConnected)
                {
                    pen.RefreshBattery();
                }
            }
        }

        /// <summary>
        /// Hands the sync to a task so the timer thread returns at once. DataSync returns
        /// immediately if a sync is already running (SyncState -1), so overlapping ticks do no
        /// harm.
        /// </summary>
        public void OnTimerAutoSync(Object sender, ElapsedEventArgs e)
        {
            Task.Run(() =>
            {
                DataSync(true);
            });
        }

        /// <summary>
        /// Serves both as the wake-up event for AutoConnect and as a lock object. SetAutoConnect
        /// replaces it at every login, so an older loop sees a mismatch and ends.
        /// </summary>
        AutoResetEvent lockHandleConnection;

        /// <summary>
        /// The event is captured in a local, so the loop can compare its own event with the field
        /// and notice when a later login has replaced it.
        /// </summary>
        private void SetAutoConnect()
        {
            lockHandleConnection = new AutoResetEvent(false);
            AutoResetEvent handleConnection = lockHandleConnection;
            Task.Factory.StartNew(() => { AutoConnect(handleConnection); });
            sentry.AddBreadcrumb("auto connection started");
        }

        /// <summary>
        /// Wakes the reconnect loop when a pen is added or removed, but only while logged in.
        /// SetAutoConnect must have run before, because lock needs the field to be non-null.
        /// </summary>
        void OnChangedDeviceStatus()
        {
            lock (lockHandleConnection)
            {
                if (isLogin)
                {
                    lockHandleConnection.Set();
                }
            }
        }

        /// <summary>
        /// Reconnect loop. After the first pass it sleeps 10 s between passes and tries to connect
        /// every pen in WAITING state. It blocks while there are no pens, and it ends when the app
        /// stops, logs out, or a newer loop replaces it.
        /// </summary>
        private void AutoConnect(AutoResetEvent handleConnection)
        {
            if (!isLogin)
                return;

            bool isFirst = true;

            while (isRun && isLogin && handleConnection == lockHandleConnection)
            {
                if (!isFirst)
                {
                    Thread.Sleep(10000);
                }
                isFirst = false;

                if (isLogin)
                {
                    SollaTro[] pens;
                    lock (pensLock)
                    {
                        pens = penList.ToArray();
                    }

                    foreach (var pen in pens)
                    {
                        if (!pen.isConnected)
                        {
                            // A pen not flagged isConnected but already in state CONNECTED is left
                            // alone.
                            if (pen.state == SollaTro.CONNETCTION_STATE.CONNECTED)
                                continue;

                            switch (pen.state)
                            {
                                case SollaTro.CONNETCTION_STATE.WAITING:
                                    // A pen disconnected by the user waits 30 s. For example,
                                    // disconnected at 500 000 ms, it is retried only after 530 000
                                    // ms.
                                    if (UserDisconnectPenMacList.ContainsKey(pen.mac))
                                    {
                                        if (UserDisconnectPenMacList[pen.mac] + 30000 < DateTimeOffset.Now.ToUnixTimeMilliseconds())
                                        {
                                            pen.Connect(true);
                                        }
                                    }
                                    else
                                    {
                                        pen.Connect(true);
                                    }
                                    break;
                            }
                        }
                    }
                }

                // With no pens there is nothing to retry. The loop blocks until AddPen, RemovePen
                // or Logout sets the event, instead of polling every 10 s.
                bool penListIsEmpty = false;
                lock (pensLock)
                {
                    penListIsEmpty = penList == null || penList.Count <= 0;
                }

                if (penListIsEmpty)
                {
                    handleConnection.WaitOne();
                }
            }
        }

        /// <summary>
        /// Starts the loopback WebSocket server. If SetServer fails, for example because the port
        /// is taken, the user is told and the process is killed.
        /// </summary>
        private void OpenWebSocket()
        {
            DebugPrint("Open web socket");
            baseWebSocketServer = new WebSocketServer();
            if (!baseWebSocketServer.SetServer(wsAddress, wsPort))
            {
                sentry.AddBreadcrumb("start websocket failed");
                MessageBoxEx.Show(Str.DLG_PortIsRunning);
                Process.GetCurrentProcess().Kill();
                Close();
                return;
            }

            sentry.AddBreadcrumb("websocket started");
        }

        /// <summary>
        /// Closes the server and clears the field, so a later OpenWebSocket starts from nothing.
        /// </summary>
        private void CloseWebSocket()
        {
            DebugPrint("Close web socket");
            if (baseWebSocketServer != null)
            {
                baseWebSocketServer.Close();
                baseWebSocketServer = null;
            }
        }

        /// <summary>
        /// Guest session. Logout(false) ends any previous session without showing the login panel.
        /// LoadDB must come before RefreshPenList, which reads the pens table, and isLogin must be
        /// true before SetAutoConnect, or the loop returns at once.
        /// </summary>
        public void GuestLogin()
        {
            Logout(false);
            Settings.Instance.SetGuestAccount();
            LoginPanel.GetInstance().Visible = false;
            RightSettingPanel.GetInstance().SetGuest(true);
            RightR100Panel.GetInstance().SetGuest(true);
            LoadDB();
            RefreshPenList();
            RightPenPanel.GetInstance().SetPenList();
            OpenWebSocket();
            isLogin = true;
            SetAutoConnect();
            RefreshAccountList();
            sentry.AddBreadcrumb("login as guest");
        }

        /// <summary>
        /// Asks the data server for a new handle. On "invalid_token" it refreshes the session and
        /// tries again; any other error, or a failed refresh, logs out and returns false. The
        /// handle id is stored in the extra table, inserted when obj is null and updated otherwise.
        /// </summary>
        private bool CreateHandle(Session session, object obj = null)
        {
            sentry.AddBreadcrumb("create handle");

            UserDatahandleRes handleRes = null;
            while (handleRes == null)
            {
                handleRes = DataCtrl.GetInstance().CreateHandle(session.access_token);
                if (handleRes == null)
                {
                    Console.WriteLine("CreateHandle Error: " + DataCtrl.GetInstance().GetLastError());

                    if (DataCtrl.GetInstance().GetLastError() == "invalid_token")
                    {
                        session = SessionProvider.GetInstance().Refresh(session.refresh_token);
                        if (session == null)
                        {
                            Logout();
                            return false;
                        }
                    }
                    else
                    {
                        Logout();
                        return false;
                    }
                }
            }

            DebugPrint("handle ID : " + handleRes.handleId);
            Settings.Instance.DataHandle = handleRes.handleId;

            if (obj == null)
            {
                PrimaryDbCommand.CommandText = string.Format("INSERT INTO extra(id, value) values('handleId', '{0}')", handleRes.handleId);
                PrimaryDbCommand.ExecuteNonQuery();
            }
            else
            {
                PrimaryDbCommand.CommandText = string.Format("UPDATE extra SET value = '{0}' WHERE id = 'handleId'", handleRes.handleId);
                PrimaryDbCommand.ExecuteNonQuery();
            }
            return true;
        }

        /// <summary>
        /// Logs in a user session. Profile lookup only feeds the error reporter, so its failure is
        /// ignored. Any exception during the rest of the steps is caught and reported, and the
        /// session is then left half set up.
        /// </summary>
        public void Login(Session session, bool isAdd = true)
        {
            try
            {
                UserRes user = ProfileCtrl.GetInstance().GetProfile(session.access_token);
                sentry.SetUserContext(user.id, session.email, user.name);
            }
            catch { }

            sentry.AddBreadcrumb("login as user");

            try
            {
                // Ends any previous session first, without showing the login panel, so its
                // database, socket and pens are released before the new ones open.
                Logout(false);

                Settings.Instance.IsGuestLogOn = false;
                Settings.Instance.CurrentAccount = session;

                // isAdd replaces a saved account with the same email, or appends the session when
                // no saved account has that email.
                if (isAdd)
                {
                    if (Settings.Instance.Accounts.Find(x => x.email == session.email) != null)
                    {
                        int index = Settings.Instance.Accounts.FindIndex(x => x.email == session.email);
                        Settings.Instance.Accounts[index] = session;
                    }
                    else
                        Settings.Instance.Accounts.Add(session);
                }

                LoginPanel.GetInstance().Visible = false;
                RightSettingPanel.GetInstance().SetGuest(false);
                RightR100Panel.GetInstance().SetGuest(false);

                SaveSettings();
                LoadDB();

                string handleId = "";
                PrimaryDbCommand.CommandText = "SELECT value FROM extra WHERE id = 'handleId'";
                object result = PrimaryDbCommand.ExecuteScalar();
                // No stored handle id means a new handle is created. A stored id that the server
                // no longer knows is replaced through CreateHandle with result set, which updates
                // the row; a valid one restores the last sync time as well.
                if (result == null || result == DBNull.Value || (string)result == "")
                {
                    // CreateHandle has already called Logout when it returns false, so nothing
                    // else is left to undo here.
                    if (!CreateHandle(session))
                        return;
                }
                else
                {
                    handleId = (string)result;
                    DataCtrl.GetInstance().SetAccessToken(Settings.Instance.CurrentAccount.access_token);
                    UserDatahandleRes handle = DataCtrl.GetInstance().GetHandleData(int.Parse(handleId));
                    if (handle == null)
                    {
                        if (!CreateHandle(session, result))
                            return;
                    }
                    else
                    {
                        DebugPrint("handle ID : " + handleId);
                        Settings.Instance.DataHandle = int.Parse(handleId);

                        PrimaryDbCommand.CommandText = "SELECT value FROM extra WHERE id = 'synctime'";
                        object val = PrimaryDbCommand.ExecuteScalar();
                        Settings.Instance.SyncTime = val == null || val == DBNull.Value || (string)val == "" ? "" : (string)val;
                    }
                }

                if (currentScene == (int)MENU.BTN_SETTING)
                {
                    RightPanel.GetInstance().SetState(RightPanel.STATE.SETTING);
                }

                // Starts one sync on a thread-pool thread right after login when auto sync is on;
                // the timer handles later runs.
                if (Settings.Instance.IsAutoSyncEnabled)
                {
                    Task.Run(() =>
                    {
                        DataSync(true);
                    });
                }

                RefreshPenList();
                RightPenPanel.GetInstance().SetPenList();

                OpenWebSocket();

                // isLogin is set before SetAutoConnect because AutoConnect returns immediately
                // while it is false.
                isLogin = true;
                SetAutoConnect();
                RefreshAccountList();
                sentry.AddBreadcrumb("finished login as user");
            }
            catch (Exception e)
            {
                Console.WriteLine("MainFrm: DB error");
                sentry.Capture(e);
            }
        }

        /// <summary>
        /// Ends the session. The database is closed first, so later store calls see a null
        /// connection and return. Then it disconnects Bluetooth pens, switches the settings to
        /// guest, saves them and closes the socket.
        /// </summary>
        public void Logout(bool showLoginPanelAfterLogout = true)
        {
            sentry.AddBreadcrumb("remove session");
            CloseDB();

            if (scanTimer != null)
            {
                scanTimer.Stop();
                scanTimer.Enabled = false;
                scanTimer.Dispose();
            }

            bool isDisconnected = false;
            foreach (var pen in penList)
            {
                if (pen.isConnected)
                {
                    if (pen.type == SollaTro.TYPE.BT)
                    {
                        // Only connected Bluetooth pens are disconnected here; other pen types
                        // stay as they are.
                        pen.Disconnect(true);
                        isDisconnected = true;
                    }
                }
            }

            if (isDisconnected)
            {
                // The UI language is set on the current thread so the dialog text comes from the
                // chosen language.
                SetLanguage(Settings.Instance.Language, Thread.CurrentThread);
                MessageBoxShow(Str.DLG_AllPenDisconnected, MessageBoxButtons.OK);
            }

            Settings.Instance.SetGuestAccount();

            SaveSettings();

            if (showLoginPanelAfterLogout)
            {
                sentry.AddBreadcrumb("show login panel");
                LoginPanel.GetInstance().RefreshPanels();
                Controls["LoginPanel"].BringToFront();
                LoginPanel.GetInstance().Visible = true;
            }

            CloseWebSocket();
            // isLogin is cleared before the event is set, so the woken AutoConnect loop sees the
            // logout and ends.
            isLogin = false;
            lockHandleConnection?.Set();
        }

        /// <summary>
        /// The last item is always the logout entry. Choosing it during a sync only shows a
        /// message. Otherwise it removes the current account from the saved list, unless the
        /// session is a guest, and logs out.
        /// </summary>
        private void cbAccount_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbAccount.SelectedIndex == cbAccount.Items.Count - 1)
            {
                if (Settings.Instance.SyncState == -1)
                {
                    MessageBoxShow(Str.DLG_CannotLogoutDuringSync, MessageBoxButtons.OK);
                    return;
                }

                sentry.AddClickBreadcrumb("logout by user");

                if (!Settings.Instance.IsGuestLogOn)
                {
                    int itemIndex = Settings.Instance.Accounts.FindIndex(x => x.email == Settings.Instance.CurrentAccount.email);
                    // If the current account is not in the saved list, a breadcrumb is recorded
                    // and the user is logged out without removing anything.
                    if (itemIndex == -1)
                    {
                        sentry.AddBreadcrumb("something wrong on account selection", null, BreadcrumbTypes.ERROR);
                        Logout();
                        return;
                    }

                    Settings.Instance.Accounts.RemoveAt(itemIndex);
                }

                Logout();
            }
        }

        /// <summary>
        /// Marks wheel events as handled so scrolling over the box does not change the selection,
        /// which could otherwise land on the logout entry.
        /// </summary>
        private void cbAccount_MouseWheel(object sender, MouseEventArgs e)
        {
            ((HandledMouseEventArgs)e).Handled = true;
        }

        /// <summary>
        /// Rebuilds the account box with the current email first and the logout text last. The box
        /// is sized to the widest measured text and kept 60 px from the right edge of the top
        /// panel.
        /// </summary>
        public void RefreshAccountList()
        {
            cbAccount.Items.Clear();

            if (Settings.Instance.IsGuestLogOn)
            {
                Settings.Instance.SetGuestAccount();
            }
            else
            {
                if (Settings.Instance.CurrentAccount == null)
                {
                    Settings.Instance.SetGuestAccount();
                }
            }

            // A null current account was replaced by the guest account just above, so reading its
            // email here is valid.
            cbAccount.Items.Add(Settings.Instance.CurrentAccount.email);

            int maxStringLength = 0;
            foreach (Session session in Settings.Instance.Accounts)
            {
                if (session.email != Settings.Instance.CurrentAccount.email)
                {
                    Size textSize = TextRenderer.MeasureText(session.email, cbAccount.Font);
                    {
                        if (textSize.Width > maxStringLength)
                        {
                            maxStringLength = textSize.Width;
                        }

                        break;
                    }
                }
            }

            cbAccount.Items.Add(Str.LOGIN_Logout);

            // Measures "[email] logout" as the minimum width, so the box is at least as wide as
            // that text.
            Size logoutSize = TextRenderer.MeasureText("[" + Settings.Instance.CurrentAccount.email + "] " + Str.LOGIN_Logout, cbAccount.Font);
            {
                if (logoutSize.Width > maxStringLength)
                {
                    maxStringLength = logoutSize.Width;
                }
            }

            cbAccount.Size = new Size(maxStringLength, cbAccount.Size.Height);
            cbAccount.Location = new Point(sizeTopPanel.Width - maxStringLength - 60, cbAccount.Location.Y);

            // Selects the current email at index 0. With two items, Count-1 is 1, so this change
            // does not trigger a logout in cbAccount_SelectedIndexChanged.
            cbAccount.SelectedIndex = cbAccount.Items.IndexOf(Settings.Instance.CurrentAccount.email);
        }

        /// <summary>
        /// Copies each embedded font into CoTaskMem, because AddMemoryFont takes a pointer, and
        /// registers it with both GDI+ and GDI. The buffers are kept in fontBuffers and freed in
        /// Dispose. Every font field is built from Families[0], with bold or regular set by
        /// FontStyle.
        /// </summary>
        private void FontReady()
        {
            sentry.AddBreadcrumb("font ready");

            uint boldFontCount = 0;
            var boldFontData = Resources.NanumBarunGothicBold;

            var boldFontPointer = Marshal.AllocCoTaskMem(boldFontData.Length);
            Marshal.Copy(boldFontData, 0, boldFontPointer, boldFontData.Length);

            fonts.AddMemoryFont(boldFontPointer, Resources.NanumBarunGothicBold.Length);
            AddFontMemResourceEx(boldFontPointer, (uint)Resources.NanumBarunGothicBold.Length, IntPtr.Zero, ref boldFontCount);
            fontBuffers.Add(boldFontPointer);

            uint regularFontCount = 0;
            var regularFontData = Resources.NanumBarunGothic;

            var regularFontPointer = Marshal.AllocCoTaskMem(regularFontData.Length);

            Marshal.Copy(regularFontData, 0, regularFontPointer, regularFontData.Length);

            fonts.AddMemoryFont(regularFontPointer, Resources.NanumBarunGothic.Length);
            AddFontMemResourceEx(regularFontPointer, (uint)Resources.NanumBarunGothic.Length, IntPtr.Zero, ref regularFontCount);
            fontBuffers.Add(regularFontPointer);

            largeTitle = new Font(fonts.Families[0], 30f, FontStyle.Bold, GraphicsUnit.Pixel);
            title = new Font(fonts.Families[0], 25f, FontStyle.Bold, GraphicsUnit.Pixel);
            h1 = new Font(fonts.Families[0], 19f, FontStyle.Bold, GraphicsUnit.Pixel);
            h2 = new Font(fonts.Families[0], 16f, FontStyle.Regular, GraphicsUnit.Pixel);
            h3 = new Font(fonts.Families[0], 15f, FontStyle.Regular, GraphicsUnit.Pixel);
            c1 = new Font(fonts.Families[0], 14f, FontStyle.Regular, GraphicsUnit.Pixel);
            c1b = new Font(fonts.Families[0], 14f, FontStyle.Bold, GraphicsUnit.Pixel);
            c2 = new Font(fonts.Families[0], 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            c2b = new Font(fonts.Families[0], 12f, FontStyle.Bold, GraphicsUnit.Pixel);
            c3b = new Font(fonts.Families[0], 11f, FontStyle.Bold, GraphicsUnit.Pixel);
            c3 = new Font(fonts.Families[0], 11f, FontStyle.Regular, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// Opens the current account's store. The folder name is the encrypted email, or "GUEST"
        /// for the guest. An old-named file is renamed, a missing file is created, and WAL
        /// journaling is turned on. After that, the schema is brought to version 4 and the prepared
        /// commands are rebuilt.
        /// </summary>
        private void LoadDB()
        {
            sentry.AddBreadcrumb("load db");
            // Any open store is closed first, so switching accounts never leaves two connections
            // in PrimaryDbConn.
            CloseDB();

            string email = Encryption.EncryptAccount(Settings.Instance.CurrentAccount.email, encryptKey);
            if (Settings.Instance.CurrentAccount.email == "GUEST")
                email = "GUEST";

            string location = Settings.Instance.SaveLocation + "\\" + email + "\\";
            string dbFullpath = Settings.Instance.SaveLocation + "\\" + email + "\\" + sqliteFilename;
            string oldDbFullpath = Settings.Instance.SaveLocation + "\\" + email + "\\" + sqliteOldFilename;

            lock (volumeLock)
            {
                // Renames the old file only when no new file exists, so an existing new store is
                // never overwritten.
                if (File.Exists(oldDbFullpath) && !File.Exists(dbFullpath))
                {
                    File.Move(oldDbFullpath, dbFullpath);
                }
            }

            lock (volumeLock)
            {
                if (!File.Exists(dbFullpath))
                {
                    if (!Directory.Exists(location))
                        Directory.CreateDirectory(location);
                    SQLiteConnection.CreateFile(dbFullpath);
                }
            }

            PrimaryDbConn = new SQLiteConnection("Data Source=" + dbFullpath + ";Version=3;");
            PrimaryDbConn.Open();

            PrimaryDbCommand = new SQLiteCommand(PrimaryDbConn);
            commandStrokeSync = new SQLiteCommand(PrimaryDbConn);

            PrimaryDbCommand.CommandText = "PRAGMA journal_mode = WAL;";
            PrimaryDbCommand.ExecuteNonQuery();

            DebugPrint("DB Version: " + GetDBVersion(PrimaryDbCommand));
            PrimaryDbCommand.CommandText = "select sqlite_version()";
            string sqliteVersion = (string)PrimaryDbCommand.ExecuteScalar();
            DebugPrint(sqliteVersion);

            // Migration by user_version, where each step falls through to the next. Version 2 gets
            // datapointer and becomes 3; 3 gets password and becomes 4; a version-4 store adds
            // password only if the column is missing. A new file reports 0 and skips all of these.
            int dbVersion = GetDBVersion(PrimaryDbCommand);

            if (dbVersion == 1 || dbVersion == 2)
            {
                PrimaryDbCommand.CommandText = "ALTER TABLE strokes ADD COLUMN datapointer INTEGER";
                PrimaryDbCommand.ExecuteNonQuery();

                SetDBVersion(PrimaryDbCommand, 3);

                dbVersion = 3;
            }

            if (dbVersion == 3)
            {
                PrimaryDbCommand.CommandText = "ALTER TABLE pens ADD COLUMN password TEXT";
                PrimaryDbCommand.ExecuteNonQuery();

                SetDBVersion(PrimaryDbCommand, 4);

                dbVersion = 4;
            }

            if (dbVersion == 4)
            {
                PrimaryDbCommand.CommandText = "PRAGMA table_info(pens)";
                SQLiteDataReader sqlReader4 = PrimaryDbCommand.ExecuteReader();

                int index = sqlReader4.GetOrdinal("Name");
                bool hasPasswordColumn = false;
                while (sqlReader4.Read())
                {
                    if (sqlReader4.GetString(index).Equals("password"))
                    {
                        hasPasswordColumn = true;
                        break;
                    }
                }
                sqlReader4.Close();

                if (!hasPasswordColumn)
                {
                    PrimaryDbCommand.CommandText = "ALTER TABLE pens ADD COLUMN password TEXT";
                    PrimaryDbCommand.ExecuteNonQuery();
                }
            }

            // Creates any missing tables with the full current columns. This is what brings a new
            // file (version 0) to the same shape as a migrated store before it is stamped 4.
            PrimaryDbCommand.CommandText = "CREATE TABLE IF NOT EXISTS extra (id TEXT PRIMARY KEY, value TEXT)";
            PrimaryDbCommand.ExecuteNonQuery();

            PrimaryDbCommand.CommandText = "CREATE TABLE IF NOT EXISTS pens (id INTEGER PRIMARY KEY, mac TEXT, subname TEXT, profilename TEXT, password TEXT)";
            PrimaryDbCommand.ExecuteNonQuery();

            PrimaryDbCommand.CommandText = "CREATE TABLE IF NOT EXISTS notes (id INTEGER PRIMARY KEY, section INTEGER, owner INTEGER, book INTEGER, name TEXT, ctime TEXT, utime TEXT, category TEXT, totalpages INTEGER)";
            PrimaryDbCommand.ExecuteNonQuery();

            PrimaryDbCommand.CommandText = "CREATE TABLE IF NOT EXISTS pages (id INTEGER PRIMARY KEY, section INTEGER, owner INTEGER, book INTEGER, page INTEGER, name TEXT, ctime TEXT, utime TEXT, noteid INTEGER)";
            PrimaryDbCommand.ExecuteNonQuery();

            PrimaryDbCommand.CommandText = "CREATE TABLE IF NOT EXISTS strokes (id INTEGER PRIMARY KEY, penid TEXT, pageid INTEGER, bookcode TEXT, inklink TEXT, dotcount INTEGER, dot BLOB, downtime TEXT, uptime TEXT, l REAL, t REAL, r REAL, b REAL, datapointer INTEGER)";
            PrimaryDbCommand.ExecuteNonQuery();

            SetDBVersion(PrimaryDbCommand, 4);

            // Insert Strokes
            insertCommand = new SQLiteCommand(PrimaryDbConn);
            insertCommand.CommandText = "INSERT INTO strokes(penid, pageid, bookcode, inklink, dotcount, dot, downtime, uptime, l, t, r, b, datapointer) values(@penid, @pageid, @bookcode, @inklink, @dotcount, @dot, @downtime, @uptime, @l, @t, @r, @b, @datapointer)";
            insertCommand.Parameters.AddWithValue("@penid", "");
            insertCommand.Parameters.AddWithValue("@pageid", 0);
            insertCommand.Parameters.AddWithValue("@bookcode", "");
            insertCommand.Parameters.AddWithValue("@inklink", "");
            insertCommand.Parameters.AddWithValue("@dotcount", 0);
            insertCommand.Parameters.AddWithValue("@dot", null);
            insertCommand.Parameters.AddWithValue("@downtime", "");
            insertCommand.Parameters.AddWithValue("@uptime", "");
            insertCommand.Parameters.AddWithValue("@l", 0);
            insertCommand.Parameters.AddWithValue("@t", 0);
            insertCommand.Parameters.AddWithValue("@r", 0);
            insertCommand.Parameters.AddWithValue("@b", 0);
            insertCommand.Parameters.AddWithValue("@datapointer", 0);
            insertCommand.Prepare();

            insertCommandSync = new SQLiteCommand(PrimaryDbConn);
            insertCommandSync.CommandText = "INSERT INTO strokes(penid, pageid, bookcode, inklink, dotcount, dot, downtime, uptime, l, t, r, b, datapointer) values(@penid, @pageid, @bookcode, @inklink, @dotcount, @dot, @downtime, @uptime, @l, @t, @r, @b, @datapointer)";
            insertCommandSync.Parameters.AddWithValue("@penid", "");
            insertCommandSync.Parameters.AddWithValue("@pageid", 0);
            insertCommandSync.Parameters.AddWithValue("@bookcode", "");
            insertCommandSync.Parameters.AddWithValue("@inklink", "");
            insertCommandSync.Parameters.AddWithValue("@dotcount", 0);
            insertCommandSync.Parameters.AddWithValue("@dot", null);
            insertCommandSync.Parameters.AddWithValue("@downtime", "");
            insertCommandSync.Parameters.AddWithValue("@uptime", "");
            insertCommandSync.Parameters.AddWithValue("@l", 0);
            insertCommandSync.Parameters.AddWithValue("@t", 0);
            insertCommandSync.Parameters.AddWithValue("@r", 0);
            insertCommandSync.Parameters.AddWithValue("@b", 0);
            insertCommandSync.Parameters.AddWithValue("@datapointer", 0);
            insertCommandSync.Prepare();

            // Update Strokes
            updateCommand = new SQLiteCommand(PrimaryDbConn);
            updateCommand.CommandText = "UPDATE strokes SET penid = @penid, pageid = @pageid, bookcode = @bookcode, inklink = @inklink, dotcount = @dotcount, dot = @dot, uptime = @uptime, l = @l, t = @t, r = @r, b = @b, datapointer = @datapointer WHERE id = @id";
            updateCommand.Parameters.AddWithValue("@penid", "");
            updateCommand.Parameters.AddWithValue("@pageid", 0);
            updateCommand.Parameters.AddWithValue("@bookcode", "");
            updateCommand.Parameters.AddWithValue("@inklink", "");
            updateCommand.Parameters.AddWithValue("@dotcount", 0);
            updateCommand.Parameters.AddWithValue("@dot", null);
            updateCommand.Parameters.AddWithValue("@uptime", "");
            updateCommand.Parameters.AddWithValue("@l", 0);
            updateCommand.Parameters.AddWithValue("@t", 0);
            updateCommand.Parameters.AddWithValue("@r", 0);
            updateCommand.Parameters.AddWithValue("@b", 0);
            updateCommand.Parameters.AddWithValue("@datapointer", 0);
            updateCommand.Parameters.AddWithValue("@id", 0);
            updateCommand.Prepare();

            updateCommandSync = new SQLiteCommand(PrimaryDbConn);
            updateCommandSync.CommandText = "UPDATE strokes SET penid = @penid, pageid = @pageid, bookcode = @bookcode, inklink = @inklink, dotcount = @dotcount, dot = @dot, uptime = @uptime, l = @l, t = @t, r = @r, b = @b, datapointer = @datapointer WHERE id = @id";
            updateCommandSync.Parameters.AddWithValue("@penid", "");
            updateCommandSync.Parameters.AddWithValue("@pageid", 0);
            updateCommandSync.Parameters.AddWithValue("@bookcode", "");
            updateCommandSync.Parameters.AddWithValue("@inklink", "");
            updateCommandSync.Parameters.AddWithValue("@dotcount", 0);
            updateCommandSync.Parameters.AddWithValue("@dot", null);
            updateCommandSync.Parameters.AddWithValue("@uptime", "");
            updateCommandSync.Parameters.AddWithValue("@l", 0);
            updateCommandSync.Parameters.AddWithValue("@t", 0);
            updateCommandSync.Parameters.AddWithValue("@r", 0);
            updateCommandSync.Parameters.AddWithValue("@b", 0);
            updateCommandSync.Parameters.AddWithValue("@datapointer", 0);
            updateCommandSync.Parameters.AddWithValue("@id", 0);
            updateCommandSync.Prepare();

            // Update Pages
            updatePageCommand = new SQLiteCommand(PrimaryDbConn);
            updatePageCommand.CommandText = "UPDATE strokes SET pageid = @pageid WHERE id = @id";
            updatePageCommand.Parameters.AddWithValue("@pageid", "");
            updatePageCommand.Parameters.AddWithValue("@id", 0);
            updatePageCommand.Prepare();
        }

        /// <summary>
        /// Disposes and clears the shared command and the connection. The connection is only
        /// released when it is not already closed, and later store calls treat a null connection as
        /// logged out.
        /// </summary>
        private void CloseDB()
        {
            if (PrimaryDbCommand != null)
            {
                PrimaryDbCommand.Dispose();
                PrimaryDbCommand = null;
            }

            if (PrimaryDbConn != null && PrimaryDbConn.State != ConnectionState.Closed)
            {
                PrimaryDbConn.Dispose();
                PrimaryDbConn = null;
            }
        }

        /// <summary>
        /// Writes SQLite's user_version header field, which LoadDB uses as the schema version.
        /// </summary>
        private void SetDBVersion(SQLiteCommand cmd, int version)
        {
            cmd.CommandText = string.Format("PRAGMA user_version = {0}", version);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Reads user_version; a newly created file returns 0.
        /// </summary>
        private int GetDBVersion(SQLiteCommand cmd)
        {
            cmd.CommandText = "PRAGMA user_version";
            return int.Parse(cmd.ExecuteScalar().ToString());
        }

        /// <summary>
        /// Prepares the shared notes catalogue and refreshes it from the note server at most once
        /// per calendar day. If anything fails, it deletes and recreates the file and repeats the
        /// same steps once. isSetAllNote is set only on a successful pass.
        /// </summary>
        private async void SetNoteList()
        {
            sentry.AddBreadcrumb("set notes");
            var tran = sentry.StartTransaction("set-note-list", null);

            string location = Settings.Instance.SaveLocation + "\\";
            string dbFullpath = Settings.Instance.SaveLocation + "\\" + sqliteNotesFilename;

            lock (volumeLock)
            {
                if (!File.Exists(dbFullpath))
                {
                    var span = tran.StartChild("create-sqlite-connection-file");
                    if (!Directory.Exists(location))
                        Directory.CreateDirectory(location);
                    SQLiteConnection.CreateFile(dbFullpath);
                    span.Finish();
                }
            }

            var child = tran.StartChild("create-db-scheme");

            try
            {
                NotesDbConn = new SQLiteConnection("Data Source=" + dbFullpath + ";Version=3;");
                NotesDbConn.Open();

                notesCommand = new SQLiteCommand(NotesDbConn);
                notesCommand.CommandText = "PRAGMA journal_mode = WAL;";
                notesCommand.ExecuteNonQuery();

                DebugPrint("Note Server DB Version: " + GetDBVersion(notesCommand));

                notesCommand.CommandText = "CREATE TABLE IF NOT EXISTS nproj (id TEXT PRIMARY KEY, section INTEGER, owner INTEGER, note INTEGER, updated TEXT, title TEXT, app_version TEXT, can_msk INTEGER, zipfile TEXT, zipfile_size TEXT, thumbnail TEXT, thumbnail_size TEXT, zipimage TEXT, zipimage_size TEXT, di_url TEXT, di_end_date TEXT)";
                notesCommand.ExecuteNonQuery();

                insertNotesCommand = new SQLiteCommand(NotesDbConn);
                insertNotesCommand.CommandText = "INSERT INTO nproj(id, section, owner, note, updated, title, app_version, can_msk, zipfile, zipfile_size, thumbnail, thumbnail_size, zipimage, zipimage_size, di_url, di_end_date) values(@id, @section, @owner, @note, @updated, @title, @app_version, @can_msk, @zipfile, @zipfile_size, @thumbnail, @thumbnail_size, @zipimage, @zipimage_size, @di_url, @di_end_date)";
                insertNotesCommand.Parameters.AddWithValue("@id", "");
                insertNotesCommand.Parameters.AddWithValue("@section", 0);
                insertNotesCommand.Parameters.AddWithValue("@owner", 0);
                insertNotesCommand.Parameters.AddWithValue("@note", 0);
                insertNotesCommand.Parameters.AddWithValue("@updated", "");
                insertNotesCommand.Parameters.AddWithValue("@title", "");
                insertNotesCommand.Parameters.AddWithValue("@app_version", "");
                insertNotesCommand.Parameters.AddWithValue("@can_msk", 0);
                insertNotesCommand.Parameters.AddWithValue("@zipfile", "");
                insertNotesCommand.Parameters.AddWithValue("@zipfile_size", "");
                insertNotesCommand.Parameters.AddWithValue("@thumbnail", "");
                insertNotesCommand.Parameters.AddWithValue("@thumbnail_size", "");
                insertNotesCommand.Parameters.AddWithValue("@zipimage", "");
                insertNotesCommand.Parameters.AddWithValue("@zipimage_size", "");
                insertNotesCommand.Parameters.AddWithValue("@di_url", "");
                insertNotesCommand.Parameters.AddWithValue("@di_end_date", "");
                insertNotesCommand.Prepare();

                string today = DateTime.Now.ToString("yyyyMMdd");
                // LastUpdateDay is a yyyyMMdd string, so the download runs on the first call each
                // day. It is only changed in memory here and is written to disk when SaveSettings
                // runs later.
                if (!today.Equals(Settings.Instance.LastUpdateDay))
                {
                    DebugPrint("Download new nproj List");

                    // Clearing the table and inserting the new list run in one transaction, so
                    // readers never see a half-filled catalogue.
                    BeginTransaction(NotesDbConn);

                    var getNoteList = child.StartChild("download-note-list");
                    noteBookList = await noteServerChecker.GetNoteList(0);
                    getNoteList.SetExtra("note-list", noteBookList);
                    getNoteList.Finish();

                    notesCommand.CommandText = "DELETE FROM nproj";
                    notesCommand.ExecuteScalar();

                    foreach (NoteBook noteBook in noteBookList)
                    {
                        // The row id is "section.owner.note". For example, section 3, owner 27,
                        // note 101 gives "3.27.101", the same key that WriteNoteInfo and DataSync
                        // look up.
                        insertNotesCommand.Parameters[0].Value = noteBook.Section + "." + noteBook.Owner + "." + noteBook.Note;
                        insertNotesCommand.Parameters[1].Value = noteBook.Section;
                        insertNotesCommand.Parameters[2].Value = noteBook.Owner;
                        insertNotesCommand.Parameters[3].Value = noteBook.Note;
                        insertNotesCommand.Parameters[4].Value = noteBook.Updated.ToString();
                        insertNotesCommand.Parameters[5].Value = noteBook.Title;
                        insertNotesCommand.Parameters[6].Value = noteBook.AppVersion;
                        insertNotesCommand.Parameters[7].Value = noteBook.isMoleskine ? 1 : 0;
                        insertNotesCommand.Parameters[8].Value = noteBook.ZipFile;
                        insertNotesCommand.Parameters[9].Value = noteBook.ZipFileSize.ToString();
                        insertNotesCommand.Parameters[10].Value = noteBook.Thumbnail;
                        insertNotesCommand.Parameters[11].Value = noteBook.ThumbnailSize.ToString();
                        insertNotesCommand.Parameters[12].Value = noteBook.ZipImage;
                        insertNotesCommand.Parameters[13].Value = noteBook.ZipImageSize.ToString();
                        insertNotesCommand.Parameters[14].Value = noteBook.diUrl;
                        insertNotesCommand.Parameters[15].Value = noteBook.diEndDate.ToString();
                        insertNotesCommand.ExecuteNonQuery();
                    }

                    CommitTransaction(NotesDbConn);

                    Settings.Instance.LastUpdateDay = today;
                }

                child.Finish();
                tran.Finish();

                isSetAllNote = true;
            }
            catch (Exception e)
            {
                // From here on the catalogue file is treated as broken. The connection is closed,
                // the file deleted and recreated, and the same setup and download run once more; a
                // second failure is only reported.
                sentry.Capture(e);
                child.Finish(e);

                try
                {
                    child = tran.StartChild("recreate-db-scheme");
                    Console.WriteLine("Note data file is broken!!!");
                    NotesDbConn?.Close();
                    lock (volumeLock)
                    {
                        var recreateFile = child.StartChild("create-sqlite-connection-file");
                        System.IO.File.Delete(dbFullpath);
                        if (System.IO.File.Exists(dbFullpath))
                        {
                            System.IO.File.Delete(dbFullpath);
                        }

                        if (!Directory.Exists(location))
                            Directory.CreateDirectory(location);

                        SQLiteConnection.CreateFile(dbFullpath);
                        recreateFile.Finish();
                    }
                    NotesDbConn = new SQLiteConnection("Data Source=" + dbFullpath + ";Version=3;");
                    NotesDbConn.Open();

                    notesCommand = new SQLiteCommand(NotesDbConn);
                    notesCommand.CommandText = "PRAGMA journal_mode = WAL;";
                    notesCommand.ExecuteNonQuery();

                    DebugPrint("Note Server DB Version: " + GetDBVersion(notesCommand));

                    notesCommand.CommandText = "CREATE TABLE IF NOT EXISTS nproj (id TEXT PRIMARY KEY, section INTEGER, owner INTEGER, note INTEGER, updated TEXT, title TEXT, app_version TEXT, can_msk INTEGER, zipfile TEXT, zipfile_size TEXT, thumbnail TEXT, thumbnail_size TEXT, zipimage TEXT, zipimage_size TEXT, di_url TEXT, di_end_date TEXT)";
                    notesCommand.ExecuteNonQuery();

                    insertNotesCommand = new SQLiteCommand(NotesDbConn);
                    insertNotesCommand.CommandText = "INSERT INTO nproj(id, section, owner, note, updated, title, app_version, can_msk, zipfile, zipfile_size, thumbnail, thumbnail_size, zipimage, zipimage_size, di_url, di_end_date) values(@id, @section, @owner, @note, @updated, @title, @app_version, @can_msk, @zipfile, @zipfile_size, @thumbnail, @thumbnail_size, @zipimage, @zipimage_size, @di_url, @di_end_date)";
                    insertNotesCommand.Parameters.AddWithValue("@id", "");
                    insertNotesCommand.Parameters.AddWithValue("@section", 0);
                    insertNotesCommand.Parameters.AddWithValue("@owner", 0);
                    insertNotesCommand.Parameters.AddWithValue("@note", 0);
                    insertNotesCommand.Parameters.AddWithValue("@updated", "");
                    insertNotesCommand.Parameters.AddWithValue("@title", "");
                    insertNotesCommand.Parameters.AddWithValue("@app_version", "");
                    insertNotesCommand.Parameters.AddWithValue("@can_msk", 0);
                    insertNotesCommand.Parameters.AddWithValue("@zipfile", "");
                    insertNotesCommand.Parameters.AddWithValue("@zipfile_size", "");
                    insertNotesCommand.Parameters.AddWithValue("@thumbnail", "");
                    insertNotesCommand.Parameters.AddWithValue("@thumbnail_size", "");
                    insertNotesCommand.Parameters.AddWithValue("@zipimage", "");
                    insertNotesCommand.Parameters.AddWithValue("@zipimage_size", "");
                    insertNotesCommand.Parameters.AddWithValue("@di_url", "");
                    insertNotesCommand.Parameters.AddWithValue("@di_end_date", "");
                    insertNotesCommand.Prepare();

                    string today = DateTime.Now.ToString("yyyyMMdd");
                    if (!today.Equals(Settings.Instance.LastUpdateDay))
                    {
                        DebugPrint("Download new nproj List");

                        BeginTransaction(NotesDbConn);

                        var getNoteList = child.StartChild("download-note-list");
                        noteBookList = await noteServerChecker.GetNoteList(0);
                        getNoteList.SetExtra("note-list", noteBookList);
                        getNoteList.Finish();

                        notesCommand.CommandText = "DELETE FROM nproj";
                        notesCommand.ExecuteScalar();

                        foreach (NoteBook noteBook in noteBookList)
                        {
                            insertNotesCommand.Parameters[0].Value = noteBook.Section + "." + noteBook.Owner + "." + noteBook.Note;
                            insertNotesCommand.Parameters[1].Value = noteBook.Section;
                            insertNotesCommand.Parameters[2].Value = noteBook.Owner;
                            insertNotesCommand.Parameters[3].Value = noteBook.Note;
                            insertNotesCommand.Parameters[4].Value = noteBook.Updated.ToString();
                            insertNotesCommand.Parameters[5].Value = noteBook.Title;
                            insertNotesCommand.Parameters[6].Value = noteBook.AppVersion;
                            insertNotesCommand.Parameters[7].Value = noteBook.isMoleskine ? 1 : 0;
                            insertNotesCommand.Parameters[8].Value = noteBook.ZipFile;
                            insertNotesCommand.Parameters[9].Value = noteBook.ZipFileSize.ToString();
                            insertNotesCommand.Parameters[10].Value = noteBook.Thumbnail;
                            insertNotesCommand.Parameters[11].Value = noteBook.ThumbnailSize.ToString();
                            insertNotesCommand.Parameters[12].Value = noteBook.ZipImage;
                            insertNotesCommand.Parameters[13].Value = noteBook.ZipImageSize.ToString();
                            insertNotesCommand.Parameters[14].Value = noteBook.diUrl;
                            insertNotesCommand.Parameters[15].Value = noteBook.diEndDate.ToString();
                            insertNotesCommand.ExecuteNonQuery();
                        }

                        CommitTransaction(NotesDbConn);

                        Settings.Instance.LastUpdateDay = today;
                    }

                    isSetAllNote = true;

                    child.Finish();
                    tran.Finish();
                }
                catch (Exception ee)
                {
                    sentry.Capture(ee);
                    tran.Finish(ee);
                }
            }
        }

        /// <summary>
        /// Begins a transaction on the given connection, or on the primary store when none is
        /// passed. It must be paired with CommitTransaction or RollbackTransaction on the same
        /// connection.
        /// </summary>
        public void BeginTransaction(SQLiteConnection connection = null)
        {
            if (connection == null)
                connection = PrimaryDbConn;

            SQLiteCommand cmd = new SQLiteCommand(connection);
            cmd.CommandText = "BEGIN TRANSACTION";
            cmd.ExecuteScalar();
        }

        public void CommitTransaction(SQLiteConnection connection = null)
        {
            if (connection == null)
                connection = PrimaryDbConn;

            SQLiteCommand cmd = new SQLiteCommand(connection);
            cmd.CommandText = "COMMIT TRANSACTION";
            cmd.ExecuteScalar();
        }

        public void RollbackTransaction(SQLiteConnection connection = null)
        {
            if (connection == null)
                connection = PrimaryDbConn;

            SQLiteCommand cmd = new SQLiteCommand(connection);
            cmd.CommandText = "ROLLBACK TRANSACTION";
            cmd.ExecuteScalar();
        }

        /// <summary>
        /// Returns true when the updater decides an upgrade is required; MainFrm_Load then ends the
        /// process.
        /// </summary>
        private bool UpdateCheck()
        {
            var updater = new LiveUpdater();
            updater.SetNotice();
            if (updater.UpgradeIfRequired(false))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Makes sure bookInfo holds the parsed definition for a note key such as "3.27.101". It
        /// returns true at once when the key is already cached. Otherwise it needs isSetAllNote,
        /// downloads and unpacks the note's zip only when no .nproj file exists in its res folder,
        /// parses the first file found and caches it.
        /// </summary>
        public bool WriteNoteInfo(string noteKey)
        {
            string bookDir = Settings.Instance.SaveLocation + "\\res\\" + noteKey;

            lock (writeNoteInfoLock)
            {
                if (!bookInfo.ContainsKey(noteKey))
                {
                    if (isSetAllNote)
                    {
                        string zipFile = Settings.Instance.SaveLocation + "\\res\\" + noteKey + ".zip";

                        lock (volumeLock)
                        {
                            if (!Directory.Exists(bookDir))
                            {
                                Directory.CreateDirectory(bookDir);
                            }
                        }

                        string[] files = Directory.GetFiles(bookDir, "*.nproj");
                        if (files.Length == 0)
                        {
                            using WebClient webClient = new WebClient();
                            string zipUri;
                            using (SQLiteCommand zipCommand = new SQLiteCommand(NotesDbConn))
                            {
                                zipCommand.CommandText = "SELECT zipimage FROM nproj WHERE id = @id";
                                zipCommand.Parameters.AddWithValue("@id", noteKey);
                                zipUri = (string)zipCommand.ExecuteScalar();
                            }
                            // A note missing from the catalogue has no zip URL, so the method
                            // returns false and the key stays uncached.
                            if (zipUri == null)
                            {
                                return false;
                            }

                            webClient.DownloadFile(new Uri(zipUri), zipFile);
                            ZipFile.ExtractToDirectory(zipFile, bookDir);
                            files = Directory.GetFiles(bookDir, "*.nproj");
                        }

                        string jsonData = File.ReadAllText(files[0]);
                        NProjParser parser = new NProjParser();
                        INProj book = parser.Parse(jsonData);

                        // The as cast yields null when the parser returns another definition type,
                        // and that null is what gets stored for the key.
                        NProj231 bookInfo = book as NProj231;
                        this.bookInfo.Add(noteKey, bookInfo);
                        File.Delete(zipFile);
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Looks for a symbol on the stroke's page that contains any scaled dot of the stroke, and
        /// returns true when the symbol's param selects a supported action. Every exception, such
        /// as a key missing from bookInfo, is swallowed and the method returns false.
        /// </summary>
        public bool CheckSymbol(Stroke stroke)
        {
            string bookCode = stroke.section + "." + stroke.owner + "." + stroke.book + "." + stroke.page;
            string bookKey = stroke.section + "." + stroke.owner + "." + stroke.book;
            bool isEmail = false;
            try
            {
                NProj231 bookInfo = this.bookInfo[bookKey];
                bool symbolExist = false;
                string param = "";
                foreach (ISymbol symbol in bookInfo.Symbols)
                {
                    Symbol s = symbol as Symbol;

                    if (s.Page == stroke.page)
                    {
                        foreach (CDot dot in stroke.GetDotList())
                        {
                            PointF point = new PointF(dot.X * 6.72f, dot.Y * 6.72f);
                            if (s.Contains(point.X, point.Y, 0, 0))
                            {
                                param = s.Param;
                                symbolExist = true;
                                break;
                            }
                        }
                    }

                    if (symbolExist)
                    {
                        Page page = bookInfo.Pages[stroke.page] as Page;

                        float width = page.X2 - page.X1 - page.MarginL - page.MarginR;
                        float height = page.Y2 - page.Y1 - page.MarginT - page.MarginB;
                        // Param is compared in lower case. One param value returns true with no
                        // further work; "email" first works out which page image to use.
                        switch (param.ToLower())
                        {
                            case "kakao":
                                isEmail = true;
                                break;
                            case "email":
                                Book book = bookInfo.Book as Book;
                                // The total page count comes from the book's ExtraInfo after '='.
                                // With no '=', it stays 1 and the start page is used.
                                string[] extraInfo = book.ExtraInfo.Split('=');

                                int totalPageNumber = 1;
                                if (extraInfo != null)
                                {
                                    if (extraInfo.Length >= 2)
                                    {
                                        totalPageNumber = int.Parse(extraInfo[1]);
                                    }
                                }

                                int pageID = 0;
                                if (totalPageNumber == 1)
                                {
                                    pageID = book.StartPage;
                                }
                                else
                                {
                                    if (stroke.page <= totalPageNumber)
                                    {
                                        pageID = stroke.page;
                                    }
                                    else
                                    {
                                        // Pages past the total wrap around. With a total of 4,
                                        // page 6 becomes (6+1)%4 + StartPage, which is 3 +
                                        // StartPage.
                                        pageID = (stroke.page + 1) % totalPageNumber + book.StartPage;
                                    }
                                }

                                string bookDir = Settings.Instance.SaveLocation + "\\res\\" + bookKey;
                                string bookKeyFormat = bookKey.Replace('.', '_');
                                string img = string.Format("{0}\\{1}_{2}.jpg", bookDir, bookKeyFormat, pageID);

                                PrimaryDbCommand.CommandText = "SELECT dotcount, dot FROM strokes WHERE bookcode = '" + bookCode + "'";
                                SQLiteDataReader rdr = PrimaryDbCommand.ExecuteReader();

                                Image tmpImage = Util.ExportStroke(img, ref rdr, new Size((int)width, (int)height), new PointF(page.MarginL, page.MarginT), 1f);
                                tmpImage.Save(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\test_" + DateTimeOffset.Now.ToUnixTimeMilliseconds() + ".jpg");
                                rdr.Close();

                                isEmail = true;
                                break;
                        }

                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return isEmail;
        }

        /// <summary>
        /// Adds an empty note row with zero pages and returns its new row id, or -1 when no store
        /// is open.
        /// </summary>
        private int InsertNote(int section, int owner, int book)
        {
            if (PrimaryDbConn == null)
                return -1;

            SQLiteCommand cmd = new SQLiteCommand(PrimaryDbConn);
            long ctime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            string name = "";
            string category = "";
            int totalPage = 0;
            cmd.CommandText = string.Format("INSERT INTO notes(section, owner, book, name, ctime, utime, category, totalpages) values({0}, {1}, {2}, '{3}', '{4}', '{5}', '{6}', {7})",
                section, owner, book, name, ctime, ctime, category, totalPage);
            cmd.ExecuteNonQuery();

            int noteID = (int)PrimaryDbConn.LastInsertRowId;

            return noteID;
        }

        /// <summary>
        /// Returns the note id for the section/owner/book triple, or -1 when no row matches or no
        /// store is open.
        /// </summary>
        private int GetNoteID(int section, int owner, int book)
        {
            if (PrimaryDbConn == null)
                return -1;

            SQLiteCommand cmd = new SQLiteCommand(PrimaryDbConn);
            cmd.CommandText = string.Format("SELECT id FROM notes WHERE section = {0} AND owner = {1} AND book = {2}",
                section, owner, book);
            object result = cmd.ExecuteScalar();

            if (result != null)
            {
                return int.Parse(result.ToString());
            }

            return -1;
        }

        /// <summary>
        /// Sets utime and adds pageCountChange to the stored total. For example, 4 pages with a
        /// change of 1 becomes 5.
        /// </summary>
        private void UpdateNote(int noteid, long utime, int pageCountChange = 0)
        {
            if (PrimaryDbConn == null)
                return;

            SQLiteCommand cmd = new SQLiteCommand(PrimaryDbConn);
            cmd.CommandText = string.Format("SELECT totalpages FROM notes WHERE id = '{0}'", noteid);
            int totalPage = int.Parse(cmd.ExecuteScalar().ToString());
            cmd.CommandText = string.Format("UPDATE notes SET utime = '{0}', totalpages = {1} WHERE id = {2}",
                utime, totalPage + pageCountChange, noteid);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Makes sure the note row exists, inserts the page, and then bumps the note's page count
        /// by 1 with the same timestamp.
        /// </summary>
        private int InsertPage(int section, int owner, int book, int page)
        {
            if (PrimaryDbConn == null)
                return -1;

            SQLiteCommand cmd = new SQLiteCommand(PrimaryDbConn);

            int noteID = GetNoteID(section, owner, book);
            if (noteID == -1)
            {
                noteID = InsertNote(section, owner, book);
            }

            long ctime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            string name = "";
            cmd.CommandText = string.Format("INSERT INTO pages(section, owner, book, page, name, ctime, utime, noteid) values({0}, {1}, {2}, {3}, '{4}', '{5}', '{6}', {7})",
                section, owner, book, page, name, ctime, ctime, noteID);
            cmd.ExecuteNonQuery();

            int pageID = (int)PrimaryDbConn.LastInsertRowId;
            UpdateNote(noteID, ctime, 1);
            return pageID;
        }

        /// <summary>
        /// Returns the page id for the four-part page address, or -1 when there is none.
        /// </summary>
        private int GetPageID(int section, int owner, int book, int page)
        {
            if (PrimaryDbConn == null)
                return -1;

            SQLiteCommand cmd = new SQLiteCommand(PrimaryDbConn);
            cmd.CommandText = string.Format("SELECT id FROM pages WHERE section = {0} AND owner = {1} AND book = {2} AND page = {3}",
                section, owner, book, page);
            object result = cmd.ExecuteScalar();

            if (result != null)
            {
                return int.Parse(result.ToString());
            }

            return -1;
        }

        private void UpdatePage(int pageid, long utime)
        {
            if (PrimaryDbConn == null)
                return;

            SQLiteCommand cmd = new SQLiteCommand(PrimaryDbConn);
            cmd.CommandText = string.Format("UPDATE pages SET utime = '{0}' WHERE id = {1}",
                utime, pageid);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Stores one live stroke. Owner 1013 is skipped. The page row is created or its utime is
        /// touched. A stroke with the same downtime is updated in place, so a stroke delivered
        /// again replaces the earlier row instead of adding a second one.
        /// </summary>
        public void InsertStroke(string macAddress, Stroke stroke)
        {
            if (PrimaryDbConn == null)
                return;
            if (stroke.owner == 1013)
                return;

            RectangleF rect = stroke.GetRect();

            byte[] dot = stroke.GetDotBlob();

            int pageID = GetPageID(stroke.section, stroke.owner, stroke.book, stroke.page);
            if (pageID == -1)
            {
                pageID = InsertPage(stroke.section, stroke.owner, stroke.book, stroke.page);
            }
            else
            {
                long utime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                UpdatePage(pageID, utime);
            }

            object obj = null;
            try
            {
                PrimaryDbCommand.CommandText = string.Format("SELECT id FROM strokes WHERE downtime = '{0}'", stroke.downtime);
                obj = PrimaryDbCommand.ExecuteScalar();
            }
            catch (System.InvalidOperationException)
            {
                using (var command = new SQLiteCommand(PrimaryDbConn))
                {
                    command.CommandText = string.Format("SELECT id FROM strokes WHERE downtime = '{0}'", stroke.downtime);
                    obj = command.ExecuteScalar();
                }
            }

            // inklink is kept only when it parses as a non-empty JSON object with a "type" key;
            // anything else is stored as an empty string.
            if (stroke.inklink != null && stroke.inklink != "")
            {
                try
                {
                    JObject inklinkJson = JObject.Parse(stroke.inklink);
                    if (inklinkJson == null || !inklinkJson.HasValues)
                    {
                        stroke.inklink = "";
                    }
                    else
                    {
                        if (!inklinkJson.ContainsKey("type"))
                            stroke.inklink = "";
                    }
                }
                catch
                {
                    stroke.inklink = "";
                }
            }

            if (obj == null)
            {
                insertCommand.Parameters[0].Value = macAddress;
                insertCommand.Parameters[1].Value = pageID;
                insertCommand.Parameters[2].Value = (stroke.section + "." + stroke.owner + "." + stroke.book + "." + stroke.page);
                insertCommand.Parameters[3].Value = stroke.inklink;
                insertCommand.Parameters[4].Value = stroke.dots.Count;
                insertCommand.Parameters[5].Value = dot;
                insertCommand.Parameters[6].Value = stroke.downtime.ToString();
                insertCommand.Parameters[7].Value = stroke.uptime.ToString();
                insertCommand.Parameters[8].Value = rect.Left;
                insertCommand.Parameters[9].Value = rect.Top;
                insertCommand.Parameters[10].Value = rect.Right;
                insertCommand.Parameters[11].Value = rect.Bottom;
                insertCommand.Parameters[12].Value = stroke.dataPointer;
                insertCommand.ExecuteNonQuery();
            }
            else
            {
                updateCommand.Parameters[0].Value = macAddress;
                updateCommand.Parameters[1].Value = pageID;
                updateCommand.Parameters[2].Value = (stroke.section + "." + stroke.owner + "." + stroke.book + "." + stroke.page);
                updateCommand.Parameters[3].Value = stroke.inklink;
                updateCommand.Parameters[4].Value = stroke.dots.Count;
                updateCommand.Parameters[5].Value = dot;
                updateCommand.Parameters[6].Value = stroke.uptime.ToString();
                updateCommand.Parameters[7].Value = rect.Left;
                updateCommand.Parameters[8].Value = rect.Top;
                updateCommand.Parameters[9].Value = rect.Right;
                updateCommand.Parameters[10].Value = rect.Bottom;
                updateCommand.Parameters[11].Value = stroke.dataPointer;
                updateCommand.Parameters[12].Value = int.Parse(obj.ToString());
                updateCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Same flow as InsertStroke but on the sync commands, and without the owner filter.
        /// Strokes from the server carry dataPointer 1, so the upload step in DataSync, which
        /// selects only null or 0, does not send them back.
        /// </summary>
        public void InsertStrokeFromInkServer(string macAddress, Stroke stroke)
        {
            if (PrimaryDbConn == null)
                return;

            RectangleF rect = stroke.GetRect();

            byte[] dot = stroke.GetDotBlob();

            int pageID = GetPageID(stroke.section, stroke.owner, stroke.book, stroke.page);
            if (pageID == -1)
            {
                pageID = InsertPage(stroke.section, stroke.owner, stroke.book, stroke.page);
            }
            else
            {
                long utime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                UpdatePage(pageID, utime);
            }

            object obj = null;
            try
            {
                commandStrokeSync.CommandText = string.Format("SELECT id FROM strokes WHERE downtime = '{0}'", stroke.downtime);
                obj = commandStrokeSync.ExecuteScalar();
            }
            catch (System.InvalidOperationException)
            {
                using (var command = new SQLiteCommand(PrimaryDbConn))
                {
                    command.CommandText = string.Format("SELECT id FROM strokes WHERE downtime = '{0}'", stroke.downtime);
                    obj = command.ExecuteScalar();
                }
            }

            if (stroke.inklink != null && stroke.inklink != "")
            {
                try
                {
                    JObject inklinkJson = JObject.Parse(stroke.inklink);
                    if (inklinkJson == null || !inklinkJson.HasValues)
                    {
                        stroke.inklink = "";
                    }
                    else
                    {
                        if (!inklinkJson.ContainsKey("type"))
                            stroke.inklink = "";
                    }
                }
                catch
                {
                    stroke.inklink = "";
                }
            }

            if (obj == null)
            {
                insertCommandSync.Parameters[0].Value = macAddress;
                insertCommandSync.Parameters[1].Value = pageID;
                insertCommandSync.Parameters[2].Value = (stroke.section + "." + stroke.owner + "." + stroke.book + "." + stroke.page);
                insertCommandSync.Parameters[3].Value = stroke.inklink;
                insertCommandSync.Parameters[4].Value = stroke.dots.Count;
                insertCommandSync.Parameters[5].Value = dot;
                insertCommandSync.Parameters[6].Value = stroke.downtime.ToString();
                insertCommandSync.Parameters[7].Value = stroke.uptime.ToString();
                insertCommandSync.Parameters[8].Value = rect.Left;
                insertCommandSync.Parameters[9].Value = rect.Top;
                insertCommandSync.Parameters[10].Value = rect.Right;
                insertCommandSync.Parameters[11].Value = rect.Bottom;
                insertCommandSync.Parameters[12].Value = stroke.dataPointer;
                insertCommandSync.ExecuteNonQuery();
            }
            else
            {
                updateCommandSync.Parameters[0].Value = macAddress;
                updateCommandSync.Parameters[1].Value = pageID;
                updateCommandSync.Parameters[2].Value = (stroke.section + "." + stroke.owner + "." + stroke.book + "." + stroke.page);
                updateCommandSync.Parameters[3].Value = stroke.inklink;
                updateCommandSync.Parameters[4].Value = stroke.dots.Count;
                updateCommandSync.Parameters[5].Value = dot;
                updateCommandSync.Parameters[6].Value = stroke.uptime.ToString();
                updateCommandSync.Parameters[7].Value = rect.Left;
                updateCommandSync.Parameters[8].Value = rect.Top;
                updateCommandSync.Parameters[9].Value = rect.Right;
                updateCommandSync.Parameters[10].Value = rect.Bottom;
                updateCommandSync.Parameters[11].Value = stroke.dataPointer;
                updateCommandSync.Parameters[12].Value = int.Parse(obj.ToString());
                updateCommandSync.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Decodes each downloaded record (base64 UTF-8 JSON) into strokes and stores them. Each
        /// dot takes 17 bytes: an int16 time delta, a float force fraction, float X, float Y, then
        /// one byte each for tilt X, tilt Y and twist.
        /// </summary>
        private void InsertStrokesFromInkServer(UserDataDownloadResList dataRes)
        {
            foreach (UserDataDownloadRes data in dataRes.resultElements)
            {
                byte[] byte64 = Convert.FromBase64String(data.data);
                string strData = System.Text.Encoding.UTF8.GetString(byte64);

                JObject jObject = JObject.Parse(strData);
                JObject page = (JObject)jObject["page"];
                JArray strokes = (JArray)page["strokes"];

                int section = (int)page["section"];
                int owner = (int)page["owner"];
                int bookCode = (int)page["bookCode"];
                int pageNumber = (int)page["pageNumber"];

                foreach (JToken stroke in strokes)
                {
                    Stroke dotStroke = new Stroke(1023);

                    string macAddress = (string)stroke["mac"];
                    dotStroke.section = section;
                    dotStroke.owner = owner;
                    dotStroke.book = bookCode;
                    dotStroke.page = pageNumber;
                    dotStroke.downtime = (long)stroke["startTime"];
                    dotStroke.uptime = (long)stroke["updated"];
                    dotStroke.dotSize = (int)stroke["dotCount"];
                    dotStroke.linkType = (string)stroke["linkType"];
                    dotStroke.dataPointer = 1;

                    byte[] dots = (byte[])stroke["dots"];
                    for (int i = 0; i < dotStroke.dotSize; i++)
                    {
                        CDot dot = new CDot();
                        // Timestamps add up. With downtime 1000 and deltas 5 then 8, the dots get
                        // 1005 and 1013; dot i is read starting at byte i*17.
                        dot.Timestamp = (i == 0 ? dotStroke.downtime : dotStroke.dots[i - 1].Timestamp) + BitConverter.ToInt16(dots, i * 17);
                        dot.Force = (int)Math.Round(BitConverter.ToSingle(dots, i * 17 + 2) * dotStroke.maxForce);
                        dot.X = BitConverter.ToSingle(dots, i * 17 + 6);
                        dot.Y = BitConverter.ToSingle(dots, i * 17 + 10);
                        dot.TiltX = dots[i * 17 + 14];
                        dot.TiltY = dots[i * 17 + 15];
                        dot.Twist = dots[i * 17 + 16];

                        dotStroke.dots.Add(dot);
                    }

                    // Rebuilds the local inklink JSON from linkData. YouTube time goes from
                    // milliseconds to whole seconds (12500 becomes 12), audio keeps milliseconds,
                    // and a url link has no time.
                    JObject linkData = (JObject)stroke["linkData"];
                    if (linkData != null)
                    {
                        dotStroke.linkUri = (string)linkData["uri"];
                        if (dotStroke.linkType != "url")
                            dotStroke.linkTime = (int)linkData["time"];

                        JObject link = new JObject
                        {
                            { "type", dotStroke.linkType }
                        };
                        switch (dotStroke.linkType)
                        {
                            case "youtube":
                                link.Add("id", dotStroke.linkUri);
                                link.Add("time", (int)(dotStroke.linkTime / 1000));
                                break;

                            case "audio":
                                link.Add("filename", dotStroke.linkUri);
                                link.Add("timems", dotStroke.linkTime);
                                break;

                            case "url":
                                link.Add("url", dotStroke.linkUri);
                                break;
                        }

                        dotStroke.inklink = link.ToString();
                    }

                    InsertStrokeFromInkServer(macAddress, dotStroke);
                }
            }
        }

        /// <summary>
        /// Shows a timed popup in the menu colour and makes sure the tray icon is visible again.
        /// </summary>
        public void ShowNotification(string text, int time = 3000)
        {
            Alert.ShowCustom(
                        text,
                        time,
                        null,
                        Color.FromArgb(53, 74, 114)
                        );

            systemTray.Visible = true;
        }

        /// <summary>
        /// Rebuilds the Bluetooth pens from the pens table. Other pen types stay in the list,
        /// stored passwords are decrypted, pens listed in connectMacList are marked connected, and
        /// a mac already in the list is not added twice.
        /// </summary>
        private void RefreshPenList()
        {
            if (PrimaryDbConn == null)
                return;

            lock (pensLock)
            {
                penList.RemoveAll(x => x.type == SollaTro.TYPE.BT);

                PrimaryDbCommand.CommandText = "SELECT * FROM pens";
                SQLiteDataReader rdr = PrimaryDbCommand.ExecuteReader();

                int count = 0;
                while (rdr.Read())
                {
                    SollaTro pen = new SollaTro(false)
                    {
                        profileName = rdr["profilename"].ToString(),
                        mac = rdr["mac"].ToString()
                    };

                    string encryptedPassword = rdr["password"].ToString();
                    string decryptedPassword = "";
                    if (!string.IsNullOrEmpty(encryptedPassword))
                    {
                        decryptedPassword = Encryption.Decrypt(encryptedPassword, encryptKeySettings);
                        pen.password = decryptedPassword;
                    }

                    if (connectMacList.Find(x => x == pen.mac) != null)
                    {
                        pen.isConnected = true;
                    }

                    if (penList.Find(x => x.mac == pen.mac) == null)
                    {
                        penList.Add(pen);
                    }

                    count++;
                }
                rdr.Close();
            }
        }

        /// <summary>
        /// Probes the adapter on a background task and then does all UI work through BeginInvoke on
        /// the form's thread. Status 1 means Bluetooth is off, 2 means no LE support, and anything
        /// else starts a scan. The scan button is enabled again in every case.
        /// </summary>
        public void Scan()
        {
            try
            {
                Task.Run(() =>
                {
                    int bluetoothStatus = 0;

                    BeginInvoke(new Action(() =>
                    {
                        Spinner(true);
                    }));

                    bluetoothStatus = CheckBluetoothAdapter();

                    BeginInvoke(new Action(() =>
                    {
                        Spinner(false);
                    }));

                    BeginInvoke(new Action(() =>
                    {
                        SetLanguage(Settings.Instance.Language, Thread.CurrentThread);

                        if (bluetoothStatus == 1)
                        {
                            MessageBoxShow(Str.DLG_BluetoothOff, MessageBoxButtons.OK);
                        }
                        else if (bluetoothStatus == 2)
                        {
                            MessageBoxShow(Str.DLG_BluetoothNotSupportLE, MessageBoxButtons.OK);
                        }
                        else
                        {
                            Settings.Instance.IsBluetoothOK = true;
                            SollaTro scanner = new SollaTro(false);
                            scanner.Scan();
                        }

                        RightPenPanel.GetInstance().EnableScan();
                    }));
                });
            }
            catch
            {
                BeginInvoke(new Action(() =>
                {
                    MessageBoxShow("Unknown Error", MessageBoxButtons.OK);
                }));
            }
        }

        /// <summary>
        /// Returns 0 when the probe scan starts and 1 when it does not start or throws. It also
        /// starts a 5 s timer once to stop a watcher that keeps running.
        /// </summary>
        public int CheckBluetoothAdapter()
        {
            int result = 0;

            try
            {
                result = scanTest.ScanTest() ? 0 : 1;

                scanTest.StopScan();

                if (scanTestTimer == null)
                {
                    scanTestTimer = new System.Timers.Timer(5000);
                    scanTestTimer.Stop();
                    scanTestTimer.Enabled = true;
                    scanTestTimer.Elapsed += OnTimerScanTest;
                }
            }
            catch
            {
                result = 1;
            }

            return result;
        }

        System.Timers.Timer scanTestTimer;
        /// <summary>
        /// Each tick stops the probe's watcher while it is still alive. Once it is gone, the timer
        /// disposes itself and clears the field, so the next probe can create a new one.
        /// </summary>
        public void OnTimerScanTest(Object sender, ElapsedEventArgs e)
        {
            if (scanTest.IsLEAdvertisementWatcherLive())
            {
                Console.WriteLine("scan test watcher alive > try kill");
                scanTest.StopScan();
            }
            else
            {
                scanTestTimer.Stop();
                scanTestTimer.Dispose();
                scanTestTimer = null;
            }
        }

        /// <summary>
        /// A pen with a new mac is added to the list and to the pens table, with its password
        /// encrypted. The reconnect loop is woken in every case, even when the mac was already
        /// known.
        /// </summary>
        public void AddPen(SollaTro data)
        {
            if (PrimaryDbConn == null)
                return;

            if (penList.Find(x => x.mac == data.mac) == null)
            {
                lock (pensLock)
                {
                    penList.Add(data);
                }

                string encryptedPassword = "";
                if (!string.IsNullOrEmpty(data.password))
                {
                    encryptedPassword = Encryption.Encrypt(data.password, encryptKeySettings);
                }

                using (SQLiteCommand command = new SQLiteCommand(PrimaryDbConn))
                {
                    command.CommandText = "INSERT INTO pens(mac, subname, profilename, password) values(@mac, @subname, @profilename, @password)";
                    command.Parameters.AddWithValue("@mac", data.mac ?? "");
                    command.Parameters.AddWithValue("@subname", data.subName ?? "");
                    command.Parameters.AddWithValue("@profilename", data.profileName ?? "");
                    command.Parameters.AddWithValue("@password", encryptedPassword);
                    command.ExecuteNonQuery();
                }

                RightPenPanel.GetInstance().SetPenList();
            }

            OnChangedDeviceStatus();
        }

        /// <summary>
        /// Disconnects the pen, drops it from the list under pensLock, deletes its row, refreshes
        /// the pen panel and wakes the reconnect loop.
        /// </summary>
        public void RemovePen(SollaTro data)
        {
            if (PrimaryDbConn == null)
                return;

            int penListIndex = penList.FindIndex(x => x.mac == data.mac);
            data.Disconnect(false);
            lock (pensLock)
            {
                penList.Remove(penList[penListIndex]);
            }

            using (SQLiteCommand command = new SQLiteCommand(PrimaryDbConn))
            {
                command.CommandText = "DELETE FROM pens WHERE mac = @mac";
                command.Parameters.AddWithValue("@mac", data.mac ?? "");
                command.ExecuteNonQuery();
            }

            RightPenPanel.GetInstance().SetPenList();
            OnChangedDeviceStatus();
        }

        private void Noti_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                ShowMainForm();
            }
        }

        /// <summary>
        /// A minimized form is restored; otherwise it is grown to at least the minimum size, so
        /// 900x650 becomes 1000x700. Then it is activated and shown.
        /// </summary>
        public void ShowMainForm()
        {
            if (WindowState == FormWindowState.Minimized)
            {
                WindowState = FormWindowState.Normal;
            }
            else
            {
                Size temp = Size;

                if (Size.Width < sizeFormMin.Width)
                {
                    temp.Width = sizeFormMin.Width;
                }

                if (Size.Height < sizeFormMin.Height)
                {
                    temp.Height = sizeFormMin.Height;
                }

                Size = temp;
            }

            Activate();
            Show();
        }

        private void Settings_Clicked(object sender, EventArgs e)
        {
            ShowMainForm();
        }

        public void DebugPrint(string text)
        {
            Console.WriteLine(text);
        }

        /// <summary>
        /// Switches the left and right panels for a command id; -1 is ignored. Ids 100 to 199
        /// select a pen by offset. Id 200 opens the link page, warning first when the device is
        /// absent. currentScene takes every id except -1, including BTN_CS, which only opens a
        /// page.
        /// </summary>
        public void SetState(int cmdID)
        {
            if (cmdID == -1)
                return;

            switch (cmdID)
            {
                case (int)MENU.BTN_PEN:
                    RightPenPanel.GetInstance().SetPenList();
                    LeftPanel.GetInstance().SetState(LeftPanel.STATE.PEN);
                    RightPanel.GetInstance().SetState(RightPanel.STATE.PEN_ALL);
                    break;

                case (int)MENU.BTN_R100:
                    LeftPanel.GetInstance().SetState(LeftPanel.STATE.R100);
                    RightPanel.GetInstance().SetState(RightPanel.STATE.R100);
                    break;

                case (int)MENU.BTN_CS:
                    Util.ShowURL(Str.FAQ_Page);
                    break;

                case (int)MENU.BTN_SETTING:
                    LeftPanel.GetInstance().SetState(LeftPanel.STATE.SETTING);
                    RightPanel.GetInstance().SetState(RightPanel.STATE.SETTING);
                    break;
            }

            if (cmdID >= (int)MENU.LEFT_PEN && cmdID < (int)MENU.BTN_INKLINK)
            {
                LeftPanel.GetInstance().SetState(LeftPanel.STATE.PEN);
                LeftPanel.GetInstance().SetSelectPen(cmdID - (int)MENU.LEFT_PEN);
                RightPanel.GetInstance().SetState(RightPanel.STATE.PEN);
            }
            else if (cmdID == (int)MENU.BTN_INKLINK)
            {
                if (!Settings.Instance.IsR100Connected)
                {
                    SetLanguage(Settings.Instance.Language, Thread.CurrentThread);
                    MessageBoxShow(Str.DLG_RecoRemove, MessageBoxButtons.OK);
                }

                Util.ShowURL(Str.InkLinkPage);
            }

            currentScene = cmdID;
        }

        /// <summary>
        /// F1 switches pen mode to mouse and shows the About box, adding the user id when one is
        /// stored. The key is still passed on to the base handler.
        /// </summary>
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData)
        {
            if (keyData == Keys.F1)
            {
                Settings.Instance.PenMode = Settings.PEN_MODE.MOUSE;

                string userid = "";

                if (string.IsNullOrEmpty(Properties.Settings.Default.userid))
                {
                    MessageBoxEx.Show(this, "Pen Manager" + userid + " v " + appVersion + "\n\nCopyright © MelroVex Convergence 2022)",
                                      "About");
                }
                else
                {
                    MessageBoxEx.Show(this, "Pen Manager" + userid + " v " + appVersion + "\n\nCopyright © MelroVex Convergence 2022\n\nuser ID : " + Properties.Settings.Default.userid,
                                      "About");
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Watches device-change messages for volume arrival and removal. The device type is read
        /// from offset 4 of the message data right away, because the BeginInvoke lambda runs after
        /// WndProc has returned.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            uint WM_DEVICECHANGE = 0x0219;
            uint DBT_DEVTYP_VOLUME = 0x00000002;
            uint DBT_DEVICEARRIVAL = 0x8000;
            uint DBT_DEVICEREMOVECOMPLETE = 0x8004;

            if (m.Msg == WM_DEVICECHANGE)
            {
                if (m.WParam.ToInt32() == DBT_DEVICEARRIVAL)
                {
                    int devType = Marshal.ReadInt32(m.LParam, 4);

                    this.BeginInvoke((MethodInvoker)(() =>
                    {
                        // On arrival of a volume, CheckR100 decides whether the device is present.
                        // The form switches to its panel only when the settings ask for that, and
                        // notifies only when notifications are on.
                        if (devType == DBT_DEVTYP_VOLUME && CheckR100())
                        {
                            if (Settings.Instance.IsUpR100)
                            {
                                SetState((int)MENU.BTN_R100);
                                ShowMainForm();
                            }

                            if (Settings.Instance.CanNotifyOnConnect)
                            {
                                ShowNotification(Str.DLG_RecoConnected);
                            }
                        }
                    }));
                }
            }

            if (m.Msg == WM_DEVICECHANGE)
            {
                if (m.WParam.ToInt32() == DBT_DEVICEREMOVECOMPLETE)
                {
                    int devType = Marshal.ReadInt32(m.LParam, 4);

                    this.BeginInvoke((MethodInvoker)(() =>
                    {
                        // A removal notice is shown only when the device was marked connected
                        // before and CheckR100 now finds it gone.
                        if (devType == DBT_DEVTYP_VOLUME && Settings.Instance.IsR100Connected && !CheckR100())
                        {
                            if (Settings.Instance.CanNotifyOnConnect)
                            {
                                ShowNotification(Str.DLG_RecoRemoved);
                            }
                        }
                    }));
                }
            }

            base.WndProc(ref m);
        }

        #region Resize & Drag Form

        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;

        /// <summary>
        /// Releasing capture and sending a caption left-button-down makes Windows run a normal
        /// window move while the button is held.
        /// </summary>
        public void TopPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                ReleaseCapture();
                SendMessage(Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
            }
        }

        /// <summary>
        /// The device counts as present only when some WMI disk has the expected model and at least
        /// one removable drive holds a readable SYSTEM\ver.txt. Otherwise the connected and link
        /// flags are cleared along with the list. The right panel is refreshed when it shows this
        /// device.
        /// </summary>
        public bool CheckR100()
        {
            sentry.AddBreadcrumb("check r100");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"SELECT * FROM Win32_DiskDrive");
            ManagementObjectCollection drives = searcher.Get();

            foreach (ManagementObject drive in drives)
            {
                string deviceModel = (string)drive.GetPropertyValue("Model");
                if (deviceModel == modelNameR100 && RefreshR100List() > 0)
                {
                    Settings.Instance.IsR100Connected = true;

                    if (currentScene == (int)MENU.BTN_R100)
                    {
                        RightPanel.GetInstance().SetState(RightPanel.STATE.R100);
                    }

                    sentry.AddBreadcrumb("found check r100");
                    return true;
                }
            }

            Settings.Instance.IsR100Connected = false;
            Settings.Instance.IsInkLink = false;
            r100List.Clear();

            if (currentScene == (int)MENU.BTN_R100)
            {
                RightPanel.GetInstance().SetState(RightPanel.STATE.R100);
            }

            sentry.AddBreadcrumb("check r100 does not found");
            return false;
        }

        /// <summary>
        /// Rebuilds r100List from every removable drive that has SYSTEM\ver.txt, and returns how
        /// many were found.
        /// </summary>
        private int RefreshR100List()
        {
            r100List.Clear();
            DriveInfo[] allDrives = DriveInfo.GetDrives();

            foreach (DriveInfo d in allDrives)
            {

                string drivename = d.Name;
                string filename = d.Name + @"SYSTEM\ver.txt";
                if (File.Exists(filename) && d.DriveType == DriveType.Removable)
                {
                    R100 traveler = new R100();
                    traveler.drive = drivename.Substring(0, 1);

                    string[] lines = File.ReadAllLines(filename);

                    for (int i = 0; i < lines.Length; i++)
                    {
                        // Each value starts one character after its tag. For "[MAC] ab", "[MAC]"
                        // has 5 characters, so the substring starts at 6 and gives "ab".
                        if (lines[i].Contains("[Dev Name]"))
                        {
                            traveler.devName = lines[i].Substring("[Dev Name]".Length + 1);
                        }
                        else if (lines[i].Contains("[Hardware Version]"))
                        {
                            traveler.hardVersion = lines[i].Substring("[Hardware Version]".Length + 1);
                        }
                        else if (lines[i].Contains("[Software Version]"))
                        {
                            traveler.firmVersion = lines[i].Substring("[Software Version]".Length + 1);
                        }
                        else if (lines[i].Contains("[Sub Name]"))
                        {
                            traveler.subName = lines[i].Substring("[Sub Name]".Length + 1);
                        }
                        else if (lines[i].Contains("[Chip info]"))
                        {
                            traveler.chipInfo = lines[i].Substring("[Chip info]".Length + 1);
                        }
                        else if (lines[i].Contains("[MAC]"))
                        {
                            traveler.mac = lines[i].Substring("[MAC]".Length + 1);
                        }
                    }

                    traveler.memoryTotal = d.TotalSize;
                    traveler.memoryFree = d.TotalFreeSpace;
                    traveler.volumeLabel = d.VolumeLabel;

                    traveler.lastFirmVersion = Util.GetLastFirmVersion(traveler.devName);
                    r100List.Add(traveler);
                }
            }

            return r100List.Count;
        }

        /// <summary>
        /// Stores the language and sets the given thread's UI culture. Korean is also the fallback
        /// for any other value.
        /// </summary>
        public void SetLanguage(Settings.SETTING_LANGUAGE lang, Thread thread)
        {
            Settings.Instance.Language = lang;
            switch (Settings.Instance.Language)
            {
                case Settings.SETTING_LANGUAGE.Korean:
                    thread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo("ko-KR");
                    break;
                case Settings.SETTING_LANGUAGE.English:
                    thread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo("en-US");
                    break;
                default:
                    thread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo("ko-KR");
                    break;
            }
        }

        /// <summary>
        /// Message box owned by this form, titled with the assembly title.
        /// </summary>
        public DialogResult MessageBoxShow(string text, MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None)
        {
            return MessageBoxEx.Show(this, text, System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyTitleAttribute>().Title, buttons, icon);
        }

        public DialogResult MessageBoxShow(IWin32Window handle, string text, MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None)
        {
            return MessageBoxEx.Show(handle, text, System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyTitleAttribute>().Title, buttons, icon);
        }

        private void btnMinimize_Click(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// When the tray is disabled, Exit ends the process. Otherwise the close button only hides
        /// the window.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            if (!Settings.Instance.IsTrayEnabled)
                Exit();

            if (!allowClose)
                Hide();
        }

        /// <summary>
        /// Same rule as the close button. While allowClose is false, closing is cancelled and the
        /// form is hidden instead.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!Settings.Instance.IsTrayEnabled)
                Exit();

            if (!allowClose)
            {
                Hide();
                e.Cancel = true;
            }

            base.OnFormClosing(e);
        }

        /// <summary>
        /// Builds the error text by putting the code in place of "#" in the template and adding msg
        /// on a new line. It is shown over dlgHandle when that is given.
        /// </summary>
        public void ErrorProcess(int errorCode, IWin32Window dlgHandle = null, string msg = "")
        {
            SetLanguage(Settings.Instance.Language, Thread.CurrentThread);

            string resultString = Str.DLG_ErrorMsg.Replace("#", errorCode.ToString());
            if (!string.IsNullOrEmpty(msg))
            {
                resultString += "\n" + msg;
            }

            if (dlgHandle == null)
            {
                MessageBoxShow(resultString, MessageBoxButtons.OK);
            }
            else
            {
                MessageBoxShow(dlgHandle, resultString, MessageBoxButtons.OK);
            }
        }

        public void Spinner(bool on)
        {
            progressSpinner.Visible = on;
        }

        /// <summary>
        /// Returns true when the token is valid or a refresh succeeds, and stores the refreshed
        /// session as the current account. It returns false only when the refresh returns null.
        /// </summary>
        public bool CheckSession(Session session)
        {
            Console.WriteLine("Check Session");
            if (!DataCtrl.GetInstance().CheckToken(session.access_token))
            {
                Console.WriteLine("Check Session - try refresh token");
                session = SessionProvider.GetInstance().Refresh(session.refresh_token);

                if (session == null)
                {
                    Console.WriteLine("Check Session - logout");
                    return false;
                }

                Settings.Instance.CurrentAccount = session;
            }

            return true;
        }

        /// <summary>
        /// Two-way sync for a logged-in, non-guest user. SyncState is -1 while running, 0 after
        /// success and 100 after a failure. On failure SyncErrorCode holds one value: 1 guest, 2 no
        /// network, 4 session, 8 handle or unknown, 16 pointer update, 32 download, 64 file
        /// download, 128 stroke upload, 256 audio upload, 512 audio metadata.
        /// </summary>
        public void DataSync(bool isFileUpDown = false)
        {
            if (!isLogin)
            {
                return;
            }

            if (Settings.Instance.IsGuestLogOn)
            {
                return;
            }

            if (Settings.Instance.SyncState == -1)
            {
                return;
            }

            lock (dataSyncLock)
            {
                Console.WriteLine("Sync start...");

                // Setting -1 inside the lock makes concurrent callers return at the check above,
                // and it also makes Exit and logout wait or refuse.
                Settings.Instance.SyncState = -1;
                DateTime nowTime = DateTime.Now;

                BeginInvoke((MethodInvoker)(() =>
                {
                    RightSettingPanel.GetInstance().RefreshPanels();
                }));

                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(PrimaryDbConn))
                    {
                        if (Settings.Instance.IsGuestLogOn)
                        {
                            Settings.Instance.SyncState = 100;
                            Settings.Instance.SyncErrorCode = 1;

                            BeginInvoke((MethodInvoker)(() =>
                            {
                                RightSettingPanel.GetInstance().RefreshPanels();
                            }));

                            return;
                        }

                        if (!Util.IsNetworkAvailable())
                        {
                            Settings.Instance.SyncState = 100;
                            Settings.Instance.SyncErrorCode = 2;

                            BeginInvoke((MethodInvoker)(() =>
                            {
                                RightSettingPanel.GetInstance().RefreshPanels();
                            }));

                            return;
                        }

                        if (!CheckSession(Settings.Instance.CurrentAccount))
                        {
                            Settings.Instance.SyncState = 100;
                            Settings.Instance.SyncErrorCode = 4;

                            BeginInvoke((MethodInvoker)(() =>
                            {
                                RightSettingPanel.GetInstance().RefreshPanels();
                            }));

                            return;
                        }

                        Console.WriteLine("Session complete.");
                        DataCtrl.GetInstance().SetAccessToken(Settings.Instance.CurrentAccount.access_token);

                        // 핸들id 체크
                        UserDatahandleRes dataHandle = DataCtrl.GetInstance().GetHandleData(Settings.Instance.DataHandle);

                        if (dataHandle == null)
                        {
                            Settings.Instance.SyncState = 100;
                            Settings.Instance.SyncErrorCode = 8;

                            BeginInvoke((MethodInvoker)(() =>
                            {
                                RightSettingPanel.GetInstance().RefreshPanels();
                            }));

                            return;
                        }

                        string dataPointer = dataHandle.dataPointer;

                        Console.WriteLine("Ready to sync.");

                        // Downloads remote strokes from the handle's stored data pointer and
                        // follows nextDataPointer while hasMore is set. The server pointer is then
                        // moved to the last nextDataPointer, so the next sync starts after these
                        // strokes.
                        UserDataDownloadResList getDataRes = DataCtrl.GetInstance().DownloadData(Settings.Instance.DataHandle, dataPointer);
                        if (getDataRes != null)
                        {
                            InsertStrokesFromInkServer(getDataRes);

                            BeginTransaction(PrimaryDbConn);

                            while (getDataRes.hasMore)
                            {
                                getDataRes = DataCtrl.GetInstance().DownloadData(Settings.Instance.DataHandle, getDataRes.nextDataPointer);
                                if (getDataRes != null)
                                {
                                    InsertStrokesFromInkServer(getDataRes);
                                }
                                else
                                {
                                    Settings.Instance.SyncState = 100;
                                    Settings.Instance.SyncErrorCode = 32;
                                    Console.WriteLine("*** Download stroke data failed!");

                                    BeginInvoke((MethodInvoker)(() =>
                                    {
                                        RightSettingPanel.GetInstance().RefreshPanels();
                                    }));

                                    RollbackTransaction(PrimaryDbConn);
                                    return;
                                }
                            }

                            int dataPointerInt = int.Parse(getDataRes.nextDataPointer);
                            if (!DataCtrl.GetInstance().UpdateDataPointer(dataPointerInt, Settings.Instance.DataHandle))
                            {
                                Settings.Instance.SyncState = 100;
                                Settings.Instance.SyncErrorCode = 16;
                                Console.WriteLine("*** Update data pointer failed!");

                                BeginInvoke((MethodInvoker)(() =>
                                {
                                    RightSettingPanel.GetInstance().RefreshPanels();
                                }));

                                RollbackTransaction(PrimaryDbConn);
                                return;
                            }

                            CommitTransaction(PrimaryDbConn);

                        }
                        else
                        {
                            // A null first download with error code 404 means there is nothing
                            // new, so sync carries on with files and uploads.
                            if (DataCtrl.GetInstance().GetLastErrorCode() != 404)
                            {
                                Settings.Instance.SyncState = 100;
                                Settings.Instance.SyncErrorCode = 32;
                                Console.WriteLine("*** Download stroke data failed!");

                                BeginInvoke((MethodInvoker)(() =>
                                {
                                    RightSettingPanel.GetInstance().RefreshPanels();
                                }));

                                return;
                            }
                        }

                        Console.WriteLine("Stroke download complete.");

                        List<string> downloadedFileList = new List<string>();

                        if (isFileUpDown)
                        {
                            string email = Encryption.EncryptAccount(Settings.Instance.CurrentAccount.email, encryptKey);
                            string dataDirPath = Settings.Instance.SaveLocation + "\\" + email + "\\";
                            FileInfo[] inkLinkFiles = Util.GetDirecotoryFiles(dataDirPath);
                            string[] inkLinkFileNames = inkLinkFiles.Select(f => f.Name).ToArray();

                            // Downloads server files missing from the local data folder. Names
                            // that would resolve outside that folder are skipped, and any failed
                            // download ends the sync with code 64.
                            downloadedFileList = DataCtrl.GetInstance().GetFileList("");

                            if (downloadedFileList != null)
                            {
                                foreach (string fileName in downloadedFileList)
                                {
                                    string localFilePath = dataDirPath + fileName;
                                    if (!IsPathInsideDirectory(dataDirPath, localFilePath))
                                    {
                                        Console.WriteLine("Skip file outside data directory: " + fileName);
                                        continue;
                                    }

                                    if (!inkLinkFileNames.Contains(fileName))
                                    {
                                        string url = DataCtrl.GetInstance().GetDownloadUrl(fileName);
                                        if (url != null)
                                        {
                                            if (!DataCtrl.GetInstance().DownloadFile(url, localFilePath))
                                            {
                                                Settings.Instance.SyncState = 100;
                                                Settings.Instance.SyncErrorCode = 64;
                                                Console.WriteLine("*** Download failed!!! : " + fileName);

                                                BeginInvoke((MethodInvoker)(() =>
                                                {
                                                    RightSettingPanel.GetInstance().RefreshPanels();
                                                }));

                                                return;
                                            }

                                            Console.WriteLine("Download file: " + fileName);
                                        }
                                    }
                                }
                            }
                        }
                        Console.WriteLine("Audio download complete.");

                        using SQLiteCommand cmdPages = new SQLiteCommand(PrimaryDbConn);
                        using SQLiteCommand cmdStrokes = new SQLiteCommand(PrimaryDbConn);

                        cmdPages.CommandText = ("SELECT * FROM pages");
                        SQLiteDataReader rdrPages = cmdPages.ExecuteReader();

                        List<JArray> strokesArrList = new List<JArray>();
                        JArray strokesArr = new JArray();

                        int strokesArrCount = 0;

                        JObject aboutObj = new JObject();
                        JArray languagesArr = new JArray();
                        JArray hintObj = new JArray();

                        switch (Settings.Instance.Language)
                        {
                            case Settings.SETTING_LANGUAGE.Korean:
                                languagesArr.Add("ko-KR");
                                break;

                            case Settings.SETTING_LANGUAGE.English:
                                languagesArr.Add("en-US");
                                break;

                            default:
                                languagesArr.Add("ko-KR");
                                break;
                        }

                        languagesArr.Add(System.Globalization.CultureInfo.CurrentCulture.Name);
                        aboutObj.Add("language", languagesArr);
                        aboutObj.Add("hint", hintObj);

                        int updateDatapointerCount = 0;

                        // For each page, local strokes whose datapointer is null or 0 are marked
                        // -1, exported and batched for upload. After a successful upload, every -1
                        // row is set to 1.
                        while (rdrPages.Read())
                        {
                            if (strokesArrCount >= 5)
                            {
                                strokesArrList.Add(strokesArr);
                                strokesArr = new JArray();
                                strokesArrCount = 0;
                            }

                            JObject jStroke = new JObject();

                            string bookCode = rdrPages["section"].ToString() + "." + rdrPages["owner"].ToString() + "." + rdrPages["book"].ToString() + "." + rdrPages["page"].ToString();
                            string noteKey = rdrPages["section"].ToString() + "." + rdrPages["owner"].ToString() + "." + rdrPages["book"].ToString();

                            // Rows left at -1 by a failed run are picked up again next time,
                            // because the select below takes every -1 row of the page; only the
                            // rows newly marked count toward updateDatapointerCount.
                            cmdStrokes.CommandText = "UPDATE strokes SET datapointer = -1 WHERE (bookcode = '" + bookCode + "') AND ((datapointer is null) OR (datapointer = 0))";
                            int insertedRowCount = cmdStrokes.ExecuteNonQuery();
                            updateDatapointerCount += insertedRowCount;

                            Console.WriteLine(string.Format("Uplode stroke count: {0}", insertedRowCount));

                            cmdStrokes.CommandText = "SELECT * FROM strokes WHERE (bookcode = '" + bookCode + "') AND (datapointer = -1)";
                            SQLiteDataReader rdrStrokes = cmdStrokes.ExecuteReader();

                            if (rdrStrokes.HasRows)
                            {
                                string bookName = "UNKNOWN";
                                int bookTotalPages = 1;

                                notesCommand.CommandText = "SELECT title FROM nproj WHERE id = '" + noteKey + "'";
                                string result = (string)notesCommand.ExecuteScalar();
                                if (result != null)
                                {
                                    bookName = result;
                                }

                                // The page total comes from the note definition when WriteNoteInfo
                                // can load it; otherwise it stays 1.
                                if (!bookInfo.ContainsKey(noteKey))
                                {
                                    if (WriteNoteInfo(noteKey))
                                        bookTotalPages = bookInfo.FirstOrDefault(x => x.Key == noteKey).Value.Pages.Count;
                                }
                                else
                                {
                                    bookTotalPages = bookInfo.FirstOrDefault(x => x.Key == noteKey).Value.Pages.Count;
                                }

                                JObject mainObj = new JObject { { "version", 2 } };
                                JObject pageObj = new JObject {
                                    { "section", int.Parse(rdrPages["section"].ToString()) },
                                    { "owner", int.Parse(rdrPages["owner"].ToString()) },
                                    { "bookCode", int.Parse(rdrPages["book"].ToString()) },
                                    { "bookName", bookName },
                                    { "category", "PenManager" },
                                    { "totalPages", bookTotalPages },
                                    { "pageNumber", int.Parse(rdrPages["page"].ToString()) }
                                };

                                JArray strokesObjArr = new JArray();
                                int strokesCount = 0;

                                while (rdrStrokes.Read())
                                {
                                    // At most 500 strokes go into one upload item, and at most 5
                                    // items into one request. For example, a page with 1200
                                    // strokes gives items of 500, 500 and 200.
                                    if (strokesCount >= 500)
                                    {
                                        pageObj.Add("strokes", strokesObjArr);
                                        mainObj.Add("page", pageObj);
                                        byte[] mainData = Encoding.UTF8.GetBytes(mainObj.ToString());

                                        string tag = bookCode.Replace('.', '_');
                                        string createDate = string.Format("{0:s}", DateTime.UtcNow);

                                        jStroke.Add("mimeType", "application/vnd.melrovex.stroke.v2+json");
                                        jStroke.Add("data", Convert.ToBase64String(mainData));
                                        jStroke.Add("tag", tag);
                                        jStroke.Add("createDate", createDate);

                                        strokesArr.Add(jStroke);
                                        jStroke = new JObject();

                                        strokesArrCount++;

                                        if (strokesArrCount >= 5)
                                        {
                                            strokesArrList.Add(strokesArr);
                                            strokesArr = new JArray();
                                            strokesArrCount = 0;
                                        }

                                        mainObj = new JObject { { "version", 2 } };
                                        pageObj = new JObject {
                                            { "section", int.Parse(rdrPages["section"].ToString()) },
                                            { "owner", int.Parse(rdrPages["owner"].ToString()) },
                                            { "bookCode", int.Parse(rdrPages["book"].ToString()) },
                                            { "bookName", bookName },
                                            { "category", "PenManager" },
                                            { "totalPages", bookTotalPages },
                                            { "pageNumber", int.Parse(rdrPages["page"].ToString()) },
                                            { "about", aboutObj }
                                        };
                                        strokesObjArr = new JArray();
                                        strokesCount = 0;
                                    }

                                    JObject jDotStroke = ExportStrokeFromDB(rdrStrokes);
                                    strokesObjArr.Add(jDotStroke);

                                    strokesCount++;
                                }
                                pageObj.Add("strokes", strokesObjArr);
                                mainObj.Add("page", pageObj);
                                byte[] data = Encoding.UTF8.GetBytes(mainObj.ToString());

                                string tagName = bookCode.Replace('.', '_');
                                string date = string.Format("{0:s}", DateTime.UtcNow);

                                jStroke.Add("mimeType", "application/vnd.melrovex.stroke.v2+json");
                                jStroke.Add("data", Convert.ToBase64String(data));
                                jStroke.Add("tag", tagName);
                                jStroke.Add("createDate", date);

                                strokesArr.Add(jStroke);

                                strokesArrCount++;
                                if (strokesCount != insertedRowCount)
                                {
                                    Console.WriteLine("Stroke Count error!");
                                }
                            }

                            rdrStrokes.Close();
                        }
                        rdrPages.Close();

                        if (strokesArr.HasValues)
                        {
                            strokesArrList.Add(strokesArr);
                        }

                        // Uploads non-empty .m4a files in the data folder that this run did not
                        // just download, then sends metadata tying each file to the pages whose
                        // strokes link to it.
                        if (isFileUpDown)
                        {
                            Console.WriteLine("M4A file upload");
                            string emailUp = Encryption.EncryptAccount(Settings.Instance.CurrentAccount.email, encryptKey);
                            string dataDirPathUp = Settings.Instance.SaveLocation + "\\" + emailUp + "\\";
                            FileInfo[] inkLinkFilesUp = Util.GetDirecotoryFiles(dataDirPathUp);

                            foreach (FileInfo inkLinkFilesUpFile in inkLinkFilesUp)
                            {
                                if (downloadedFileList == null || !downloadedFileList.Contains(inkLinkFilesUpFile.Name))
                                {
                                    if (inkLinkFilesUpFile.Extension == ".m4a" && inkLinkFilesUpFile.Length != 0)
                                    {
                                        string url = DataCtrl.GetInstance().GetUploadUrl(inkLinkFilesUpFile.Name, "audio/m4a");

                                        if (url == null || !DataCtrl.GetInstance().UploadFile(url, inkLinkFilesUpFile.FullName, "audio/m4a"))
                                        {
                                            Settings.Instance.SyncState = 100;
                                            Settings.Instance.SyncErrorCode = 256;
                                            Console.WriteLine("*** Upload audio file failed!");

                                            BeginInvoke((MethodInvoker)(() =>
                                            {
                                                RightSettingPanel.GetInstance().RefreshPanels();
                                            }));

                                            return;
                                        }

                                        Console.WriteLine("Upload file: " + inkLinkFilesUpFile.Name);

                                        List<string> uploadedBookcodes = new List<string>();
                                        cmdStrokes.CommandText = "SELECT bookcode FROM strokes WHERE inklink like @pattern";
                                        cmdStrokes.Parameters.Clear();
                                        cmdStrokes.Parameters.AddWithValue("@pattern", "%\"filename\": \"" + inkLinkFilesUpFile.Name + "\"%");

                                        SQLiteDataReader rdrBookCode = cmdStrokes.ExecuteReader();
                                        cmdStrokes.Parameters.Clear();
                                        string bookCodeData;

                                        if (rdrBookCode.HasRows)
                                        {
                                            while (rdrBookCode.Read())
                                            {
                                                string bookCode = rdrBookCode["bookcode"].ToString();
                                                string[] splitCode = bookCode.Split('.');
                                                uploadedBookcodes.Add(splitCode[0] + "_" + splitCode[1] + "_" + splitCode[2] + "_" + splitCode[3]);
                                            }

                                            List<string> distinctUploadedBookCodes = uploadedBookcodes.Distinct().ToList();
                                            bookCodeData = "[";
                                            for (int idx = 0; idx < distinctUploadedBookCodes.Count; idx++)
                                            {
                                                if (idx == distinctUploadedBookCodes.Count - 1)
                                                {
                                                    bookCodeData += "\"" + distinctUploadedBookCodes[idx] + "\"";
                                                }
                                                else
                                                {
                                                    bookCodeData += "\"" + distinctUploadedBookCodes[idx] + "\",";
                                                }
                                            }
                                            bookCodeData += "]";
                                        }
                                        else
                                        {
                                            bookCodeData = "";
                                        }

                                        // The file name's prefix before '_' is a millisecond time.
                                        // "5000_a.m4a" with a 3 s duration gives a base time of
                                        // 5000 + 3000 = 8000.
                                        long inkTime = long.Parse(inkLinkFilesUpFile.Name.Split('_')[0]);
                                        int mediaDuration = (int)Util.GetMediaFileDuration(inkLinkFilesUpFile.FullName).TotalMilliseconds;
                                        long baseTime = inkTime + mediaDuration;

                                        // When the metadata upload fails, the uploaded file is
                                        // deleted from the server, so no file stays there without
                                        // its metadata.
                                        if (!DataCtrl.GetInstance().UploadMetaData(inkLinkFilesUpFile.Name, baseTime, bookCodeData))
                                        {
                                            DataCtrl.GetInstance().DeleteFile(inkLinkFilesUpFile.Name);

                                            Settings.Instance.SyncState = 100;
                                            Settings.Instance.SyncErrorCode = 512;
                                            Console.WriteLine("*** Upload audio meta data failed!");
                                            rdrBookCode.Close();

                                            BeginInvoke((MethodInvoker)(() =>
                                            {
                                                RightSettingPanel.GetInstance().RefreshPanels();
                                            }));

                                            return;
                                        }
                                        rdrBookCode.Close();
                                    }
                                }
                            }
                        }
                        Console.WriteLine("Audio upload complete.");

                        Console.WriteLine("Strokes upload start.");

                        if (strokesArrList.Count > 0)
                        {
                            foreach (JArray strokesArrItem in strokesArrList)
                            {
                                if (strokesArrItem.HasValues)
                                {
                                    Console.WriteLine(strokesArrItem.ToString());
                                    UserDataUploadResList setDataRes = DataCtrl.GetInstance().UploadData(Settings.Instance.DataHandle, strokesArrItem.ToString());

                                    if (setDataRes == null)
                                    {
                                        Settings.Instance.SyncState = 100;
                                        Settings.Instance.SyncErrorCode = 128;
                                        Console.WriteLine("*** Upload stroke data failed!");

                                        BeginInvoke((MethodInvoker)(() =>
                                        {
                                            RightSettingPanel.GetInstance().RefreshPanels();
                                        }));

                                        return;
                                    }
                                }
                            }

                            cmdStrokes.CommandText = ("UPDATE strokes SET datapointer = 1 WHERE datapointer = -1");
                            int updatedRowCount = cmdStrokes.ExecuteNonQuery();

                            if (updatedRowCount != updateDatapointerCount)
                            {
                                Console.WriteLine(string.Format("*** Upload stroke data count error! {0} : {1}", updateDatapointerCount, updatedRowCount));
                            }
                        }
                        else
                        {
                            Console.WriteLine("   No Strokes to upload");
                        }

                        // Records the finish time as text in the extra table, so Login can restore
                        // it on the next session.
                        Settings.Instance.SyncTime = DateTime.Now.ToString("yyyy MM dd HH mm ss");
                        Settings.Instance.SyncState = 0;
                        cmd.CommandText = "INSERT OR REPLACE INTO extra(id, value) values('synctime', '" + Settings.Instance.SyncTime + "')";
                        cmd.ExecuteNonQuery();

                        cmdStrokes.Dispose();
                        cmdPages.Dispose();
                    }

                    BeginInvoke((MethodInvoker)(() =>
                    {
                        RightSettingPanel.GetInstance().RefreshPanels();
                    }));

                    Console.WriteLine("Sync complete");
                    return;
                }
                catch (Exception e)
                {
                    sentry.Capture(e);
                    Settings.Instance.SyncState = 100;
                    Settings.Instance.SyncErrorCode = 8;
                    Console.WriteLine("*** Unknown error!");

                    try
                    {
                        PrimaryDbCommand.ExecuteNonQuery();
                    }
                    catch (Exception ee)
                    {
                        sentry.Capture(ee);
                    }

                    BeginInvoke((MethodInvoker)(() =>
                    {
                        RightSettingPanel.GetInstance().RefreshPanels();
                    }));

                    return;
                }
            }
        }

        /// <summary>
        /// True only when path resolves to something strictly inside baseDir, after ".." parts are
        /// resolved. With base C:\d\, the name "..\x" resolves to C:\x and is rejected, and so is
        /// the base itself; an invalid path also returns false.
        /// </summary>
        private static bool IsPathInsideDirectory(string baseDir, string path)
        {
            try
            {
                string fullBase = Path.GetFullPath(baseDir);
                if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    fullBase += Path.DirectorySeparatorChar;

                string fullPath = Path.GetFullPath(path);
                return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase) && fullPath.Length > fullBase.Length;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds one upload stroke from the current reader row. Colour, thickness and type are
        /// fixed and the pen id is lower-cased. A stored inklink is turned back into linkType and
        /// linkData, and the dot blob is sent as base64.
        /// </summary>
        private JObject ExportStrokeFromDB(SQLiteDataReader rdr)
        {
            JObject jStroke = new JObject {
                { "color", 4278190080 },
                { "thickness", 0.2 },
                { "penTipType", 0 },
                { "strokeType", 0 },
                { "mac", rdr["penid"].ToString().ToLower() },
                { "startTime", long.Parse(rdr["downtime"].ToString()) },
                { "updated", long.Parse(rdr["uptime"].ToString()) }
            };

            // A NULL column comes back as DBNull, whose text is empty, so strokes without a link
            // skip this block.
            if (rdr["inklink"] != null)
            {
                if (rdr["inklink"].ToString() != "")
                {
                    JObject inklink = JObject.Parse(rdr["inklink"].ToString());

                    string type = (string)inklink["type"];
                    if (type != null)
                    {
                        JObject linkData = new JObject();
                        if (type == "audio")
                        {
                            jStroke.Add("linkType", type);
                            linkData.Add("uri", (string)inklink["filename"]);
                            linkData.Add("time", int.Parse((string)inklink["timems"]));
                            jStroke.Add("linkData", linkData);
                        }
                        else if (type == "youtube")
                        {
                            jStroke.Add("linkType", type);
                            linkData.Add("uri", (string)inklink["id"]);
                            // YouTube time is stored in seconds and sent in milliseconds, so
                            // "12.5" becomes 12500; this reverses the conversion in
                            // InsertStrokesFromInkServer.
                            linkData.Add("time", (int)(float.Parse((string)inklink["time"]) * 1000));
                            jStroke.Add("linkData", linkData);
                        }
                        else if (type == "url")
                        {
                            jStroke.Add("linkType", type);
                            linkData.Add("uri", (string)inklink["url"]);
                            jStroke.Add("linkData", linkData);
                        }
                    }
                }
            }

            jStroke.Add("dotCount", int.Parse(rdr["dotcount"].ToString()));
            byte[] blobDot = (byte[])rdr["dot"];
            string b64Dot = Convert.ToBase64String(blobDot);
            jStroke.Add("dots", b64Dot);

            return jStroke;
        }
        #endregion

        /// <summary>
        /// Decides from the cursor position relative to the form whether a drag would resize. On a
        /// 1000x700 form, a cursor at (990, 690) is within 19 px of both bottom-right edges, which
        /// gives RIGHT_BOTTOM.
        /// </summary>
        private void SetMouseState()
        {
            Point pt = System.Windows.Forms.Cursor.Position;
            pt.X = pt.X - Location.X;
            pt.Y = pt.Y - Location.Y;

            if (Size.Width - pt.X < iconWidth)
            {
                if (Size.Height - pt.Y < iconWidth)
                {
                    Cursor.Current = Cursors.SizeNWSE;
                    resizeState = RESIZE_STATE.RIGHT_BOTTOM;
                    return;
                }
            }

            if (pt.X < iconWidth)
            {
                if (pt.Y < iconWidth)
                {
                    Cursor.Current = Cursors.SizeNWSE;
                    resizeState = RESIZE_STATE.LEFT_TOP;
                    return;
                }
            }

            Cursor.Current = Cursors.Arrow;
            resizeState = RESIZE_STATE.NONE;
        }

        private RESIZE_STATE resizeState = RESIZE_STATE.NONE;
        private bool isResizing = false;
        private bool isMouseDown = false;

        private Point mouseStartPos;
        private Size formStartSize;

        /// <summary>
        /// Records the cursor position and form size at press time; ResizeProcess measures the drag
        /// from these.
        /// </summary>
        public void MainFrm_MouseDown(object sender, MouseEventArgs e)
        {
            isMouseDown = true;

            SetMouseState();

            if (resizeState != RESIZE_STATE.NONE)
            {
                isResizing = true;
                mouseStartPos = System.Windows.Forms.Cursor.Position;
                formStartSize = Size;
            }
        }

        /// <summary>
        /// Applies the final size, ends resizing and recomputes the panel layout and the
        /// right-aligned controls for the new width.
        /// </summary>
        public void MainFrm_MouseUp(object sender, MouseEventArgs e)
        {
            isMouseDown = false;

            ResizeProcess();

            resizeState = RESIZE_STATE.NONE;
            isResizing = false;

            sizeLeftPanel = new Size(300, Size.Height);
            sizeTopPanel = new Size(Size.Width - sizeLeftPanel.Width, 95);
            sizeRightPanel = new Size(Size.Width - sizeLeftPanel.Width, Size.Height - sizeTopPanel.Height);

            btnClose.Location = new Point(sizeTopPanel.Width - btnClose.Size.Width - 10, 10);
            btnMinimize.Location = new Point(sizeTopPanel.Width - btnMinimize.Size.Width - 50, 10);

            cbAccount.Location = new Point(sizeTopPanel.Width - cbAccount.Size.Width - 60, 65);

            LeftPanel.GetInstance().SetSize(sizeLeftPanel);
            RightPanel.GetInstance().SetSize(sizeRightPanel);
        }

        /// <summary>
        /// Computes the new size from the cursor's travel since the press. For left and top edges,
        /// the location follows the cursor and is shifted by any clamping. The result is clamped to
        /// the limits and saved to settings.
        /// </summary>
        private void ResizeProcess()
        {
            Size endSize = new Size();
            Point pos = new Point();

            switch (resizeState)
            {
                default:
                    return;

                case RESIZE_STATE.LEFT_TOP:
                    endSize = new Size(formStartSize.Width - (System.Windows.Forms.Cursor.Position.X - mouseStartPos.X),
                                       formStartSize.Height - (System.Windows.Forms.Cursor.Position.Y - mouseStartPos.Y));
                    pos = new Point(System.Windows.Forms.Cursor.Position.X,
                                    System.Windows.Forms.Cursor.Position.Y);

                    // When the height is clamped, the top moves back by the clamped amount. A drag
                    // giving 650 is raised to the 700 minimum, and the top is placed 50 px above
                    // the cursor.
                    if (endSize.Height < sizeFormMin.Height)
                    {
                        pos.Y -= sizeFormMin.Height - endSize.Height;
                    }
                    else if (endSize.Height > sizeFormMax.Height)
                    {
                        pos.Y -= sizeFormMax.Height - endSize.Height;
                    }

                    if (endSize.Width < sizeFormMin.Width)
                    {
                        pos.X -= sizeFormMin.Width - endSize.Width;
                    }
                    else if (endSize.Width > sizeFormMax.Width)
                    {
                        pos.X -= sizeFormMax.Width - endSize.Width;
                    }
                    break;

                case RESIZE_STATE.RIGHT_TOP:
                    endSize = new Size(formStartSize.Width + (System.Windows.Forms.Cursor.Position.X - mouseStartPos.X),
                                        formStartSize.Height - (System.Windows.Forms.Cursor.Position.Y - mouseStartPos.Y));
                    pos = new Point(Location.X, System.Windows.Forms.Cursor.Position.Y);

                    if (endSize.Height < sizeFormMin.Height)
                    {
                        pos.Y -= sizeFormMin.Height - endSize.Height;
                    }
                    else if (endSize.Height > sizeFormMax.Height)
                    {
                        pos.Y -= sizeFormMax.Height - endSize.Height;
                    }

                    break;

                case RESIZE_STATE.LEFT_BOTTOM:
                    endSize = new Size(formStartSize.Width - (System.Windows.Forms.Cursor.Position.X - mouseStartPos.X),
                                       formStartSize.Height + (System.Windows.Forms.Cursor.Position.Y - mouseStartPos.Y));
                    pos = new Point(System.Windows.Forms.Cursor.Position.X, Location.Y);

                    if (endSize.Width < sizeFormMin.Width)
                    {
                        pos.X -= sizeFormMin.Width - endSize.Width;
                    }
                    else if (endSize.Width > sizeFormMax.Width)
                    {
                        pos.X -= sizeFormMax.Width - endSize.Width;
                    }
                    break;

                case RESIZE_STATE.RIGHT_BOTTOM:
                    endSize = new Size(formStartSize.Width + (System.Windows.Forms.Cursor.Position.X - mouseStartPos.X),
                                       formStartSize.Height + (System.Windows.Forms.Cursor.Position.Y - mouseStartPos.Y));
                    pos = Location;
                    break;

                case RESIZE_STATE.TOP:
                    pos = new Point(Location.X, System.Windows.Forms.Cursor.Position.Y);
                    endSize = new Size(formStartSize.Width, formStartSize.Height - (System.Windows.Forms.Cursor.Position.Y - mouseStartPos.Y));

                    if (endSize.Height < sizeFormMin.Height)
                    {
                        pos.Y -= sizeFormMin.Height - endSize.Height;
                    }
                    else if (endSize.Height > sizeFormMax.Height)
                    {
                        pos.Y -= sizeFormMax.Height - endSize.Height;
                    }
                    break;

                case RESIZE_STATE.LEFT:
                    endSize = new Size(formStartSize.Width - (System.Windows.Forms.Cursor.Position.X - mouseStartPos.X), formStartSize.Height);
                    pos = new Point(System.Windows.Forms.Cursor.Position.X, Location.Y);

                    if (endSize.Width < sizeFormMin.Width)
                    {
                        pos.X -= sizeFormMin.Width - endSize.Width;
                    }
                    else if (endSize.Width > sizeFormMax.Width)
                    {
                        pos.X -= sizeFormMax.Width - endSize.Width;
                    }
                    break;

                case RESIZE_STATE.RIGHT:
                    endSize = new Size(formStartSize.Width + (System.Windows.Forms.Cursor.Position.X - mouseStartPos.X), formStartSize.Height);
                    pos = Location;
                    break;


                case RESIZE_STATE.BOTTOM:
                    endSize = new Size(formStartSize.Width, formStartSize.Height + (System.Windows.Forms.Cursor.Position.Y - mouseStartPos.Y));
                    pos = Location;
                    break;
            }

            if (endSize.Width < sizeFormMin.Width)
            {
                endSize.Width = sizeFormMin.Width;
            }

            if (endSize.Height < sizeFormMin.Height)
            {
                endSize.Height = sizeFormMin.Height;
            }

            if (endSize.Width > sizeFormMax.Width)
            {
                endSize.Width = sizeFormMax.Width;
            }

            if (endSize.Height > sizeFormMax.Height)
            {
                endSize.Height = sizeFormMax.Height;
            }

            Settings.Instance.FormWidth = endSize.Width;
            Settings.Instance.FormHeight = endSize.Height;

            Size = endSize;
            Location = pos;
        }

        /// <summary>
        /// While resizing, every move resizes live; with no button held, it only updates the cursor
        /// shape and the resize state.
        /// </summary>
        public void MainFrm_MouseMove(object sender, MouseEventArgs e)
        {
            if (isResizing)
            {
                ResizeProcess();
                return;
            }
            else if (!isMouseDown)
            {
                SetMouseState();
            }
        }

        private void Exit_Clicked(object sender, EventArgs e)
        {
            Exit();
        }

        /// <summary>
        /// Serializes and encrypts the settings and writes them next to the executable under
        /// volumeLock, the same file MainFrm_Load reads.
        /// </summary>
        public void SaveSettings()
        {
            lock (volumeLock)
            {
                string jsonData = Settings.Instance.Serialize();
                string b64 = Encryption.Encrypt(jsonData, encryptKeySettings);

                string filename = Application.StartupPath + "\\settings";
                File.WriteAllText(filename, b64);
            }
        }

        /// <summary>
        /// Shuts down once. It stops the driver, waits with a toast while a sync is running,
        /// disposes pens, saves settings, removes the tray icon and ends the process.
        /// </summary>
        public void Exit()
        {
            if (isExiting)
                return;

            isExiting = true;

            mDriver.EndUp();

            if (Settings.Instance.SyncState == -1)
            {
                switch (Settings.Instance.Language)
                {
                    case Settings.SETTING_LANGUAGE.Korean:
                        Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo("ko-KR");
                        break;
                    case Settings.SETTING_LANGUAGE.English:
                        Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo("en-US");
                        break;
                    default:
                        Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo("ko-KR");
                        break;
                }

                using (ToastMessage tMessage = new ToastMessage(Str.SYNC_AppTerminate, -1, true))
                {
                    // Polls every 500 ms until DataSync leaves state -1; this happens on the
                    // calling thread.
                    while (Settings.Instance.SyncState == -1)
                    {
                        Thread.Sleep(500);
                    }
                }
            }

            foreach (var pen in penList)
            {
                pen.Dispose();
            }

            allowClose = true;

            SaveSettings();

            systemTray.Icon = null;
            Environment.Exit(0);
        }

        /// <summary>
        /// The font collection is disposed before the buffers it reads are freed, and the list is
        /// cleared so the same pointers cannot be freed twice.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            fonts.Dispose();
            fontBuffers.ForEach(Marshal.FreeCoTaskMem);
            fontBuffers.Clear();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainFrm));
            this.menuPanel = new MetroFramework.Controls.MetroPanel();
            this.viewPanel = new MetroFramework.Controls.MetroPanel();
            this.progressSpinner = new MetroFramework.Controls.MetroProgressSpinner();
            this.cbAccount = new MetroFramework.Controls.MetroComboBox();
            this.topPanel = new MetroFramework.Controls.MetroPanel();
            this.btnMinimize = new System.Windows.Forms.PictureBox();
            this.btnClose = new System.Windows.Forms.PictureBox();
            this.viewPanel.SuspendLayout();
            this.topPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnMinimize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnClose)).BeginInit();
            this.SuspendLayout();
            // 
            // menuPanel
            // 
            this.menuPanel.BackColor = System.Drawing.Color.Teal;
            this.menuPanel.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.menuPanel.HorizontalScrollbarBarColor = true;
            this.menuPanel.HorizontalScrollbarHighlightOnWheel = false;
            this.menuPanel.HorizontalScrollbarSize = 10;
            this.menuPanel.Location = new System.Drawing.Point(0, 0);
            this.menuPanel.Name = "menuPanel";
            this.menuPanel.Size = new System.Drawing.Size(300, 950);
            this.menuPanel.TabIndex = 2;
            this.menuPanel.Theme = MetroFramework.MetroThemeStyle.Light;
            this.menuPanel.UseCustomBackColor = true;
            this.menuPanel.UseCustomForeColor = true;
            this.menuPanel.VerticalScrollbarBarColor = true;
            this.menuPanel.VerticalScrollbarHighlightOnWheel = false;
            this.menuPanel.VerticalScrollbarSize = 11;
            // 
            // viewPanel
            // 
            this.viewPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.viewPanel.Controls.Add(this.progressSpinner);
            this.viewPanel.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.viewPanel.HorizontalScrollbarBarColor = true;
            this.viewPanel.HorizontalScrollbarHighlightOnWheel = false;
            this.viewPanel.HorizontalScrollbarSize = 10;
            this.viewPanel.Location = new System.Drawing.Point(300, 95);
            this.viewPanel.Name = "viewPanel";
            this.viewPanel.Size = new System.Drawing.Size(900, 819);
            this.viewPanel.TabIndex = 3;
            this.viewPanel.Theme = MetroFramework.MetroThemeStyle.Light;
            this.viewPanel.UseCustomBackColor = true;
            this.viewPanel.UseCustomForeColor = true;
            this.viewPanel.VerticalScrollbarBarColor = true;
            this.viewPanel.VerticalScrollbarHighlightOnWheel = false;
            this.viewPanel.VerticalScrollbarSize = 11;
            // 
            // progressSpinner
            // 
            this.progressSpinner.Location = new System.Drawing.Point(263, 312);
            this.progressSpinner.Maximum = 100;
            this.progressSpinner.Name = "progressSpinner";
            this.progressSpinner.Size = new System.Drawing.Size(70, 70);
            this.progressSpinner.TabIndex = 2;
            this.progressSpinner.TabStop = false;
            this.progressSpinner.UseSelectable = true;
            this.progressSpinner.Value = 30;
            // 
            // cbAccount
            // 
            this.cbAccount.FormattingEnabled = true;
            this.cbAccount.ItemHeight = 23;
            this.cbAccount.Location = new System.Drawing.Point(660, 65);
            this.cbAccount.Name = "cbAccount";
            this.cbAccount.Size = new System.Drawing.Size(200, 29);
            this.cbAccount.TabIndex = 2;
            this.cbAccount.UseSelectable = true;
            this.cbAccount.SelectedIndexChanged += new System.EventHandler(this.cbAccount_SelectedIndexChanged);
            this.cbAccount.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.cbAccount_MouseWheel);
            // 
            // topPanel
            // 
            this.topPanel.Controls.Add(this.btnMinimize);
            this.topPanel.Controls.Add(this.btnClose);
            this.topPanel.Controls.Add(this.cbAccount);
            this.topPanel.HorizontalScrollbarBarColor = true;
            this.topPanel.HorizontalScrollbarHighlightOnWheel = false;
            this.topPanel.HorizontalScrollbarSize = 10;
            this.topPanel.Location = new System.Drawing.Point(300, 0);
            this.topPanel.Name = "topPanel";
            this.topPanel.Size = new System.Drawing.Size(900, 95);
            this.topPanel.TabIndex = 4;
            this.topPanel.UseCustomBackColor = true;
            this.topPanel.VerticalScrollbarBarColor = true;
            this.topPanel.VerticalScrollbarHighlightOnWheel = false;
            this.topPanel.VerticalScrollbarSize = 10;
            this.topPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TopPanel_MouseDown);
            // 
            // btnMinimize
            // 
            this.btnMinimize.Image = global::Agent.Properties.Resources.ic_tray_mini;
            this.btnMinimize.Location = new System.Drawing.Point(820, 10);
            this.btnMinimize.Name = "btnMinimize";
            this.btnMinimize.Size = new System.Drawing.Size(30, 30);
            this.btnMinimize.TabIndex = 3;
            this.btnMinimize.TabStop = false;
            this.btnMinimize.Click += new System.EventHandler(this.btnMinimize_Click);
            // 
            // btnClose
            // 
            this.btnClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnClose.Image = global::Agent.Properties.Resources.ic_tray_close;
            this.btnClose.Location = new System.Drawing.Point(860, 10);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(30, 30);
            this.btnClose.TabIndex = 3;
            this.btnClose.TabStop = false;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // MainFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1200, 950);
            this.Controls.Add(this.topPanel);
            this.Controls.Add(this.viewPanel);
            this.Controls.Add(this.menuPanel);
            this.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainFrm";
            this.Padding = new System.Windows.Forms.Padding(23, 60, 23, 20);
            this.Style = MetroFramework.MetroColorStyle.White;
            this.Text = "Pen Manager";
            this.Load += new System.EventHandler(this.MainFrm_Load);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainFrm_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MainFrm_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MainFrm_MouseUp);
            this.viewPanel.ResumeLayout(false);
            this.topPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.btnMinimize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnClose)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private System.ComponentModel.IContainer components = null;
        private MetroFramework.Controls.MetroPanel menuPanel;
        private MetroFramework.Controls.MetroPanel viewPanel;
        private MetroFramework.Controls.MetroComboBox cbAccount;
        private MetroFramework.Controls.MetroPanel topPanel;
        private System.Windows.Forms.PictureBox btnMinimize;
        private System.Windows.Forms.PictureBox btnClose;
        private MetroFramework.Controls.MetroProgressSpinner progressSpinner;
    }
}
