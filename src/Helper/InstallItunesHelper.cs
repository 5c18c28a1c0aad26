/*
 * Downloads the iTunes installer into an AppVendor\iTunes folder on the drive that
 * Common.GetHardDiskLargestFreeSpace returns, then runs it, and records progress and an
 * InstallItunesStep value that callers can read. beginInstallItunes calls DownloadItunes on the
 * caller's thread. The download callback sets DownloadProgressValue, and that setter starts
 * InstallItunes when progress reaches exactly 100, so installation runs on the thread that
 * delivers the final callback. Low free space on the download drive or the system drive stops the
 * work and posts a localized dialog to the UI thread. IsNeedInstall is a separate check that
 * decides whether iTunes must be installed.
 */
using System;
using System.Text;
using System.IO;
using WebLogWrapper;
using Peldabex.UI.Presentation;
using Peldabex.UI.Windows.Controls;
using Peldabex.Util;
using TunesCareDLL;

namespace TunesCare.Helper
{
    class InstallItunesHelper
    {
        #region 字段
        /// <summary>
        /// Current phase of the download and install. It starts at None and is changed only through
        /// the Step property.
        /// </summary>
        private InstallItunesStep step = InstallItunesStep.None;

        /// <summary>
        /// Holds a percentage from 0 to 100, because the property setter multiplies the fraction it
        /// receives by 100.
        /// </summary>
        private double downloadProgressValue = 0;

        private double totalFileSize = 0;

        private double downloadedFileSize = 0;

        private double installProgress = 0;

        /// <summary>
        /// Computed once, when the instance is created, so the target drive is fixed for the life
        /// of the singleton.
        /// </summary>
        private readonly string iTunesFile = Path.Combine(Common.GetHardDiskLargestFreeSpace(), "AppVendor", "iTunes", "iTunesSetup.exe");

        private string installMessage = String.Empty;
        #endregion


        #region 构造函数
        public InstallItunesHelper()
        {

        }
        #endregion

        #region 单例模式
        static InstallItunesHelper Instance = null;
        private static readonly object _lock = new object();
        /// <summary>
        /// Double-checked locking: the outer test skips the lock once the instance exists, and the
        /// inner test keeps two threads from both constructing it.
        /// </summary>
        public static InstallItunesHelper GetInstance()
        {
            if (Instance == null)
            {
                lock (_lock)
                {
                    if (Instance == null)
                    {
                        Instance = new InstallItunesHelper();
                    }
                }
            }
            return Instance;
        }
        #endregion

        #region 方法
        private void DownloadItunes()
        {
            // The folder is created outside the try block, so a failure here reaches the caller
            // instead of becoming DownloadTimeOut.
            if (!Directory.Exists(Path.GetDirectoryName(iTunesFile)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(iTunesFile));
            }
            try
            {
                // 524288000 bytes is 500 × 1024 × 1024, which matches the "500MB" placed in the
                // message. Below that amount, the step and the dialog are posted to the UI thread
                // and no download starts.
                if (Common.GetHardDiskFreeSpace(Path.GetPathRoot(iTunesFile)) < 524288000)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        Step = InstallItunesStep.DownloadLowDisk;

                        ModernDialog.ShowMessage(String.Format(LanguageHelper.GetInstance().GetString("Sorry, the iTunes downloading failed due to insufficient hard disk. Please release enough space (about {0}) in your hard disk and then try again."), "500MB"), "Error", System.Windows.MessageBoxButton.OK, null);
                    });
                    return;
                }
               
                // Having no network is reported with the same step as a failed download.
                if (!Peldabex.Util.NetUtils.NetworkStatus.IsAvailable)
                {
                    this.Step = InstallItunesStep.DownloadTimeOut;
                    return;
                }
                //存在下载断点
                if (TunesCareWrapper.GetDownloadState() == DwonloadStatus.PAUSE)
                {
                    // A paused download is resumed rather than restarted. The retry loop and the
                    // failure check below do not apply to this branch.
                    TunesCareWrapper.ResumeDownloadItunes();
                }
                else
                {
                    int ret = 0;
                    // Up to three attempts, stopping at the first return value of 0. After the
                    // loop, ret holds the result of the last attempt made.
                    for (int i = 0; i < 3; i++)
                    {
                        ret = TunesCareWrapper.DownloadItunes(iTunesFile, (downloadedSize, totalSize) =>
                        {
                            // Reports with an unknown total are skipped to avoid dividing by zero.
                            // The sizes are stored before the fraction, so they are current when
                            // the DownloadProgressValue setter starts the install, for example
                            // when 40000 of 40000 bytes gives 1.0.
                            if (totalSize != 0)
                            {
                                this.DownloadedFileSize = Convert.ToDouble(downloadedSize);
                                this.TotalFileSize = Convert.ToDouble(totalSize);
                                this.DownloadProgressValue = Convert.ToDouble(downloadedSize) / Convert.ToDouble(totalSize);
                            }
                        });
                        if (ret == 0)
                        {
                            break;
                        }
                    }

                    if (ret != 0)
                    {
                        Step = InstallItunesStep.DownloadTimeOut;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the space check, the network check or the wrapper calls is
                // logged and ends as DownloadTimeOut.
                LogHelper.WriteLog(ex.Message, ex);
                Step = InstallItunesStep.DownloadTimeOut;
            }  
        }
        private void InstallItunes()
        {
            //上次遗留的文件夹,先删掉
            string extractDirectory = Path.Combine(Path.GetDirectoryName(iTunesFile), Path.GetFileNameWithoutExtension(iTunesFile));
            // The extraction folder sits next to the installer and takes its name without the
            // extension (…\iTunes\iTunesSetup). The same path is passed to the wrapper below.
            if (Directory.Exists(extractDirectory))
            {
                Common.DeleteDirectory(extractDirectory);
            }
            // 1073741824 bytes is 1024³, the "1GB" in the message. A backslash is appended to the
            // SystemDrive value so that it forms a root path, for example "C:\".
            if (Common.GetHardDiskFreeSpace(Environment.GetEnvironmentVariable("SystemDrive") + "\\") < 1073741824)
            {
               
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    Step = InstallItunesStep.InstallLowSysDisk;

                    ModernDialog.ShowMessage(String.Format(LanguageHelper.GetInstance().GetString("Sorry, the iTunes installing failed due to insufficient hard disk. Please release enough space (about {0}) in your system disk and then try again."), "1GB"), "Error", System.Windows.MessageBoxButton.OK, null);
                });
                return;
            }
            else
            {
                Step = InstallItunesStep.Installing;
                // A return value of 0 from the wrapper counts as success, and any other value
                // counts as failure.
                if (TunesCareWrapper.InstallItunes(iTunesFile, Path.Combine(Path.GetDirectoryName(iTunesFile), Path.GetFileNameWithoutExtension(iTunesFile)), new InstallCallBack((count, name, progress, totalProgress) =>
                {
                    // When the component name differs from the one currently shown, progress is
                    // forced to 100 and the callback thread waits one second, so the previous
                    // component appears finished before the new name replaces it. The first
                    // callback skips this because the message is still empty.
                    if (this.InstallMessage != string.Empty && !this.InstallMessage.Equals(String.Format(LanguageHelper.GetInstance().GetString("page_repair_install_component"), name))) 
                    {
                        this.InstallProgress = 100;
                        System.Threading.Thread.Sleep(1000);
                    }
                    this.InstallMessage = name;
                    if (totalProgress != 0)
                    {
                        // Converts the callback counts to a percentage, for example progress 30 of
                        // totalProgress 120 gives 25.
                        this.InstallProgress = 100 * Convert.ToDouble(progress) / Convert.ToDouble(totalProgress);
                    }
                    Console.WriteLine("Count = {0} name = {1} progress={2} totalProgress = {3}", count, name, progress, totalProgress);
                })) == 0)
                {
                    // Both outcomes reset the progress and the message. The empty string skips the
                    // formatting in the InstallMessage setter.
                    Step = InstallItunesStep.InstallSucceed;
                    InstallProgress = 0;
                    InstallMessage = string.Empty;
                }
                else
                {
                    Step = InstallItunesStep.InstallFailed;
                    InstallProgress = 0;
                    InstallMessage = string.Empty;
                }
            }
        }
        /// <summary>
        /// Blocks until the download and any install it triggers have finished or failed.
        /// </summary>
        public void beginInstallItunes()
        {
                DownloadItunes();
        }
        public bool IsNeedInstall()
        {
            if (!OSVersionHelper.ISSupportOSVersion())
            {
                return false;
            }
            string version = iTunesHelper.GetiTunesVersion();
            if (!string.IsNullOrEmpty(version))
            {
                if (new Version(version).CompareTo(new Version("12.1.3.0")) < 0)
                {
                    return true;
                }
            }
            else {
                return true;
            }

            string serverName = string.Empty;

            // The service name depends on whether the operating system is 64-bit.
            if (Environment.Is64BitOperatingSystem)
            {
                serverName = "Apple Mobile Device Service";
            }
            else
            {
                serverName = "Apple Mobile Device";
            }
            if (ServiceHelper.StartService(serverName) != 0)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region 属性
        public InstallItunesStep Step
        {
            get { return step; }
            // The setter assigns only when the value changes and raises no notification.
            set
            {             
                if (step != value)
                {
                    step = value;             
                }

            }
        }

        public double DownloadProgressValue
        {
            get { return downloadProgressValue; }
            set
            {
                // The incoming value is a fraction, for example 0.37 is stored as 37. Only an
                // exact result of 100 sets DownloadFinished and runs the install synchronously
                // inside this setter.
                value *= 100;
                if (value == 100d)
                {
                    this.Step = InstallItunesStep.DownloadFinished;
                    this.InstallItunes();
                }
                else
                {
                    this.Step = InstallItunesStep.Downloading;
                }
                downloadProgressValue = value;
            }
        }

        public double TotalFileSize
        {
            get { return totalFileSize; }
            set { totalFileSize = value; }
        }

        public double DownloadedFileSize
        {
            get { return downloadedFileSize; }
            set { downloadedFileSize = value; }
        }

        public string InstallMessage
        {
            get
            {
                return installMessage;
            }
            set
            {
                // A non-empty name is wrapped in the localized "page_repair_install_component"
                // format, so the getter returns display text rather than the raw name. Empty stays
                // empty and serves as the reset marker.
                installMessage = value == string.Empty ? value : String.Format(LanguageHelper.GetInstance().GetString("page_repair_install_component"), value);
            }
        }

        public double InstallProgress
        {
            get
            {
                return installProgress;
            }
            set
            {
                installProgress = value;
            }
        }
        #endregion
    }
}
