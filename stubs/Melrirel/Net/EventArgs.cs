// Stand-in for the pen maker's SDK (outside code): the event argument types of PenController,
// with the fields that src/Models/SollaTro.cs reads.
using System.Collections.Generic;

namespace Melrirel.Net
{
    public class ConnectedEventArgs
    {
        public string MacAddress { get; internal set; }
        public string DeviceName { get; internal set; }
        public string SubName { get; internal set; }
        public string FirmwareVersion { get; internal set; }
        public int MaxForce { get; internal set; }
    }

    /// <summary>RetryCount wrong passwords were given so far; at ResetCount the pen gives up.</summary>
    public class PasswordRequestedEventArgs
    {
        public int RetryCount { get; internal set; }
        public int ResetCount { get; internal set; }
    }

    /// <summary>Battery in percent, UsedMem in percent of the pen's memory.</summary>
    public class PenStatusReceivedEventArgs
    {
        public int Battery { get; internal set; }
        public int UsedMem { get; internal set; }
    }

    public class BatteryAlarmReceivedEventArgs
    {
        public int Battery { get; internal set; }
    }

    public class DotReceivedEventArgs
    {
        public Dot Dot { get; internal set; }
    }

    public class SimpleResultEventArgs
    {
        public bool Result { get; internal set; }
    }

    public class OfflineDataListReceivedEventArgs
    {
        public List<OfflineDataInfo> OfflineNotes { get; internal set; }
    }

    public class OfflineStrokeReceivedEventArgs
    {
        public List<Stroke> Strokes { get; internal set; }
    }

    /// <summary>
    /// Answer to a profile request. Status codes as the callers read them: 0 done, 1 failed,
    /// 17 no such profile, 33 no such key, 48 wrong profile password.
    /// </summary>
    public class PenProfileReceivedEventArgs
    {
        public enum ResultType
        {
            Success, Failed
        }

        public enum PenProfileType
        {
            Create, Info, ReadValue, WriteValue
        }

        public string ProfileName { get; internal set; }
        public PenProfileType Type { get; internal set; }
        public ResultType Result { get; internal set; }
        public int Status { get; internal set; }
    }

    public class PenProfileReadValueEventArgs : PenProfileReceivedEventArgs
    {
        public class ReadValueResult
        {
            public string Key { get; internal set; }
            public int Status { get; internal set; }
            public byte[] Data { get; internal set; }
        }

        public List<ReadValueResult> Data { get; internal set; }
    }

    public class PenProfileWriteValueEventArgs : PenProfileReceivedEventArgs
    {
        public class WriteValueResult
        {
            public int Status { get; internal set; }
        }

        public List<WriteValueResult> Data { get; internal set; }
    }
}
