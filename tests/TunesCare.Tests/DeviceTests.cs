/*
 * Feeds DeviceManager through the text file named by TUNESCARE_DEVICE_LIST, then polls its
 * DeviceList until the test device appears in normal mode, shows the trust-dialog state, and is
 * gone once the file is emptied.
 */
using System;
using System.IO;
using System.Linq;
using DeviceService;
using TunesCare.Manager;
using Xunit;

namespace TunesCare.Tests
{
    [Collection("Program")]
    public class DeviceTests
    {
        [Fact]
        public void DeviceListFollowsConnectStateChangeAndRemoval()
        {
            string list = Path.Combine(TestEnvironment.Folder, "devices.txt");
            Environment.SetEnvironmentVariable("TUNESCARE_DEVICE_LIST", list);
            // ToArray takes a snapshot before searching, because WaitFor calls this again and
            // again while the list is being updated.
            Func<DeviceContent> device = () => DeviceManager.GetInstance().DeviceList.ToArray().FirstOrDefault(d => d.Info.DeviceName == "Test iPhone");

            File.WriteAllText(list, "Test iPhone\n");
            TestEnvironment.WaitFor(() => device() != null);
            Assert.Equal(DeviceState.kNormalMode, device().State);

            File.WriteAllText(list, "Test iPhone kInTrustDialog\n");
            TestEnvironment.WaitFor(() => device().State == DeviceState.kInTrustDialog);

            File.WriteAllText(list, "");
            TestEnvironment.WaitFor(() => device() == null);
            File.Delete(list);
        }
    }
}
