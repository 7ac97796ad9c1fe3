/*
 * Holds the state of one pen device: its names, MAC, battery level, memory totals and current and
 * latest firmware versions. The constructor starts every string as empty and every number as zero,
 * so no field begins as null.
 */
using Melrirel.Net;

namespace Agent.Models
{
    public class Device
    {
        public string profileName;
        public string mac;
        public string devName;
        public string subName;

        public int battery;
        public long memoryTotal;
        public long memoryFree;

        public string firmVersion;
        public string lastFirmVersion;

        public Device()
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
        }
    }
}
