/*
 * Imports a pen's stored data from its USB drive into the local store and shows the progress in a
 * modal dialog. When the form is shown, DataTransfer runs each stage on the UI thread and awaits
 * the slow work. It first joins runs of related WAV recordings from the REC folder into temp
 * files. It then parses T stroke files and C dot files from PEN_DATA, checking their byte
 * checksums, and transcodes each WAV to a mono M4A in a per-account folder. Last, it inserts the
 * strokes in one transaction and links each stroke to the recording whose time span holds it. A
 * failed stage reports an error code through MainFrm, deletes the M4A files listed in
 * recordInfoList and closes the dialog with Cancel. On success, Finish shows a completion view and
 * enables OK.
 */
using Agent.Models;
using Agent.Panels;
using MetroFramework.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Windows.Foundation;
using Windows.Media.MediaProperties;
using Windows.Media.Transcoding;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Size = System.Drawing.Size;

namespace Agent.Dialogs {
    public partial class DlgR100DataTransfer : MetroForm
    {
        /// <summary>
        /// One entry for each M4A made in this run, added only after its transcode succeeds. The
        /// linking step reads it to find the recording for each stroke, and CleanM4a reads it to
        /// delete the files again on cancel or error.
        /// </summary>
        private List<RecordInfo> recordInfoList = new List<RecordInfo>();

        private enum SCENE
        {
            NONE, WORKING, COMPLETE
        }
        /// <summary>
        /// Moves from NONE to WORKING when DataTransfer starts and to COMPLETE in Finish. From
        /// COMPLETE on, the close and cancel buttons do nothing, so only OK can close the dialog.
        /// </summary>
        private SCENE state = SCENE.NONE;
        /// <summary>
        /// Number of steps in the "n / total" counter, set in DataTransfer once the WAV groups are
        /// known.
        /// </summary>
        private int totalCount;

        private enum WORK_STATE
        {
            NONE, WORKING, COMPLETE, CANCEL, ERROR
        }

        private R100 data;
        /// <summary>
        /// Set by any parse or transcode failure. DataTransfer checks it after each offline file
        /// and after the audio loop, and then stops.
        /// </summary>
        private bool isError;
        private FileInfo[] offlineFiles;
        private FileInfo[] recordFiles;
        private string saveDirectory;
        /// <summary>
        /// Set from data.drive as "&lt;drive&gt;:\PEN_DATA"; recordDataPath is "&lt;drive&gt;:\REC"
        /// on the same drive.
        /// </summary>
        private string offlineDataPath;
        private string recordDataPath;

        public DlgR100DataTransfer( R100 data)
        {
            InitializeComponent();

            // Sets the language for the current thread before Load assigns the Str texts to the
            // controls.
            MainFrm.GetInstance().SetLanguage(Settings.Instance.Language, Thread.CurrentThread);

            this.data = data;
            this.Icon = Agent.Properties.Resources.logo;
        }

        /// <summary>
        /// Lays out the dialog at run time in place of the designer positions. The progress view is
        /// shown first, and the completion controls stay hidden until Finish.
        /// </summary>
        private void DlgR100DataTransfer_Load(object sender, EventArgs e)
        {
            labelTitle.Text = Str.RECO_RecoDataTransferTitle;
            labelTitle.Font = MainFrm.GetInstance().title;
            labelTitle.ForeColor = MainFrm.GetInstance().f1;
            labelTitle.Location = new System.Drawing.Point(40, 40);

            btnCancel.Text = Str.Cancel;
            btnCancel.Location = new System.Drawing.Point(470, 420);
            Util.SetBtnOption(ref btnCancel, Util.BUTTON_SIZE.MEDIUM, Util.BUTTON_COLOR.GRAY);
            btnOK.Text = Str.OK;
            btnOK.Location = new System.Drawing.Point(620, 420);
            Util.SetBtnOption(ref btnOK, Util.BUTTON_SIZE.MEDIUM, Util.BUTTON_COLOR.BLUE);

            labelPercent.Font = MainFrm.GetInstance().largeTitle;
            labelPercent.ForeColor = MainFrm.GetInstance().f2;

            labelFileCount.Font = MainFrm.GetInstance().c1;
            labelFileCount.ForeColor = MainFrm.GetInstance().f3;

            progressBar.UseCustomForeColor = true;
            progressBar.ForeColor = MainFrm.GetInstance().btn3;
            progressBar.Value = 0;
            progressBar.Maximum = 100;

            labelNotice0.Text = Str.RECO_TransAudioPre;
            labelNotice0.Font = MainFrm.GetInstance().c3;
            labelNotice0.ForeColor = MainFrm.GetInstance().f3;

            labelNotice1.Text = Str.RECO_RecoNotice1;
            labelNotice1.Font = MainFrm.GetInstance().c3;
            labelNotice1.ForeColor = MainFrm.GetInstance().f3;

            labelNotice2.Text = Str.RECO_RecoNotice2;
            labelNotice2.Font = MainFrm.GetInstance().c3;
            labelNotice2.ForeColor = MainFrm.GetInstance().f3;
            Size labelNotice1Size = TextRenderer.MeasureText(labelNotice1.Text, labelNotice1.Font);
            // Puts labelNotice2 6 pixels below the measured height of labelNotice1's text, so the
            // two notices do not overlap whatever the language.
            labelNotice2.Location = new System.Drawing.Point(labelNotice1.Location.X, labelNotice1.Location.Y + labelNotice1Size.Height + 6);

            panelMain.BorderStyle = BorderStyle.FixedSingle;

            labelComplete.Font = MainFrm.GetInstance().title;
            labelComplete.ForeColor = MainFrm.GetInstance().f2;
            labelLocation.Font = MainFrm.GetInstance().h3;
            labelLocation.ForeColor = MainFrm.GetInstance().f2;
            labelLocation2.Font = MainFrm.GetInstance().c2;
            labelLocation2.ForeColor = MainFrm.GetInstance().f3;
            labelComplete.Text = Str.DLG_RecoDataComplete;
            labelLocation.Text = Str.RECO_RecoLocation;
            labelLocation2.Text = Settings.Instance.SaveLocation;

            Size labelCompleteSize = TextRenderer.MeasureText(labelComplete.Text, labelComplete.Font);
            // Centres the completion text across the panel width at y = 160. For example, a
            // 200-pixel text in the 720-pixel panel starts at x = 260.
            labelComplete.Location = new System.Drawing.Point((panelMain.Size.Width - labelCompleteSize.Width) / 2, 160);

            Size labelLocationSize = TextRenderer.MeasureText(labelLocation.Text, labelLocation.Font);
            Size labelLocation2Size = TextRenderer.MeasureText(labelLocation2.Text, labelLocation2.Font);
            // Centres the label and the path as one unit. labelLocation2 starts right after the
            // label's measured width, 2 pixels lower.
            labelLocation.Location = new System.Drawing.Point((panelMain.Size.Width - (labelLocationSize.Width + labelLocation2Size.Width)) / 2, 202);
            labelLocation2.Location = new System.Drawing.Point((panelMain.Size.Width - (labelLocationSize.Width + labelLocation2Size.Width)) / 2 + labelLocationSize.Width, 204);

            imgComplete.Visible = false;
            labelComplete.Visible = false;
            labelLocation.Visible = false;
            labelLocation2.Visible = false;

            // OK stays disabled until Finish, so the dialog cannot report OK before the import
            // ends.
            btnOK.Enabled = false;
        }

        /// <summary>
        /// Starts the import only once the form is visible. DataTransfer is async void, so this
        /// handler returns at its first await.
        /// </summary>
        private void DlgR100DataTransfer_Shown(object sender, EventArgs e)
        {
            DataTransfer();
        }

        /// <summary>
        /// Once the import is complete this does nothing; before that, CancelProcess asks the user
        /// to confirm.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            if (state == SCENE.COMPLETE) {
                return;
            }

            CancelProcess();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            if (state == SCENE.COMPLETE) {
                return;
            }

            CancelProcess();
        }
        
        /// <summary>
        /// The dialog closes first. Then a background task waits while SyncState is -1, polling
        /// every 500 ms, and starts the data sync after that.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            this.Refresh();
            this.DialogResult = DialogResult.OK;
            this.Close();

            if (Settings.Instance.IsAutoSyncEnabled == true)
            {
                Task.Run(() =>
                {
                    while (Settings.Instance.SyncState == -1)
                    {
                        Thread.Sleep(500);
                    }

                    MainFrm.GetInstance().DataSync(true);
                });
            }
        }

        /// <summary>
        /// Shows progressBar.Value as a percent, so the text is right only while Maximum is 100.
        /// ConcatenateWav raises Maximum and writes labelPercent itself, dividing by the part
        /// count.
        /// </summary>
        private void RefreshPercent()
        {
            labelPercent.Text = string.Format("{0}%", progressBar.Value);
            Size textSize = TextRenderer.MeasureText(labelPercent.Text, labelPercent.Font);
            // Centres the percent text in the panel again after each change, as its width changes
            // from "5%" to "100%".
            labelPercent.Location = new System.Drawing.Point((panelMain.Size.Width - textSize.Width) / 2, labelPercent.Location.Y);
            labelPercent.Refresh();
            this.Refresh();
        }

        /// <summary>
        /// Runs the whole import: it groups and concatenates WAVs, parses stroke and dot files,
        /// transcodes audio, then inserts strokes in a transaction. Each error path closes the
        /// dialog and returns, so Finish runs only when every stage succeeds and the user did not
        /// cancel. Code after each await resumes on the UI thread, so the controls are updated
        /// directly here.
        /// </summary>
        private async void DataTransfer()
        {
            try
            {
                state = SCENE.WORKING;

                progressBar.Maximum = 100;
                progressBar.Value = 0;
                RefreshPercent();

                offlineDataPath = string.Format(@"{0}:\PEN_DATA", data.drive);
                recordDataPath = string.Format(@"{0}:\REC", data.drive);

                this.offlineFiles = Util.GetDirecotoryFiles(offlineDataPath);
                this.recordFiles = Util.GetDirecotoryFiles(recordDataPath);

                // Keeps only .wav files, compared case-insensitively, and drops names starting
                // with "._". Sorting by name puts recordings with adjacent numbers next to each
                // other, which the grouping below relies on.
                var recordFilesOrder = recordFiles.OrderBy(x => x.Name).ToList();
                recordFilesOrder.RemoveAll(x => x.Extension.ToLower() != ".wav");
                recordFilesOrder.RemoveAll(x => x.Name.StartsWith("._"));
                var toDelete = new List<string>();
                var concatenateFile = new List<string>();
                var concatenate = new Dictionary<string, List<string>>();
                // Joined WAVs are written here under the name of each group's first file, and then
                // transcoded like any other recording.
                string tempLocation = Settings.Instance.SaveLocation + "\\temp\\";
                if (!Directory.Exists(tempLocation))
                {
                    Directory.CreateDirectory(tempLocation);
                }

                // Groups each WAV with the files after it that carry the same head number,
                // stopping at the first file that differs or that returns -1. For example, sorted
                // files A, B, C with head numbers 5, 5, 7 give the group [A, B]. B is then skipped
                // as already grouped, and C stays on its own.
                for (var i = 0; i < recordFilesOrder.Count; i++)
                {
                    var isDelted = false;
                    foreach (var deletefiles in toDelete)
                    {
                        var fileInfo = new FileInfo(deletefiles); 
                        // Already-grouped files are matched by file name, while the removal after
                        // the loop matches by full path.
                        if (fileInfo.Name == recordFilesOrder[i].Name)
                        {
                            isDelted = true;
                            break;
                        }
                    }
                    if (isDelted) continue;
                    short headNum1 = 0;
                    int audioNum1 = Util.GetContinuousAudioNumber(recordFilesOrder[i].FullName, ref headNum1);
                    if (audioNum1 == -1) continue;

                    var oneConcat = new List<string> { recordFilesOrder[i].FullName };
                   
                    for (var j = i + 1; j < recordFilesOrder.Count; j++)
                    {
                        short headNum2 = 0;
                        int audioNum2 = Util.GetContinuousAudioNumber(recordFilesOrder[j].FullName, ref headNum2);
                        if (audioNum2 == -1 || headNum1 != headNum2) break;
                        oneConcat.Add(recordFilesOrder[j].FullName);
                    }
                    // Only runs of two or more become a group; a single file is transcoded as it
                    // is.
                    if (oneConcat.Count > 1)
                    {
                        var concatenateName = tempLocation + recordFilesOrder[i].Name;
                        concatenate.Add(concatenateName, oneConcat);
                        toDelete = toDelete.Concat(oneConcat).ToList();
                        concatenateFile.Add(concatenateName);
                    }
                }
                // Replaces the grouped parts with their joined outputs, which go at the end of the
                // list.
                recordFilesOrder.RemoveAll(x => toDelete.Contains(x.FullName));
                
                foreach (var concatFile in concatenateFile)
                {
                    recordFilesOrder.Add(new FileInfo(concatFile));
                }


                // One step for each joined group, one for the start, one for stroke parsing and
                // one for each file to transcode. For example, three WAVs where two join give 2
                // files and 1 group, so the total is 2 + 2 + 1 = 5. The counter shows 1/5 at the
                // start, 2/5 after joining, 3/5 after strokes, and 4/5 and 5/5 after each
                // transcode.
                totalCount = recordFilesOrder.Count + 2 + concatenate.Count;
                int cnt = 1;
                labelFileCount.Text = string.Format("{0} / {1}", cnt++, totalCount);

                foreach (var oneConcat in concatenate)
                {
                    // Concatenation runs off the UI thread. It reports progress through
                    // BeginInvoke and sets the progress bar Maximum to parts × 100 while it runs.
                    // A group that cannot be joined whole stops the import, as its parts are no
                    // longer in the list.
                    if (!await Task.Run(() => ConcatenateWav(oneConcat.Key, oneConcat.Value)))
                    {
                        MainFrm.GetInstance().ErrorProcess(204, this, Str.RECO_CannotOpenFile + " : [" + Path.GetFileName(oneConcat.Key) + "]");
                        ErrorProcess();
                        return;
                    }
                    labelFileCount.Text = string.Format("{0} / {1}", cnt++, totalCount);
                }


                // The per-account folder is named by the encrypted account email, or by "GUEST"
                // for the guest account.
                var userID = BrareNor.Util.Encryption.EncryptAccount(Settings.Instance.CurrentAccount.email, MainFrm.GetInstance().encryptKey);
                if (Settings.Instance.CurrentAccount.email == "GUEST")
                {
                    userID = "GUEST";
                }
                saveDirectory = string.Format(@"{0}\{1}\", Settings.Instance.SaveLocation, userID);
                if (!Directory.Exists(saveDirectory))
                {
                    Directory.CreateDirectory(saveDirectory);
                }

                labelNotice0.Text = Str.RECO_TransStroke;
                var offlineStrokes = new Dictionary<string, List<OfflineStrokeInfo>>();
                var offlineCDots = new Dictionary<string, List<CDot>>();




                int fileCounter = 0;            
                // Only the last letter of the name picks the parser: "t" for stroke files and "c"
                // for dot files. Every other file is skipped but still counts toward the progress.
                foreach (var tempInfo in offlineFiles) {                
                    switch (tempInfo.Name.Substring(tempInfo.Name.Length-1,1).ToLower()) {
                    case "t":
                        // read file
                        // T 파일 검증
                        byte[] strokeData = File.ReadAllBytes(tempInfo.FullName);

                        // Stroke files have a 32-byte header followed by one 32-byte record per
                        // stroke; any partial record at the end is ignored.
                        int strokeCount = (strokeData.Length - 32) / 32;
                        // Validation check                    
                        if (strokeData[0] != 0x54) {            // 'T' in Hex
                            MainFrm.GetInstance().ErrorProcess(205, this, "");
                            isError = true;
                            break;
                        }

                        // File Header
                        int section = strokeData[10];
                        // Owner is three little-endian bytes at 7 to 9, and book is four
                        // little-endian bytes at 3 to 6. For example, bytes 7, 8, 9 = 0x01, 0x02,
                        // 0x00 give owner 513.
                        int owner = strokeData[9] * 65536 + strokeData[8] * 256 + strokeData[7];
                        int book = strokeData[6] * 16777216 + strokeData[5] * 65536 + strokeData[4] * 256 + strokeData[3];
                        // Get MAC
                        byte[] macTemp = { strokeData[11], strokeData[12], strokeData[13], strokeData[14], strokeData[15], strokeData[16] };
                        string macKey = BitConverter.ToString(macTemp).Replace("-", ":");
                        // The same "section.owner.book.mac" key is built from the matching C file,
                        // and the sync step pairs the two files by it. A second file with the same
                        // key makes Add throw, which the outer catch handles.
                        string fileKey = string.Format("{0}.{1}.{2}.{3}", section, owner, book, macKey);

                        // Checksum Validation check                    
                        if (Checksum(ref strokeData, 0, 31) == false) {
                            MainFrm.GetInstance().ErrorProcess(201, this, "");
                            isError = true;
                            break;
                        }

                        // Information                    
                        int offset = 32;
                        var strokeList = new List<OfflineStrokeInfo>();
                        for (int i = 0; i < strokeCount; i++) {

                            var tempStrokeInfo = new OfflineStrokeInfo {
                                section = section,
                                owner = owner,
                                book = book,
                                ctime = BitConverter.ToInt64(strokeData, offset),
                                wtime = BitConverter.ToInt32(strokeData, offset + 8),
                                page = BitConverter.ToInt32(strokeData, offset + 12),
                                color = BitConverter.ToInt32(strokeData, offset + 18),
                                fileNumber = BitConverter.ToInt16(strokeData, offset + 22),
                                fileOffset = BitConverter.ToInt32(strokeData, offset + 24) / 16 - 2,
                                dotCount = BitConverter.ToInt16(strokeData, offset + 28),
                                mac = macKey
                            };
                            strokeList.Add(tempStrokeInfo);

                            // Checksum Validation check
                            if (Checksum(ref strokeData, offset, 31) == false) {
                                MainFrm.GetInstance().ErrorProcess(201, this, "");
                                isError = true;
                                break;
                            }
                            offset += 32;
                        }
                        offlineStrokes.Add(fileKey, strokeList);

                        break;

                    case "c":                    
                        // C 파일 검증
                        byte[] cdotData = File.ReadAllBytes(tempInfo.FullName);

                        // Dot files hold a 32-byte header and then 16-byte dot records.
                        int cdotCount = (cdotData.Length - 32) / 16;
                        // Validation check
                        if (cdotData[0] != 0x43) {          // 'C' in Hex                        
                            MainFrm.GetInstance().ErrorProcess(206, this, "");
                            isError = true;
                            break;
                        }

                        // File Header
                        int cSection = cdotData[12];
                        int cOwner = cdotData[11] * 65536 + cdotData[10] * 256 + cdotData[9];
                        int cBook = cdotData[8] * 16777216 + cdotData[7] * 65536 + cdotData[6] * 256 + cdotData[5];
                        // Get MAC
                        byte[] cmacTemp = { cdotData[13], cdotData[14], cdotData[15], cdotData[16], cdotData[17], cdotData[18] };
                        string cmacKey = BitConverter.ToString(cmacTemp).Replace("-", ":");
                        string cfileKey = string.Format("{0}.{1}.{2}.{3}", cSection, cOwner, cBook, cmacKey);

                        // Checksum Validation check
                        if (Checksum(ref cdotData, 0, 31) == false) {
                            MainFrm.GetInstance().ErrorProcess(207, this, "");
                            isError = true;
                            break;
                        }

                        // Dot-data
                        int cOffset = 32;
                        var cdotlist = new List<CDot>();
                        for (int i = 0; i < cdotCount; i++) {
                            CDot d = new CDot
                            {
                                deltaTime = cdotData[cOffset],
                                Force = BitConverter.ToInt16(cdotData, cOffset + 1),
                                X = BitConverter.ToInt16(cdotData, cOffset + 3),
                                Y = BitConverter.ToInt16(cdotData, cOffset + 5)
                            };
                            var sub_x = cdotData[cOffset + 7];  // Sub Dot X
                            var sub_y = cdotData[cOffset + 8];  // Sub Dot Y
                            // Bytes 7 and 8 add hundredths to the whole coordinate; for example, X
                            // = 120 with sub X = 37 gives 120.37.
                            d.X += sub_x / 100.0f;
                            d.Y += sub_y / 100.0f;
                            d.TiltX = cdotData[cOffset + 9];
                            d.TiltY = cdotData[cOffset + 10];
                            d.Twist = BitConverter.ToInt16(cdotData, cOffset + 11);

                            cdotlist.Add(d);

                            // Each 16-byte dot record carries its own checksum in its last byte,
                            // over the 15 bytes before it.
                            if (Checksum(ref cdotData, cOffset, 15) == false)
                            {
                                MainFrm.GetInstance().ErrorProcess(207, this, "");
                                isError = true;
                                break;
                            }
                            cOffset += 16;
                        }  
                        
                        offlineCDots.Add(cfileKey, cdotlist);
                        break;

                    default:                    
                        break;
                    }

                    // Checked after each file, so the first bad file closes the dialog before any
                    // audio or database work.
                    if (isError) {
                        ErrorProcess();
                        return;
                    }

                    // Computed before fileCounter rises, so with 4 files the bar shows 0, 25, 50
                    // and 75 percent and never reaches 100 here.
                    progressBar.Value = 100 * fileCounter / offlineFiles.Length;
                    RefreshPercent();

                    fileCounter++;
                }
                
                Thread.Sleep(50);
                labelFileCount.Text = string.Format("{0} / {1}", cnt++, totalCount);
                progressBar.Value = 0;
                RefreshPercent();

                StorageFolder folder = await StorageFolder.GetFolderFromPathAsync(saveDirectory);

                labelNotice0.Text = Str.RECO_TransAudio;
                // Transcodes each WAV, including the joined ones, to an M4A in saveDirectory, with
                // TranscodeProgress driving the bar.
                foreach (var tempInfo in recordFilesOrder)
                {
                    // A cancel confirmed meanwhile stops the conversions; the check below the loop
                    // removes the files made so far.
                    if (this.DialogResult == DialogResult.Cancel) break;
                    StorageFile sFile = await StorageFile.GetFileFromPathAsync(tempInfo.FullName);
                    var convertedName = Util.ChangeAudioName_NeoStudio(Path.GetFileNameWithoutExtension(tempInfo.Name));
                    // Asks for a new name as long as an M4A of that name already exists, so files
                    // from earlier imports are not overwritten.
                    while (File.Exists(saveDirectory + "//" + convertedName + ".m4a"))
                    {
                        convertedName = Util.ChangeAudioName_NeoStudio(Path.GetFileNameWithoutExtension(tempInfo.Name));
                    }
                    StorageFile dFile = await folder.CreateFileAsync(convertedName + ".m4a", CreationCollisionOption.ReplaceExisting);

                    // Low-quality M4A with one channel; ChannelCount is set after the profile is
                    // made, so it overrides the preset.
                    MediaEncodingProfile profile = MediaEncodingProfile.CreateM4a(Windows.Media.MediaProperties.AudioEncodingQuality.Low);
                    profile.Audio.ChannelCount = 1;

                    MediaTranscoder transcoder = new MediaTranscoder();
                    var preparedFile = await transcoder.PrepareFileTranscodeAsync(sFile, dFile, profile);

                    if (preparedFile.CanTranscode)
                    {
                        var transcodeAction = preparedFile.TranscodeAsync();
                        transcodeAction.Progress += new AsyncActionProgressHandler<double>(TranscodeProgress);
                        await transcodeAction;

                        progressBar.Value = 100;
                        RefreshPercent();
                        Thread.Sleep(50);
                    }
                    else
                    {
                        // The file just created for the current item is not in recordInfoList
                        // yet, so it is deleted here.
                        File.Delete(saveDirectory + convertedName + ".m4a");
                        switch (preparedFile.FailureReason)
                        {
                            case TranscodeFailureReason.CodecNotFound:
                                isError = true;

                                // Deletes the M4A files already made in this run before closing.
                                CleanM4a(recordInfoList);
                                MainFrm.GetInstance().ErrorProcess(202, this, "");
                                ErrorProcess();
                                return;
                            case TranscodeFailureReason.InvalidProfile:
                                isError = true;

                                CleanM4a(recordInfoList);
                                MainFrm.GetInstance().ErrorProcess(203, this, "");
                                ErrorProcess();
                                return;
                            default:
                                isError = true;

                                CleanM4a(recordInfoList);
                                MainFrm.GetInstance().ErrorProcess(204, this, Str.RECO_CannotOpenFile + " : [" + tempInfo.Name + "]");
                                ErrorProcess();
                                return;
                        }
                    }

                    if (isError == true)
                        return;

                    // The duration is read from the source WAV in milliseconds. With the start
                    // time from the file name, it gives the span that strokes are matched against.
                    MusicProperties musicProperties = await sFile.Properties.GetMusicPropertiesAsync();
                    long filelength = (long)musicProperties.Duration.TotalMilliseconds;

                    Console.WriteLine("Music Properties Duration: {0}_{1}", tempInfo.Name, musicProperties.Duration.TotalMilliseconds);
                    // This start time is compared directly with stroke ctime plus the millisecond
                    // duration, so all three must share one time base.
                    long checkTime = Util.GetMusicTime(tempInfo.Name);
                    RecordInfo info = new RecordInfo
                    {
                        filename = convertedName + ".m4a",
                        downtime = checkTime,
                        runningTime = filelength
                    };
                    Console.WriteLine("Audio Info ****");
                    Console.WriteLine("filename = " + info.filename);
                    Console.WriteLine("startTime = " + info.downtime.ToString());
                    Console.WriteLine("runningTime = " + info.runningTime.ToString());
                    recordInfoList.Add(info);

                    progressBar.Value = 0;
                    labelFileCount.Text = string.Format("{0} / {1}", cnt++, totalCount);
                    RefreshPercent();
                }

                if (isError == true || this.DialogResult == DialogResult.Cancel) {
                    CleanM4a(recordInfoList);
                    return;
                }

                progressBar.Value = 0;
                RefreshPercent();

                // update
                int sCount = 0;
                // All strokes are inserted in one transaction, so a failure on any stroke rolls
                // back the whole import.
                MainFrm.GetInstance().BeginTransaction(null);

                labelNotice0.Text = Str.RECO_TransSync;
                try
                {
                    foreach (var offlineStroke in offlineStrokes)
                    {
                        // A stroke file with no dot file of the same key makes this lookup throw,
                        // which the catch below turns into a rollback.
                        var cdotData = offlineCDots[offlineStroke.Key];
                        foreach (var stroke in offlineStroke.Value)
                        {
                            Stroke s = new Stroke {
                                section = stroke.section,
                                owner = stroke.owner,
                                book = stroke.book,
                                page = stroke.page,
                                color = stroke.color,
                                downtime = stroke.ctime,
                                uptime = stroke.ctime + stroke.wtime
                            };
                            // Takes dotCount dots in a row from the dot list, starting at the
                            // index derived from fileOffset.
                            for (int i = 0; i < stroke.dotCount; i++) {
                                s.dots.Add(cdotData[stroke.fileOffset + i]);
                            }

                            // Links the stroke to a recording whose span holds its down time, with
                            // the end excluded. For example, a recording at 1000 lasting 5000
                            // links a stroke at 3500 with timems 2500, but not a stroke at 6000.
                            // When spans overlap, the last match in the list wins.
                            foreach (var info in recordInfoList)
                            {
                                if (s.downtime >= info.downtime &&
                                    s.downtime < info.downtime + info.runningTime)
                                {
                                    JObject j = new JObject
                                    {
                                        { "type", "audio" },
                                        { "timems", (int)(s.downtime - info.downtime) },
                                        { "filename", info.filename }
                                    };

                                    s.inklink = j.ToString();
                                    s.linkType = "audio";  // 일단 오디오에 대해서만
                                    s.linkUri = info.filename;
                                    s.linkTime = (int)(s.downtime - info.downtime);
                                }
                            }

                            MainFrm.GetInstance().InsertStroke(stroke.mac, s);
                        }
                        // Progress moves once per stroke file, not per stroke; with 4 stroke files
                        // it shows 0, 25, 50 and 75 percent.
                        progressBar.Value = 100 * sCount / offlineStrokes.Count;
                        RefreshPercent();
                        sCount += 1;
                    }
                }
                catch (Exception ss)
                {
                    Console.WriteLine(ss.Message);

                    CleanM4a(recordInfoList);
                    MainFrm.GetInstance().RollbackTransaction(null);
                    MainFrm.GetInstance().ErrorProcess(200, this, "");
                    this.DialogResult = DialogResult.Cancel;
                    this.Close();
                    return;
                }
                MainFrm.GetInstance().CommitTransaction(null);

                progressBar.Value = 100;
                labelFileCount.Text = string.Format("{0} / {1}", totalCount, totalCount);
                RefreshPercent();

                recordFilesOrder = null;
                offlineStrokes = null;
                offlineCDots = null;
                folder = null;
            }
            catch (Exception ex)
            {
                // If the user has already confirmed a cancel, the exception is dropped without
                // cleanup or an error report. Otherwise the made M4As are deleted and the dialog
                // closes with error 250.
                if (this.DialogResult != DialogResult.Cancel)
                {
                    Console.WriteLine(ex.Message);
                    CleanM4a(recordInfoList);
                    MainFrm.GetInstance().ErrorProcess(250, this, "");
                    this.DialogResult = DialogResult.Cancel;
                    this.Close();
                }
                return;
            }
            Finish();
        }

        /// <summary>
        /// Raised by the transcoder off the UI thread, so the bar is updated through BeginInvoke.
        /// The empty catch drops the exception BeginInvoke throws once the form's handle is gone.
        /// </summary>
        private void TranscodeProgress(IAsyncActionWithProgress<double> asyncInfo, double percent)
        {
            try
            {
                this.BeginInvoke(new MethodInvoker(delegate ()
                {
                    progressBar.Value = (int)percent;
                    RefreshPercent();
                }));
            }
            catch
            {

            }
        }

        /// <summary>
        /// Does nothing if the dialog was cancelled. Otherwise it marks the import complete,
        /// reloads the R100 panel data, swaps the progress controls for the completion view and
        /// enables OK.
        /// </summary>
        private void Finish()
        {
            if (this.DialogResult == DialogResult.Cancel) {
                return;
            }

            state = SCENE.COMPLETE;

            RightR100Panel.GetInstance().InitializeData(true);

            btnCancel.Visible = false;
            btnClose.Visible = false;
            labelPercent.Visible = false;
            progressBar.Visible = false;
            labelFileCount.Visible = false;
            labelNotice0.Visible = false;
            labelNotice1.Visible = false;
            labelNotice2.Visible = false;
            imgComplete.Visible = true;
            labelComplete.Visible = true;
            labelLocation.Visible = true;
            labelLocation2.Visible = true;
            btnOK.Enabled = true;

            this.Refresh();
        }

        /// <summary>
        /// Builds the same per-account folder as DataTransfer and deletes each listed M4A that
        /// still exists. The joined WAVs in the temp folder are left as they are.
        /// </summary>
        private void CleanM4a(List<RecordInfo> fileList)
        {
            var userID = BrareNor.Util.Encryption.EncryptAccount(Settings.Instance.CurrentAccount.email, MainFrm.GetInstance().encryptKey);
            if (Settings.Instance.CurrentAccount.email == "GUEST")
            {
                userID = "GUEST";
            }
            string trashPath = Settings.Instance.SaveLocation + "\\" + userID + "\\";
            foreach (var item in fileList) {
                string filePath = trashPath + item.filename;
                if (File.Exists(filePath)) {
                    File.Delete(filePath);
                }
            }
        }

        /// <summary>
        /// Closing with Cancel makes the Shown handler's caller see a failed import. The error
        /// itself is reported before this through MainFrm.ErrorProcess.
        /// </summary>
        private void ErrorProcess()
        {
            this.Refresh();
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Only a Yes answer cancels. The audio loop and Finish then see DialogResult Cancel and
        /// stop, while earlier stages do not check it.
        /// </summary>
        private void CancelProcess()
        {
            DialogResult result = MessageBox.Show(Str.DLG_RecoDataTransferCancel, "Pen Manager", MessageBoxButtons.YesNo);
            if (result == DialogResult.Yes)
            {
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
            return;
        }

        /// <summary>
        /// Sums len bytes from start into a byte, so the sum wraps modulo 256, and compares it with
        /// the byte just after them. For example, start 32 and len 31 sum bytes 32 to 62 and
        /// compare the result with byte 63.
        /// </summary>
        private bool Checksum(ref byte[] bin, int start, int len) {
            byte sum = 0;
            for (int i = 0; i < len; i++) {
                sum += bin[start + i];
            }

            return sum == bin[start + len];
        }

        /// <summary>
        /// Centres the percent text and right-aligns the file counter to the progress bar's right
        /// edge, plus 5 pixels, on each form repaint.
        /// </summary>
        private void DlgR100DataTransfer_Paint(object sender, PaintEventArgs e)
        {
            Size textSize = TextRenderer.MeasureText(labelPercent.Text, labelPercent.Font);
            labelPercent.Location = new System.Drawing.Point((panelMain.Size.Width - textSize.Width) / 2, labelPercent.Location.Y);

            Size fileCountSize = TextRenderer.MeasureText(labelFileCount.Text, labelFileCount.Font);
            labelFileCount.Location = new System.Drawing.Point(progressBar.Location.X + progressBar.Width - fileCountSize.Width + 5, labelFileCount.Location.Y);

        }

        /// <summary>
        /// Does the same layout as the form's paint handler, but aligns the counter exactly to the
        /// bar's right edge.
        /// </summary>
        private void panelMain_Paint(object sender, PaintEventArgs e)
        {
            Size textSize = TextRenderer.MeasureText(labelPercent.Text, labelPercent.Font);
            labelPercent.Location = new System.Drawing.Point((panelMain.Size.Width - textSize.Width) / 2, labelPercent.Location.Y);

            Size fileCountSize = TextRenderer.MeasureText(labelFileCount.Text, labelFileCount.Font);
            labelFileCount.Location = new System.Drawing.Point(progressBar.Location.X + progressBar.Width - fileCountSize.Width, labelFileCount.Location.Y);
        }

        /// <summary>
        /// Appends the sample data of each source into one WAV that uses the first file's format.
        /// It returns false as soon as a later file's format differs, or when reading or writing
        /// fails.
        /// </summary>
        private async Task<bool> ConcatenateWav(string outputFile, List<string> sourceFiles)
        {
            // Runs on a pool thread through Task.Run, so every control change below is posted with
            // BeginInvoke. The bar's Maximum becomes parts × 100, so each part fills 100 units.
            byte[] buffer = new byte[4096];

            NAudio.Wave.WaveFileWriter writer = null;
            this.BeginInvoke(new MethodInvoker(delegate ()
            {
                progressBar.Value = 0;
                progressBar.Maximum = sourceFiles.Count * 100;
            }));

            try
            {
                var counter = 0;
                foreach (string sourceFile in sourceFiles)
                {
                    int read;
                    using (var reader = new NAudio.Wave.WaveFileReader(sourceFile))
                    {
                        if (writer == null)
                        {
                            // The first file fixes the output format, and each later file must
                            // have an equal WaveFormat.
                            writer = new NAudio.Wave.WaveFileWriter(outputFile, reader.WaveFormat);
                        }
                        else
                        {
                            if (!reader.WaveFormat.Equals(writer.WaveFormat))
                            {
                                return false;
                            }
                        }
                        var readCount = 0;
                        while ((read = reader.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            writer.Write(buffer, 0, read);
                            // counter and readCount change only inside posted delegates, which run
                            // on the UI thread in the order posted. Each file's updates therefore
                            // see counter already raised for the files before it. For example,
                            // with 3 parts, halfway through the second part the bar shows 150 and
                            // the label shows 50%.
                            this.BeginInvoke(new MethodInvoker(delegate ()
                            {
                                float total = 409600;
                                // For each 4096-byte buffer this adds 409600 / length, which is
                                // 4096 × 100 / length. It is capped at 100 per file and added to
                                // counter × 100 for the files already done.
                                float a = (total * ++readCount) / reader.Length;
                                a = (a > 100) ? 100 : a;
                                progressBar.Value = (counter * 100) + (int)a;
                                labelPercent.Text = string.Format("{0}%", progressBar.Value / sourceFiles.Count);
                            }));
                            
                        }
                        Console.WriteLine(string.Format("readCount: {0}", readCount));
                        Console.WriteLine(string.Format("readCount Percent: {0}", 409600f * ++readCount / reader.Length));


                    }
                    this.BeginInvoke(new MethodInvoker(delegate ()
                    {
                        progressBar.Value = (++counter) * 100;
                        labelPercent.Text = string.Format("{0}%", progressBar.Value / sourceFiles.Count);
                    }));

                }
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (writer != null)
                {
                    writer.Dispose();
                }
                this.BeginInvoke(new MethodInvoker(delegate ()
                {
                    progressBar.Maximum = 100;
                    labelPercent.Text = "100%";
                }));
            }
            return true;
        }

        /// <summary>
        /// Encodes mono 16-bit AAC through Media Foundation at the given sample rate.
        /// </summary>
        public void WaveToAAC(string waveFileName, string aacFileName, int sampleRate = 44100)
        {
            // SampleRate values :  11025, 22050, and 44100 were listed
            using (NAudio.Wave.MediaFoundationReader reader = new NAudio.Wave.MediaFoundationReader(waveFileName))
            {
                // Only the output type is described here: AAC, 16 bits, one channel and the given
                // sample rate. MediaFoundationReader decodes the input, and Encode writes
                // aacFileName.
                NAudio.MediaFoundation.MediaType mediaType = new NAudio.MediaFoundation.MediaType();
                mediaType.MajorType = NAudio.MediaFoundation.MediaTypes.MFMediaType_Audio;
                mediaType.SubType = NAudio.MediaFoundation.AudioSubtypes.MFAudioFormat_AAC;
                mediaType.BitsPerSample = 16;
                mediaType.SampleRate = sampleRate;
                mediaType.ChannelCount = 1;
                using (NAudio.Wave.MediaFoundationEncoder encoder = new NAudio.Wave.MediaFoundationEncoder(mediaType))
                {
                    encoder.Encode(aacFileName, reader);
                }
            }
            return;
        }
    }
}
