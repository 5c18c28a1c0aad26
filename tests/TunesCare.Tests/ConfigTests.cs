/*
 * Reads config files through the ConfigManager singleton and checks the values its AppConfig then
 * holds. The singleton is shared with every test in the Program collection, so each test calls
 * ReadConfig itself before it reads AppConfig.
 */
using System;
using System.IO;
using TunesCare.Manager;
using Xunit;

namespace TunesCare.Tests
{
    [Collection("Program")]
    public class ConfigTests
    {
        [Fact]
        public void ShippedConfigHoldsEveryValueTheProgramReads()
        {
            // Another reader holds the file open meanwhile: the config is only read.
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.xml");
            // This handle is opened for reading and shares only reading, so ReadConfig succeeds
            // here only if it opens the file for reading alone and lets other readers share it.
            using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                ConfigManager.GetInstance().ReadConfig(file);
            }
            ConfigInfo config = ConfigManager.GetInstance().AppConfig;

            // The expected values must match the config.xml copied next to the test assembly.
            Assert.Equal(101, config.SiteInfo.SiteID);
            Assert.Equal(1033, config.SiteInfo.LanguageInfo.LCID);
            Assert.Equal("https://www.facebook.com/TunesCare/", config.SiteInfo.FaceBookURL);
            Assert.Equal("http://www.vendor-site.example/downloads/tunescare-trial.exe", config.SiteInfo.DownloadURL);
            Assert.Equal("1.0.0.0", config.VersionInfo.Version);
            Assert.Equal(21, config.VersionInfo.ProductID);
            Assert.Equal("http://download.vendor-main.example/downloads/iPhoneCareProtrial503.exe", config.ICareFoneInfo.DownloadUrl);
        }

        [Fact]
        public void WrittenConfigReadsBackAsTheDefaults()
        {
            string file = Path.Combine(TestEnvironment.Folder, "written.xml");
            // WriteConfig runs before the shipped file is read in this test, so it writes whatever
            // AppConfig holds at that moment; that output must read back equal to the shipped
            // values.
            ConfigManager.GetInstance().WriteConfig(file);
            ConfigManager.GetInstance().ReadConfig(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.xml"));
            ConfigInfo shipped = ConfigManager.GetInstance().AppConfig;

            ConfigManager.GetInstance().ReadConfig(file);
            ConfigInfo config = ConfigManager.GetInstance().AppConfig;

            // ReadConfig must build a new ConfigInfo on each call; if it refilled the old one,
            // shipped would change along with config and the comparisons below would pass for any
            // file.
            Assert.NotSame(shipped, config);
            Assert.Equal(shipped.SiteInfo.HelpURL, config.SiteInfo.HelpURL);
            Assert.Equal(shipped.SiteInfo.LanguageInfo.Name, config.SiteInfo.LanguageInfo.Name);
            Assert.Equal(shipped.VersionInfo.ProductID, config.VersionInfo.ProductID);
            Assert.Equal(shipped.ICareFoneInfo.FreeTrialUrl, config.ICareFoneInfo.FreeTrialUrl);
            File.Delete(file);
        }

        [Fact]
        public void MissingConfigThrows()
        {
            Assert.Throws<FileNotFoundException>(() => ConfigManager.GetInstance().ReadConfig(Path.Combine(TestEnvironment.Folder, "missing.xml")));
        }
    }
}
