// Stand-in for the iTunes download and install library. The download is real: it fetches the
// address in the setting TUNESCARE_ITUNES_URL over HTTP. The installer is a host program that is not
// rebuilt: InstallItunes only reports progress and succeeds when the downloaded file is there.
using System;
using System.IO;
using Peldabex.Util.NetUtils;

namespace TunesCareDLL
{
    public enum DwonloadStatus
    {
        NONE,
        DOWNLOADING,
        PAUSE,
        FINISHED,
        FAILED
    }

    /// <summary>
    /// Downloaded bytes and total bytes.
    /// </summary>
    public delegate void DownloadCallBack(long downloadedSize, long totalSize);

    /// <summary>
    /// The component's number, its name, its progress and the total progress.
    /// </summary>
    public delegate void InstallCallBack(int count, string name, int progress, int totalProgress);

    public static class TunesCareWrapper
    {
        private static MultiThreadedWebDownloader downloader;

        /// <summary>
        /// Downloads iTunes into the file and returns when the download ends: 0 on success, 1 on
        /// failure. While paused it keeps waiting.
        /// </summary>
        public static int DownloadItunes(string file, DownloadCallBack callBack)
        {
            MultiThreadedWebDownloader current = new MultiThreadedWebDownloader(Environment.GetEnvironmentVariable("TUNESCARE_ITUNES_URL")) { DownloadPath = file };
            current.DownloadProgressChanged += (s, e) => callBack(e.ReceivedSize, e.TotalSize);
            downloader = current;
            return current.Download() == DownloadStatus.Completed ? 0 : 1;
        }

        public static DwonloadStatus GetDownloadState()
        {
            switch (downloader == null ? DownloadStatus.None : downloader.Status)
            {
                case DownloadStatus.Connecting:
                case DownloadStatus.Downloading:
                    return DwonloadStatus.DOWNLOADING;
                case DownloadStatus.Paused:
                    return DwonloadStatus.PAUSE;
                case DownloadStatus.Completed:
                    return DwonloadStatus.FINISHED;
                case DownloadStatus.Failed:
                    return DwonloadStatus.FAILED;
                default:
                    return DwonloadStatus.NONE;
            }
        }

        public static void PauseDownloadItunes()
        {
            downloader?.Pause();
        }

        public static void ResumeDownloadItunes()
        {
            downloader?.Resume();
        }

        public static int InstallItunes(string file, string folder, InstallCallBack callBack)
        {
            if (!File.Exists(file))
            {
                return 1;
            }
            callBack(1, Path.GetFileNameWithoutExtension(file), 100, 100);
            return 0;
        }
    }
}
