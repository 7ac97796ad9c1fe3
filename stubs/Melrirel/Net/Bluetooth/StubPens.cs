// Part of the stand-in for the pen maker's SDK: the pens themselves. They are read from a JSON
// file, PEN_STUB_FILE if that environment variable is set, else pens.json beside Stubs.dll; with
// no such file there is no Bluetooth radio. Changes the app makes to a pen (its password, its
// profile values) are written back into that file.
//
// {"Pens": [{"Name": "...", "MacAddress": "02:50:4D:00:00:01", "SubName": "...",
//   "DeviceName": "...", "FirmwareVersion": "...", "MaxForce": 1023, "Password": "1234" or "",
//   "Battery": 0-100, "UsedMem": 0-100,
//   "Profiles": {"name": {"Password": "...", "Values": {"key": "UTF-8 text"}}},
//   "Strokes": [{"Section": 3, "Owner": 27, "Note": 603, "Page": 1,
//                "Dots": ["x y force time", ...]}]}]}
// Dot x, y are in the pen's dot units; time is milliseconds from the start of the pen's writing.
// A stroke needs at least two dots (the first is sent as PEN_DOWN, the last as PEN_UP).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Melrirel.Net.Bluetooth
{
    internal class StubProfile
    {
        public string Password { get; set; } = "";
        public Dictionary<string, string> Values { get; set; } = new Dictionary<string, string>();
    }

    internal class StubStroke
    {
        public int Section { get; set; }
        public int Owner { get; set; }
        public int Note { get; set; }
        public int Page { get; set; }
        public List<string> Dots { get; set; } = new List<string>();
    }

    internal class StubPen
    {
        public string Name { get; set; } = "";
        public string MacAddress { get; set; } = "";
        public string SubName { get; set; } = "";
        public string DeviceName { get; set; } = "";
        public string FirmwareVersion { get; set; } = "";
        public int MaxForce { get; set; } = 1023;
        public string Password { get; set; } = "";
        public int Battery { get; set; }
        public int UsedMem { get; set; }
        public Dictionary<string, StubProfile> Profiles { get; set; } = new Dictionary<string, StubProfile>();
        public List<StubStroke> Strokes { get; set; } = new List<StubStroke>();

        /// <summary>Wrong passwords given since the last right one.</summary>
        [JsonIgnore]
        public int RetryCount;

        /// <summary>The client this pen is connected to, null while it advertises.</summary>
        [JsonIgnore]
        public GenericBluetoothPenClient Link;
    }

    internal class StubPens
    {
        public List<StubPen> Pens { get; set; } = new List<StubPen>();

        /// <summary>Guards every pen's state and the file.</summary>
        public static readonly object Sync = new object();

        private static readonly Lazy<StubPens> loaded = new Lazy<StubPens>(Load);

        /// <summary>The pens, or null when there is no pens file (no radio).</summary>
        public static StubPens Current => loaded.Value;

        public static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PEN_STUB_FILE");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Path.GetDirectoryName(typeof(StubPens).Assembly.Location), "pens.json");
                }
                return path;
            }
        }

        private static StubPens Load()
        {
            string path = FilePath;
            if (!File.Exists(path))
            {
                Console.WriteLine("Pen stand-in: no pens file at " + path + ", so no Bluetooth radio");
                return null;
            }
            return JsonConvert.DeserializeObject<StubPens>(File.ReadAllText(path));
        }

        /// <summary>Writes every pen back into the file; call it holding Sync.</summary>
        public static void Save()
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Current, Formatting.Indented));
        }

        /// <summary>MACs compare by their hex digits alone, so "02:50:4d:00:00:01" finds 02504D000001.</summary>
        public static StubPen Find(string mac)
        {
            string key = HexOf(mac);
            lock (Sync)
            {
                return Current?.Pens.FirstOrDefault(p => HexOf(p.MacAddress) == key);
            }
        }

        private static string HexOf(string mac)
        {
            return new string((mac ?? "").Where(Uri.IsHexDigit).ToArray()).ToUpperInvariant();
        }
    }
}
