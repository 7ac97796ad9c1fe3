using Agent.Models;
using BrareNor.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Agent
{
    /// <summary>
    /// Program settings, one shared instance. MainFrm.SaveSettings stores Serialize() encrypted in
    /// the "settings" file beside the program and MainFrm_Load gives it back to Deserialize.
    /// Fields marked JsonIgnore hold state of the running program only.
    /// </summary>
    public class Settings
    {
        public enum SETTING_LANGUAGE
        {
            Korean = 0,
            English,
        }

        public enum PEN_MODE
        {
            PEN,
            MOUSE,
        }

        /// <summary>
        /// Sub-name prefixes of the pens this program accepts, compared case-insensitively with
        /// StartsWith.
        /// </summary>
        public static readonly List<string> AllowedDevices = new List<string> { "PMPEN" };

        /// <summary>
        /// Passwords of the two pen profiles the program writes the pen name into.
        /// </summary>
        public static readonly string NeoStudioProfilePassword = "NOTE_PROFILE_PASSWORD_PLACEHOLDER";
        public static readonly string BrareNorProfilePassword = "BRARENOR_PROFILE_PASSWORD_PLACEHOLDER";

        public static Settings Instance { get; } = new Settings();

        public SETTING_LANGUAGE Language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ko" ? SETTING_LANGUAGE.Korean : SETTING_LANGUAGE.English;
        public string SaveLocation;

        public Session CurrentAccount;
        public List<Session> Accounts = new List<Session>();
        public bool IsGuestLogOn;

        /// <summary>
        /// 0 done, -1 running, 100 failed with SyncErrorCode.
        /// </summary>
        public int SyncState;
        public int SyncErrorCode;
        /// <summary>
        /// Time of the last finished sync, "yyyy MM dd HH mm ss", or "".
        /// </summary>
        public string SyncTime = "";
        public int DataHandle;
        /// <summary>
        /// Day of the last note list download, "yyyyMMdd".
        /// </summary>
        public string LastUpdateDay = "";

        public bool IsStartUp;
        public bool IsAutoSyncEnabled;
        /// <summary>
        /// Auto sync timer interval in milliseconds.
        /// </summary>
        public int AutoSyncInterval = 300000;
        public int FormWidth = 1200;
        public int FormHeight = 900;
        public bool IsTrayEnabled = true;
        public bool IsUpR100 = true;
        public bool CanNotifyOnConnect = true;
        public bool IsBatteryAlertEnabled = true;
        public bool IsBGMEnabled = true;

        [JsonIgnore]
        public bool IsR100Connected;
        [JsonIgnore]
        public bool IsInkLink;
        [JsonIgnore]
        public bool IsBluetoothOK = true;
        /// <summary>
        /// F1 switches to MOUSE for this run only.
        /// </summary>
        [JsonIgnore]
        public PEN_MODE PenMode = PEN_MODE.PEN;

        private NProj231 plate;

        /// <summary>
        /// The plate's nproj (Resources.plate), parsed on first use.
        /// </summary>
        [JsonIgnore]
        public NProj231 nProj231
        {
            get
            {
                if (plate == null)
                {
                    plate = new NProjParser().Parse(Encoding.UTF8.GetString(Properties.Resources.plate)) as NProj231;
                }

                return plate;
            }
        }

        private Settings()
        {

        }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Fills this instance from the JSON that Serialize wrote. Values missing in the JSON keep
        /// their defaults.
        /// </summary>
        public void Deserialize(string json)
        {
            JsonConvert.PopulateObject(json, this, new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
        }

        public void SetGuestAccount()
        {
            CurrentAccount = new Session { email = "GUEST" };
            IsGuestLogOn = true;
        }
    }
}
