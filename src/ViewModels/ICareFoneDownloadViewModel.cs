/*
 * Downloads a single installer as soon as the view model is built. The constructor calls
 * InitDownloader, which points a one-thread MultiThreadedWebDownloader at the configured URL and
 * saves the file into the TEMP folder. It also subscribes to the downloader's progress and status
 * events and starts the download if the downloader reports no status yet. Progress events copy the
 * received size, the total size and their ratio into bindable properties. Status events map the
 * library's DownloadStatus onto ICareFoneDownloadStatus, and Status raises PropertyChanged only
 * when its value actually changes.
 */
using System;
using System.Linq.Expressions;
using System.IO;
using Peldabex.Util.NetUtils;
namespace TunesCare.ViewModels
{
  public  class ICareFoneDownloadViewModel : ViewModelBase
    {
        MultiThreadedWebDownloader downloader;
        /// <summary>
        /// Full path of the saved file in TEMP. It is public so other code can find the downloaded
        /// installer.
        /// </summary>
        public string filePath;
        public ICareFoneDownloadViewModel()
        {
            InitDownloader();
        }
        ICareFoneDownloadStatus status;
        public ICareFoneDownloadStatus Status
        {
            get { return status; }
            set 
            {
                if (status != value)
                {
                    status = value;
                    base.RaisePropertyChanged("Status");
                }
            }
        }

        public void InitDownloader()
        {
            string url = TunesCare.Manager.ConfigManager.GetInstance().AppConfig.ICareFoneInfo.DownloadUrl;
            downloader = new MultiThreadedWebDownloader(url);
            // The file name comes from the last URL segment with its extension swapped for .exe.
            // For example, a URL ending in /tool.zip is saved as tool.exe.
            string name = Path.GetFileNameWithoutExtension(url) + ".exe";
            filePath = Path.Combine(Environment.GetEnvironmentVariable("TEMP"), name);
            downloader.DownloadPath = filePath;
            // Only one connection is used, so the file comes down as a single stream.
            downloader.MaxThreadCount = 1;
            downloader.DownloadCompleted += new EventHandler<DownloadCompletedEventArgs>(ICareFoneDownloadCompleted);
            downloader.DownloadProgressChanged += new EventHandler<DownloadProgressChangedEventArgs>(ICareFoneDownloadProgressChanged);
            downloader.StatusChanged += new EventHandler(ICareFoneStatusChanged);
            // BeginDownload is called only when the downloader has not started. Calling
            // InitDownloader again builds a new downloader and subscribes these handlers to it.
            if (downloader.Status == DownloadStatus.None)
            {
                downloader.BeginDownload();
            }
        }
        void ICareFoneDownloadCompleted(object sender, DownloadCompletedEventArgs args)
        {
        }
        void ICareFoneDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs args)
        {
            // This stores a 0–1 ratio, not a percentage. For example, 25 received of 100 total
            // gives 0.25.
            DownloadProgressValue = Convert.ToDouble(args.ReceivedSize) / Convert.ToDouble(args.TotalSize);
            DownloadTotalSize = args.TotalSize;
            DownloadSize = args.ReceivedSize;
        }
        void ICareFoneStatusChanged(object sender, EventArgs args)
        {
            // Paused is shown as DownloadCanceled, and Failed as DownloadDefeated. Canceled,
            // Stopped, ConnectionFailed and None leave Status as it was.
            switch (downloader.Status)
            {
                case DownloadStatus.Downloading:
                    Status = ICareFoneDownloadStatus.Downloading;
                    break;
                case DownloadStatus.Paused:
                    Status = ICareFoneDownloadStatus.DownloadCanceled;
                    break;
                case DownloadStatus.Completed:
                    Status = ICareFoneDownloadStatus.DownloadComplete;
                    break;
                case DownloadStatus.Canceled:
                case DownloadStatus.Stopped:
                case DownloadStatus.ConnectionFailed:
                    break;
                case DownloadStatus.Failed:
                    Status = ICareFoneDownloadStatus.DownloadDefeated;
                    break;
                case DownloadStatus.None:
                    break;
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
    }
}
