/*
 * Writes a usage record and a feedback message through LogHelper, then finds both in the record
 * file that TestEnvironment names through TUNESCARE_WEBLOG_FILE.
 */
using System;
using System.IO;
using TunesCare.Helper;
using TunesCare.Manager;
using WebLogWrapper;
using Xunit;

namespace TunesCare.Tests
{
    [Collection("Program")]
    public class WebLogTests
    {
        [Fact]
        public void UsageRecordsAndFeedbackAreKept()
        {
            string records = Path.Combine(TestEnvironment.Folder, "weblog.txt");
            // The record's Language_ID, Product_ID, Site_ID and Version come from the config,
            // giving 1033, 21, 101 and 1.0.0.0.
            ConfigManager.GetInstance().ReadConfig(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.xml"));

            LogHelper.WriteWebLog(UserOperation.REPAIR_ITUNES_DEEP);
            Assert.NotEqual(-1, LogHelper.SendFeedBack("user@mail.example", "iTunes does not start"));

            string text = File.ReadAllText(records);
            // The trailing space, from the space-separated fields, keeps OP_ID=4 from also
            // matching OP_ID=40.
            Assert.Contains("OP_ID=" + (int)UserOperation.REPAIR_ITUNES_DEEP + " ", text);
            Assert.Contains("Language_ID=1033 Product_ID=21 ", text);
            Assert.Contains("Site_ID=101 Version=1.0.0.0 ", text);
            Assert.Contains("Email=user@mail.example Content=iTunes does not start", text);
            File.Delete(records);
        }
    }
}
