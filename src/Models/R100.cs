/*
 * Holds R100 device details as strings, on top of what Device provides.
 */
namespace Agent.Models
{
    /// <summary>
    /// R100 정보
    /// </summary>
    public class R100 : Device
    {
        public string hardVersion;
        public string chipInfo;
        public string volumeLabel;
        public string drive;

        /// <summary>
        /// Every string starts empty rather than null.
        /// </summary>
        public R100()
        {
            hardVersion = "";
            chipInfo = "";
            volumeLabel = "";
            drive = "";
        }
    }
}
