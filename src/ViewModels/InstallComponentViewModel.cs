/*
 * Downloads and installs a required component through the native TunesCareWrapper, and tracks
 * progress in Step. The constructor calls IsNeedInstall to choose the first Step. InstallCommand
 * starts DownloadComponent, which checks disk space and the network on a worker task and then
 * retries the wrapper download up to three times. Progress callbacks feed the size and ratio
 * properties, and a ratio of 100 percent stops the timers and calls InstallComponent.
 * InstallComponent checks space on the system drive and runs the wrapper install on another task.
 * The network handler, SpeedTimer_Tick, DownloadSpeed and RetryCommand all read Step to decide the
 * next action, and views follow it through PropertyChanged and StepChangedCallBack.
 */
using TunesCare.Dialogs;
using TunesCare.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Peldabex.UI.Presentation;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using TunesCareDLL;
using Peldabex.Util;
using Peldabex.Util.NetUtils;
namespace TunesCare.ViewModels
{
    public class InstallComponentViewModel : ViewModelBase
    {
        /// <summary>
        /// Ticks every 2 s. SpeedTimer_Tick turns the collected size samples into DownloadSpeed.
        /// </summary>
        DispatcherTimer speedTimer;
        /// <summary>
        /// On each 1 s tick, its handler adds the current DownloadedFileSize to the sample list.
        /// </summary>
        DispatcherTimer downloadedFileSizeTimer;
        double downloadProgressValue;
        public double DownloadProgressValue
        {
            get { return downloadProgressValue; }
            set
            {
                // The incoming value is a 0–1 ratio and is stored as a percentage, so 0.42 becomes
                // 42. Only an exact 100, reached when the received size equals the total, takes
                // the finish path.
                value *= 100;
                if (value == 100)
                {
                    DownloadSpeed = 0;
                    Step = InstallComponentStep.DownloadFinished;
                    speedTimer.IsEnabled = false;
                    speedTimer.Stop();
                    downloadedFileSizeTimer.IsEnabled = false;
                    downloadedFileSizeTimer.Stop();
                    // InstallComponent runs synchronously inside this setter. Whoever sets the
                    // value waits for the folder deletion and the disk check.
                    InstallComponent();
                }
                else
                {
                    // While the wrapper reports PAUSE, a progress report leaves Step unchanged, so
                    // a paused or timed-out state is not switched back to Downloading.
                    if (TunesCareWrapper.GetDownloadState() != DwonloadStatus.PAUSE)
                    {
                        Step = InstallComponentStep.Downloading;
                    }
                }
                downloadProgressValue = value;
                RaisePropertyChanged("DownloadProgressValue");
            }
        }
        double totalFileSize;
        public double TotalFileSize
        {
            get { return totalFileSize; }
            set
            {
                totalFileSize = value;
                RaisePropertyChanged("TotalFileSize");
            }
        }
        double downloadedFileSize;
        /// <summary>
        /// Every set of DownloadedFileSize adds a sample here. The timer handlers read and clear
        /// the list, so each access locks on the list itself.
        /// </summary>
        List<double> downloadSizeList = new List<double>();
        public double DownloadedFileSize
        {
            get { return downloadedFileSize; }
            set
            {
                downloadedFileSize = value;
                lock (downloadSizeList)
                {
                    downloadSizeList.Add(value);
                }
                RaisePropertyChanged("DownloadedFileSize");
            }
        }
        double zeroSpeedCount=0;//下载过程中速度连续为0出现的次数
        double downloadSpeed;
        public double DownloadSpeed
        {
            get { return downloadSpeed; }
            set
            {
                // Zero readings are counted in a row, and any nonzero speed resets the count. With
                // speedTimer ticking every 2 s, the 21st zero in a row while Downloading means
                // about 42 s without growth; that switches Step to DownloadTimeOut and clears the
                // count.
                if (value==0)
                {
                    zeroSpeedCount++;
                }
                else
                {
                    zeroSpeedCount = 0;
                }
                if (zeroSpeedCount>20 && Step==InstallComponentStep.Downloading)
                {
                    Step = InstallComponentStep.DownloadTimeOut;
                    zeroSpeedCount = 0;
                }
                downloadSpeed = value; 
                RaisePropertyChanged("DownloadSpeed");
            }
        }
        string installMessage = string.Empty;
        public string InstallMessage
        {
            get { return installMessage; }
            set
            {
                // An empty string clears the message. Any other value is taken as a component name
                // and put into the localized format. The getter therefore returns the formatted
                // text, which the install callback relies on when it compares messages.
                installMessage = value == string.Empty ? value : string.Format(LanguageHelper.GetInstance().GetString("page_repair_install_component"), value);
                RaisePropertyChanged("InstallMessage");
            }
        }
        double installProgress;
        public double InstallProgress
        {
            get { return installProgress; }
            set
            {
                installProgress = value;
                RaisePropertyChanged("InstallProgress");
            }
        }

        /// <summary>
        /// The installer path is fixed for the life of the object and sits under the location
        /// returned by Common.GetHardDiskLargestFreeSpace. InstallComponent uses a sibling folder
        /// with the same name without .exe as the extract folder.
        /// </summary>
        readonly string iTunesFile = Path.Combine(Common.GetHardDiskLargestFreeSpace(), "Peldabex", "iTunes", "iTunesSetup.exe");
        InstallComponentStep step;
        public InstallComponentStep Step
        {
            get { return step; }
            set
            {
                // PropertyChanged is raised at once on the thread that sets Step.
                // StepChangedCallBack is queued to the UI thread, so it can run after bindings
                // have already updated.
                if (step != value)
                {
                    step = value;
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        if (StepChangedCallBack != null)
                        {
                            StepChangedCallBack(value);
                        }
                    });
                    base.RaisePropertyChanged("Step");
                }
            }
        }
        /// <summary>
        /// This is optional. When it is null, step changes are only published through
        /// PropertyChanged.
        /// </summary>
        public Action<InstallComponentStep> StepChangedCallBack;
        public InstallComponentViewModel()
        {
            speedTimer = new DispatcherTimer();
            speedTimer.Interval = new TimeSpan(0, 0, 2);
            speedTimer.Tick += SpeedTimer_Tick;
            downloadedFileSizeTimer = new DispatcherTimer();
            downloadedFileSizeTimer.Interval = new TimeSpan(0,0,0, 1);
            downloadedFileSizeTimer.Tick += DownloadedFileSizeTimer_Tick;

            // Because this runs in the constructor, building the view model looks up the installed
            // version and may try to start a service.
            Step = IsNeedInstall() ? InstallComponentStep.State_Error : InstallComponentStep.State_OK;

            // When the network drops while Downloading, Step becomes DownloadTimeOut, speed
            // sampling stops and an active download is paused. When the network returns while in
            // DownloadTimeOut, sampling restarts and the download resumes if paused or starts
            // again otherwise. In any other Step, changes in availability are ignored.
            NetworkStatus.AvailabilityChanged += delegate(object p, NetworkStatusChangedArgs q)
            {
                if (q.IsAvailable)
                {
                    if (Step == InstallComponentStep.DownloadTimeOut)
                    {
                        Step = InstallComponentStep.Downloading;
                        speedTimer.IsEnabled = true;
                        speedTimer.Start();
                        if (TunesCareWrapper.GetDownloadState() == DwonloadStatus.PAUSE)
                        {
                            TunesCareWrapper.ResumeDownloadItunes();
                        }
                        else
                        {
                            DownloadComponent();
                        }
                    }
                }
                else
                {
                    if (Step == InstallComponentStep.Downloading)
                    {
                        Step = InstallComponentStep.DownloadTimeOut;
                        speedTimer.IsEnabled = false;
                        speedTimer.Stop();
                        if (TunesCareWrapper.GetDownloadState() == DwonloadStatus.DOWNLOADING)
                        {
                            TunesCareWrapper.PauseDownloadItunes();
                        }
                    }
                }
            };
        }

        void DownloadedFileSizeTimer_Tick(object sender, EventArgs e)
        {
            lock (downloadSizeList)
            {
                downloadSizeList.Add(DownloadedFileSize);
            }
        }

        void SpeedTimer_Tick(object sender, EventArgs e)
        {
            lock (downloadSizeList)
            {
                if (downloadSizeList.Count > 0)
                {
                    // Speed is the growth between the oldest and newest samples divided by the 2 s
                    // interval. For example, samples of 1,000,000 and then 3,000,000 give
                    // 1,000,000 per second. A single sample gives 0, which adds to the zero count.
                    DownloadSpeed = (downloadSizeList.Last() - downloadSizeList.First()) / 2;
                    downloadSizeList.Clear();
                }
            }
        }
        public RelayCommand InstallCommand
        {
            get
            {
                // Each read returns a new command. Running it sets Step to Downloading before the
                // download begins, and the network handler and timeout check depend on that.
                return new RelayCommand(p => 
                {
                    Step = InstallComponentStep.Downloading;
                    DownloadComponent();
                });
            }
        }
        bool canStopDownload;
        public bool CanStopDownload
        {
            get { return canStopDownload; }
            set
            {
                if (canStopDownload != value)
                {
                    canStopDownload = value;
                    DispatcherHelper.CheckBeginInvokeOnUI(() => 
                    {
                        CommandManager.InvalidateRequerySuggested();
                    });
                    RaisePropertyChanged("CanStopDownload");
                }
            }
        }
        public RelayCommand StopDownloadCommand
        {
            get
            {
                // CanExecute follows CanStopDownload. It stays false until the first progress
                // callback arrives and turns false again once pressed, so a stop is sent only once
                // per download.
                return new RelayCommand(p => 
                {
                    CanStopDownload = false;
                    TunesCareWrapper.PauseDownloadItunes();
                }, q => { return CanStopDownload; });
            }
        }
        void DownloadComponent()
        {
            // Stop stays disabled until the wrapper reports its first progress.
            CanStopDownload = false;
            LogHelper.WriteLog("Start Download!");
            if (!Directory.Exists(Path.GetDirectoryName(iTunesFile)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(iTunesFile));
            }
            // The disk check, network check and blocking DownloadItunes call run on a thread-pool
            // task so they do not hold up the UI.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    //硬盘空间不够
                    if (Common.GetHardDiskFreeSpace(Path.GetPathRoot(iTunesFile)) < 524288000)
                    {
                        // 524288000 bytes is 500 × 1024 × 1024, which matches the "500MB" in the
                        // message. The step change and the dialog are queued to the UI thread, and
                        // RetryCommand later uses DownloadLowDisk to retry the download.
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            //1、状态修改
                            Step = InstallComponentStep.DownloadLowDisk;
                            //2、弹出信息框
                            string message = string.Format(LanguageHelper.GetInstance().GetString("Sorry, the iTunes downloading failed due to insufficient hard disk. Please release enough space (about {0}) in your hard disk and then try again."), "500MB");
                            MessageDialog.ShowMessageA(message, Application.Current.MainWindow, MessageDialogType.None);
                        });
                    }
                    else
                    {
                        if (NetworkStatus.IsAvailable)
                        {
                            // The timer is stopped and started again, so its 2 s interval counts
                            // from now.
                            if (speedTimer != null)
                            {
                                if (speedTimer.IsEnabled)
                                {
                                    speedTimer.IsEnabled = false;
                                    speedTimer.Stop();
                                }
                            }
                            speedTimer.IsEnabled = true;
                            speedTimer.Start();
                            // A paused wrapper download resumes. Otherwise a new download starts.
                            if (TunesCareWrapper.GetDownloadState() == DwonloadStatus.PAUSE)
                            {
                                TunesCareWrapper.ResumeDownloadItunes();
                            }
                            else
                            {
                                int n = 0;
                                // At most three attempts are made, and a return value of 0 ends
                                // the loop. A nonzero result after the third attempt sets
                                // DownloadTimeOut.
                                for (int i = 0; i < 3; i++)
                                {
                                    n = TunesCareWrapper.DownloadItunes(iTunesFile, (p, q) =>
                                     {
                                         CanStopDownload = true;
                                         // Reports with a zero total are skipped to avoid dividing
                                         // by zero. For example, 250 of 1000 gives a ratio of
                                         // 0.25, which DownloadProgressValue stores as 25.
                                         if (q != 0)
                                         {
                                             DownloadedFileSize = Convert.ToDouble(p);
                                             TotalFileSize = Convert.ToDouble(q);
                                             DownloadProgressValue = Convert.ToDouble(p) / Convert.ToDouble(q);
                                         }
                                     });
                                    if (n == 0)
                                    {
                                        break;
                                    }
                                }
                                if (n != 0)
                                {
                                    Step = InstallComponentStep.DownloadTimeOut;
                                }
                            }
                        }
                        else
                        {
                            LogHelper.WriteLog("NetworkStatus Is Not Available!");
                            Step = InstallComponentStep.DownloadTimeOut;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception on the task is logged and shown to views as DownloadTimeOut.
                    LogHelper.WriteLog(ex.Message, ex);
                    Step = InstallComponentStep.DownloadTimeOut;
                }
            });
        }
        //重试按钮
        public RelayCommand RetryCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    //磁盘空间不足
                    if (Step == InstallComponentStep.DownloadLowDisk)
                    {
                        // DownloadLowDisk retries the download and InstallLowSysDisk retries the
                        // install. Any other Step does nothing.
                        DownloadComponent();
                        return;
                    }
                    //系统磁盘空间不足
                    else if (Step == InstallComponentStep.InstallLowSysDisk)
                    {
                        InstallComponent();
                    }
                }, null);
            }
        }
        void InstallComponent()
        {
            //删除上次解压的文件夹
            string extractDirectory = Path.Combine(Path.GetDirectoryName(iTunesFile), Path.GetFileNameWithoutExtension(iTunesFile));
            // Deleting the extract folder left by an earlier run makes the installer unpack into
            // an empty folder.
            if (Directory.Exists(extractDirectory))
            {
                Common.DeleteDirectory(extractDirectory);
            }
            //如果硬盘空间不够
            if (Common.GetHardDiskFreeSpace(Environment.GetEnvironmentVariable("SystemDrive") + "\\") < 1024 * 1024 * 1024)
            {
                // The threshold is 1024³ bytes, or 1 GB, free on the system drive root, for
                // example "C:\". Below it, Step becomes InstallLowSysDisk and a dialog is shown,
                // both on the UI thread.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    //1、状态修改
                    Step = InstallComponentStep.InstallLowSysDisk;
                    //2、弹出信息框
                    string message = string.Format(LanguageHelper.GetInstance().GetString("Sorry, the iTunes installing failed due to insufficient hard disk. Please release enough space (about {0}) in your system disk and then try again."), "1GB");
                    MessageDialog.ShowMessageA(message, Application.Current.MainWindow, MessageDialogType.None);
                });
            }
            else
            {
                // Step is set before the task starts, so views switch to Installing right away.
                Step = InstallComponentStep.Installing;
                Task.Factory.StartNew(() =>
                {
                    int nInstallRet = TunesCareWrapper.InstallItunes(iTunesFile, Path.Combine(Path.GetDirectoryName(iTunesFile), Path.GetFileNameWithoutExtension(iTunesFile)), (count, name, p, tp) =>
                    {
                        if (InstallMessage!=string.Empty)
                        {
                            // When a new component name arrives that differs from the one shown,
                            // progress is set to 100 and the callback sleeps 1 s. This lets the
                            // previous component appear finished before the message changes, and
                            // it holds up the installer callback for that second.
                            if (!InstallMessage.Equals(string.Format(LanguageHelper.GetInstance().GetString("page_repair_install_component"), name)))
                            {
                                InstallProgress = 100;
                                Thread.Sleep(1000);
                            }
                        }
                        InstallMessage = name;
                        if (tp != 0)
                        {
                            // Progress is a percentage of the current component. For example, p=30
                            // and tp=120 give 25. A zero tp keeps the previous value.
                            InstallProgress = (Convert.ToDouble(p)) * 100 / Convert.ToDouble(tp);
                        }
                        Console.WriteLine("Count = {0} name = {1} progress={2} totalProgress = {3}", count, name, p, tp);
                    });
                    // A return value of 0 is success. Both outcomes reset progress and set an
                    // empty message, which skips formatting.
                    if (nInstallRet == 0)
                    {
                        Step = InstallComponentStep.InstallSucceed;
                        InstallProgress = 0;
                        InstallMessage = string.Empty;
                    }
                    else
                    {
                        Step = InstallComponentStep.InstallFailed;
                        InstallProgress = 0;
                        InstallMessage = string.Empty;
                    }
                });
            }
        }
        public bool IsNeedInstall()
        {
            // On an unsupported OS this returns false, so the constructor picks State_OK and no
            // install is offered.
            if (!OSVersionHelper.ISSupportOSVersion())
            {
                return false;
            }
            string itunesVersion = iTunesHelper.GetiTunesVersion();
            if(!string.IsNullOrEmpty(itunesVersion))
            {
                if (new Version(itunesVersion).CompareTo(new Version("12.1.3.0")) < 0)
                {
                    LogHelper.WriteLog("iTunes Version too old!");
                    return true;
                }
            }
            else
            {
                LogHelper.WriteLog("iTunes does not installed!");
                return true;
            }
            string serviceName = string.Empty;
            if (Environment.Is64BitOperatingSystem)
            {
                serviceName = "Apple Mobile Device Service";
            }
            else
            {
                serviceName = "Apple Mobile Device";
            }
            // The service name depends on whether the OS is 64-bit. Any nonzero result from
            // StartService is treated as needing an install.
            if (ServiceHelper.StartService(serviceName) != 0)
            {
                return true;
            }
            return false;
        }
    }
}
