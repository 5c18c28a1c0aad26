/*
 * Runs normal and deep iTunes repair on background tasks and reports each change of the Step
 * property through RepairStepChangeEvent. Both paths kill any process named iTunes and pass
 * qualifying connected devices to ReiBootWrapper, pausing five seconds after each one. They then
 * try to start iTunes from the path that iTunesHelper reports. Because the event is raised from
 * the worker task, its handlers run on that thread rather than the UI thread.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using DeviceService;
using TunesCare.Manager;
using WebLogWrapper;
using Peldabex.Util;

namespace TunesCare.Helper
{
    /// <summary>
    /// Carries the new step to the handlers of RepairStepChangeEvent.
    /// </summary>
    public class RepairStepChangeEventArgs : RoutedEventArgs
    {
        public RepairItunesStep currentStep;
    }
    public class ItunesRepairHelper
    {
        #region 字段
        private RepairItunesStep step = RepairItunesStep.None;
        #endregion

        #region 构造函数
        public ItunesRepairHelper()
        {
            // The field already holds None, so the change test in the setter skips the event here.
            this.Step = RepairItunesStep.None;
        }
        #endregion


        #region 单例模式
        static ItunesRepairHelper Instance = null;
        private static readonly object _lock = new object();
        public static ItunesRepairHelper GetInstance()
        {
            if (Instance == null)
            {
                lock (_lock)
                {
                    if (Instance == null)
                    {
                        Instance = new ItunesRepairHelper();
                    }
                }
            }
            return Instance;
        }
        #endregion

        #region 事件
        public event RepairStepChangeEventHandle RepairStepChangeEvent;

        #endregion


        #region 属性
        public RepairItunesStep Step
        {
            get { return step; }
            set
            {
                if (step != value)
                {
                    step = value;
                    // The event is invoked without a null check, so a handler must be subscribed
                    // before the first real change of step.
                    this.RepairStepChangeEvent(this,new RepairStepChangeEventArgs(){ currentStep = value});
                }

            }
        }

        /// <summary>
        /// Returns at once, and the work runs on a Task. The step moves from Repairing to
        /// RepairSucceed.
        /// </summary>
        public void Repair()
        {
            Task.Factory.StartNew(() =>
            {
                Step = RepairItunesStep.Repairing;

                foreach (Process proc in Process.GetProcesses())
                {
                    // Matches the process name exactly; ProcessName excludes the ".exe" extension.
                    if (proc.ProcessName == "iTunes")
                    {
                        proc.Kill();
                    }
                }

                foreach (DeviceContent item in DeviceManager.GetInstance().DeviceList)
                {
                    // Only devices in normal mode or connected over Wi-Fi are repaired, and all
                    // others are skipped.
                    if (item.State == DeviceState.kNormalMode || item.State == DeviceState.kWiFiDeviceConnect)
                    {
                        ReiBootWrapper.GetInstance().Repair(item.DeviceHandle);
                        // Failures while logging are swallowed so that they cannot stop the device
                        // loop.
                        try
                        {
                            LogHelper.WriteWebLog(UserOperation.REPAIR_ITUNES_NORMAL, null);
                        }
                        catch { }
                        System.Threading.Thread.Sleep(5000);
                    }
                }
                // Set after the loop without checking the result of any Repair call.
                Step = RepairItunesStep.RepairSucceed;

                //run iTunes
                Process p = new Process();
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.FileName = iTunesHelper.GetiTunesPath();
                p.StartInfo.CreateNoWindow = true;
                // A failure to start iTunes is ignored. Dispose frees only this Process object and
                // does not stop the launched program.
                try
                {
                    p.Start();
                }
                catch { }
                p.Dispose();
            });
        
        }

        public void DeepRepair()
        {
            Task.Factory.StartNew(() =>
            {
                // Unlike Repair, this path checks every device for a lock, whatever its state,
                // before the mode check.
                Step = RepairItunesStep.DeepRepairing;
                foreach (Process proc in Process.GetProcesses())
                {
                    if (proc.ProcessName == "iTunes")
                    {
                        proc.Kill();
                    }
                }

                foreach (DeviceContent item in DeviceManager.GetInstance().DeviceList)
                {
                    if (ReiBootWrapper.GetInstance().IsDeviceLocked(item.DeviceHandle))
                    {
                        // One locked device ends the whole task with DeepRepairFailed. Later
                        // devices are not processed and iTunes is not relaunched.
                        Step = RepairItunesStep.DeepRepairFailed;
                        return;
                    }
                    if (item.State == DeviceState.kNormalMode || item.State == DeviceState.kWiFiDeviceConnect)
                    {
                        ReiBootWrapper.GetInstance().DeepRepair(item.DeviceHandle);
                        try
                        {
                            LogHelper.WriteWebLog(UserOperation.REPAIR_ITUNES_DEEP, null);
                        }
                        catch { }
                        System.Threading.Thread.Sleep(5000);
                    }
                }
                Step = RepairItunesStep.DeepRepairSucceed;


                //run iTunes
                Process p = new Process();
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.FileName = iTunesHelper.GetiTunesPath();
                p.StartInfo.CreateNoWindow = true;
                try
                {
                    p.Start();
                }
                catch { }
                p.Dispose();

            });
        }
        #endregion
    }
}
