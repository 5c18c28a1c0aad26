// Stand-in for the Peldabex network utilities: the network's state from the framework, and an HTTP
// downloader that really downloads, with progress, pause and resume.
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;

namespace Peldabex.Util.NetUtils
{
    public class NetworkStatusChangedArgs : EventArgs
    {
        public bool IsAvailable { get; set; }
    }

    public static class NetworkStatus
    {
        public static bool IsAvailable
        {
            get { return NetworkInterface.GetIsNetworkAvailable(); }
        }

        public static event EventHandler<NetworkStatusChangedArgs> AvailabilityChanged
        {
            add
            {
                try
                {
                    NetworkChange.NetworkAvailabilityChanged += (s, e) => value(null, new NetworkStatusChangedArgs { IsAvailable = e.IsAvailable });
                }
                catch
                {
                }
            }
            remove
            {
            }
        }
    }

    public enum DownloadStatus
    {
        None,
        Connecting,
        Warmup,
        DetermineFileSize,
        Downloading,
        Paused,
        Completed,
        Canceled,
        Stopped,
        ConnectionFailed,
        Failed
    }

    public class DownloadProgressChangedEventArgs : EventArgs
    {
        public long ReceivedSize { get; set; }
        public long TotalSize { get; set; }
    }

    public class DownloadCompletedEventArgs : EventArgs
    {
        public string FileName { get; set; }
    }

    /// <summary>
    /// Downloads one address into DownloadPath. It reads one stream, so MaxThreadCount is kept only
    /// for its callers.
    /// </summary>
    public class MultiThreadedWebDownloader
    {
        private readonly string url;
        private readonly ManualResetEvent running = new ManualResetEvent(true);
        private volatile bool stopped;

        public MultiThreadedWebDownloader(string url)
        {
            this.url = url;
        }

        public string DownloadPath { get; set; }
        public int MaxThreadCount { get; set; }
        public DownloadStatus Status { get; private set; }

        public event EventHandler StatusChanged;
        public event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;
        public event EventHandler<DownloadCompletedEventArgs> DownloadCompleted;

        public void BeginDownload()
        {
            new Thread(() => Download()) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Holds the download. Pause and Resume raise no StatusChanged: the caller knows of them.
        /// </summary>
        public void Pause()
        {
            running.Reset();
            Status = DownloadStatus.Paused;
        }

        public void Resume()
        {
            Status = DownloadStatus.Downloading;
            running.Set();
        }

        public void Stop()
        {
            stopped = true;
            running.Set();
        }

        /// <summary>
        /// Downloads on the calling thread, held while paused; returns Completed, Stopped or Failed.
        /// </summary>
        public DownloadStatus Download()
        {
            stopped = false;
            try
            {
                SetStatus(DownloadStatus.Connecting);
                using (WebResponse response = WebRequest.Create(url).GetResponse())
                using (Stream body = response.GetResponseStream())
                using (FileStream file = new FileStream(DownloadPath, FileMode.Create))
                {
                    long total = Math.Max(response.ContentLength, 0), received = 0;
                    SetStatus(DownloadStatus.Downloading);
                    byte[] buffer = new byte[65536];
                    int count;
                    while ((count = body.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        running.WaitOne();
                        if (stopped)
                        {
                            SetStatus(DownloadStatus.Stopped);
                            return Status;
                        }
                        file.Write(buffer, 0, count);
                        file.Flush();
                        received += count;
                        DownloadProgressChanged?.Invoke(this, new DownloadProgressChangedEventArgs { ReceivedSize = received, TotalSize = total });
                    }
                }
                SetStatus(DownloadStatus.Completed);
                DownloadCompleted?.Invoke(this, new DownloadCompletedEventArgs { FileName = DownloadPath });
            }
            catch
            {
                SetStatus(DownloadStatus.Failed);
            }
            return Status;
        }

        private void SetStatus(DownloadStatus status)
        {
            Status = status;
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
