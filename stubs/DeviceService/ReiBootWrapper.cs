// Stand-in for the device service (a device is not rebuilt). Connect watches a device-list file named
// by the setting TUNESCARE_DEVICE_LIST: one device a line, its name and optionally, as the last word,
// its DeviceState (kNormalMode by default). A new line raises its state, a changed state raises the
// new one, a removed line raises kNotDetected. Repair, DeepRepair and IsDeviceLocked do nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace DeviceService
{
    public enum DeviceState
    {
        kNotDetected,
        kNormalMode,
        kWiFiDeviceConnect,
        kInTrustDialog
    }

    public class DeviceInfo
    {
        public string DeviceName { get; set; }
    }

    public class DeviceContent
    {
        public int DeviceHandle { get; set; }
        public DeviceState State { get; set; }
        public DeviceInfo Info { get; set; }
    }

    public class DeviceModeChangedArgs : EventArgs
    {
        public DeviceState State { get; set; }
        public DeviceInfo Info { get; set; }
    }

    /// <summary>
    /// The handle is the device's number, boxed.
    /// </summary>
    public delegate void DeviceModeChangeEventHandle(object handle, DeviceModeChangedArgs args);

    public class ReiBootWrapper
    {
        private static readonly object _lock = new object();
        private static ReiBootWrapper Instance;
        private readonly Dictionary<string, DeviceContent> devices = new Dictionary<string, DeviceContent>();
        private int nextHandle = 1;
        private Timer watcher;

        public static ReiBootWrapper GetInstance()
        {
            lock (_lock)
            {
                return Instance ?? (Instance = new ReiBootWrapper());
            }
        }

        public event DeviceModeChangeEventHandle DeviceModeChangeEvent;

        /// <summary>
        /// Starts watching the device-list file, twice a second.
        /// </summary>
        public void Connect()
        {
            lock (_lock)
            {
                if (watcher == null)
                {
                    watcher = new Timer(s => Scan(), null, 0, 500);
                }
            }
        }

        private void Scan()
        {
            if (!Monitor.TryEnter(devices))
            {
                return;
            }
            try
            {
                string file = Environment.GetEnvironmentVariable("TUNESCARE_DEVICE_LIST");
                Dictionary<string, DeviceState> listed = new Dictionary<string, DeviceState>();
                if (!string.IsNullOrEmpty(file) && File.Exists(file))
                {
                    foreach (string raw in File.ReadAllLines(file))
                    {
                        string line = raw.Trim();
                        int space = line.LastIndexOf(' ');
                        DeviceState state;
                        if (space > 0 && Enum.TryParse(line.Substring(space + 1), out state) && Enum.IsDefined(typeof(DeviceState), state))
                        {
                            line = line.Substring(0, space).Trim();
                        }
                        else
                        {
                            state = DeviceState.kNormalMode;
                        }
                        if (line.Length > 0)
                        {
                            listed[line] = state;
                        }
                    }
                }
                foreach (KeyValuePair<string, DeviceState> item in listed)
                {
                    DeviceContent device;
                    if (!devices.TryGetValue(item.Key, out device))
                    {
                        device = new DeviceContent { DeviceHandle = nextHandle++, State = item.Value, Info = new DeviceInfo { DeviceName = item.Key } };
                        devices.Add(item.Key, device);
                        Raise(device);
                    }
                    else if (device.State != item.Value)
                    {
                        device.State = item.Value;
                        Raise(device);
                    }
                }
                foreach (string name in new List<string>(devices.Keys))
                {
                    if (!listed.ContainsKey(name))
                    {
                        DeviceContent device = devices[name];
                        devices.Remove(name);
                        device.State = DeviceState.kNotDetected;
                        Raise(device);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                Monitor.Exit(devices);
            }
        }

        private void Raise(DeviceContent device)
        {
            DeviceModeChangeEvent?.Invoke(device.DeviceHandle, new DeviceModeChangedArgs { State = device.State, Info = device.Info });
        }

        public int Repair(int deviceHandle)
        {
            return 0;
        }

        public int DeepRepair(int deviceHandle)
        {
            return 0;
        }

        public bool IsDeviceLocked(int deviceHandle)
        {
            return false;
        }
    }
}
