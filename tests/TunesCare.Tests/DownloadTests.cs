/*
 * Runs three download paths against a LoopbackServer serving the same 1 MiB body: the install
 * download with a pause and a resume, the Downloading view model with a found and a missing file,
 * and the update download with a pause. Each test points the program at the server, through an
 * environment variable or a rewritten config.xml, and polls view-model properties with WaitFor,
 * since progress arrives from other threads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Peldabex.Util;
using TunesCare.ViewModels;
using TunesCareDLL;
using Xunit;

namespace TunesCare.Tests
{
    [Collection("Program")]
    public class DownloadTests
    {
        /// <summary>
        /// There are 1 &lt;&lt; 20 = 1,048,576 bytes, each the low byte of i * 7 (i = 40 gives 280,
        /// stored as 24), so a lost or misplaced piece changes the content; at 64 KiB a piece the
        /// server sends 16 pieces.
        /// </summary>
        private readonly byte[] served = Enumerable.Range(0, 1 << 20).Select(i => (byte)(i * 7)).ToArray();

        [Fact]
        public void InstallCommandDownloadsITunesPausesAndResumes()
        {
            // The file lies two folders below the drive with the most free space; the test deletes
            // the outer of those folders at the end.
            string iTunesFile = Path.Combine(Common.GetHardDiskLargestFreeSpace(), "Peldabex", "iTunes", "iTunesSetup.exe");
            // At 50 ms before each of the 16 pieces, the transfer takes about 0.8 s, long enough
            // to pause it midway.
            using (LoopbackServer server = new LoopbackServer(target => target == "/iTunesSetup.exe" ? served : null) { ChunkDelay = 50 })
            {
                Environment.SetEnvironmentVariable("TUNESCARE_ITUNES_URL", server.Address + "/iTunesSetup.exe");
                InstallComponentViewModel model = ViewModelLocator.GetInstance().InstallComponent;
                List<InstallComponentStep> steps = new List<InstallComponentStep>();
                // The handler can run off the test thread, so the list is locked here and again
                // when it is read.
                model.PropertyChanged += (s, e) => { if (e.PropertyName == "Step") lock (steps) steps.Add(model.Step); };

                model.InstallCommand.Execute(null);
                // Waiting until stopping is allowed means the pause hits a running transfer; the
                // wrapper then reports PAUSE, mapped from the downloader's Paused status.
                TestEnvironment.WaitFor(() => model.CanStopDownload);
                model.StopDownloadCommand.Execute(null);
                Assert.Equal(DwonloadStatus.PAUSE, TunesCareWrapper.GetDownloadState());
                // The first sleep lets progress already in flight settle; the two readings then
                // sit 400 ms apart, a span in which a running transfer would add several 50 ms
                // pieces.
                Thread.Sleep(200);
                double pausedAt = model.DownloadedFileSize;
                Thread.Sleep(400);
                Assert.Equal(pausedAt, model.DownloadedFileSize);
                Assert.True(pausedAt < served.Length);

                // Running InstallCommand again must carry the download to 100 percent, and the
                // saved file must equal the served body byte for byte.
                model.InstallCommand.Execute(null);
                TestEnvironment.WaitFor(() => model.DownloadProgressValue == 100);
                Assert.Equal(served.Length, model.TotalFileSize);
                Assert.Equal(served, File.ReadAllBytes(iTunesFile));
                lock (steps)
                {
                    // Distinct keeps the first occurrence of each step in order, so the first two
                    // distinct steps must be Downloading then DownloadFinished, however often
                    // either repeats.
                    Assert.Equal("Downloading,DownloadFinished", string.Join(",", steps.Distinct().Take(2)));
                }

                // The handler returns null for this target, so the server answers 404 and the
                // model must settle on DownloadTimeOut.
                Environment.SetEnvironmentVariable("TUNESCARE_ITUNES_URL", server.Address + "/missing.exe");
                model.InstallCommand.Execute(null);
                TestEnvironment.WaitFor(() => model.Step == InstallComponentStep.DownloadTimeOut);
            }
            Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(iTunesFile)), true);
        }

        [Fact]
        public void ICareFoneDownloadCompletesOrIsDefeated()
        {
            using (LoopbackServer server = new LoopbackServer(target => target == "/iCareFone.exe" ? served : null))
            {
                foreach (bool found in new[] { true, false })
                {
                    TestEnvironment.ReadConfigWith("DownloadUrl", server.Address + (found ? "/iCareFone.exe" : "/missing.exe"));
                    // The gate holds every answer until the handler below is attached, so no
                    // Status change can happen before it is recorded, even if fetching the view
                    // model starts the download.
                    server.Gate.Reset();
                    ICareFoneDownloadViewModel model = ViewModelLocator.GetInstance().Downloading;
                    List<string> changed = new List<string>();
                    model.PropertyChanged += (s, e) => { lock (changed) changed.Add(e.PropertyName); };
                    server.Gate.Set();

                    ICareFoneDownloadStatus expected = found ? ICareFoneDownloadStatus.DownloadComplete : ICareFoneDownloadStatus.DownloadDefeated;
                    TestEnvironment.WaitFor(() => model.Status == expected);
                    lock (changed)
                    {
                        Assert.Contains("Status", changed);
                    }
                    if (found)
                    {
                        // The saved path is read from the model, so the test does not depend on
                        // where the file is stored.
                        Assert.Equal(served, File.ReadAllBytes(model.filePath));
                    }
                    File.Delete(model.filePath);
                }
            }
        }

        /// <summary>
        /// The version check (CheckVersionCommand) is left out: its task also formats the notice
        /// through LanguageHelper, so under Mono, which has no PresentationFramework, that task
        /// cannot be compiled at all.
        /// </summary>
        [Fact]
        public void UpdateDownloadsTheNewVersionWithAPause()
        {
            // 20 ms before each of the 16 pieces gives about 0.32 s, time to pause once the first
            // bytes arrive.
            using (LoopbackServer server = new LoopbackServer(target => target == "/TunesCare-setup.exe" ? served : null) { ChunkDelay = 20 })
            {
                TestEnvironment.ReadConfigWith("DownloadURL", server.Address + "/TunesCare-setup.exe");
                UpdateViewModel model = new UpdateViewModel();

                model.DownloadCommand.Execute(null);
                // Pausing waits for the first bytes, so a transfer is running; a paused update
                // must then report CancelDownload.
                TestEnvironment.WaitFor(() => model.DownloadSize > 0);
                model.PauseDownloadCommand.Execute(null);
                Thread.Sleep(200);
                Assert.Equal(UpdateStatues.CancelDownload, model.State);

                model.ResumeDownloadCommand.Execute(null);
                TestEnvironment.WaitFor(() => model.State == UpdateStatues.DownloadComplete);
                Assert.Equal(served.Length, model.DownloadSize);
                File.Delete(Path.Combine(Path.GetTempPath(), "TunesCare-setup.exe"));
            }
        }
    }
}
