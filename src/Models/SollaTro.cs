/*
 * Manages one pen connection, either Bluetooth LE through GenericBluetoothPenClient or HID through
 * HIDPenClient, with both clients feeding a PenController whose events this class handles. Connect
 * arms a 10-second timer and moves state from WAITING to CONNECTING. The Connected handler checks
 * protocol and sub-name to set isOK and CONNECTED, PasswordRequested may prompt, and Authenticated
 * finishes at AUTHORIZED; the timer or a disconnect drops the state back to WAITING. Live dots
 * either drive MainFrm.mDriver when their page code is in plateScale, or build a Stroke that is
 * inserted for this MAC. Offline strokes, profile names and passwords flow into offData, the pens
 * table and the UI panels, with UI work posted through MainFrm.BeginInvoke.
 */
using Melrirel.Net;
using Melrirel.Net.Bluetooth;
using System;
using System.Windows.Forms;
using System.Timers;
using System.Data.SQLite;
using Agent.Dialogs;
using System.Drawing;
using SentryDotnetDiagnostics;
using System.Collections.Generic;
using System.Linq;
using BrareNor.Util;
using Melrirel.Net.HID;

namespace Agent.Models
{
    /// <summary>
    /// Each instance owns its own PenController and exactly one transport client, picked in the
    /// constructor, and Dispose removes the same handlers the constructor adds.
    /// </summary>
    public class SollaTro : Device
    {
        public static SentryService sentry = SentryService.Instance;

        public enum TYPE
        {
            BT, HID
        }
        public enum OFFLINE_STATE
        {
            NONE, START, RECEIVING
        }
        /// <summary>
        /// States advance WAITING to CONNECTING in Connect, to CONNECTED in the Connected handler
        /// (only when isOK), and to AUTHORIZED in Authenticated. The connect timeout and the
        /// Disconnected handler both return to WAITING, and Connect only starts an attempt from
        /// WAITING.
        /// </summary>
        public enum CONNETCTION_STATE
        {
            WAITING, CONNECTING, CONNECTED, AUTHORIZED
        }
        /// <summary>
        /// Only NONE is assigned inside this class. SCANNING makes Authenticated close the scan
        /// dialog and sends timeout messages to that dialog, and CANCELED makes the Connected
        /// handler reject the pen.
        /// </summary>
        public enum SCAN_STATE
        {
            NONE, SCANNING, CANCELED
        }

        /// <summary>
        /// Read once by the static initializer, before any instance's plateScale initializer uses
        /// them, so instances created later still see the values read at type load.
        /// </summary>
        private static double vScreenWidth = PenMouse.NativeMethods.GetSystemMetrics(0);
        private static double vScreenHeight = PenMouse.NativeMethods.GetSystemMetrics(1);

        /// <summary>
        /// Multipliers that turn a dot's X and Y into driver coordinates. w is the first metric
        /// divided by a per-plate divisor, and h is the second metric divided by another.
        /// </summary>
        private class PlateScale
        {
            public float w;
            public float h;
        }

        /// <summary>
        /// Fixed by the constructor argument. Disconnect and Authenticated read it to choose which
        /// client to disconnect.
        /// </summary>
        public TYPE type;
        public string portName;
        /// <summary>
        /// Taken from the Connected event. It is copied into each live stroke and divides each
        /// offline dot's force.
        /// </summary>
        public int maxForce;
        /// <summary>
        /// Gate for Authenticated, which disconnects the pen while this is false. The Connected
        /// handler resets it on every connection and sets it true only when the sub-name starts
        /// with an entry of Settings.AllowedDevices; PasswordRequested can also set it when no
        /// password is stored.
        /// </summary>
        private bool isOK = false;
        public bool isConnected;
        /// <summary>
        /// Plain text of the pen password for this session. Connect loads it decrypted from the
        /// pens table, and EnterPassword and ChangePassword replace it. Authenticated either
        /// encrypts and stores it after a prompt, or clears it when no password was sent.
        /// </summary>
        public string password = "";
        /// <summary>
        /// Holds the name most recently passed to ChangePenName. Once the neonote2 write succeeds,
        /// the WriteValue branch of the profile handler writes it to the database and into
        /// profileName.
        /// </summary>
        public string penProfileNameBefore;
        /// <summary>
        /// True when the name write came from the automatic first naming in the ReadValue branch,
        /// which suppresses the completion toast.
        /// </summary>
        private bool isInitialSetName;
        /// <summary>
        /// Tells which profile a WriteValue reply belongs to: true for the neonote2 write started
        /// by ChangePenName, false for the melrovex write started by ChangePenNameNeoNote.
        /// </summary>
        private bool isNeoStudioProfileChange;
        /// <summary>
        /// Raised by Disconnect(true) only around the client disconnect call. The Disconnected
        /// handler's UI delegate checks it to skip its message box.
        /// </summary>
        private bool doNotNoti;
        /// <summary>
        /// True for attempts started by Connect(true). It silences the unsupported-pen, Bluetooth
        /// and timeout messages, and Scan resets it to false.
        /// </summary>
        private bool isAutoConnectMode;
        private GenericBluetoothPenClient penClient;
        private HIDPenClient HIDPenClient;
        private PenController penController;
        private DlgScan dlgScan;
        private DlgPassword dlgPassword;
        /// <summary>
        /// True once a password has been sent to the pen. Another PasswordRequested while it is
        /// true is treated as a rejected password; Authenticated and a cancelled prompt reset it.
        /// </summary>
        private bool isPasswordEntered = false;
        /// <summary>
        /// One-shot flags: they are set true only in the constructor and false after the first
        /// alert, so the status handler's memory and battery notifications appear at most once per
        /// instance. BatteryAlarmReceived clears the battery flag but never checks it.
        /// </summary>
        private bool isNotAlertMemory;
        private bool isNotAlertBattery;
        /// <summary>
        /// While true, offline strokes are discarded as they arrive; OfflineDownloadFinished clears
        /// it.
        /// </summary>
        public bool isDelete;
        public CONNETCTION_STATE state;
        /// <summary>
        /// Counts timeouts of manual connects. The third shows DLG_ConnectionFailed3 and resets the
        /// count to zero.
        /// </summary>
        private int failCount;
        public SCAN_STATE scanState;
        /// <summary>
        /// While true, pen-down and move dots are ignored. Each pen-up dot goes to
        /// RightPenDetailPanel as a calibration point instead of being drawn or stored.
        /// </summary>
        public bool isOnSettingCalibration;
        public OFFLINE_STATE offlineState;
        /// <summary>
        /// Replaced by each OfflineDataListReceived event and cleared when the pen authenticates.
        /// </summary>
        public List<OfflineDataInfo> offList = new List<OfflineDataInfo>();
        /// <summary>
        /// Offline dots keyed by section.owner.note. The stroke handler indexes this directly, so a
        /// list for each note code has to be present before that note's strokes arrive.
        /// </summary>
        public Dictionary<string, List<CDot>> offData = new Dictionary<string, List<CDot>>();
        /// <summary>
        /// Holds the current live stroke for non-plate pages. It is reused and cleared between
        /// strokes rather than replaced.
        /// </summary>
        private Stroke stroke = new Stroke(1023);
        /// <summary>
        /// Tracks whether a non-plate stroke is open between PEN_DOWN and PEN_UP. A second PEN_DOWN
        /// while it is true only logs.
        /// </summary>
        private bool isOnStroke;
        /// <summary>
        /// Connection timeout, created in Connect. Connect, the Connected handler and OnTimer all
        /// tear it down under connectTimerLock, because its Elapsed callback runs on a thread-pool
        /// thread alongside them.
        /// </summary>
        private System.Timers.Timer connectTimer;
        private object connectTimerLock = new object();

		#region plateScaleDictionary
		/// <summary>
		/// Keys use the same section.owner.note.page format as bookCode in MController_DotReceived,
		/// so only dots on these pages reach the stylus or mouse driver. Example with a first
		/// metric of 1920: the 3.1013.2.2 entry gives w = 1920 / 108 ≈ 17.78, so a dot at X = 54
		/// lands at (int)(54 × 17.78) = 960.
		/// </summary>
		private Dictionary<string, PlateScale> plateScale = new Dictionary<string, PlateScale>
        {
            { "3.1013.2.1", new PlateScale{ w = (float)vScreenWidth / 88.583336f, h = (float)vScreenHeight / 49.775295f } },
            { "3.1013.2.2", new PlateScale{ w = (float)vScreenWidth / 108f, h = (float)vScreenHeight / 60f } },
            { "3.1013.2.16", new PlateScale{ w = (float)vScreenWidth / 77f, h = (float)vScreenHeight / 57f } },
            { "3.1013.2.23", new PlateScale{ w = (float)vScreenWidth / 123f, h = (float)vScreenHeight / 69f } },
            { "3.1013.2013.23", new PlateScale{ w = (float)vScreenWidth / 123f, h = (float)vScreenHeight / 69f } }
        };
        #endregion

        /// <summary>
        /// Copied from the matched plateScale entry on each plate dot. MController_DotReceived and
        /// OnTimerDot both read them.
        /// </summary>
        private float driverScaleW, driverScaleH;

        /// <summary>
        /// Replaced on every dot. For plate dots in PEN mode, a new timer ticks every timerDelay
        /// milliseconds and replays lastArgs, so the driver keeps receiving the last move position
        /// between dots.
        /// </summary>
        private System.Timers.Timer dotTimer = new System.Timers.Timer();
        private int timerDelay = 100;

        /// <summary>
        /// Last dot event that got past the login check. It is written at the end of
        /// MController_DotReceived and read from the timer thread by OnTimerDot.
        /// </summary>
        private DotReceivedEventArgs lastArgs;

        /// <summary>
        /// isHID picks the transport: true builds only HIDPenClient, and false builds only the
        /// Bluetooth client and hooks its discovery event. The other client field stays null, so
        /// the calls below that go through penClient?. do nothing on an HID instance.
        /// </summary>
        public SollaTro(bool isHID = false)
        {
            profileName = "";
            mac = "";
            devName = "";
            subName = "";
            battery = 0;
            memoryTotal = 0;
            memoryFree = 0;
            firmVersion = "";
            lastFirmVersion = "";
            maxForce = 0;
            isConnected = false;
            state = CONNETCTION_STATE.WAITING;
            failCount = 0;
            isNotAlertMemory = true;
            isNotAlertBattery = true;

            penController = new PenController();
            if (isHID)
            {
                type = TYPE.HID;
                HIDPenClient = new HIDPenClient(penController);
            }
            else
            {
                type = TYPE.BT;
                penClient = new GenericBluetoothPenClient(penController);
                penClient.onAddPenController += new Windows.Foundation.TypedEventHandler<Melrirel.Net.IPenClient, Melrirel.Net.Bluetooth.PenInformation>(Client_onAddPenController);
            }

            // The same twelve controller handlers are registered for both transports. Dispose
            // removes them with freshly built delegates, which works because delegate equality
            // compares target and method.
            penController.PenStatusReceived += new Windows.Foundation.TypedEventHandler<Melrirel.Net.IPenClient, PenStatusReceivedEventArgs>(MController_PenStatusReceived);
            penController.Connected += new Windows.Foundation.TypedEventHandler<Melrirel.Net.IPenClient, ConnectedEventArgs>(MController_Connected);
            penController.Disconnected += new Windows.Foundation.TypedEventHandler<Melrirel.Net.IPenClient, object>(MController_Disconnected);
            penController.Authenticated += new Windows.Foundation.TypedEventHandler<Melrirel.Net.IPenClient, object>(MController_Authenticated);
            penController.DotReceived += new Windows.Foundation.TypedEventHandler<Melrirel.Net.IPenClient, DotReceivedEventArgs>(MController_DotReceived);
            penController.PasswordRequested += new Windows.Foundation.TypedEventHandler<Melrirel.Net.IPenClient, PasswordRequestedEventArgs>(MController_PasswordRequested);
            penController.PenProfileReceived += new Windows.Foundation.TypedEventHandler<Melrirel.Net.IPenClient, PenProfileReceivedEventArgs>(Mcontroller_PenProfileReceived);
            penController.BatteryAlarmReceived += new Windows.Foundation.TypedEventHandler<Melrirel.Net.IPenClient, BatteryAlarmReceivedEventArgs>(MController_BatteryAlarmReceived);
            penController.OfflineDataListReceived += new Windows.Foundation.TypedEventHandler<Melrirel.Net.IPenClient, OfflineDataListReceivedEventArgs>(MController_OfflineDataListReceived);
            penController.OfflineDataDownloadStarted += new Windows.Foundation.TypedEventHandler<Melrirel.Net.IPenClient, object>(MController_OfflineDataDownloadStarted);
            penController.OfflineStrokeReceived += new Windows.Foundation.TypedEventHandler<Melrirel.Net.IPenClient, OfflineStrokeReceivedEventArgs>(MController_OfflineStrokeReceived);
            penController.OfflineDownloadFinished += new Windows.Foundation.TypedEventHandler<Melrirel.Net.IPenClient, SimpleResultEventArgs>(MController_OfflineDownloadFinished);
        }

        /// <summary>
        /// After this runs, penController and both clients are null, so the null-conditional calls
        /// elsewhere in the class become no-ops.
        /// </summary>
        public void Dispose()
        {
            if (penClient != null) penClient.onAddPenController -= new Windows.Foundation.TypedEventHandler<Melrirel.Net.IPenClient, Melrirel.Net.Bluetooth.PenInformation>(Client_onAddPenController);
            if (penController != null)
            {
                penController.PenStatusReceived -= new Windows.Foundation.TypedEventHandler<Melrirel.Net.IPenClient, PenStatusReceivedEventArgs>(MController_PenStatusReceived);
                penController.Connected -= new Windows.Foundation.TypedEventHandler<Melrirel.Net.IPenClient, ConnectedEventArgs>(MController_Connected);
                penController.Disconnected -= new Windows.Foundation.TypedEventHandler<Melrirel.Net.IPenClient, object>(MController_Disconnected);
                penController.Authenticated -= new Windows.Foundation.TypedEventHandler<Melrirel.Net.IPenClient, object>(MController_Authenticated);
                penController.DotReceived -= new Windows.Foundation.TypedEventHandler<Melrirel.Net.IPenClient, DotReceivedEventArgs>(MController_DotReceived);
                penController.PasswordRequested -= new Windows.Foundation.TypedEventHandler<Melrirel.Net.IPenClient, PasswordRequestedEventArgs>(MController_PasswordRequested);
                penController.PenProfileReceived -= new Windows.Foundation.TypedEventHandler<Melrirel.Net.IPenClient, PenProfileReceivedEventArgs>(Mcontroller_PenProfileReceived);
                penController.BatteryAlarmReceived -= new Windows.Foundation.TypedEventHandler<Melrirel.Net.IPenClient, BatteryAlarmReceivedEventArgs>(MController_BatteryAlarmReceived);
                penController.OfflineDataListReceived -= new Windows.Foundation.TypedEventHandler<Melrirel.Net.IPenClient, OfflineDataListReceivedEventArgs>(MController_OfflineDataListReceived);
                penController.OfflineDataDownloadStarted -= new Windows.Foundation.TypedEventHandler<Melrirel.Net.IPenClient, object>(MController_OfflineDataDownloadStarted);
                penController.OfflineStrokeReceived -= new Windows.Foundation.TypedEventHandler<Melrirel.Net.IPenClient, OfflineStrokeReceivedEventArgs>(MController_OfflineStrokeReceived);
                penController.OfflineDownloadFinished -= new Windows.Foundation.TypedEventHandler<Melrirel.Net.IPenClient, SimpleResultEventArgs>(MController_OfflineDownloadFinished);
            }
            penController = null;
            HIDPenClient = null;
            penClient = null;
        }

        /// <summary>
        /// Probes whether Bluetooth LE scanning can start by starting the advertisement watcher and
        /// stopping it again at once. An HID instance returns false because penClient is null.
        /// </summary>
        public bool ScanTest()
        {
            bool result = penClient?.StartLEAdvertisementWatcher() ?? false;
            if (result)
                penClient?.StopLEAdvertisementWatcher();
            return result;
        }

        public void StopScan()
        {
            Console.WriteLine("Stop Scan");
            penClient?.StopLEAdvertisementWatcher();
        }

        public bool IsLEAdvertisementWatcherLive()
        {
            return (bool)penClient?.IsLEAdvertisementWatcherLive();
        }

        /// <summary>
        /// Opens the scan dialog modally the first time; once dlgScan is set, later calls only
        /// restart discovery through Rescan. Pens found meanwhile reach the dialog through
        /// Client_onAddPenController. An OK result registers this instance with MainFrm.AddPen.
        /// </summary>
        public void Scan()
        {
            isAutoConnectMode = false;
            try
            {
                if (dlgScan == null)
                {
                    dlgScan = new DlgScan();
                    dlgScan.SetParent(this);
                    dlgScan.Owner = MainFrm.GetInstance();
                    // Stop then start, the same restart sequence that Rescan uses.
                    penClient?.StopLEAdvertisementWatcher();
                    penClient?.StartLEAdvertisementWatcher();

                    int dlg_x = MainFrm.GetInstance().Location.X;
                    int dlg_y = MainFrm.GetInstance().Location.Y;
                    int dlg_w = MainFrm.GetInstance().Size.Width;
                    int dlg_h = MainFrm.GetInstance().Size.Height;

                    int t_w = dlgScan.Size.Width;
                    int t_h = dlgScan.Size.Height;

                    dlgScan.StartPosition = FormStartPosition.Manual;
                    // Centres the dialog on the main form using integer halves. Example: form at
                    // (100,100) sized 800×600 and a dialog of 400×300 give (100+400−200,
                    // 100+300−150) = (300,250).
                    dlgScan.Location = new Point(dlg_x + dlg_w / 2 - t_w / 2, dlg_y + dlg_h / 2 - t_h / 2);

                    // ShowDialog blocks until the dialog closes, and the watcher is stopped on
                    // either result.
                    if (dlgScan.ShowDialog() == DialogResult.OK)
                    {
                        penClient?.StopLEAdvertisementWatcher();
                        MainFrm.GetInstance().AddPen(this);
                    }
                    else
                    {
                        penClient?.StopLEAdvertisementWatcher();
                    }
                }
                else
                {
                    Rescan();
                }
            }
            catch
            {
                // Any exception from the dialog or the watcher leads to a fresh adapter check. A
                // nonzero CheckBluetoothAdapter result records Bluetooth as off and shows the
                // Bluetooth-off message; otherwise a generic error box appears.
                MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, System.Threading.Thread.CurrentThread);
                // PenManager bluetooth adpater
                Settings.Instance.IsBluetoothOK = (MainFrm.GetInstance().CheckBluetoothAdapter() == 0);
                if (!Settings.Instance.IsBluetoothOK)
                {
                    MainFrm.GetInstance().BeginInvoke((MethodInvoker)delegate
                    {
                        MainFrm.GetInstance().MessageBoxShow(Str.DLG_BluetoothOff, MessageBoxButtons.OK, MessageBoxIcon.None);
                    });
                }
                else
                {
                    //Unknown
                    MainFrm.GetInstance().BeginInvoke((MethodInvoker)delegate
                    {
                        MainFrm.GetInstance().MessageBoxShow("Unknown Error", MessageBoxButtons.OK, MessageBoxIcon.None);
                    });
                }
            }
        }

        /// <summary>
        /// Clears the dialog's list and restarts the watcher, so pens that were already listed can
        /// be reported again.
        /// </summary>
        public void Rescan()
        {
            dlgScan?.Clear();
            penClient?.StopLEAdvertisementWatcher();
            penClient?.StartLEAdvertisementWatcher();
        }

        /// <summary>
        /// Discovery callback. Pens whose MAC is already in MainFrm.penList are dropped; otherwise
        /// it builds a new Bluetooth SollaTro carrying only the name and MAC and adds it to the
        /// scan dialog on the UI thread. Each candidate therefore gets its own client and
        /// controller from the constructor.
        /// </summary>
        private async void Client_onAddPenController(IPenClient sender, PenInformation args)
        {
            Console.WriteLine(args.Name + ", " + args.MacAddress);
            for (int i = 0; i < MainFrm.GetInstance().penList.Count; i++)
            {
                if (MainFrm.GetInstance().penList[i].mac == args.MacAddress) return;
            }

            SollaTro pen = new SollaTro() { profileName = args.Name, mac = args.MacAddress };

            MainFrm.GetInstance().BeginInvoke((MethodInvoker)delegate
            {
                dlgScan?.Add(pen);
            });
        }

        /// <summary>
        /// All updates run inside one BeginInvoke delegate, so battery, memory and the pen list
        /// change on the UI thread. Memory is treated as a fixed total of 100: UsedMem 75 gives
        /// memoryFree 25, which is at most 30 and raises the storage alert once.
        /// </summary>
        private async void MController_PenStatusReceived(IPenClient sender, PenStatusReceivedEventArgs args)
        {
            MainFrm.GetInstance().BeginInvoke((MethodInvoker)delegate
            {
                memoryTotal = 100;
                memoryFree = memoryTotal - args.UsedMem;
                if (memoryFree <= 30 && isNotAlertMemory)
                {
                    isNotAlertMemory = false;
                    MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, System.Threading.Thread.CurrentThread);
                    string msg = Str.DLG_StorageAlert.Replace("#", memoryFree.ToString());
                    MainFrm.GetInstance().ShowNotification(msg, 3000);
                }
                battery = args.Battery;

                // Values 101 to 127 are clamped to 100, while values up to 100 and from 128 up
                // pass unchanged. Example: 115 becomes 100, and 130 stays 130.
                if (battery > 100 && battery < 128)
                {
                    battery = 100;
                }

                // The alert fires only when Settings enables it and it has not been shown for this
                // instance. For example, 25 shows the message with # replaced by 25.
                if (battery <= 30 && Settings.Instance.IsBatteryAlertEnabled && isNotAlertBattery)
                {
                    MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, System.Threading.Thread.CurrentThread);
                    string msg = Str.DLG_BatteryAlert.Replace("#", battery.ToString());
                    MainFrm.GetInstance().ShowNotification(msg, 3000);
                    isNotAlertBattery = false;
                }

                Panels.RightPenPanel.GetInstance().SetPenList();
            });
        }

        /// <summary>
        /// Three paths. A stored password that has not yet been sent is sent automatically. A
        /// request after a password was sent means it was rejected, so the prompt is shown or
        /// switched to error mode with the pen's reset and retry counts. With no stored password,
        /// the sub-name is first checked against Settings.AllowedDevices before prompting.
        /// </summary>
        private async void MController_PasswordRequested(IPenClient sender, PasswordRequestedEventArgs args)
        {
            if (!string.IsNullOrEmpty(password))
            {
                if (!isPasswordEntered)
                {
                    // Setting isPasswordEntered after sending makes the next request on this
                    // connection count as a wrong password.
                    penController.InputPassword(password);
                    isPasswordEntered = true;
                }
                else
                {
                    // password error
                    MainFrm.GetInstance().BeginInvoke((MethodInvoker)delegate
                    {
                        // A new dialog is built only when none exists. An existing one is
                        // refreshed with the new counts instead of opening a second modal prompt.
                        if (dlgPassword == null || !isPasswordEntered)
                        {
                            dlgPassword = new DlgPassword(this, DlgPassword.MODE.INPUT);
                            dlgPassword.Clear();
                            dlgPassword.SetResetCount(args.ResetCount);
                            dlgPassword.SetRetryCount(args.RetryCount);
                            dlgPassword.SetErrorMode(true);

                            int dlg_x = MainFrm.GetInstance().Location.X;
                            int dlg_y = MainFrm.GetInstance().Location.Y;
                            int dlg_w = MainFrm.GetInstance().Size.Width;
                            int dlg_h = MainFrm.GetInstance().Size.Height;

                            int t_w = dlgPassword.Size.Width;
                            int t_h = dlgPassword.Size.Height;

                            dlgPassword.StartPosition = FormStartPosition.Manual;
                            dlgPassword.Location = new Point(dlg_x + dlg_w / 2 - t_w / 2, dlg_y + dlg_h / 2 - t_h / 2);

                            // ShowDialog blocks this UI delegate until the prompt closes. On
                            // Cancel the pen is disconnected and the prompt state is reset, so the
                            // next request starts a new dialog.
                            if (dlgPassword.ShowDialog() == DialogResult.Cancel)
                            {
                                Disconnect();
                                dlgPassword.Dispose();
                                dlgPassword = null;
                                isPasswordEntered = false;
                            }
                        }
                        else
                        {
                            dlgPassword.Clear();
                            dlgPassword.SetResetCount(args.ResetCount);
                            dlgPassword.SetRetryCount(args.RetryCount);
                            dlgPassword.SetErrorMode(true);
                        }
                    });
                }
            }
            else
            {
                MainFrm.GetInstance().BeginInvoke((MethodInvoker)delegate
                {
                    // The prefix match is case-insensitive; for example, an entry "abc" accepts a
                    // sub-name "ABC_123". A match also sets isOK, which Authenticated requires.
                    foreach (string s in Settings.AllowedDevices)
                    {
                        if (subName.ToLower().StartsWith(s.ToLower()))
                        {
                            isOK = true;
                            break;
                        }
                    }

                    if (isOK)
                    {
                        if (dlgPassword == null || !isPasswordEntered)
                        {
                            dlgPassword = new DlgPassword(this, DlgPassword.MODE.INPUT);
                        }
                        dlgPassword.Clear();
                        dlgPassword.SetResetCount(args.ResetCount);
                        dlgPassword.SetRetryCount(args.RetryCount);

                        // A request after a typed password was sent only switches the dialog to
                        // error mode; no new ShowDialog call is made on this path.
                        if (isPasswordEntered) // password error
                        {
                            dlgPassword.SetErrorMode(true);
                        }
                        else
                        {
                            int dlg_x = MainFrm.GetInstance().Location.X;
                            int dlg_y = MainFrm.GetInstance().Location.Y;
                            int dlg_w = MainFrm.GetInstance().Size.Width;
                            int dlg_h = MainFrm.GetInstance().Size.Height;

                            int t_w = dlgPassword.Size.Width;
                            int t_h = dlgPassword.Size.Height;

                            dlgPassword.StartPosition = FormStartPosition.Manual;
                            dlgPassword.Location = new Point(dlg_x + dlg_w / 2 - t_w / 2, dlg_y + dlg_h / 2 - t_h / 2);

                            if (dlgPassword.ShowDialog() == DialogResult.Cancel)
                            {
                                Disconnect();
                                dlgPassword.Dispose();
                                dlgPassword = null;
                                isPasswordEntered = false;
                            }
                        }
                    }
                    else
                    {
                        // A pen whose sub-name matches no allowed prefix gets the not-supported
                        // message. isOK is left as it was, so Authenticated disconnects the pen if
                        // it is still false.
                        MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, System.Threading.Thread.CurrentThread);
                        MainFrm.GetInstance().MessageBoxShow(Str.DLG_NotSupportedPen, MessageBoxButtons.OK, MessageBoxIcon.None);
                    }
                });
            }
        }

        /// <summary>
        /// Stores the password, and sends it only when the active client reports Alive. Otherwise
        /// it returns false without sending, but the stored value is kept.
        /// </summary>
        public bool EnterPassword(string password)
        {
            this.password = password;
            if (((penClient != null && penClient.Alive) || (HIDPenClient != null && HIDPenClient.Alive)))
            {
                penController.InputPassword(this.password);
                isPasswordEntered = true;
                return true;
            }
            else
            {
                return false;
            }
        }

        // 빠른 펜 속도에 노트(노타) 업데이트 속도가 따라가지 못하는 일 방지
        // 100ms 마다 가장 최신 Dot 을 노트(노타) 에 업데이트
        private void OnTimerDot(object sender, ElapsedEventArgs e)
        {
            // Only PEN_MOVE events are replayed, so after a PEN_UP or a hover the timer keeps
            // ticking without moving the stylus. MOUSE mode never starts this timer.
            if (lastArgs?.Dot.DotType == DotTypes.PEN_MOVE)
            {
                Console.WriteLine(string.Format("Timer Dot: {0} ({1})", lastArgs.Dot, timerDelay));
                // Uses driverScaleW and driverScaleH from the most recent plate dot, which
                // MController_DotReceived updates on every plate dot.
                MainFrm.GetInstance().mDriver.StylusMoveTo((int)(lastArgs.Dot.X * driverScaleW), (int)(lastArgs.Dot.Y * driverScaleH), lastArgs.Dot.Force);
            }
        }

        /// <summary>
        /// Runs once per live dot. Dots on a page listed in plateScale go to MainFrm.mDriver as
        /// stylus or mouse events, depending on Settings.Instance.PenMode. Dots elsewhere build up
        /// the shared stroke, which is inserted for this MAC on PEN_UP unless it is recognised as a
        /// symbol; calibration mode diverts pen-up dots to the detail panel.
        /// </summary>
        private async void MController_DotReceived(IPenClient sender, DotReceivedEventArgs args)
        {
            // bookCode includes the page and selects the plate; noteCode leaves the page out and
            // is what WriteNoteInfo receives. For example, section 3, owner 1013, note 2, page 2
            // gives "3.1013.2.2" and "3.1013.2".
            string bookCode = $"{args.Dot.Section}.{args.Dot.Owner}.{args.Dot.Note}.{args.Dot.Page}";
            string noteCode = $"{args.Dot.Section}.{args.Dot.Owner}.{args.Dot.Note}";

            // 로그인 유지 이슈 - 20201210
            if (!MainFrm.GetInstance().isLogin)
            {
                // Returning here skips the timer reset and leaves lastArgs unchanged, so a running
                // replay timer keeps repeating the last move.
                return;
            }

            bool isNotePlate = false;
            // On a Dictionary, FirstOrDefault returns a default KeyValuePair with a null Key when
            // nothing matches, and the null check below tests for that.
            var myPlate = plateScale.FirstOrDefault(x => x.Key == bookCode);
            // The previous timer is disposed on every dot, including dots off the plate, so replay
            // stops as soon as the pen writes on a non-plate page.
            dotTimer?.Dispose();
            if (myPlate.Key != null)
            {
                // The stroke is cleared on every plate dot, so plate input never builds up in it,
                // and a non-plate stroke in progress is discarded when a plate dot arrives.
                stroke.Clear();
                stroke.section = args.Dot.Section;
                stroke.owner = args.Dot.Owner;
                stroke.book = args.Dot.Note;
                stroke.page = args.Dot.Page;
                isNotePlate = true;
                driverScaleW = myPlate.Value.w;
                driverScaleH = myPlate.Value.h;

                //Timer 기능 사용여부 체크
                if (Settings.Instance.PenMode == Settings.PEN_MODE.PEN)
                {
                    // A fresh timer per dot restarts the timerDelay countdown, so replay begins
                    // only after a 100 ms gap between dots.
                    dotTimer = new System.Timers.Timer(timerDelay);
                    dotTimer.Elapsed += new ElapsedEventHandler(OnTimerDot);
                    dotTimer.Start();
                }
            }

            switch (args.Dot.DotType)
            {
                case DotTypes.PEN_DOWN:
                    if (!isOnSettingCalibration)
                    {
                        if (isNotePlate)
                        {
                            if (Settings.Instance.PenMode == Settings.PEN_MODE.PEN)
                            {
                                MainFrm.GetInstance().mDriver.StylusDown((int)(args.Dot.X * driverScaleW), (int)(args.Dot.Y * driverScaleH), args.Dot.Force);
                            }
                            else if (Settings.Instance.PenMode == Settings.PEN_MODE.MOUSE)
                            {
                                MainFrm.GetInstance().mDriver.MouseDown((int)(args.Dot.X * driverScaleW), (int)(args.Dot.Y * driverScaleH));
                            }
                        }
                        else
                        {
                            if (isOnStroke)
                            {
                                Console.WriteLine("Already on Stroke!!!");
                            }

                            isOnStroke = true;

                            // Leftover dots mean no PEN_UP closed the last stroke. They are
                            // inserted before the reset so they are not lost.
                            if (stroke.dots.Count > 0)
                            {
                                Console.WriteLine("Something wrong! - INSERT");
                                MainFrm.GetInstance().InsertStroke(mac, stroke);
                            }
                            stroke.Clear();

                            // maxForce comes from the Connected event. downtime and uptime both
                            // start at the pen-down timestamp, and uptime is advanced by each move
                            // and by the pen-up.
                            stroke.maxForce = this.maxForce;
                            stroke.section = args.Dot.Section;
                            stroke.owner = args.Dot.Owner;
                            stroke.book = args.Dot.Note;
                            stroke.page = args.Dot.Page;

                            stroke.downtime = args.Dot.Timestamp;
                            stroke.uptime = args.Dot.Timestamp;
                            stroke.dots.Add(new CDot(args.Dot));
                        }
                    }
                    break;
                case DotTypes.PEN_MOVE:
                    if (!isOnSettingCalibration)
                    {
                        if (isNotePlate)
                        {
                            if (Settings.Instance.PenMode == Settings.PEN_MODE.PEN)
                            {
                                MainFrm.GetInstance().mDriver.StylusMoveTo((int)(args.Dot.X * driverScaleW), (int)(args.Dot.Y * driverScaleH), args.Dot.Force);
                            }
                            else if (Settings.Instance.PenMode == Settings.PEN_MODE.MOUSE)
                            {
                                MainFrm.GetInstance().mDriver.MouseMoveTo((int)(args.Dot.X * driverScaleW), (int)(args.Dot.Y * driverScaleH));
                            }
                        }
                        else
                        {
                            stroke.dots.Add(new CDot(args.Dot));
                            stroke.uptime = args.Dot.Timestamp;
                        }
                    }
                    break;
                case DotTypes.PEN_UP:
                    Console.WriteLine(string.Format("Controller: {0}", args.Dot));
                    // In calibration mode each pen-up dot becomes one calibration point and the
                    // stroke is discarded; nothing is drawn or inserted.
                    if (isOnSettingCalibration)
                    {
                        Panels.RightPenDetailPanel.GetInstance().SetCalibrationPoint(new CDot(args.Dot));
                        isOnStroke = false;
                        stroke.Clear();
                    }
                    else
                    {
                        // The pen-up dot is appended before the symbol checks so that they see the
                        // complete stroke.
                        stroke.uptime = args.Dot.Timestamp;
                        stroke.dots.Add(new CDot(args.Dot));
                        // The symbol check through Settings.Instance.nProj231 runs first, even on
                        // plate pages. A match consumes the stroke, so no driver pen-up is sent.
                        if (Settings.Instance.nProj231.CheckSymbol(stroke)) // Neoscreen
                        {
                            Console.WriteLine("SYMBOL");
                            isOnStroke = false;
                            stroke.Clear();
                        }
                        else if (isNotePlate)
                        {
                            if (Settings.Instance.PenMode == Settings.PEN_MODE.PEN)
                            {
                                MainFrm.GetInstance().mDriver.StylusUp((int)(args.Dot.X * driverScaleW), (int)(args.Dot.Y * driverScaleH), args.Dot.Force);
                            }
                            else if (Settings.Instance.PenMode == Settings.PEN_MODE.MOUSE)
                            {
                                MainFrm.GetInstance().mDriver.MouseUp((int)(args.Dot.X * driverScaleW), (int)(args.Dot.Y * driverScaleH));
                            }

                        }
                        else if (MainFrm.GetInstance().WriteNoteInfo(noteCode) && MainFrm.GetInstance().CheckSymbol(stroke)) // NoteTaker
                        {
                            Console.WriteLine("SYMBOL");
                            isOnStroke = false;
                            stroke.Clear();
                        }
                        else
                        {
                            // Only strokes with three or more dots are inserted. Down then up
                            // gives 2 dots and is dropped; down, move, up gives 3 and is inserted.
                            if (stroke.dots.Count > 2)
                            {
                                MainFrm.GetInstance().InsertStroke(mac, stroke);
                            }
                            stroke.Clear();
                            isOnStroke = false;
                        }
                    }
                    break;
                // Hover is forwarded only on plate pages. It never touches the stroke and is not
                // filtered by calibration mode.
                case DotTypes.PEN_HOVER:
                    if (isNotePlate)
                    {
                        if (Settings.Instance.PenMode == Settings.PEN_MODE.PEN)
                        {
                            MainFrm.GetInstance().mDriver.StylusHover((int)(args.Dot.X * driverScaleW), (int)(args.Dot.Y * driverScaleH));
                        }
                        else if (Settings.Instance.PenMode == Settings.PEN_MODE.MOUSE)
                        {
                            MainFrm.GetInstance().mDriver.MouseHover((int)(args.Dot.X * driverScaleW), (int)(args.Dot.Y * driverScaleH));
                        }
                    }
                    break;
            }

            // Stored after the switch so that OnTimerDot sees this dot's type; a PEN_UP stored
            // here stops further replays.
            lastArgs = args;
        }

        /// <summary>
        /// Completes a connection only if the Connected handler accepted the pen (isOK) and the
        /// state is CONNECTED; otherwise the pen is disconnected through the active transport. On
        /// success it closes any scan or password dialog, stores a typed password, notifies the
        /// user, and then asks the pen for status and profile info.
        /// </summary>
        private async void MController_Authenticated(IPenClient sender, object args)
        {
            Console.WriteLine("Controller: Authorized  : " + mac);
            if (isOK && state == CONNETCTION_STATE.CONNECTED)
            {
                if (scanState == SCAN_STATE.SCANNING && dlgScan != null)
                {
                    MainFrm.GetInstance().BeginInvoke((MethodInvoker)delegate
                    {
                        dlgScan?.DialogOK();
                        scanState = SCAN_STATE.NONE;
                    });
                }
                // A password is kept only if one was sent on this connection. A pen that
                // authenticates without a request leaves password empty.
                if (!isPasswordEntered)
                {
                    password = "";
                }
                isPasswordEntered = false;
                state = CONNETCTION_STATE.AUTHORIZED;
                isConnected = true;
                // Emptied so that no entry from an earlier connection remains until the next
                // OfflineDataListReceived.
                offList.Clear();
                Panels.LeftPenPanel.GetInstance().DeleteConnecting(mac);
                MainFrm.GetInstance().BeginInvoke((MethodInvoker)delegate
                {
                    // dlgPassword is non-null only when the user was prompted on this connection
                    // and did not cancel. Only then is the password encrypted with
                    // MainFrm.encryptKeySettings and written to the pens row for this MAC.
                    if (dlgPassword != null)
                    {
                        dlgPassword.CloseForm();
                        dlgPassword.Dispose();
                        dlgPassword = null;
                        // This local shadows the field; this.password is the plain value being
                        // encrypted.
                        string password = "";

                        password = Encryption.Encrypt(this.password, MainFrm.GetInstance().encryptKeySettings);

                        if (MainFrm.GetInstance().PrimaryDbConn != null)

                        {
                            using (SQLiteCommand command = new SQLiteCommand(MainFrm.GetInstance().PrimaryDbConn))
                            {
                                try
                                {
                                    command.CommandText = "UPDATE pens SET password = @password WHERE mac = @mac";
                                    command.Parameters.AddWithValue("@password", password);
                                    command.Parameters.AddWithValue("@mac", mac);
                                    command.ExecuteNonQuery();
                                }
                                catch (SQLiteException e)
                                {
                                    SentryService.Instance.Capture(e, null);
                                }
                            }
                        }
                    }
                    Util.PlaySound(MainFrm.SOUND.CONNECT);
                    if (Settings.Instance.CanNotifyOnConnect)
                    {
                        MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, System.Threading.Thread.CurrentThread);
                        MainFrm.GetInstance().ShowNotification(Str.DLG_Connected, 3000);
                    }
                    Panels.RightPenPanel.GetInstance().SetPenList();
                });
                // These calls run on the event thread right after the UI delegate is posted, not
                // after it has run.
                penController.SetHoverEnable(true);
                penController.RequestPenStatus();
                penController.GetProfileInfo("neonote2");
                penClient?.StopLEAdvertisementWatcher();
                penController.AddAvailableNote();

                // Depends on subName, which the Connected handler set.
                lastFirmVersion = Util.GetLastFirmVersion(subName);
                Console.WriteLine(subName + " lastVersion: " + lastFirmVersion);
            }
            else if (type == TYPE.HID)
            {
                HIDPenClient.Disconnect();
            }
            else
            {
                await (penClient?.Disconnect());
            }
        }

        /// <summary>
        /// Handles three reply kinds from the profile commands. Info decides whether to read the
        /// name or create the neonote2 profile; ReadValue syncs the name into profileName and the
        /// pens table; WriteValue continues the two-step rename (neonote2, then melrovex). Failed
        /// replies are logged and dropped before any branch, and all replies are dropped when there
        /// is no database connection.
        /// </summary>
        private void Mcontroller_PenProfileReceived(IPenClient sender, PenProfileReceivedEventArgs args)
        {
            Melrirel.Net.PenProfileReceivedEventArgs.ResultType result = args.Result;
            if (result == Melrirel.Net.PenProfileReceivedEventArgs.ResultType.Failed)
            {

                Console.WriteLine("PenProfile Failed : " + mac);
                return;
            }

            if (MainFrm.GetInstance().PrimaryDbConn == null)
            {
                return;
            }

            switch (args.Type)
            {
                case Melrirel.Net.PenProfileReceivedEventArgs.PenProfileType.Info:
                    {
                        // Status 0 reads N_name next. Status 17 creates neonote2 and writes
                        // subName as N_name, and that reply comes back as WriteValue. Any other
                        // status does nothing.
                        if (args.Status == 0)
                        {
                            string[] keys = { "N_name" };
                            penController.ReadProfileValues("neonote2", keys);
                        }
                        else if (args.Status == 17)
                        {
                            string[] keys = { "N_name" };
                            byte[][] datas = new byte[1][];
                            datas[0] = System.Text.Encoding.UTF8.GetBytes(subName);

                            penController.CreateProfile("neonote2", Settings.NeoStudioProfilePassword);
                            penController.WriteProfileValues("neonote2", Settings.NeoStudioProfilePassword, keys, datas);
                            return;
                        }
                    }
                    break;
                case PenProfileReceivedEventArgs.PenProfileType.ReadValue:
                    {
                        // ReadProfileValue runs on the event thread, while the database work below
                        // runs on the UI thread.
                        profileName = ReadProfileValue(args);
                        MainFrm.GetInstance().BeginInvoke((MethodInvoker)delegate
                        {
                            string dbProfileName = "";
                            using (SQLiteCommand command = new SQLiteCommand(MainFrm.GetInstance().PrimaryDbConn))
                            {
                                command.CommandText = "SELECT profilename FROM pens WHERE mac = @mac";
                                command.Parameters.AddWithValue("@mac", mac);
                                object scalar = command.ExecuteScalar();
                                // NULL, DBNull and an empty string all read as an empty name.
                                dbProfileName = (scalar == null || scalar == DBNull.Value || (string)scalar == "" ? "" : (string)scalar);
                            }

                            // 신규펜일 경우 profile 에 penName 을 subName 으로 덮어 씌움
                            if (string.IsNullOrEmpty(profileName))
                            {
                                // ChangePenName sets isInitialSetName to false when it sends the
                                // write, so the flag is set true only after the call. The later
                                // WriteValue success then skips the rename toast.
                                ChangePenName(subName);
                                isInitialSetName = true;
                                profileName = subName;
                            }

                            // DB update
                            if (profileName != dbProfileName)
                            {
                                // Writes only when the pen's name differs from the stored one; for
                                // example, a pen name "Desk" against a stored "" updates the row.
                                // The captured text embeds the values for the error report only,
                                // while the executed command stays parameterized.
                                using (SQLiteCommand command = new SQLiteCommand(MainFrm.GetInstance().PrimaryDbConn))
                                {
                                    try
                                    {
                                        command.CommandText = "UPDATE pens SET profilename = @profilename WHERE mac = @mac";
                                        command.Parameters.AddWithValue("@profilename", profileName);
                                        command.Parameters.AddWithValue("@mac", mac);
                                        command.ExecuteNonQuery();
                                    }
                                    catch (SQLiteException e)
                                    {
                                        SentryDotnetDiagnostics.SentryService.Instance.Capture(e, new Dictionary<string, string>() { { "command-text", $"UPDATE pens SET profilename = '{profileName}' WHERE mac = '{mac}'" } });
                                    }
                                }

                            }

                            Panels.RightPenPanel.GetInstance().SetPenList();
                        });
                    }
                    break;
                case PenProfileReceivedEventArgs.PenProfileType.WriteValue:
                    {
                        MainFrm.GetInstance().BeginInvoke((MethodInvoker)delegate
                        {
                            // tmp is the write-specific view of args, and only its first Data
                            // entry's Status is checked.
                            Melrirel.Net.PenProfileWriteValueEventArgs tmp = args as Melrirel.Net.PenProfileWriteValueEventArgs;
                            if (args.Result == Melrirel.Net.PenProfileReceivedEventArgs.ResultType.Failed)
                            {
                                MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, System.Threading.Thread.CurrentThread);
                                MessageBoxEx.Show(MainFrm.GetInstance(), Str.DLG_ChangeNameFailed, "Pen Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                            else
                            {
                                // Data[0] alone decides the outcome, since each write here sends a
                                // single N_name key.
                                int status = tmp.Data[0].Status;

                                // Status 17 creates the profile chosen by isNeoStudioProfileChange
                                // and writes profileName into it; the reply comes back through
                                // this branch again.
                                if (status == 17)
                                {
                                    byte[][] datas = new byte[1][];
                                    datas[0] = System.Text.Encoding.UTF8.GetBytes(profileName);
                                    if (isNeoStudioProfileChange)
                                    {
                                        penController.CreateProfile("neonote2", Settings.NeoStudioProfilePassword);
                                        penController.WriteProfileValues("neonote2", Settings.NeoStudioProfilePassword, new string[] { "N_name" }, datas);
                                    }
                                    else
                                    {
                                        penController.CreateProfile("melrovex", Settings.BrareNorProfilePassword);
                                        penController.WriteProfileValues("melrovex", Settings.BrareNorProfilePassword, new string[] { "N_name" }, datas);
                                    }
                                }
                                else if (status != 0)
                                {
                                    MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, System.Threading.Thread.CurrentThread);
                                    MessageBoxEx.Show(MainFrm.GetInstance(), $"{Str.DLG_ChangeNameFailed}\nResult: {status}", "Pen Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                }
                                else
                                {
                                    // Status 0 on the neonote2 step commits the new name:
                                    // penProfileNameBefore goes to the database and into
                                    // profileName, then ChangePenNameNeoNote starts the melrovex
                                    // write. A status 0 reply for that melrovex write does nothing
                                    // more, because the flag is false by then.
                                    if (isNeoStudioProfileChange)
                                    {
                                        // Skips the toast for the automatic first naming.
                                        if (!isInitialSetName)
                                        {
                                            MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, System.Threading.Thread.CurrentThread);
                                            new ToastMessage(Str.DLG_ChangeNameComplete, 1500, true);
                                        }

                                        using (SQLiteCommand command = new SQLiteCommand(MainFrm.GetInstance().PrimaryDbConn))
                                        {
                                            try
                                            {
                                                command.CommandText = "UPDATE pens SET profilename = @profilename WHERE mac = @mac";
                                                command.Parameters.AddWithValue("@profilename", penProfileNameBefore);
                                                command.Parameters.AddWithValue("@mac", mac);
                                                command.ExecuteNonQuery();
                                            }
                                            catch (SQLiteException e)
                                            {
                                                SentryDotnetDiagnostics.SentryService.Instance.Capture(e, new Dictionary<string, string>() { { "command-text", $"UPDATE pens SET profilename = '{penProfileNameBefore}' WHERE mac = '{mac}'" } });
                                            }
                                        }

                                        profileName = penProfileNameBefore;

                                        Panels.RightPenPanel.GetInstance().SetPenList();
                                        ChangePenNameNeoNote(profileName);
                                    }
                                }
                            }
                        });
                    }
                    break;
                default:
                    break;
            }
        }

        /**
         * Read profile value.
         *
         * @param penProfileReceivedEventArgs
         */
        private string ReadProfileValue(
            Melrirel.Net.PenProfileReceivedEventArgs penProfileReceivedEventArgs)
        {

            // Returns the first entry with status 0, decoded as UTF-8, and logs every other entry
            // before moving on. If no entry succeeds the result is empty, which the ReadValue
            // branch treats as a new pen. Example: entries with statuses 33 then 0 log the first
            // and return the second's text.
            Melrirel.Net.PenProfileReadValueEventArgs tmp = penProfileReceivedEventArgs as Melrirel.Net.PenProfileReadValueEventArgs;

            foreach (Melrirel.Net.PenProfileReadValueEventArgs.ReadValueResult ret in tmp.Data)
            {
                switch (ret.Status)
                {
                    case 0:
                        Console.WriteLine("key : " + ret.Key + ", Value : " + System.Text.Encoding.UTF8.GetString(ret.Data));
                        return System.Text.Encoding.UTF8.GetString(ret.Data);
                    case 1:
                        Console.WriteLine("Read value Failure:key[" + ret.Key + "]");
                        break;
                    case 17:
                        Console.WriteLine("Do not exist profile:" + penProfileReceivedEventArgs.ProfileName);
                        break;
                    case 33:
                        Console.WriteLine("Do not exist key:[" + ret.Key + "]");
                        break;
                    case 48:
                        Console.WriteLine("Permission Denied. Check your password");
                        break;
                    default:
                        Console.WriteLine("Read value Error " + penProfileReceivedEventArgs.Status);
                        break;
                }
            }
            return "";
        }

        /// <summary>
        /// state returns to WAITING at once on the event thread. Notifications and panel updates
        /// run later on the UI thread, and only if isConnected was set, so a pen that never
        /// authenticated disconnects without any message.
        /// </summary>
        private async void MController_Disconnected(IPenClient sender, object args)
        {
            Console.WriteLine("Controller: Disconnected : " + mac);
            MainFrm.GetInstance().BeginInvoke((MethodInvoker)delegate
            {
                if (isConnected)
                {
                    isConnected = false;

                    Util.PlaySound(MainFrm.SOUND.DISCONNECT);

                    if (Settings.Instance.CanNotifyOnConnect && !doNotNoti)
                    {
                        MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, System.Threading.Thread.CurrentThread);
                        MainFrm.GetInstance().MessageBoxShow(Str.DLG_Disconnected, MessageBoxButtons.OK, MessageBoxIcon.None);
                    }

                    // If the detail panel is showing this pen, the main form goes back to the pen
                    // menu.
                    if (Panels.RightPanel.GetInstance().GetState() == Panels.RightPanel.STATE.PEN
                        && Panels.RightPenDetailPanel.GetInstance().GetDisplayMac() == mac
                    )
                    {
                        MainFrm.GetInstance().SetState((int)MainFrm.MENU.BTN_PEN);
                    }
                    Panels.RightPenPanel.GetInstance().SetPenList();
                }
            });
            state = CONNETCTION_STATE.WAITING;
        }

        /// <summary>
        /// Accepts the pen only when the controller reports protocol V2, the sub-name matches an
        /// allowed prefix and the scan was not cancelled. An accepted pen copies its identity and
        /// capabilities into the Device fields and moves to CONNECTED; any other pen is
        /// disconnected, with a message unless auto-connecting.
        /// </summary>
        private async void MController_Connected(IPenClient sender, ConnectedEventArgs args)
        {
            Console.WriteLine("Controller: Connected : " + mac);

            isOK = false;
            // The connection timeout is cancelled as soon as the link comes up, whether or not the
            // pen is accepted, so authentication itself is not timed.
            lock (connectTimerLock)
            {
                if (connectTimer != null)
                {
                    connectTimer.Elapsed -= new System.Timers.ElapsedEventHandler(OnTimer);
                    connectTimer.Stop();
                    connectTimer.Close();
                    connectTimer = null;
                }
            }

            if (sender.PenController?.Protocol == Protocols.V2)
            {
                foreach (string s in Settings.AllowedDevices)
                {
                    if (args.SubName.ToLower().StartsWith(s.ToLower()))
                    {
                        isOK = true;
                        break;
                    }
                }
            }
            else
            {
                isOK = false;
            }

            if (scanState == SCAN_STATE.CANCELED)
            {
                isOK = false;
            }

            if (isOK)
            {
                // mac is rewritten in the form Util.ToMacForm returns, so later database lookups
                // and panel calls use that form.
                mac = Util.ToMacForm(args.MacAddress);
                maxForce = args.MaxForce;
                firmVersion = args.FirmwareVersion;
                subName = args.SubName;
                devName = args.DeviceName;
                state = CONNETCTION_STATE.CONNECTED;

                penClient?.StopLEAdvertisementWatcher();
            }
            else
            {
                // Disconnect records this MAC in UserDisconnectPenMacList, just as a
                // user-initiated disconnect does.
                Disconnect();
                if (!isAutoConnectMode)
                {
                    MainFrm.GetInstance().BeginInvoke((MethodInvoker)delegate
                    {
                        MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, System.Threading.Thread.CurrentThread);
                        MainFrm.GetInstance().MessageBoxShow(Str.DLG_NotSupportedPen, MessageBoxButtons.OK, MessageBoxIcon.None);
                    });
                }
            }
        }


        /// <summary>
        /// The list is replaced, not merged.
        /// </summary>
        private async void MController_OfflineDataListReceived(IPenClient sender, OfflineDataListReceivedEventArgs args)
        {
            offList.Clear();
            foreach (OfflineDataInfo i in args.OfflineNotes)
            {
                Console.WriteLine(string.Format("offlien data list: {0}", i));
                offList.Add(i);
            }
        }

        /// <summary>
        /// Uses the same clamping and threshold as the status handler, but ignores
        /// isNotAlertBattery and calls MainFrm directly rather than through BeginInvoke, so every
        /// alarm at or below 30 notifies.
        /// </summary>
        private void MController_BatteryAlarmReceived(IPenClient sender, BatteryAlarmReceivedEventArgs args)
        {
            battery = args.Battery;

            Console.WriteLine(string.Format("battery alert: {0}", args.Battery));
            if (battery > 100 && battery < 128)
            {
                battery = 100;
            }

            if (battery <= 30 && Settings.Instance.IsBatteryAlertEnabled)
            {
                MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, System.Threading.Thread.CurrentThread);

                string msg = Str.DLG_BatteryAlert.Replace("#", battery.ToString());
                MainFrm.GetInstance().ShowNotification(msg, 3000);

                isNotAlertBattery = false;
            }
        }

        private async void MController_OfflineDataDownloadStarted(IPenClient sender, object args)
        {
            Console.WriteLine("Offline Data Download. Start: " + mac);
            // Download progress is tracked only by offlineState; OfflineDownloadFinished sets it
            // back to NONE.
            offlineState = OFFLINE_STATE.RECEIVING;
        }

        /// <summary>
        /// Each dot gets fForce = Force / maxForce, capped at 1. With maxForce 1023, a force of 512
        /// gives about 0.50 and 1200 gives 1. Dots are appended to the list for their
        /// section.owner.note, with no page in the key.
        /// </summary>
        private async void MController_OfflineStrokeReceived(IPenClient sender, OfflineStrokeReceivedEventArgs args)
        {
            offlineState = OFFLINE_STATE.RECEIVING;
            if (isDelete) return;
            foreach (Melrirel.Net.Stroke stroke in args.Strokes)
            {
                string noteCode = $"{stroke.Section}.{stroke.Owner}.{stroke.Note}";

                foreach (Melrirel.Net.Dot dot in stroke)
                {
                    CDot myDot = new CDot(dot);
                    myDot.fForce = (float)myDot.Force / maxForce;
                    myDot.fForce = myDot.fForce > 1 ? 1 : myDot.fForce;
                    offData[noteCode].Add(myDot);
                }
            }
        }

        /// <summary>
        /// Asks the pen for a fresh offline list, which replaces offList when
        /// OfflineDataListReceived handles it, and clears isDelete so later strokes are kept.
        /// </summary>
        private async void MController_OfflineDownloadFinished(IPenClient sender, SimpleResultEventArgs args)
        {
            Console.WriteLine("Offline Data Download. Complete: " + mac);
            penController.RequestOfflineDataList();
            offlineState = OFFLINE_STATE.NONE;
            isDelete = false;
        }

        /// <summary>
        /// Because this is async void, callers continue before the Bluetooth disconnect completes.
        /// Once the disconnect returns, the current time in Unix milliseconds is written to
        /// UserDisconnectPenMacList under this MAC.
        /// </summary>
        public async void Disconnect(bool isNoticeOff = false)
        {
            if (isNoticeOff)
            {
                // doNotNoti is raised only around the client disconnect and lowered again
                // afterward.
                doNotNoti = true;
            }
            if (type == TYPE.HID)
            {
                HIDPenClient.Disconnect();
            }
            else
            {
                await (penClient?.Disconnect());
            }
            if (isNoticeOff)
            {
                doNotNoti = false;
            }
            MainFrm.GetInstance().UserDisconnectPenMacList[mac] = DateTimeOffset.Now.ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// Starts a connection only from WAITING; any other state just logs. Registered pens have
        /// their stored password decrypted first, so PasswordRequested can send it without a
        /// prompt. A 10-second timer then guards the attempt, and the pen is shown as connecting in
        /// the left panel.
        /// </summary>
        public async void Connect(bool isAuto = false)
        {
            MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, System.Threading.Thread.CurrentThread);
            isAutoConnectMode = isAuto;

            if (state == CONNETCTION_STATE.WAITING)
            {

                // check bluetooth
                if (!Settings.Instance.IsBluetoothOK)
                {
                    int bluetoothState = MainFrm.GetInstance().CheckBluetoothAdapter();

                    // Only manual connects stop on adapter states 1 and 2. Auto connects, and any
                    // other state, fall through and mark Bluetooth as OK.
                    if (!isAutoConnectMode)
                    {
                        if (bluetoothState == 1)
                        {
                            MainFrm.GetInstance().BeginInvoke((MethodInvoker)delegate
                            {
                                MainFrm.GetInstance().MessageBoxShow(Str.DLG_BluetoothOff, MessageBoxButtons.OK, MessageBoxIcon.None);
                            });
                            return;
                        }
                        else if (bluetoothState == 2) // LE not supported
                        {
                            MainFrm.GetInstance().BeginInvoke((MethodInvoker)delegate
                            {
                                MainFrm.GetInstance().MessageBoxShow(Str.DLG_BluetoothNotSupportLE, MessageBoxButtons.OK, MessageBoxIcon.None);
                            });
                            return;
                        }
                    }
                    Settings.Instance.IsBluetoothOK = true;
                }

                state = CONNETCTION_STATE.CONNECTING;
                password = "";


                // A pen counts as registered when MainFrm.penList holds an entry with the same
                // MAC. Without a database connection the attempt is abandoned and the state goes
                // back to WAITING.
                if (MainFrm.GetInstance().penList.Find(x => x.mac == mac) != null)                // this pen is registered
                {
                    if (MainFrm.GetInstance().PrimaryDbConn == null)
                    {
                        state = CONNETCTION_STATE.WAITING;
                        return;
                    }

                    try
                    {
                        using (SQLiteCommand command = new SQLiteCommand(MainFrm.GetInstance().PrimaryDbConn))
                        {
                            command.CommandText = "SELECT password FROM pens WHERE mac = @mac";
                            command.Parameters.AddWithValue("@mac", mac);
                            object scalar = command.ExecuteScalar();
                            // A stored empty or NULL value leaves password empty, which makes
                            // PasswordRequested prompt instead of sending automatically.
                            password = (scalar == null || scalar == DBNull.Value || (string)scalar == "" ? "" : Encryption.Decrypt((string)scalar, MainFrm.GetInstance().encryptKeySettings));
                        }
                    }
                    catch (SQLiteException e)
                    {
                        // A database error is reported, and the attempt continues with an empty
                        // password.
                        SentryService.Instance.Capture(e, null);
                    }
                }

                lock (connectTimerLock)
                {
                    if (connectTimer != null)
                    {
                        connectTimer.Elapsed -= new System.Timers.ElapsedEventHandler(OnTimer);
                        connectTimer.Stop();
                        connectTimer.Close();
                        connectTimer = null;
                    }
                    connectTimer = new System.Timers.Timer(10000);  // 10s 동안 연결 안되면 실패
                    connectTimer.Stop();
                    // Enabled = true starts the countdown. The Connected handler tears the timer
                    // down when the link comes up; otherwise OnTimer fires.
                    connectTimer.Enabled = true;
                    connectTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimer);
                }


                Panels.LeftPenPanel.GetInstance().AddConnecting(mac);

                Console.WriteLine("Before try Connecting... : " + mac);

                // For an HID instance penClient is null, so no connect call is made here and only
                // the timer ends the attempt.
                penClient?.Connect(mac);
                Console.WriteLine("Try Connecting... : " + mac);
            }
            else
            {
                Console.WriteLine("Already trying to connect... : " + mac);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. If the pen has not reached AUTHORIZED, state goes back to
        /// WAITING, the timer is torn down under the lock, and the UI delegate shows the failure
        /// for manual connects before refreshing the panels. DeleteConnecting is also called at the
        /// end in every case.
        /// </summary>
        private void OnTimer(object sender, ElapsedEventArgs e)
        {
            if (state != CONNETCTION_STATE.AUTHORIZED)
            {
                state = CONNETCTION_STATE.WAITING;

                lock (connectTimerLock)
                {
                    if (connectTimer != null)
                    {
                        connectTimer.Elapsed -= new System.Timers.ElapsedEventHandler(OnTimer);
                        connectTimer.Stop();
                        connectTimer.Close();
                        connectTimer = null;
                    }
                }

                MainFrm.GetInstance().BeginInvoke((MethodInvoker)delegate
                {
                    if (!isAutoConnectMode)
                    {
                        string subMsg = Str.DLG_ConnectionFailed;
                        // For example, the first and second manual timeouts show
                        // DLG_ConnectionFailed, and the third shows DLG_ConnectionFailed3 and
                        // resets the count to 0.
                        if (++failCount >= 3)
                        {
                            failCount = 0;
                            subMsg = Str.DLG_ConnectionFailed3;
                        }
                        // While the scan dialog is open the message is owned by it; otherwise the
                        // main form is shown after the message.
                        if (scanState == SCAN_STATE.SCANNING && dlgScan != null) // on scan window
                        {
                            MainFrm.GetInstance().MessageBoxShow(dlgScan, subMsg, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                        else // on profile window
                        {
                            MainFrm.GetInstance().MessageBoxShow(subMsg, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            MainFrm.GetInstance().ShowMainForm();
                        }
                    }

                    Panels.RightPenPanel.GetInstance().SetPenList();

                    state = CONNETCTION_STATE.WAITING;
                    Panels.LeftPenPanel.GetInstance().DeleteConnecting(mac);
                });
            }
            Panels.LeftPenPanel.GetInstance().DeleteConnecting(mac);
        }

        /// <summary>
        /// Sends the new name to the neonote2 profile over a live Bluetooth client and returns true
        /// once the request is sent. The outcome arrives in the WriteValue branch of
        /// Mcontroller_PenProfileReceived, which then writes melrovex. It returns true without
        /// sending when the name already matches, and false when there is no live Bluetooth client.
        /// </summary>
        public bool ChangePenName(string newName)
        {
            // Stored before the equality check, so the WriteValue branch commits this value even
            // when it came from the automatic first naming.
            penProfileNameBefore = newName;

            if (profileName == newName)
            {
                // don't change penName(SystemName). data already updated
                return true;
            }

            byte[][] datas = new byte[1][];
            datas[0] = System.Text.Encoding.UTF8.GetBytes(newName);
            if (penClient != null && penClient.Alive)
            {
                isInitialSetName = false;
                isNeoStudioProfileChange = true;
                penController.WriteProfileValues("neonote2", Settings.NeoStudioProfilePassword, new string[] { "N_name" }, datas);
            }
            else
            {
                return false;
            }
            return true;

        }

        /// <summary>
        /// Second step of a rename, called after the neonote2 write succeeds. Clearing
        /// isNeoStudioProfileChange makes the next WriteValue reply count as the melrovex step;
        /// without a live client nothing is sent and the flag is left as it was.
        /// </summary>
        private void ChangePenNameNeoNote(string newName)
        {
            byte[][] datas = new byte[1][];
            datas[0] = System.Text.Encoding.UTF8.GetBytes(newName);
            if (penClient != null && penClient.Alive)
            {
                isNeoStudioProfileChange = false;
                penController.WriteProfileValues("melrovex", Settings.BrareNorProfilePassword, new string[] { "N_name" }, datas);
            }
        }

        /// <summary>
        /// A null old password is sent as empty. On success only the in-memory password changes;
        /// this method does not write the pens table.
        /// </summary>
        public bool ChangePassword(string oldPassword, string newPassword)
        {
            if (oldPassword == null)
            {
                oldPassword = "";
            }
            if (penClient != null && penClient.Alive)
            {
                bool result = penController.SetPassword(oldPassword, newPassword);
                if (result)
                {
                    password = newPassword;
                }
                return result;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Nothing is returned here; battery changes only when a status reply is handled.
        /// </summary>
        public void RefreshBattery()
        {
            if (penClient != null && penClient.Alive)
            {
                penController.RequestPenStatus();
            }
        }

        /// <summary>
        /// Offline strokes are stored in offData under their section.owner.note key, so a list for
        /// that key has to exist first.
        /// </summary>
        public void DownloadOfflineData(int section, int owner, int book)
        {
            penController?.RequestOfflineData(section, owner, book, true);
        }

        /// <summary>
        /// Calibration calls go straight to HIDPenClient, which is null on a Bluetooth instance.
        /// </summary>
        public void SetCalibrationStart()
        {
            HIDPenClient.SetCalibrationStart();
        }

        public void SetCalibrationEnd()
        {
            HIDPenClient.SetCalibrationEnd();
        }

        public void SetCalibration(CDot[] dots)
        {
            HIDPenClient.SetCalibration(dots);
        }

        public void ClearCalibration()
        {
            // Clears calibration by passing null to SetCalibration.
            HIDPenClient.SetCalibration(null);
        }
    }
}
