// Stand-in for the pen maker's SDK (outside code): the pen controller. Its requests are answered
// by the pen that GenericBluetoothPenClient connected (see Bluetooth/StubPens.cs), from and into
// that pen's state. Answers and dots come on a background thread, one after another in the order
// asked, as they would over a radio link.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Melrirel.Net.Bluetooth;
using Windows.Foundation;

namespace Melrirel.Net
{
    public class PenController : IPenController
    {
        /// <summary>Wrong passwords after which the pen gives up and starts counting anew.</summary>
        private const int MaxRetries = 10;

        /// <summary>Milliseconds each message takes over the link, as a radio's connection interval.</summary>
        private const int LinkDelay = 10;

        public event TypedEventHandler<IPenClient, ConnectedEventArgs> Connected;
        public event TypedEventHandler<IPenClient, object> Disconnected;
        public event TypedEventHandler<IPenClient, PasswordRequestedEventArgs> PasswordRequested;
        public event TypedEventHandler<IPenClient, object> Authenticated;
        public event TypedEventHandler<IPenClient, PenStatusReceivedEventArgs> PenStatusReceived;
        public event TypedEventHandler<IPenClient, DotReceivedEventArgs> DotReceived;
        public event TypedEventHandler<IPenClient, PenProfileReceivedEventArgs> PenProfileReceived;
        public event TypedEventHandler<IPenClient, OfflineDataListReceivedEventArgs> OfflineDataListReceived;
        public event TypedEventHandler<IPenClient, SimpleResultEventArgs> OfflineDownloadFinished;
#pragma warning disable CS0067 // the pens of the file send no battery alarms and keep no offline data
        public event TypedEventHandler<IPenClient, BatteryAlarmReceivedEventArgs> BatteryAlarmReceived;
        public event TypedEventHandler<IPenClient, object> OfflineDataDownloadStarted;
        public event TypedEventHandler<IPenClient, OfflineStrokeReceivedEventArgs> OfflineStrokeReceived;
#pragma warning restore CS0067

        public IPenClient PenClient { get; set; }
        public Protocols Protocol { get; set; }

        private volatile StubPen pen;
        private volatile bool authenticated;
        private Task link = Task.CompletedTask;
        private readonly object linkLock = new object();

        /// <summary>Frames from a dongle (src's HIDPenClient): the stand-in reads none.</summary>
        public void OnDataReceived(byte[] buff)
        {
            Console.WriteLine("PenController: " + buff.Length + " bytes from a dongle, not read by this stand-in");
        }

        /// <summary>Queues work on the link; each piece runs after the one before, LinkDelay later.</summary>
        private void Post(Action action)
        {
            lock (linkLock)
            {
                link = link.ContinueWith(t =>
                {
                    try
                    {
                        Thread.Sleep(LinkDelay);
                        action();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("PenController: " + e);
                    }
                }, TaskScheduler.Default);
            }
        }

        /// <summary>Posts an answer from the connected, authenticated pen.</summary>
        private void Answer(Action<StubPen> action)
        {
            StubPen p = pen;
            Post(() =>
            {
                if (p != null && pen == p && authenticated)
                {
                    action(p);
                }
            });
        }

        internal void Attach(StubPen p)
        {
            authenticated = false;
            pen = p;
            Post(() =>
            {
                Connected?.Invoke(PenClient, new ConnectedEventArgs { MacAddress = p.MacAddress, DeviceName = p.DeviceName, SubName = p.SubName, FirmwareVersion = p.FirmwareVersion, MaxForce = p.MaxForce });
                if (pen != p) return;
                if (string.IsNullOrEmpty(p.Password))
                {
                    authenticated = true;
                    Authenticated?.Invoke(PenClient, null);
                }
                else
                {
                    PasswordRequested?.Invoke(PenClient, new PasswordRequestedEventArgs { RetryCount = p.RetryCount, ResetCount = MaxRetries });
                }
            });
        }

        internal void Detach()
        {
            pen = null;
            authenticated = false;
            Post(() => Disconnected?.Invoke(PenClient, null));
        }

        public void InputPassword(string password)
        {
            StubPen p = pen;
            Post(() =>
            {
                if (p == null || pen != p || authenticated) return;
                int retry;
                lock (StubPens.Sync)
                {
                    if (p.Password == password)
                    {
                        p.RetryCount = 0;
                    }
                    else
                    {
                        p.RetryCount++;
                    }
                    retry = p.RetryCount;
                    if (p.RetryCount >= MaxRetries)
                    {
                        p.RetryCount = 0;
                    }
                }
                if (retry == 0)
                {
                    authenticated = true;
                    Authenticated?.Invoke(PenClient, null);
                }
                else
                {
                    PasswordRequested?.Invoke(PenClient, new PasswordRequestedEventArgs { RetryCount = retry, ResetCount = MaxRetries });
                }
            });
        }

        /// <summary>True when the old password was the pen's; "" stands for none.</summary>
        public bool SetPassword(string oldPassword, string newPassword)
        {
            StubPen p = pen;
            if (p == null || !authenticated) return false;
            lock (StubPens.Sync)
            {
                if ((p.Password ?? "") != (oldPassword ?? "")) return false;
                p.Password = newPassword ?? "";
                StubPens.Save();
            }
            return true;
        }

        /// <summary>The pens of the file carry no hover dots, so there is nothing to switch.</summary>
        public void SetHoverEnable(bool enable)
        {
        }

        public void RequestPenStatus()
        {
            Answer(p => PenStatusReceived?.Invoke(PenClient, new PenStatusReceivedEventArgs { Battery = p.Battery, UsedMem = p.UsedMem }));
        }

        public void GetProfileInfo(string profileName)
        {
            Answer(p =>
            {
                bool exists;
                lock (StubPens.Sync)
                {
                    exists = p.Profiles.ContainsKey(profileName);
                }
                PenProfileReceived?.Invoke(PenClient, new PenProfileReceivedEventArgs { ProfileName = profileName, Type = PenProfileReceivedEventArgs.PenProfileType.Info, Status = exists ? 0 : 17 });
            });
        }

        public void CreateProfile(string profileName, string password)
        {
            Answer(p =>
            {
                int status = 1;
                lock (StubPens.Sync)
                {
                    if (!p.Profiles.ContainsKey(profileName))
                    {
                        p.Profiles[profileName] = new StubProfile { Password = password ?? "" };
                        StubPens.Save();
                        status = 0;
                    }
                }
                PenProfileReceived?.Invoke(PenClient, new PenProfileReceivedEventArgs { ProfileName = profileName, Type = PenProfileReceivedEventArgs.PenProfileType.Create, Status = status });
            });
        }

        public void ReadProfileValues(string profileName, string[] keys)
        {
            Answer(p =>
            {
                var args = new PenProfileReadValueEventArgs { ProfileName = profileName, Type = PenProfileReceivedEventArgs.PenProfileType.ReadValue, Data = new List<PenProfileReadValueEventArgs.ReadValueResult>() };
                lock (StubPens.Sync)
                {
                    p.Profiles.TryGetValue(profileName, out StubProfile profile);
                    args.Status = profile == null ? 17 : 0;
                    foreach (string key in keys)
                    {
                        string value = null;
                        int status = profile == null ? 17 : profile.Values.TryGetValue(key, out value) ? 0 : 33;
                        args.Data.Add(new PenProfileReadValueEventArgs.ReadValueResult { Key = key, Status = status, Data = value == null ? new byte[0] : Encoding.UTF8.GetBytes(value) });
                    }
                }
                PenProfileReceived?.Invoke(PenClient, args);
            });
        }

        public void WriteProfileValues(string profileName, string password, string[] keys, byte[][] data)
        {
            Answer(p =>
            {
                var args = new PenProfileWriteValueEventArgs { ProfileName = profileName, Type = PenProfileReceivedEventArgs.PenProfileType.WriteValue, Data = new List<PenProfileWriteValueEventArgs.WriteValueResult>() };
                lock (StubPens.Sync)
                {
                    p.Profiles.TryGetValue(profileName, out StubProfile profile);
                    args.Status = profile == null ? 17 : profile.Password != (password ?? "") ? 48 : 0;
                    for (int i = 0; i < keys.Length; i++)
                    {
                        if (args.Status == 0)
                        {
                            profile.Values[keys[i]] = Encoding.UTF8.GetString(data[i]);
                        }
                        args.Data.Add(new PenProfileWriteValueEventArgs.WriteValueResult { Status = args.Status });
                    }
                    if (args.Status == 0)
                    {
                        StubPens.Save();
                    }
                }
                PenProfileReceived?.Invoke(PenClient, args);
            });
        }

        /// <summary>The pens of the file keep nothing in memory: every stroke is sent as it is written.</summary>
        public void RequestOfflineDataList()
        {
            Answer(p => OfflineDataListReceived?.Invoke(PenClient, new OfflineDataListReceivedEventArgs { OfflineNotes = new List<OfflineDataInfo>() }));
        }

        public void RequestOfflineData(int section, int owner, int note, bool deleteOnFinished)
        {
            Answer(p => OfflineDownloadFinished?.Invoke(PenClient, new SimpleResultEventArgs { Result = false }));
        }

        /// <summary>
        /// Lets the pen send what it writes: it writes its strokes of the file, each dot at its
        /// time from now, as PEN_DOWN, PEN_MOVE ... PEN_UP. The writing runs on its own thread;
        /// each dot joins the link's queue when its time comes, so answers still go between.
        /// </summary>
        public void AddAvailableNote()
        {
            Answer(p => new Thread(() => Write(p)) { IsBackground = true }.Start());
        }

        private void Write(StubPen p)
        {
            long start = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            foreach (StubStroke s in p.Strokes)
            {
                for (int i = 0; i < s.Dots.Count; i++)
                {
                    float[] v = s.Dots[i].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
                    Dot dot = new Dot { X = v[0], Y = v[1], Force = (int)v[2], Timestamp = start + (long)v[3], Section = s.Section, Owner = s.Owner, Note = s.Note, Page = s.Page };
                    dot.DotType = i == 0 ? DotTypes.PEN_DOWN : i == s.Dots.Count - 1 ? DotTypes.PEN_UP : DotTypes.PEN_MOVE;
                    int wait = (int)(dot.Timestamp - DateTimeOffset.Now.ToUnixTimeMilliseconds());
                    if (wait > 0) Thread.Sleep(wait);
                    if (pen != p) return;
                    Answer(q => DotReceived?.Invoke(PenClient, new DotReceivedEventArgs { Dot = dot }));
                }
            }
        }
    }
}
