/*
 * Shows the state of a removable storage device described by an R100 model. That state is used and
 * total space, the firmware version with a download button, notices, and buttons to delete the
 * device's data, eject it or start a transfer. Controls are created in InitializeComponent and the
 * constructor, styled and placed once in Load, and then rebuilt by RefreshPanels from the data
 * field and the Settings flags. RefreshPanels runs on every Paint of the control and of the notice
 * panel, so callers update the view by calling SetData or SetSize, which repaint. Before each
 * rebuild the drive's sizes are read again from DriveInfo; if the drive can't be read, data is
 * dropped and the no-device picture and label are shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Agent.Dialogs;
using Agent.Models;
using Agent.Properties;
using Agent.Utils;
using MetroFramework.Controls;
using MetroFramework.Drawing;     
using MetroFramework.Forms;       
using System.Reflection.Emit;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Microsoft.Win32;
using SentryDotnetDiagnostics;

namespace Agent.Panels
{
    /// <summary>
    /// The constructor is private, so the one instance comes from GetInstance. Every layout size,
    /// font and color is read from MainFrm's single instance.
    /// </summary>
    public class RightR100Panel : MetroUserControl
    {
        /// <summary>
        /// Holds the one panel created by GetInstance; it stays null until the first call.
        /// </summary>
        private static RightR100Panel instance = null;

        /// <summary>
        /// Error reporter that imgFirmDown_Click passes caught exceptions to.
        /// </summary>
        public static SentryService sentry = SentryService.Instance;

        /// <summary>
        /// Creates the panel on the first call and returns that same object on every later call.
        /// </summary>
        public static RightR100Panel GetInstance()
        {
            if (instance == null)
            {
                instance = new RightR100Panel();
            }
            return instance;
        }

        System.Windows.Forms.Label title;
        /// <summary>
        /// The device being shown; null means there is no device. UpdateDriveData resets it to null
        /// when the drive can no longer be read, which sends RefreshPanels into its no-device
        /// branch.
        /// </summary>
        Agent.Models.R100 data = null;
        
        /// <summary>
        /// The no-device picture and label are visible only when the device flag is off or data is
        /// null.
        /// </summary>
        PictureBox imgNoDevice = new PictureBox();
        System.Windows.Forms.Label labelNoDevice = new System.Windows.Forms.Label();

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panelNotice;
        private System.Windows.Forms.Label labelDataTransfer1;
        private System.Windows.Forms.Label labelPlay4;
        private System.Windows.Forms.Label labelPlay2;
        private System.Windows.Forms.Label labelPlay1;
        private System.Windows.Forms.Label labelDataTransfer3;
        private System.Windows.Forms.Label labelDataTransfer2;

        private System.Windows.Forms.Panel panelFirmware;

        private System.Windows.Forms.Panel panelSpace;
        private System.Windows.Forms.Label labelFirmVersion;
        private System.Windows.Forms.Label labelFirmUpdate;

        private System.Windows.Forms.Label labelFreePercent;
        private System.Windows.Forms.Label labelMaxSpace;
        private System.Windows.Forms.Label labelUsingSpace;
        private System.Windows.Forms.Label labelStorageSpace;

        private System.Windows.Forms.Button btnFormat;
        private System.Windows.Forms.Button btnDisconnect;
        private System.Windows.Forms.Button btnDataTransfer;

        // images
        PictureBox imgStorage   = new PictureBox();
        /// <summary>
        /// Graph image chosen from the percent used. RefreshPanels moves labelFreePercent inside it
        /// so the percent text is drawn on top of the graph.
        /// </summary>
        PictureBox imgFreeStorage2 = new PictureBox();

        PictureBox imgFirmware  = new PictureBox();
        /// <summary>
        /// Small marker beside the firmware title, shown together with imgFirmDown when the
        /// device's firmware is older than the latest one.
        /// </summary>
        PictureBox imgNewFirmware = new PictureBox();
        /// <summary>
        /// imgFirmDown and imgFirmComplete share one spot, and RefreshPanels shows exactly one of
        /// them while a device is shown.
        /// </summary>
        PictureBox imgFirmDown  = new PictureBox();
        PictureBox imgFirmComplete  = new PictureBox();

        /// <summary>
        /// Corner grip whose mouse events are handed to MainFrm's own handlers.
        /// </summary>
        PictureBox btnScroll = new PictureBox();

        private RightR100Panel()
        {
            // This must run first, because it creates the labels, panels and buttons that Load and
            // RefreshPanels use.
            this.InitializeComponent();

            // Turns off the font scaling that InitializeComponent set, so the fixed pixel sizes
            // used in Load and RefreshPanels stay as written.
            this.AutoScaleMode = AutoScaleMode.None;

            // The title sits at MainFrm's title location, and RefreshPanels never moves it.
            title = new System.Windows.Forms.Label()
            {
                AutoSize = true,
                Text = "RECO Manager",
                Font = MainFrm.GetInstance().largeTitle,
                ForeColor = MainFrm.GetInstance().colorTitle,
                Location = MainFrm.GetInstance().locationTitle
            };
            this.Controls.Add(title);
        }


        /// <summary>
        /// Runs once when the control loads. It applies fonts, colors and button styles, puts the
        /// pictures into their panels and sets first positions; RefreshPanels later moves most of
        /// these to follow the current panel width.
        /// </summary>
        private void RightR100Panel_Load(object sender, EventArgs e)
        {
            Size panelSize = MainFrm.GetInstance().sizeRightPanel;


            imgNoDevice.Image = Resources.ic_noreco;
            imgNoDevice.Size = new Size(120, 120);
            // Centers the picture across the width and puts its bottom edge at the vertical
            // middle; for a 900 × 800 panel that gives (390, 280).
            imgNoDevice.Location = new Point((panelSize.Width - imgNoDevice.Size.Width) / 2, panelSize.Height / 2 - imgNoDevice.Size.Height);
            this.Controls.Add(imgNoDevice);

            labelNoDevice.AutoSize = true;
            labelNoDevice.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            labelNoDevice.Font = MainFrm.GetInstance().h1;
            labelNoDevice.ForeColor = MainFrm.GetInstance().f2;
            this.Controls.Add(labelNoDevice);

            Util.SetBtnOption(ref btnFormat, Util.BUTTON_SIZE.SMALL, Util.BUTTON_COLOR_1.NORMAL);
            Util.SetBtnOption(ref btnDisconnect, Util.BUTTON_SIZE.SMALL, Util.BUTTON_COLOR_1.NORMAL);
            Util.SetBtnOption(ref btnDataTransfer, Util.BUTTON_SIZE.LARGE, Util.BUTTON_COLOR_2.ORANGE);

            imgFreeStorage2.Size = new Size(60, 60);

            imgStorage.Image = Resources.ic_con_storage;
            imgStorage.BackColor  = MainFrm.GetInstance().bg2;
            imgStorage.Size = new Size(60, 60);
            imgStorage.Location = new Point(10, 10);

            imgFirmware.Image = Resources.ic_con_firmware;
            imgFirmware.BackColor = MainFrm.GetInstance().bg2;
            imgFirmware.Size = new Size(60, 60);
            imgFirmware.Location = new Point(10, 10);

            imgFirmDown.Image = Resources.btn_firmware_down;
            imgFirmDown.BackColor = MainFrm.GetInstance().bg2;
            imgFirmDown.Size = new Size(60, 60);
            imgFirmDown.Location = new Point(740, 10);
            imgFirmDown.Click += new EventHandler(this.imgFirmDown_Click);
            imgFirmDown.Cursor = Cursors.Hand;

            imgFirmComplete.Image = Resources.btn_firmware_complete;
            imgFirmComplete.BackColor = MainFrm.GetInstance().bg2;
            imgFirmComplete.Size = new Size(60, 60);
            imgFirmComplete.Location = new Point(740, 10);

            imgNewFirmware.Image = Resources.ic_update;
            imgNewFirmware.BackColor = MainFrm.GetInstance().bg2;
            imgNewFirmware.Size = new Size(6, 6);
            imgNewFirmware.Location = new Point(238, 15);

            labelStorageSpace.Font = MainFrm.GetInstance().h1;
            labelUsingSpace.Font = MainFrm.GetInstance().c1;
            labelMaxSpace.Font = MainFrm.GetInstance().c1;
            labelFreePercent.Font = MainFrm.GetInstance().c2b;

            labelFirmUpdate.Font = MainFrm.GetInstance().h1;
            labelFirmVersion.Font = MainFrm.GetInstance().c1;

            labelDataTransfer1.Font = MainFrm.GetInstance().c1;
            labelDataTransfer2.Font = MainFrm.GetInstance().c2;
            labelDataTransfer3.Font = MainFrm.GetInstance().c2;

            labelPlay1.Font = MainFrm.GetInstance().c1;
            labelPlay2.Font = MainFrm.GetInstance().c2;
            labelPlay4.Font = MainFrm.GetInstance().c2;

            labelStorageSpace.ForeColor = MainFrm.GetInstance().f2;
            labelUsingSpace.ForeColor = MainFrm.GetInstance().f4;
            labelMaxSpace.ForeColor = MainFrm.GetInstance().f3;

            labelFreePercent.ForeColor = MainFrm.GetInstance().f1;
            labelFreePercent.BackColor = Color.Transparent;

            labelFirmUpdate.ForeColor = MainFrm.GetInstance().f2;
            labelFirmVersion.ForeColor = MainFrm.GetInstance().f3;

            labelDataTransfer1.ForeColor = MainFrm.GetInstance().f3;
            labelDataTransfer2.ForeColor = MainFrm.GetInstance().f3;
            labelDataTransfer3.ForeColor = MainFrm.GetInstance().f3;

            labelPlay1.ForeColor = MainFrm.GetInstance().f3;
            labelPlay2.ForeColor = MainFrm.GetInstance().f3;
            labelPlay4.ForeColor = MainFrm.GetInstance().f3;

            panelSpace.Size = new Size(820, 80);
            panelSpace.Location = new Point(40, 105);
            panelSpace.Controls.Add(imgStorage);
            panelSpace.Controls.Add(imgFreeStorage2);
            this.Controls.Add(panelSpace);

            panelFirmware.Size = new Size(820, 80);
            panelFirmware.Location = new Point(40, 195);
            panelFirmware.Controls.Add(imgFirmware);
            panelFirmware.Controls.Add(imgFirmDown);
            panelFirmware.Controls.Add(imgFirmComplete);
            panelFirmware.Controls.Add(imgNewFirmware);
            this.Controls.Add(panelFirmware);

            panelNotice.Size = new Size(820, 246);
            panelNotice.Location = new Point(40, 295);
            this.Controls.Add(panelNotice);

            btnScroll.Image = Resources.scroll_area;
            btnScroll.Size = new Size(19, 19);
            // Puts the grip in the bottom right corner using this control's current size;
            // RefreshPanels later places it by sizeRightPanel instead.
            btnScroll.Location = new Point(this.Size.Width - btnScroll.Size.Width, this.Size.Height - btnScroll.Size.Height);

            // Drags that start on the grip reach MainFrm's mouse handlers, which receive the
            // picture box as sender.
            btnScroll.MouseMove += MainFrm.GetInstance().MainFrm_MouseMove;
            btnScroll.MouseDown += MainFrm.GetInstance().MainFrm_MouseDown;
            btnScroll.MouseUp += MainFrm.GetInstance().MainFrm_MouseUp;

            this.Controls.Add(btnScroll);

            this.Dock = DockStyle.Fill;
            this.Size = MainFrm.GetInstance().sizeRightPanel;
            this.Name = "RightR100Panel";
            this.UseCustomBackColor = true;
            this.BackColor = MainFrm.GetInstance().bg1;
            
            // Keeps the large button 40 pixels in from the right and bottom edges, whatever size
            // SetBtnOption gave it.
            btnDataTransfer.Location = new Point(panelSize.Width - btnDataTransfer.Size.Width - 40, panelSize.Height - btnDataTransfer.Size.Height - 40);

            this.Refresh();
        }

        /// <summary>
        /// Rebuilds the whole view. First it sets texts and layout, then visibility from
        /// IsR100Connected, then it refreshes drive sizes, and it fills in device details only if
        /// data survived that refresh. Both Paint handlers call it, so anything added here runs on
        /// every repaint.
        /// </summary>
        public void RefreshPanels()
        {
            Size panelSize = MainFrm.GetInstance().sizeRightPanel;

            // 텍스트 추가.
            btnDataTransfer.Text = Str.RECO_btnDataTransfer;
            btnDisconnect.Text   = Str.PEN_btnDisconnect;
            btnFormat.Text       = Str.RECO_btnFormat;

            labelNoDevice.Text = Str.RECO_labelNoDevice;

            // Centering uses the measured text width because the label sizes itself. Its top sits
            // 10 pixels below the middle, just under the picture's bottom edge.
            Size lableSize = TextRenderer.MeasureText(labelNoDevice.Text, labelNoDevice.Font);
            labelNoDevice.Location = new Point((panelSize.Width - lableSize.Width) / 2, panelSize.Height / 2 + 10);

            imgNoDevice.Location = new Point((panelSize.Width - imgNoDevice.Size.Width) / 2,
                                              panelSize.Height / 2 - imgNoDevice.Size.Height);

            // Each panel keeps a 40-pixel margin on both sides, so its width follows
            // sizeRightPanel while its height stays fixed.
            panelSpace.Size = new Size(panelSize.Width - 80, panelSpace.Size.Height);
            panelFirmware.Size = new Size(panelSize.Width - 80, panelFirmware.Size.Height);
            panelNotice.Size = new Size(panelSize.Width - 80, panelNotice.Size.Height);

            // For the 900-wide default size these give x = 630 and x = 750, the same as the
            // starting positions.
            btnFormat.Location = new Point(panelSize.Width - 270, btnFormat.Location.Y);
            btnDisconnect.Location = new Point(panelSize.Width - 150, btnDisconnect.Location.Y);
            
            btnDataTransfer.Location = new Point(panelSize.Width - btnDataTransfer.Width - 40, panelSize.Height - btnDataTransfer.Size.Height - 40);

            btnScroll.Location = new Point(panelSize.Width - btnScroll.Size.Width, panelSize.Height - btnScroll.Size.Height);

            labelDataTransfer1.Text = Str.RECO_labelReco1;
            labelDataTransfer2.Text = Str.RECO_labelReco2;
            labelDataTransfer3.Text = Str.RECO_labelReco3;

            labelPlay1.Text = Str.RECO_labelReco4;
            labelPlay2.Text = Str.RECO_labelReco5;
            labelPlay4.Text = Str.RECO_labelReco7;


            // Visibility is first set from the settings flag. The else branch below hides the
            // device parts again when data is null, even if the flag says connected.
            bool isR100Connected = Settings.Instance.IsR100Connected;
            bool isGuestLogOn    = Settings.Instance.IsGuestLogOn;
            btnFormat.Visible = isR100Connected;
            btnDisconnect.Visible = isR100Connected;
            panelSpace.Visible = isR100Connected;
            panelFirmware.Visible = isR100Connected;
            panelNotice.Visible = isR100Connected;
            btnDataTransfer.Visible = isR100Connected;

            imgNoDevice.Visible = !isR100Connected;
            labelNoDevice.Visible = !isR100Connected;


            // Must run before the device details below, because it refreshes the sizes they show
            // and may set data to null.
            UpdateDriveData();

            if (isR100Connected && data != null)
            {
                // Converts bytes to gigabytes by dividing by 1024 three times. With 16 GB total
                // and 10 GB free, used is 6, which the f2 branch shows as "6.00".
                float used = (data.memoryTotal - data.memoryFree) / 1024f / 1024f / 1024f;
                if (used == 0.0f)
                {
                    labelUsingSpace.Text = "0.00";
                }
                else
                {
                    string temp = String.Format("{0:f2}", used);
                    // Very small usage would round to zero at two decimals, so three and then four
                    // decimals are tried. For example, 0.004 gives "0.00" at f2 and "0.004" at f3,
                    // while 0.00004 ends as "0.0000".
                    if (temp == "0.00") { temp = String.Format("{0:f3}", used); }
                    if (temp == "0.000") { temp = String.Format("{0:f4}", used); }
                    labelUsingSpace.Text = temp;
                }

                Size textSize = TextRenderer.MeasureText(labelUsingSpace.Text, labelUsingSpace.Font);
                // Places the "GB / total" label right after the measured used-space text,
                // overlapping it by 4 pixels.
                labelMaxSpace.Location = new Point(labelUsingSpace.Location.X + textSize.Width - 4, labelMaxSpace.Location.Y);

                float max = data.memoryTotal / 1024f / 1024f / 1024f;
                string maxText = string.Format("GB / {0:f2} GB", max);
                labelMaxSpace.Text = maxText;

                // This value is the used share, not the free one: the free share is taken from 100
                // and 0.5 added before truncating, so the result comes out rounded to the nearest
                // whole percent. For 16 GB total and 10 GB free, 100 - 62.5 = 37.5 and 37.5 + 0.5
                // = 38, so the label shows "38 %".
                var percent = (float)data.memoryFree / (float)data.memoryTotal * 100.0f;
                percent = 100 - percent + 0.5f;

                labelFreePercent.Text = string.Format("{0} %", (int)percent);

                textSize = TextRenderer.MeasureText(labelFreePercent.Text, labelFreePercent.Font);
                // Centers the percent text on the 60 × 60 graph around (30, 30), one pixel lower;
                // a 30 × 12 text lands at (15, 25).
                labelFreePercent.Location = new Point(30 - textSize.Width / 2, 30 - textSize.Height / 2 + 1);

                // Picks one of the graph images by tens of percent used. 38 gives 3; a full drive
                // gives 100.5, shown as 100, index 10; an empty drive gives 0.5, shown as 0, index
                // 0.
                int index = (int)(percent / 10f);
                imgFreeStorage2.Image = MainFrm.GetInstance().ic_graph[index];
                imgFreeStorage2.Location = new Point(panelSpace.Size.Width - 80, 10);

                // From here on, the label's location counts from the graph image's corner, not
                // from panelSpace.
                labelFreePercent.Parent = imgFreeStorage2;

                labelFirmVersion.Text = "v " + data.firmVersion;

                imgFirmDown.Location = new Point(panelFirmware.Size.Width - 80, imgFirmDown.Location.Y);
                imgFirmComplete.Location = new Point(panelFirmware.Size.Width - 80, imgFirmComplete.Location.Y);

                // Both version strings are turned into numbers by Util.GetVersionNum with '.' and
                // 100. When the device's number is lower, the download button and marker show;
                // otherwise the complete image shows.
                if (Util.GetVersionNum(data.firmVersion, '.', 100L) < Util.GetVersionNum(data.lastFirmVersion, '.', 100L))
                {
                    imgFirmDown.Visible = true;
                    imgNewFirmware.Visible = true;
                    imgFirmComplete.Visible = false;
                }
                else
                {
                    imgFirmDown.Visible = false;
                    imgNewFirmware.Visible = false;
                    imgFirmComplete.Visible = true;
                }

                // CheckIsEmpty reads the drive's folders on every refresh. If there are no files,
                // or a guest is logged on, the format and transfer buttons are disabled and drawn
                // in btn4.
                bool isEmpty = CheckIsEmpty();
                bool canUseData = !isEmpty && !isGuestLogOn;
                btnFormat.Enabled = canUseData;
                btnDataTransfer.Enabled = canUseData;

                if (canUseData)
                {
                    btnFormat.ForeColor = MainFrm.GetInstance().f1;
                    btnFormat.BackColor = MainFrm.GetInstance().bg2;
                    btnDataTransfer.ForeColor = MainFrm.GetInstance().bg2;
                    btnDataTransfer.BackColor = MainFrm.GetInstance().btn3;
                }
                else
                {
                    btnFormat.ForeColor = MainFrm.GetInstance().bg2;
                    btnFormat.BackColor = MainFrm.GetInstance().btn4;
                    btnDataTransfer.ForeColor = MainFrm.GetInstance().bg2;
                    btnDataTransfer.BackColor = MainFrm.GetInstance().btn4;
                }
            }
            else
            {
                // Reached when the flag is off or UpdateDriveData dropped data; it repeats the
                // no-device state so both cases look the same.
                btnFormat.Visible = false;
                btnDisconnect.Visible = false;

                panelSpace.Visible = false;
                panelFirmware.Visible = false;
                panelNotice.Visible = false;
                btnDataTransfer.Visible = false;

                imgNoDevice.Visible = true;
                labelNoDevice.Visible = true;
            }
        }

        /// <summary>
        /// Stores the device and repaints; the repaint runs RefreshPanels, which reads the new
        /// data.
        /// </summary>
        public void SetData(Models.R100 data)
        {
            this.data = data;

            this.Refresh();
        }
        
        /// <summary>
        /// Sets only Enabled. The next RefreshPanels with a device shown recomputes Enabled from
        /// the guest setting and the file count.
        /// </summary>
        public void SetGuest(bool isGuest)
        {
            btnDataTransfer.Enabled = !isGuest;
            btnFormat.Enabled = !isGuest;
        }

        /// <summary>
        /// Deletion goes through InitializeData with its prompt, and the refresh afterwards updates
        /// the buttons for the emptied drive.
        /// </summary>
        private void btnFormat_Click(object sender, EventArgs e)
        {
            if (Settings.Instance.IsR100Connected)
            {
                this.InitializeData(isForced: false);
            }

            RefreshPanels();
        }

        /// <summary>
        /// Deletes every file listed in the PEN_DATA and REC folders at the drive's root, after a
        /// Yes/No prompt unless isForced skips it. Deletion stops at the first failure, and files
        /// already deleted stay deleted. The error is printed and passed to MainFrm.ErrorProcess.
        /// </summary>
        public void InitializeData(bool isForced = false)
        {
            if (isForced || MainFrm.GetInstance().MessageBoxShow(Str.DLG_RecoFormat, MessageBoxButtons.YesNo, MessageBoxIcon.None) == DialogResult.Yes)
            {
                try
                {
                    string devDataDir = data.drive + ":\\PEN_DATA";
                    string recDataDir = data.drive + ":\\REC";
                    FileInfo[] penDatInfo = Util.GetDirecotoryFiles(devDataDir);
                    FileInfo[] recDatInfo = Util.GetDirecotoryFiles(recDataDir);

                    // Only the files that Util.GetDirecotoryFiles lists are removed; the folders
                    // themselves are left in place.
                    foreach (FileInfo info in penDatInfo)
                    {
                        File.Delete(info.FullName);
                    }

                    foreach (FileInfo info in recDatInfo)
                    {
                        File.Delete(info.FullName);
                    }
                }
                catch (Exception x)
                {
                    Console.WriteLine("RightR100Panel.InitializeData() erorr: {0}", x.Message);
                    MainFrm.GetInstance().ErrorProcess(567, null, "");
                }
            }
        }

        /// <summary>
        /// Ejects the drive, then has MainFrm check for the device again, and shows a 3000 ms
        /// notice when notify-on-connect is on. Any exception is only printed to the console, so
        /// the user sees no message.
        /// </summary>
        private void btnDisconnect_Click(object sender, EventArgs e)
        {
            try
            {
                USBEject.GetInstance().Eject(data.drive);

                MainFrm.GetInstance().CheckR100();

                if (Settings.Instance.CanNotifyOnConnect)
                {
                    MainFrm.GetInstance().ShowNotification(Str.DLG_RecoRemoved, 3000);
                }
            }
            catch (Exception x)
            {
                Console.WriteLine("RightR100Panel.btnDisconnect_Click() erorr: {0}", x.Message);
            }
        }

        /// <summary>
        /// The transfer runs in a modal DlgR100DataTransfer given the current data, and the using
        /// declaration disposes the dialog when the block ends. The panel is refreshed whether or
        /// not the user agreed.
        /// </summary>
        private void btnDataTransfer_Click(object sender, EventArgs e)
        {
            try
            {
                if(Settings.Instance.IsR100Connected)
                {
                    if(MainFrm.GetInstance().MessageBoxShow(Str.DLG_RecoDataTransfer, MessageBoxButtons.YesNo, MessageBoxIcon.None) == DialogResult.Yes)
                    {
                        using DlgR100DataTransfer dialog = new DlgR100DataTransfer(data);
                        dialog.ShowDialog();
                    }
                }

                RefreshPanels();
            }
            catch (Exception x)
            {
                Console.WriteLine("RightR100Panel.btnDataTransfer_Click() erorr: {0}", x.Message);
            }
        }

        /// <summary>
        /// Re-reads the total size, free space and volume label of the data's drive so the shown
        /// numbers stay current. It does nothing when data is null.
        /// </summary>
        private void UpdateDriveData()
        {
            if (data == null)
            {
                return;
            }

            try
            {
                // Any failure here, such as a drive that is no longer present, falls to the catch
                // below.
                DriveInfo dninfo = new DriveInfo(data.drive);
                data.memoryTotal = dninfo.TotalSize;
                data.memoryFree = dninfo.TotalFreeSpace;
                data.volumeLabel = dninfo.VolumeLabel;
            }
            catch
            {
                data = null; // 현재 연결된 장치 없음.
            }
        }

        /// <summary>
        /// Copies the latest firmware file found by Util.GetLastFirmware for this device name to
        /// the drive's root under its own file name. An existing file of that name is not
        /// overwritten, and success is still reported in that case. Failures show the
        /// firmware-failed message and are sent to sentry.
        /// </summary>
        private void imgFirmDown_Click(object sender, EventArgs e)
        {
            if (Settings.Instance.IsR100Connected)
            {
                if (MainFrm.GetInstance().MessageBoxShow(Str.DLG_FirmwareAlert, MessageBoxButtons.YesNo, MessageBoxIcon.None) == DialogResult.Yes)
                {
                    try
                    {
                        string firmName = Util.GetLastFirmware(data.devName, isB03: false);

                        if (string.IsNullOrEmpty(firmName))
                        {
                            MainFrm.GetInstance().MessageBoxShow(Str.DLG_RECO_FirmFailed, MessageBoxButtons.OK, MessageBoxIcon.None);
                        }
                        else
                        {
                            FileInfo info = new FileInfo(firmName);

                            string destFile = data.drive + ":\\" + info.Name;

                            if (!File.Exists(destFile))
                            {
                                File.Copy(firmName, destFile);
                            }

                            MainFrm.GetInstance().MessageBoxShow(Str.DLG_RECO_FirmSuccess, MessageBoxButtons.OK, MessageBoxIcon.None);
                        }
                    }
                    catch (Exception x)
                    {
                        MainFrm.GetInstance().MessageBoxShow(Str.DLG_RECO_FirmFailed, MessageBoxButtons.OK, MessageBoxIcon.None);
                        sentry.Capture(x);
                    }
                }
            }
        }

        /// <summary>
        /// Draws a 1-pixel border in MainFrm's l2 color around the notice panel, then refreshes the
        /// whole view, so each repaint of the notice panel also runs RefreshPanels.
        /// </summary>
        private void noticePanel_Paint(object sender, PaintEventArgs e)
        {
            int borderWidth = 1;
            Color borderColor = MainFrm.GetInstance().l2;
            ControlPaint.DrawBorder(e.Graphics, panelNotice.ClientRectangle,
                borderColor, borderWidth, ButtonBorderStyle.Solid, // left
                borderColor, borderWidth, ButtonBorderStyle.Solid, // top
                borderColor, borderWidth, ButtonBorderStyle.Solid, // right
                borderColor, borderWidth, ButtonBorderStyle.Solid);// bottom

            RefreshPanels();
        }

        private void RightR100Panel_Paint(object sender, PaintEventArgs e)
        {
            RefreshPanels();
        }

        /// <summary>
        /// Returns true only when neither the PEN_DATA nor the REC folder holds any file; a missing
        /// folder counts as zero files. data must be set before calling.
        /// </summary>
        public bool CheckIsEmpty()
        {
            string devDataDir = data.drive + ":\\PEN_DATA";
            string recDataDir = data.drive + ":\\REC";

            int penCount = !Directory.Exists(devDataDir) ? 0 : Util.GetDirecotoryFiles(devDataDir).Length;
            int recCount = !Directory.Exists(recDataDir) ? 0 : Util.GetDirecotoryFiles(recDataDir).Length;

            if (penCount == 0 && recCount == 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// RefreshPanels positions everything from MainFrm's sizeRightPanel, not from newSize, so
        /// only this control's own Size comes from the argument.
        /// </summary>
        public void SetSize(Size newSize)
        {
            this.Size = new Size(newSize.Width, newSize.Height);

            RefreshPanels();
        }

        /// <summary>
        /// Disposes components only on an explicit dispose, then lets the base class release the
        /// child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Creates the child controls, gives them starting positions, sizes and texts for a 900 ×
        /// 800 panel, and wires the Click, Paint and Load handlers. RefreshPanels replaces most of
        /// these texts from Str; labelStorageSpace and labelFirmUpdate keep the texts set here.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelNotice = new System.Windows.Forms.Panel();
            this.labelPlay4 = new System.Windows.Forms.Label();
            this.labelPlay2 = new System.Windows.Forms.Label();
            this.labelPlay1 = new System.Windows.Forms.Label();
            this.labelDataTransfer3 = new System.Windows.Forms.Label();
            this.labelDataTransfer2 = new System.Windows.Forms.Label();
            this.labelDataTransfer1 = new System.Windows.Forms.Label();
            this.panelFirmware = new System.Windows.Forms.Panel();
            this.labelFirmVersion = new System.Windows.Forms.Label();
            this.labelFirmUpdate = new System.Windows.Forms.Label();
            this.panelSpace = new System.Windows.Forms.Panel();
            this.labelFreePercent = new System.Windows.Forms.Label();
            this.labelMaxSpace = new System.Windows.Forms.Label();
            this.labelUsingSpace = new System.Windows.Forms.Label();
            this.labelStorageSpace = new System.Windows.Forms.Label();
            this.btnFormat = new System.Windows.Forms.Button();
            this.btnDisconnect = new System.Windows.Forms.Button();
            this.btnDataTransfer = new System.Windows.Forms.Button();
            this.panelNotice.SuspendLayout();
            this.panelFirmware.SuspendLayout();
            this.panelSpace.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelNotice
            // 
            this.panelNotice.Controls.Add(this.labelPlay4);
            this.panelNotice.Controls.Add(this.labelPlay2);
            this.panelNotice.Controls.Add(this.labelPlay1);
            this.panelNotice.Controls.Add(this.labelDataTransfer3);
            this.panelNotice.Controls.Add(this.labelDataTransfer2);
            this.panelNotice.Controls.Add(this.labelDataTransfer1);
            this.panelNotice.Location = new System.Drawing.Point(40, 295);
            this.panelNotice.Name = "panelNotice";
            this.panelNotice.Size = new System.Drawing.Size(820, 246);
            this.panelNotice.TabIndex = 3;
            this.panelNotice.Paint += new System.Windows.Forms.PaintEventHandler(this.noticePanel_Paint);
            // 
            // labelPlay4
            // 
            this.labelPlay4.AutoSize = true;
            this.labelPlay4.Location = new System.Drawing.Point(45, 178);
            this.labelPlay4.Name = "labelPlay4";
            this.labelPlay4.Size = new System.Drawing.Size(69, 12);
            this.labelPlay4.TabIndex = 10;
            this.labelPlay4.Text = "데이터 이동";
            // 
            // labelPlay2
            // 
            this.labelPlay2.AutoSize = true;
            this.labelPlay2.Location = new System.Drawing.Point(45, 158);
            this.labelPlay2.Name = "labelPlay2";
            this.labelPlay2.Size = new System.Drawing.Size(69, 12);
            this.labelPlay2.TabIndex = 8;
            this.labelPlay2.Text = "데이터 이동";
            // 
            // labelPlay1
            // 
            this.labelPlay1.AutoSize = true;
            this.labelPlay1.Location = new System.Drawing.Point(30, 128);
            this.labelPlay1.Name = "labelPlay1";
            this.labelPlay1.Size = new System.Drawing.Size(69, 12);
            this.labelPlay1.TabIndex = 7;
            this.labelPlay1.Text = "데이터 이동";
            // 
            // labelDataTransfer3
            // 
            this.labelDataTransfer3.AutoSize = true;
            this.labelDataTransfer3.Location = new System.Drawing.Point(45, 80);
            this.labelDataTransfer3.Name = "labelDataTransfer3";
            this.labelDataTransfer3.Size = new System.Drawing.Size(69, 12);
            this.labelDataTransfer3.TabIndex = 6;
            this.labelDataTransfer3.Text = "데이터 이동";
            // 
            // labelDataTransfer2
            // 
            this.labelDataTransfer2.AutoSize = true;
            this.labelDataTransfer2.Location = new System.Drawing.Point(45, 60);
            this.labelDataTransfer2.Name = "labelDataTransfer2";
            this.labelDataTransfer2.Size = new System.Drawing.Size(69, 12);
            this.labelDataTransfer2.TabIndex = 5;
            this.labelDataTransfer2.Text = "데이터 이동";
            // 
            // labelDataTransfer1
            // 
            this.labelDataTransfer1.AutoSize = true;
            this.labelDataTransfer1.Location = new System.Drawing.Point(30, 30);
            this.labelDataTransfer1.Name = "labelDataTransfer1";
            this.labelDataTransfer1.Size = new System.Drawing.Size(69, 12);
            this.labelDataTransfer1.TabIndex = 4;
            this.labelDataTransfer1.Text = "데이터 이동";
            // 
            // panelFirmware
            // 
            this.panelFirmware.BackColor = System.Drawing.Color.White;
            this.panelFirmware.Controls.Add(this.labelFirmVersion);
            this.panelFirmware.Controls.Add(this.labelFirmUpdate);
            this.panelFirmware.Location = new System.Drawing.Point(40, 195);
            this.panelFirmware.Name = "panelFirmware";
            this.panelFirmware.Size = new System.Drawing.Size(820, 80);
            this.panelFirmware.TabIndex = 4;
            // 
            // labelFirmVersion
            // 
            this.labelFirmVersion.AutoSize = true;
            this.labelFirmVersion.Location = new System.Drawing.Point(78, 46);
            this.labelFirmVersion.Name = "labelFirmVersion";
            this.labelFirmVersion.Size = new System.Drawing.Size(41, 12);
            this.labelFirmVersion.TabIndex = 7;
            this.labelFirmVersion.Text = "v 1.0.5";
            // 
            // labelFirmUpdate
            // 
            this.labelFirmUpdate.AutoSize = true;
            this.labelFirmUpdate.Location = new System.Drawing.Point(76, 15);
            this.labelFirmUpdate.Name = "labelFirmUpdate";
            this.labelFirmUpdate.Size = new System.Drawing.Size(103, 12);
            this.labelFirmUpdate.TabIndex = 6;
            this.labelFirmUpdate.Text = "Firmware version";
            // 
            // panelSpace
            // 
            this.panelSpace.BackColor = System.Drawing.Color.White;
            this.panelSpace.Controls.Add(this.labelFreePercent);
            this.panelSpace.Controls.Add(this.labelMaxSpace);
            this.panelSpace.Controls.Add(this.labelUsingSpace);
            this.panelSpace.Controls.Add(this.labelStorageSpace);
            this.panelSpace.Location = new System.Drawing.Point(40, 105);
            this.panelSpace.Name = "panelSpace";
            this.panelSpace.Size = new System.Drawing.Size(820, 80);
            this.panelSpace.TabIndex = 5;
            // 
            // labelFreePercent
            // 
            this.labelFreePercent.AutoSize = true;
            this.labelFreePercent.Location = new System.Drawing.Point(770, 40);
            this.labelFreePercent.Name = "labelFreePercent";
            this.labelFreePercent.Size = new System.Drawing.Size(27, 12);
            this.labelFreePercent.TabIndex = 8;
            this.labelFreePercent.Text = "63%";
            // 
            // labelMaxSpace
            // 
            this.labelMaxSpace.AutoSize = true;
            this.labelMaxSpace.Location = new System.Drawing.Point(113, 46);
            this.labelMaxSpace.Name = "labelMaxSpace";
            this.labelMaxSpace.Size = new System.Drawing.Size(65, 12);
            this.labelMaxSpace.TabIndex = 7;
            this.labelMaxSpace.Text = "GB / 16GB";
            // 
            // labelUsingSpace
            // 
            this.labelUsingSpace.AutoSize = true;
            this.labelUsingSpace.Location = new System.Drawing.Point(78, 46);
            this.labelUsingSpace.Name = "labelUsingSpace";
            this.labelUsingSpace.Size = new System.Drawing.Size(27, 12);
            this.labelUsingSpace.TabIndex = 6;
            this.labelUsingSpace.Text = "7.44";
            // 
            // labelStorageSpace
            // 
            this.labelStorageSpace.AutoSize = true;
            this.labelStorageSpace.Location = new System.Drawing.Point(76, 15);
            this.labelStorageSpace.Name = "labelStorageSpace";
            this.labelStorageSpace.Size = new System.Drawing.Size(73, 12);
            this.labelStorageSpace.TabIndex = 5;
            this.labelStorageSpace.Text = "Used space";
            // 
            // btnFormat
            // 
            this.btnFormat.Location = new System.Drawing.Point(630, 35);
            this.btnFormat.Name = "btnFormat";
            this.btnFormat.Size = new System.Drawing.Size(110, 30);
            this.btnFormat.TabIndex = 6;
            this.btnFormat.Text = "데이터 초기화";
            this.btnFormat.UseVisualStyleBackColor = true;
            this.btnFormat.Click += new System.EventHandler(this.btnFormat_Click);
            // 
            // btnDisconnect
            // 
            this.btnDisconnect.Location = new System.Drawing.Point(750, 35);
            this.btnDisconnect.Name = "btnDisconnect";
            this.btnDisconnect.Size = new System.Drawing.Size(110, 30);
            this.btnDisconnect.TabIndex = 7;
            this.btnDisconnect.Text = "연결해제";
            this.btnDisconnect.UseVisualStyleBackColor = true;
            this.btnDisconnect.Click += new System.EventHandler(this.btnDisconnect_Click);
            // 
            // btnDataTransfer
            // 
            this.btnDataTransfer.Location = new System.Drawing.Point(660, 715);
            this.btnDataTransfer.Name = "btnDataTransfer";
            this.btnDataTransfer.Size = new System.Drawing.Size(199, 66);
            this.btnDataTransfer.TabIndex = 8;
            this.btnDataTransfer.Text = "데이터 이동";
            this.btnDataTransfer.UseVisualStyleBackColor = true;
            this.btnDataTransfer.Click += new System.EventHandler(this.btnDataTransfer_Click);
            // 
            // RightR100Panel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnDataTransfer);
            this.Controls.Add(this.btnDisconnect);
            this.Controls.Add(this.btnFormat);
            this.Controls.Add(this.panelSpace);
            this.Controls.Add(this.panelFirmware);
            this.Controls.Add(this.panelNotice);
            this.Name = "RightR100Panel";
            this.Size = new System.Drawing.Size(900, 800);
            this.UseCustomBackColor = true;
            this.Load += new System.EventHandler(this.RightR100Panel_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.RightR100Panel_Paint);
            this.panelNotice.ResumeLayout(false);
            this.panelNotice.PerformLayout();
            this.panelFirmware.ResumeLayout(false);
            this.panelFirmware.PerformLayout();
            this.panelSpace.ResumeLayout(false);
            this.panelSpace.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
