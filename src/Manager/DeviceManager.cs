/*
 * Tracks connected devices by subscribing to ReiBootWrapper's mode-change events and keeping a
 * DeviceContent entry per device handle in DeviceList. The constructor subscribes and connects on
 * a background task, so DeviceList starts empty and fills in asynchronously.
 */
using DeviceService;
using log4net;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TunesCare.Manager
{
    public class DeviceManager
    {
        private static readonly object _lock = new object();

        public List<DeviceContent> DeviceList
        {
            get { return deviceList; }
            set { deviceList = value; }
        }

        private List<DeviceContent> deviceList = new List<DeviceContent>();

        private static DeviceManager _instance;

        public DeviceManager()
        {
            // The handler is attached before Connect so that events raised while connecting are
            // not missed. If either call throws, the error is logged and _instance is cleared, so
            // the next GetInstance call builds a new manager.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    ReiBootWrapper.GetInstance().DeviceModeChangeEvent += DeviceManager_DeviceModeChangeEvent;
                    ReiBootWrapper.GetInstance().Connect();
                }
                catch (System.Exception ex)
                {
                    Helper.LogHelper.WriteLog(ex.Message, ex);
                    _instance = null;
                }
            });
        }

        /// <summary>
        /// sender carries the device handle as a boxed int. kNotDetected removes a known device,
        /// and other states update it. An unknown handle is added whatever its state, including
        /// kNotDetected.
        /// </summary>
        private void DeviceManager_DeviceModeChangeEvent(object sender, DeviceModeChangedArgs args)
        {
            if (DeviceList != null && DeviceList.Count > 0)
            {
                DeviceContent device = DeviceList.Find(item => item.DeviceHandle == (int)sender);

                if (device != null)
                {
                    if (args.State == DeviceState.kNotDetected)
                    {
                        DeviceList.Remove(device);
                    }
                    else
                    {
                        device.State = args.State;
                    }
                }
                else
                {
                    deviceList.Add(new DeviceContent() { DeviceHandle = (int)sender, State = args.State, Info = args.Info });
                }
            }
            else
            {
                deviceList.Add(new DeviceContent() { DeviceHandle = (int)sender, State = args.State, Info = args.Info });
            }
        }
        /// <summary>
        /// Double-checked locking, as in the other singletons in this namespace.
        /// </summary>
        public static DeviceManager GetInstance()
        {
            if (_instance == null)
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new DeviceManager();
                    }
                }
            }

            return _instance;
        }
    }
}
