/*
 * Checks for, downloads and launches an application update through one UpgradeHelper.
 * InitDownloader builds the helper from the configured site URL only once and subscribes handlers
 * for its status and progress. The status handler maps download states onto State, and the
 * progress handler fills the speed, size and ratio properties. Commands check the version on a
 * worker task and start, pause, stop or resume the download. UpdateInstall launches the downloaded
 * file named by helper.FileName.
 */
using System;
using System.Text;
using System.Diagnostics;
using Peldabex.Util;
using Peldabex.Util.NetUtils;
using TunesCare.Helper;
using TunesCare.Manager;
using Peldabex.UI.Presentation;
using System.Threading.Tasks;
namespace TunesCare.ViewModels
{
    public class UpdateViewModel : ViewModelBase
    {
        UpgradeHelper helper;
        public void InitDownloader()
        {
            // The handlers are added once, with the helper.
            if (helper != null)
            {
                return;
            }
            helper = new  UpgradeHelper(ConfigManager.GetInstance().AppConfig.SiteInfo.DownloadURL);
            // Paused and Failed both map to DownloadTimeOut, and Completed maps to
            // DownloadComplete. Connecting, warmup, size detection, Canceled, Stopped,
            // ConnectionFailed and None leave State unchanged.
            helper.StatusChangedHandle += (p) => {
                switch (p)
                {
                    case DownloadStatus.Downloading:
                        State = UpdateStatues.Downloading;
                        break;
                    case DownloadStatus.Paused:
                        State = UpdateStatues.DownloadTimeOut;
                        break;
                    case DownloadStatus.Completed:
                        State = UpdateStatues.DownloadComplete;
                        break;
                    case DownloadStatus.None:
                    case DownloadStatus.Connecting:
                    case DownloadStatus.Warmup:
                    case DownloadStatus.DetermineFileSize:
                    case DownloadStatus.Canceled:
                    case DownloadStatus.Stopped:
                    case DownloadStatus.ConnectionFailed:
                        break;
                    case DownloadStatus.Failed:
                        State = UpdateStatues.DownloadTimeOut;
                        break;
                }
            };
            helper.DownloadCompletedHandle += (p) => 
            {
            };
            // The parameters are received size, total size and speed. The ratio is 0–1 and is
            // computed only when the total is nonzero; for example, 40 of 200 gives 0.2.
            helper.DownloadProgressHandle += ( r,  t,  s) =>
            {
                DownloadSpeed = s;
                DownloadTotalSize = t;
                DownloadSize = r;
                if (t != 0)
                {
                    DownloadProgressValue = Convert.ToDouble(r) / Convert.ToDouble(t);
                }
            };
        }
        public UpdateViewModel()
        {
            InitDownloader();
        }


        UpdateStatues state;
        public  UpdateStatues State
        {
            get { return state; }
            set 
            {
                // PropertyChanged is raised only on a real change, so repeated status reports do
                // not flood the bindings.
                if (state != value)
                {
                    state = value;
                    RaisePropertyChanged("State");
                }
            }
        }
        string newVersionNotifyText;
        public string NewVersionNotifyText
        {
            get { return newVersionNotifyText; }
            set 
            {
                newVersionNotifyText = value;
                RaisePropertyChanged("NewVersionNotifyText");
            }
        }
        double downloadSpeed;
        public double DownloadSpeed
        {
            get { return downloadSpeed; }
            set 
            {
                downloadSpeed = value;
                RaisePropertyChanged("DownloadSpeed");
            }
        }
        double downloadTotalSize;
        public double DownloadTotalSize
        {
            get { return downloadTotalSize; }
            set
            {
                downloadTotalSize = value;
                RaisePropertyChanged("DownloadTotalSize");
            }
        }
        double downloadSize;
        public double DownloadSize
        {
            get { return downloadSize; }
            set
            {
                downloadSize = value;
                RaisePropertyChanged("DownloadSize");
            }
        }
        double downloadProgressValue;
        public double DownloadProgressValue
        {
            get { return downloadProgressValue; }
            set
            {
                downloadProgressValue = value;
                RaisePropertyChanged("DownloadProgressValue");
            }
        }
        public RelayCommand CheckVersionCommand
        {
            get
            {
                return new RelayCommand(p => 
                {
                    State = UpdateStatues.Checking;
                    // The check runs on a thread-pool task, so State and NewVersionNotifyText are
                    // set, and PropertyChanged is raised, from that worker thread. The format gets
                    // the new version as {0} and the current configured version as {1}.
                    Task.Factory.StartNew(new Action(()=>
                    {                      
                        if (helper.HasNewVersion("http://updates.example/downloads/TunesCare.txt", ConfigManager.GetInstance().AppConfig.VersionInfo.Version))
                        {
                            State = UpdateStatues.HasNewVersion;
                            NewVersionNotifyText = string.Format(LanguageHelper.GetInstance().GetString("dialog_update_newversion_format"), helper.NewVersion, ConfigManager.GetInstance().AppConfig.VersionInfo.Version);
                        }
                        else
                        {
                            State = UpdateStatues.NoNewVersion;
                        }
                    }));
                });
            }
        }
        public RelayCommand DownloadCommand
        {
            get
            {
                return new RelayCommand(p => 
                {
                    // InitDownloader returns at once when the helper already exists, so this
                    // builds one only if none exists yet.
                    InitDownloader();
                    State = UpdateStatues.Downloading;
                    helper.BeginDownload();
                });
            }
        }

        public void UpdateInstall()
        {
            Process p = new Process(); //声明一个进程
            try
            {
                // Started through the shell, so an installer that asks for elevation gets it.
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.FileName = helper.FileName;
                p.StartInfo.CreateNoWindow = true;//设置不显示进程窗口
                p.Start();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message, ex);
                // On failure the error is logged and shown. In both cases the process object is
                // disposed afterwards.
                Dialogs.MessageDialog.ShowMessageA(ex.Message, System.Windows.Application.Current.MainWindow, Dialogs.MessageDialogType.None);
            }
            p.Dispose();
        }
        public RelayCommand PauseDownloadCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    State = UpdateStatues.CancelDownload;
                    helper.Pause();
                });
            }
        }
        public RelayCommand StopDownloadCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    // After stopping, the three progress values are set to zero so the bindings
                    // show an empty download. State is not changed here.
                    helper.Stop();
                    DownloadTotalSize = 0;
                    DownloadProgressValue = 0;
                    DownloadSize = 0;
                });
            }
        }
        public RelayCommand ResumeDownloadCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    State = UpdateStatues.Downloading;
                    helper.Resume();
                });
            }
        }
    }
}
