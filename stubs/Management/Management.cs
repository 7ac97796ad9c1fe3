// Stand-in for WMI (System.Management), whose Mono version throws NotImplementedException. It
// answers only the query the program makes, "SELECT * FROM Win32_DiskDrive", with one object per
// disk this machine lists in /sys/block that has a device behind it (loop and ram devices
// skipped), its "Model" read from /sys/block/<disk>/device/model (null where the disk has none).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        public ManagementObjectCollection Get()
        {
            Match m = Regex.Match(queryString, @"^\s*SELECT\s+\*\s+FROM\s+(\w+)\s*$", RegexOptions.IgnoreCase);
            if (!m.Success || !m.Groups[1].Value.Equals("Win32_DiskDrive", StringComparison.OrdinalIgnoreCase))
            {
                throw new NotSupportedException("Only SELECT * FROM Win32_DiskDrive is answered: " + queryString);
            }
            var disks = new List<ManagementObject>();
            if (Directory.Exists("/sys/block"))
            {
                string[] names = Directory.GetDirectories("/sys/block");
                Array.Sort(names, StringComparer.Ordinal);
                foreach (string dir in names)
                {
                    string name = Path.GetFileName(dir);
                    string modelFile = Path.Combine(dir, "device", "model");
                    if (name.StartsWith("loop") || name.StartsWith("ram") || name.StartsWith("zram") || !Directory.Exists(Path.Combine(dir, "device")))
                    {
                        continue;
                    }
                    var properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
                    {
                        { "Model", File.Exists(modelFile) ? File.ReadAllText(modelFile).Trim() : null }
                    };
                    disks.Add(new ManagementObject(properties));
                }
            }
            return new ManagementObjectCollection(disks);
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public object GetPropertyValue(string propertyName)
        {
            if (!properties.TryGetValue(propertyName, out object value))
            {
                throw new ArgumentException("Not found: " + propertyName, nameof(propertyName));
            }
            return value;
        }
    }
}
