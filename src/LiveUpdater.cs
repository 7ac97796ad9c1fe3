/*
 * Checks a remote storage service for a newer build of the application, asks the user whether to
 * install it, then downloads and starts the setup executable. UpgradeIfRequired drives the
 * sequence: GetVersion fetches the latest version, GetVersionAsLong makes both versions
 * comparable, GetIsForce picks the dialog, and Update runs DownloadFile and launches the result.
 * Every request sends the app key header, and the query methods and SetNotice store the service's
 * errorcode in lastErrorCode, which UpgradeIfRequired reads after GetVersion.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace Agent
{
    public class LiveUpdater
    {
        /// <summary>
        /// Only ever set to empty, in the constructor, so GetNotice returns an empty string;
        /// SetNotice shows the notice directly instead of storing it.
        /// </summary>
        private readonly string noticeText;

        private string lastVersion;
        /// <summary>
        /// The two placeholders take an item name and a field name, such as version, forced or
        /// notice.
        /// </summary>
        private readonly string queryUri = "https://api.melrovex.example/common/storage/{0}/{1}";
        private readonly string downloadUri = "https://api.melrovex.example/common/storage/PenManager_Setup.exe";
        private readonly string appKey = "YOUR_APP_KEY";

        /// <summary>
        /// The running assembly's version, in the dotted form that GetVersionAsLong parses.
        /// </summary>
        public string versionString = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        public string lastErrorCode = "";

        public LiveUpdater()
        {
            noticeText = string.Empty;
            lastVersion = string.Empty;
        }

        /// <summary>
        /// With silence false, the version query runs inside a toast message. A forced update shows
        /// an OK-only dialog and returns true whatever Update does. An optional update shows OK and
        /// Cancel and returns Update's result only when OK is chosen; otherwise it returns false.
        /// </summary>
        public bool UpgradeIfRequired(bool silence)
        {
            if (silence)
                lastVersion = GetVersion();
            else
            {
                using (new Dialogs.ToastMessage(Str.DLG_UpdateCheck, -1))
                {
                    lastVersion = GetVersion();
                }
            }

            // errorcode "0" counts as success; an empty version means the query failed.
            if (lastErrorCode == "0" && lastVersion != "")
            {
                // Versions are compared as numbers, so 1.10.0 (110000000) ranks above 1.9.0
                // (109000000).
                long appNowVer = GetVersionAsLong(versionString);
                long srvNewVer = GetVersionAsLong(lastVersion);
                if (srvNewVer > appNowVer)      // for new version available
                {
                    if (GetIsForce())            // 강제 업데이트 이면
                    {
                        if (MainFrm.GetInstance().MessageBoxShow(Str.DLG_IsUpdate, MessageBoxButtons.OK, MessageBoxIcon.Information) == DialogResult.OK)
                        {
                            Update();
                        }
                        return true;
                    }
                    else
                    {
                        if (MainFrm.GetInstance().MessageBoxShow(Str.DLG_IsUpdate, MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)       // 업데이트 진행 ?
                        {
                            return Update();
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A failed download, whether it returns an empty path or throws, shows the update error
        /// dialog and returns false.
        /// </summary>
        private bool Update()
        {
            try
            {
                string destPath = DownloadFile(downloadUri);
                if (!string.IsNullOrEmpty(destPath))
                {
                    System.Diagnostics.Process.Start(destPath);
                    return true;
                }
                else
                {
                    MainFrm.GetInstance().MessageBoxShow(Str.DLG_UpdateError, MessageBoxButtons.OKCancel, MessageBoxIcon.Error);
                }
            }
            catch
            {
                MainFrm.GetInstance().MessageBoxShow(Str.DLG_UpdateError, MessageBoxButtons.OKCancel, MessageBoxIcon.Error);
            }
            return false;
        }

        public string GetLastVersion()
        {
            return lastVersion;
        }

        public string GetNotice()
        {
            return noticeText;
        }

        private long GetVersionAsLong(string versionString)
        {
            string[] versionSplit = versionString.Split('.');
            string versionPad = ""; 
            if (versionSplit.Length == 3) //Old Format
                versionPad = string.Format("{0:00}{1:00}{2:000}000", int.Parse(versionSplit[0]), int.Parse(versionSplit[1]), int.Parse(versionSplit[2]));
            else if (versionSplit.Length == 4) //NEW VERSIONING FORMAT
                versionPad = string.Format("{0:00}{1:00}{2:000}{3:000}", int.Parse(versionSplit[0]), int.Parse(versionSplit[1]), int.Parse(versionSplit[2]), int.Parse(versionSplit[3]));
            return long.Parse(versionPad);
        }

        #region notice update
        /// <summary>
        /// Returns the version text, or empty when the request fails. A reply that is not JSON, or
        /// that lacks errorcode or version, reaches the outer handler, which shows the error dialog
        /// and also returns empty.
        /// </summary>
        private string GetVersion()
        {
            try
            {
                string queryVerUri = string.Format(queryUri, "PenManager", "version");
                string basePath = Path.GetDirectoryName(Application.ExecutablePath);
                using (WebClient client = new WebClient())
                {
                    client.Headers.Add("appkey", appKey);

                    string dat = "";
                    try
                    {
                        dat = client.DownloadString(queryVerUri);
                    }
                    catch (Exception ex)
                    {
                        return "";
                    }

                    JObject verObj = JObject.Parse(dat);
                    lastErrorCode = verObj.GetValue("errorcode").ToString();
                    string ver = verObj.GetValue("version").ToString();
                    return ver;
                }
            }
            catch
            {
                MainFrm.GetInstance().MessageBoxShow(Str.DLG_UpdateError, MessageBoxButtons.OKCancel, MessageBoxIcon.Error);
                return "";
            }
        }

        /// <summary>
        /// Only a forced value whose text is "true", in any letter case, counts as forced; any
        /// failure counts as not forced.
        /// </summary>
        private bool GetIsForce()
        {
            try
            {
                string queryVerUri = string.Format(queryUri, "PenManager", "forced");
                using (WebClient client = new WebClient())
                {
                    client.Headers.Add("appkey", appKey);

                    string dat = "";
                    try
                    {
                        dat = client.DownloadString(queryVerUri);
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }

                    JObject verObj = JObject.Parse(dat);
                    lastErrorCode = verObj.GetValue("errorcode").ToString();
                    string ver = verObj.GetValue("forced").ToString();
                    return ver.ToLower() == "true";
                }
            }
            catch
            {
                MainFrm.GetInstance().MessageBoxShow(Str.DLG_UpdateError, MessageBoxButtons.OKCancel, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// An empty notice or one fixed notice text is skipped. The reply is read as bytes and
        /// decoded as UTF-8 so that non-ASCII notice text is shown correctly.
        /// </summary>
        public void SetNotice()
        {
            try
            {
                string queryVerUri = string.Format(queryUri, "PenManager", "notice");
                using (WebClient client = new WebClient())
                {
                    client.Headers.Add("appkey", appKey);

                    byte[] dat;
                    try
                    {
                        dat = client.DownloadData(queryVerUri);
                    }
                    catch (Exception ex)
                    {
                        return;
                    }
                    JObject verObj = JObject.Parse(Encoding.UTF8.GetString(dat));
                    lastErrorCode = verObj.GetValue("errorcode").ToString();
                    string txt = verObj.GetValue("notice").ToString();
                    if (txt == "" || txt == "펜 매니저 서비스가 2023.03.18일부로 종료되고, nortenix 클라우드로 새롭게 서비스를 시작합니다.\n데이터를 동기화 해주세요.") return;
                    MessageBox.Show(txt, "Pen Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch
            {
                MainFrm.GetInstance().MessageBoxShow(Str.DLG_UpdateError, MessageBoxButtons.OKCancel, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Saves the setup executable in the application's own directory under a fixed file name,
        /// so each download replaces the previous one. Returns the saved path, or empty after
        /// showing the error dialog.
        /// </summary>
        private string DownloadFile(string fileUrl)
        {
            try
            {
                using (new Dialogs.ToastMessage(Str.DLG_UpdateDownloading, -1))
                {
                    string basePath = Path.GetDirectoryName(Application.ExecutablePath);
                    string destPath = "";
                    using (var client = new WebClient())
                    {
                        client.Headers.Add("appkey", appKey);

                        var uri = new Uri(fileUrl);
                        destPath = basePath + string.Format(@"\PenManager_Setup.exe", versionString);
                        client.DownloadFile(fileUrl, destPath);
                        return destPath;
                    }
                }
            }
            catch
            {
                MainFrm.GetInstance().MessageBoxShow(Str.DLG_UpdateError, MessageBoxButtons.OKCancel, MessageBoxIcon.Error);
                return "";
            }
        }
        #endregion
    }
}
