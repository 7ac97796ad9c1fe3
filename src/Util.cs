using Agent.Properties;
using Microsoft.Win32;
using NAudio.Wave;
using Newtonsoft.Json.Linq;
using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Media;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Windows.Forms;

namespace Agent
{
    /// <summary>
    /// Helpers shared by the screens, the pens and the recorder transfer.
    /// </summary>
    public static class Util
    {
        public enum BUTTON_SIZE
        {
            SMALL,
            MEDIUM,
            LARGE,
        }

        /// <summary>
        /// BLUE is the main action, GRAY the secondary one; the int overload takes 0 and 1 for them.
        /// </summary>
        public enum BUTTON_THEME
        {
            BLUE,
            GRAY,
        }

        public enum BUTTON_COLOR
        {
            BLUE,
            GRAY,
        }

        public enum BUTTON_COLOR_1
        {
            NORMAL,
        }

        public enum BUTTON_COLOR_2
        {
            ORANGE,
        }

        private const string storageUri = "https://api.melrovex.example/common/storage/{0}";
        private const string queryUri = "https://api.melrovex.example/common/storage/{0}/{1}";
        private const string appKey = "YOUR_APP_KEY";

        private const string startUpKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string startUpName = "PenManager";

        /// <summary>
        /// One dot unit of the pen is 6.72 units of the nproj page.
        /// </summary>
        private const float nprojScale = 6.72f;

        /// <summary>
        /// Bytes per dot in the strokes.dot blob (Stroke.GetDotBlob).
        /// </summary>
        private const int dotBlobSize = 17;

        private static SoundPlayer soundPlayer;

        public static bool IsNetworkAvailable()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// Adds or removes the program in the current user's Run key.
        /// </summary>
        public static void RegisterStartUpApplication(bool isStartUp)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(startUpKey))
            {
                if (isStartUp)
                {
                    key.SetValue(startUpName, "\"" + Application.ExecutablePath + "\"");
                }
                else if (key.GetValue(startUpName) != null)
                {
                    key.DeleteValue(startUpName, false);
                }
            }
        }

        public static void ShowURL(string url)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            else
                Process.Start(new ProcessStartInfo("xdg-open", "\"" + url.Replace('\\', '/') + "\"") { UseShellExecute = false });
        }

        public static void SetBtnOption(ref Button btn, BUTTON_SIZE size, BUTTON_THEME theme)
        {
            MainFrm main = MainFrm.GetInstance();
            if (theme == BUTTON_THEME.BLUE)
            {
                SetBtnStyle(btn, size, main.btn3, main.bg2, main.btn3);
            }
            else
            {
                SetBtnStyle(btn, size, main.bg2, main.f3, main.btn4);
            }
        }

        public static void SetBtnOption(ref Button btn, BUTTON_SIZE size, BUTTON_COLOR color)
        {
            SetBtnOption(ref btn, size, color == BUTTON_COLOR.BLUE ? BUTTON_THEME.BLUE : BUTTON_THEME.GRAY);
        }

        public static void SetBtnOption(ref Button btn, BUTTON_SIZE size, BUTTON_COLOR_1 color)
        {
            MainFrm main = MainFrm.GetInstance();
            SetBtnStyle(btn, size, main.bg2, main.f1, main.l1);
        }

        public static void SetBtnOption(ref Button btn, BUTTON_SIZE size, BUTTON_COLOR_2 color)
        {
            Color orange = Color.FromArgb(255, 140, 40);
            SetBtnStyle(btn, size, orange, MainFrm.GetInstance().bg2, orange);
        }

        /// <summary>
        /// 0 is the main (blue) button, any other value the secondary (gray) one.
        /// </summary>
        public static void SetBtnOption(ref Button btn, BUTTON_SIZE size, int theme)
        {
            SetBtnOption(ref btn, size, theme == 0 ? BUTTON_THEME.BLUE : BUTTON_THEME.GRAY);
        }

        private static void SetBtnStyle(Button btn, BUTTON_SIZE size, Color back, Color fore, Color border)
        {
            MainFrm main = MainFrm.GetInstance();
            switch (size)
            {
                case BUTTON_SIZE.LARGE:
                    btn.Size = main.sizeBtnLarge;
                    btn.Font = main.h2;
                    break;
                case BUTTON_SIZE.MEDIUM:
                    btn.Size = main.sizeBtnMedium;
                    btn.Font = main.c1;
                    break;
                default:
                    btn.Size = main.sizeBtnSmall;
                    btn.Font = main.c2;
                    break;
            }

            btn.FlatStyle = FlatStyle.Flat;
            btn.FlatAppearance.BorderSize = 1;
            btn.FlatAppearance.BorderColor = border;
            btn.UseVisualStyleBackColor = false;
            btn.BackColor = back;
            btn.ForeColor = fore;
            btn.Cursor = Cursors.Hand;
        }

        /// <summary>
        /// Plays one of the program's sounds unless sounds are turned off in the settings.
        /// </summary>
        public static void PlaySound(MainFrm.SOUND sound)
        {
            if (!Settings.Instance.IsBGMEnabled)
            {
                return;
            }

            try
            {
                Stream stream;
                switch (sound)
                {
                    case MainFrm.SOUND.CONNECT:
                        stream = new MemoryStream(Resources.connect);
                        break;
                    case MainFrm.SOUND.DISCONNECT:
                        stream = new MemoryStream(Resources.disconnect);
                        break;
                    case MainFrm.SOUND.LOW_BATTERY:
                        stream = new MemoryStream(Resources.lowbattery);
                        break;
                    default:
                        stream = Resources.plugged;
                        break;
                }

                // Kept in a field so the player is not collected while it plays.
                soundPlayer = new SoundPlayer(stream);
                soundPlayer.Play();
            }
            catch (Exception ex)
            {
                Console.WriteLine("PlaySound: " + ex.Message);
            }
        }

        /// <summary>
        /// "9c7bd2a1b2c3" or "9C-7B-D2-A1-B2-C3" becomes "9C:7B:D2:A1:B2:C3". A value without
        /// 12 hex digits is returned as it is.
        /// </summary>
        public static string ToMacForm(string mac)
        {
            if (mac == null)
            {
                return "";
            }

            string hex = new string(mac.Where(Uri.IsHexDigit).ToArray()).ToUpper();
            if (hex.Length != 12)
            {
                return mac;
            }

            return string.Join(":", Enumerable.Range(0, 6).Select(i => hex.Substring(i * 2, 2)));
        }

        /// <summary>
        /// True for an absolute http or https address.
        /// </summary>
        public static bool IsHTTPsUri(string text)
        {
            Uri uri;
            return Uri.TryCreate(text, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// A version string as one number for comparison: each part is a digit of base
        /// <paramref name="unit"/>, padded to four parts ("1.2" with '.' and 100 gives 1020000).
        /// Empty or null gives 0.
        /// </summary>
        public static long GetVersionNum(string version, char separator, long unit)
        {
            if (string.IsNullOrEmpty(version))
            {
                return 0;
            }

            string[] parts = version.Split(separator);
            long num = 0;
            for (int i = 0; i < Math.Max(parts.Length, 4); i++)
            {
                long value = 0;
                if (i < parts.Length)
                {
                    long.TryParse(new string(parts[i].Where(char.IsDigit).ToArray()), out value);
                }
                num = num * unit + value;
            }

            return num;
        }

        /// <summary>
        /// The latest firmware version the update server knows for a device name, or "".
        /// </summary>
        public static string GetLastFirmVersion(string deviceName)
        {
            JObject obj = QueryStorage(deviceName, "version");
            return obj == null ? "" : (string)obj["version"] ?? "";
        }

        /// <summary>
        /// Downloads the latest firmware file for a device name into the temp folder and returns
        /// its path, or "" when there is none.
        /// </summary>
        public static string GetLastFirmware(string deviceName, bool isB03)
        {
            JObject obj = QueryStorage(deviceName, isB03 ? "firmware_b03" : "firmware");
            string fileName = obj == null ? null : (string)obj["firmware"];
            if (string.IsNullOrEmpty(fileName))
            {
                return "";
            }

            string path = Path.Combine(Path.GetTempPath(), Path.GetFileName(fileName));
            using (WebClient client = new WebClient())
            {
                client.Headers.Add("appkey", appKey);
                client.DownloadFile(string.Format(storageUri, fileName), path);
            }

            return path;
        }

        /// <summary>
        /// Asks the update server for {name}/{key}; the answer is JSON with errorcode "0" on
        /// success. Null when the server cannot be reached or answers with an error.
        /// </summary>
        private static JObject QueryStorage(string name, string key)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Headers.Add("appkey", appKey);
                    JObject obj = JObject.Parse(client.DownloadString(string.Format(queryUri, Uri.EscapeDataString(name), key)));
                    return (string)obj["errorcode"] == "0" ? obj : null;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("QueryStorage " + name + "/" + key + ": " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The files directly in a folder; none when the folder does not exist.
        /// </summary>
        public static FileInfo[] GetDirecotoryFiles(string path)
        {
            DirectoryInfo dir = new DirectoryInfo(path);
            return dir.Exists ? dir.GetFiles() : new FileInfo[0];
        }

        /// <summary>
        /// Playing time of a WAV file, or of an MP4/M4A file from its movie header.
        /// </summary>
        public static TimeSpan GetMediaFileDuration(string path)
        {
            using (FileStream fs = File.OpenRead(path))
            {
                byte[] head = new byte[4];
                fs.Read(head, 0, 4);
                fs.Position = 0;
                if (Encoding.ASCII.GetString(head) == "RIFF")
                {
                    using (WaveFileReader reader = new WaveFileReader(fs))
                    {
                        return reader.TotalTime;
                    }
                }

                return GetMp4Duration(new BinaryReader(fs), fs.Length);
            }
        }

        /// <summary>
        /// Walks the boxes up to end, going into moov, until mvhd gives timescale and duration.
        /// </summary>
        private static TimeSpan GetMp4Duration(BinaryReader br, long end)
        {
            Stream s = br.BaseStream;
            while (s.Position + 8 <= end)
            {
                long start = s.Position;
                long size = ReadBigEndian(br, 4);
                string type = Encoding.ASCII.GetString(br.ReadBytes(4));
                if (size == 1)
                {
                    size = ReadBigEndian(br, 8);
                }
                else if (size == 0)
                {
                    size = end - start;
                }

                if (type == "moov")
                {
                    return GetMp4Duration(br, start + size);
                }

                if (type == "mvhd")
                {
                    int version = br.ReadByte();
                    br.ReadBytes(3);
                    int timeLength = version == 1 ? 8 : 4;
                    br.ReadBytes(timeLength * 2);
                    long timescale = ReadBigEndian(br, 4);
                    long duration = ReadBigEndian(br, timeLength);
                    return timescale == 0 ? TimeSpan.Zero : TimeSpan.FromMilliseconds(duration * 1000.0 / timescale);
                }

                if (size < 8)
                {
                    break;
                }
                s.Position = start + size;
            }

            return TimeSpan.Zero;
        }

        private static long ReadBigEndian(BinaryReader br, int length)
        {
            long value = 0;
            foreach (byte b in br.ReadBytes(length))
            {
                value = (value << 8) | b;
            }
            return value;
        }

        /// <summary>
        /// Shortens a text to at most maxLength columns (a non-ASCII letter takes two) and marks
        /// the cut with "...".
        /// </summary>
        public static string StringTransfer(string text, int maxLength)
        {
            if (text == null)
            {
                return "";
            }

            if (text.Sum(c => c < 128 ? 1 : 2) <= maxLength)
            {
                return text;
            }

            StringBuilder sb = new StringBuilder();
            int width = 0;
            foreach (char c in text)
            {
                width += c < 128 ? 1 : 2;
                if (width > maxLength - 3)
                {
                    break;
                }
                sb.Append(c);
            }

            return sb.ToString() + "...";
        }

        /// <summary>
        /// "yyyy MM dd HH mm ss" as kept in Settings.SyncTime becomes "yyyy-MM-dd HH:mm:ss".
        /// Anything else is returned as it is.
        /// </summary>
        public static string SavedTimeToDisplayTime(string savedTime)
        {
            DateTime time;
            if (DateTime.TryParseExact(savedTime, "yyyy MM dd HH mm ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
            {
                return time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }

            return savedTime ?? "";
        }

        /// <summary>
        /// True when a file can be created in the folder.
        /// </summary>
        public static bool hasWriteAccessToFolder(string folderPath)
        {
            try
            {
                string testFile = Path.Combine(folderPath, Path.GetRandomFileName());
                using (File.Create(testFile, 1, FileOptions.DeleteOnClose))
                {
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// True when childPath is parentPath itself or lies inside it.
        /// </summary>
        public static bool IsParentFolder(string parentPath, string childPath)
        {
            string parent = Path.GetFullPath(parentPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string child = Path.GetFullPath(childPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return child.StartsWith(parent, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Copies the files of a folder, and with copySubDirs its sub folders, over the same
        /// names in the destination. False when anything fails.
        /// </summary>
        public static bool DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            try
            {
                DirectoryInfo dir = new DirectoryInfo(sourceDirName);
                Directory.CreateDirectory(destDirName);

                foreach (FileInfo file in dir.GetFiles())
                {
                    file.CopyTo(Path.Combine(destDirName, file.Name), true);
                }

                if (copySubDirs)
                {
                    foreach (DirectoryInfo subDir in dir.GetDirectories())
                    {
                        if (!DirectoryCopy(subDir.FullName, Path.Combine(destDirName, subDir.Name), true))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("DirectoryCopy: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The recorder names a recording "yyyyMMddHHmmss.wav" (its start time on the recorder's
        /// clock). A long recording is split into parts named "yyyyMMddHHmmss_HHHH_NN.wav": HHHH is
        /// the number shared by all parts of one recording, NN the part number. Returns the part
        /// number and sets headNum, or -1 for a file that is not a part.
        /// </summary>
        public static int GetContinuousAudioNumber(string path, ref short headNum)
        {
            string[] parts = Path.GetFileNameWithoutExtension(path).Split('_');
            short head;
            int number;
            if (parts.Length != 3 || !short.TryParse(parts[1], out head) || !int.TryParse(parts[2], out number))
            {
                return -1;
            }

            headNum = head;
            return number;
        }

        /// <summary>
        /// The name the note app gives a recording: "{start time in Unix ms}_{8 random hex}". The
        /// random part makes each call differ, so a taken name can be asked for again.
        /// </summary>
        public static string ChangeAudioName_NeoStudio(string name)
        {
            return GetMusicTime(name) + "_" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>
        /// The start time of a recorder file from its name ("yyyyMMddHHmmss..." in local time) as
        /// Unix milliseconds, the clock of the stroke times. 0 when the name holds no time.
        /// </summary>
        public static long GetMusicTime(string name)
        {
            DateTime time;
            string stamp = Path.GetFileNameWithoutExtension(name);
            if (stamp.Length >= 14
                && DateTime.TryParseExact(stamp.Substring(0, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out time))
            {
                return new DateTimeOffset(time).ToUnixTimeMilliseconds();
            }

            return 0;
        }

        /// <summary>
        /// Draws the strokes of the reader (columns dotcount and dot) over the page image. size is
        /// the page area in nproj units, offset its top-left margin; scale gives pixels per unit.
        /// A missing page image leaves a white background.
        /// </summary>
        public static Image ExportStroke(string img, ref SQLiteDataReader rdr, Size size, PointF offset, float scale)
        {
            int width = Math.Max(1, (int)(size.Width * scale));
            int height = Math.Max(1, (int)(size.Height * scale));
            Bitmap bmp = new Bitmap(width, height);

            using (Graphics g = Graphics.FromImage(bmp))
            using (Pen pen = new Pen(Color.Black, scale) { StartCap = LineCap.Round, EndCap = LineCap.Round, LineJoin = LineJoin.Round })
            {
                g.Clear(Color.White);
                g.SmoothingMode = SmoothingMode.AntiAlias;

                if (File.Exists(img))
                {
                    // Through a stream: the path keeps the code's backslashes, which only managed file access maps.
                    using (Stream file = File.OpenRead(img))
                    using (Image page = Image.FromStream(file))
                    {
                        g.DrawImage(page, 0, 0, width, height);
                    }
                }

                while (rdr.Read())
                {
                    byte[] blob = rdr["dot"] as byte[];
                    int count = Convert.ToInt32(rdr["dotcount"]);
                    if (blob == null)
                    {
                        continue;
                    }
                    count = Math.Min(count, blob.Length / dotBlobSize);
                    if (count <= 0)
                    {
                        continue;
                    }

                    PointF[] points = new PointF[count];
                    for (int i = 0; i < count; i++)
                    {
                        float x = BitConverter.ToSingle(blob, i * dotBlobSize + 6);
                        float y = BitConverter.ToSingle(blob, i * dotBlobSize + 10);
                        points[i] = new PointF((x * nprojScale - offset.X) * scale, (y * nprojScale - offset.Y) * scale);
                    }

                    if (count == 1)
                    {
                        g.FillEllipse(Brushes.Black, points[0].X - scale / 2, points[0].Y - scale / 2, scale, scale);
                    }
                    else
                    {
                        g.DrawLines(pen, points);
                    }
                }
            }

            return bmp;
        }
    }
}
