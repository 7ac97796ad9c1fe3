// Stand-in for the pen maker's SDK (outside code): the Bluetooth LE pen client. Its "radio"
// reaches the pens of the pens file (see StubPens.cs); no Bluetooth is used.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Melrirel.Net.Bluetooth
{
    /// <summary>What a pen's advertisement tells.</summary>
    public class PenInformation
    {
        public string Name { get; internal set; }
        public string MacAddress { get; internal set; }
    }

    public class GenericBluetoothPenClient : IPenClient
    {
        /// <summary>Raised for each pen heard while the watcher runs, about once a second per pen.</summary>
        public event TypedEventHandler<IPenClient, PenInformation> onAddPenController;

        public IPenController PenController { get; set; }
        public bool Alive { get; private set; }

        private readonly PenController controller;
        private readonly object watchLock = new object();
        private bool watching;
        private int watchRound;
        private StubPen pen;

        public GenericBluetoothPenClient(PenController penController)
        {
            controller = penController;
            PenController = penController;
        }

        /// <summary>False when there is no radio (no pens file); else the watcher runs.</summary>
        public bool StartLEAdvertisementWatcher()
        {
            if (StubPens.Current == null)
            {
                return false;
            }
            lock (watchLock)
            {
                if (!watching)
                {
                    watching = true;
                    int round = ++watchRound;
                    new Thread(() => Watch(round)) { IsBackground = true }.Start();
                }
            }
            return true;
        }

        public void StopLEAdvertisementWatcher()
        {
            lock (watchLock)
            {
                watching = false;
                Monitor.PulseAll(watchLock);
            }
        }

        public bool IsLEAdvertisementWatcherLive()
        {
            lock (watchLock)
            {
                return watching;
            }
        }

        private void Watch(int round)
        {
            while (true)
            {
                PenInformation[] heard;
                lock (StubPens.Sync)
                {
                    // A connected pen stops advertising.
                    heard = StubPens.Current.Pens.Where(p => p.Link == null)
                        .Select(p => new PenInformation { Name = p.Name, MacAddress = p.MacAddress }).ToArray();
                }
                foreach (PenInformation info in heard)
                {
                    lock (watchLock)
                    {
                        if (!watching || round != watchRound) return;
                    }
                    onAddPenController?.Invoke(this, info);
                }
                lock (watchLock)
                {
                    if (!watching || round != watchRound) return;
                    Monitor.Wait(watchLock, 1000);
                    if (!watching || round != watchRound) return;
                }
            }
        }

        /// <summary>
        /// Connects on a background thread. A pen that is not in the file or is connected to
        /// another client does not answer: the result is false and no event is raised.
        /// </summary>
        public Task<bool> Connect(string mac)
        {
            return Task.Run(() =>
            {
                StubPen found = StubPens.Find(mac);
                lock (StubPens.Sync)
                {
                    if (Alive || found == null || found.Link != null) return false;
                    found.Link = this;
                    pen = found;
                    Alive = true;
                }
                PenController.PenClient = this;
                PenController.Protocol = Protocols.V2;
                controller.Attach(found);
                return true;
            });
        }

        public Task Disconnect()
        {
            return Task.Run(() =>
            {
                lock (StubPens.Sync)
                {
                    if (!Alive) return;
                    Alive = false;
                    pen.Link = null;
                    pen = null;
                }
                controller.Detach();
            });
        }
    }
}
