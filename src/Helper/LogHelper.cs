using System;
using System.IO;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using TunesCare.Manager;
using WebLogWrapper;

namespace TunesCare.Helper
{
    /// <summary>
    /// 日志：本地log4net日志，使用统计和用户反馈
    /// </summary>
    public static class LogHelper
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(LogHelper));

        /// <summary>
        /// log4net写入 %APPDATA%\AppVendor\TunesCare.log
        /// </summary>
        public static void SetConfig()
        {
            // %-5level pads the level name to five characters so the columns line up; %exception
            // adds a stack trace only when one was logged.
            PatternLayout layout = new PatternLayout("%date [%thread] %-5level %message%newline%exception");
            // log4net ignores the options until ActivateOptions is called, and the appender opens
            // its file only in its own call.
            layout.ActivateOptions();
            FileAppender appender = new FileAppender()
            {
                File = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AppVendor", "TunesCare.log"),
                AppendToFile = true,
                Layout = layout
            };
            appender.ActivateOptions();
            // Attaches the appender to the root logger, so every logger, including the one above,
            // writes to this file.
            BasicConfigurator.Configure(appender);
        }

        public static void WriteLog(string message, Exception ex = null)
        {
            // A plain message goes at Info level; one with an exception goes at Error, with the
            // stack trace.
            if (ex == null)
            {
                log.Info(message);
            }
            else
            {
                log.Error(message, ex);
            }
        }

        /// <summary>
        /// 使用统计：站点、版本、产品ID和语言取自config.xml
        /// </summary>
        public static void WriteWebLog(UserOperation operation, string email = null)
        {
            ConfigInfo config = ConfigManager.GetInstance().AppConfig;
            // The config is read at each call, so a config read later is picked up. A null email
            // is sent as an empty string.
            WebLogService webLogService = new WebLogService(email ?? string.Empty, 0, 0, config.VersionInfo.Version,
                config.SiteInfo.SiteID, config.SiteInfo.LanguageInfo.LCID, config.VersionInfo.ProductID);
            webLogService.WriteWebLogWithoutResult(operation);
        }

        /// <summary>
        /// 提交用户反馈，失败返回-1
        /// </summary>
        public static int SendFeedBack(string email, string content)
        {
            try
            {
                return CWebLogWrapper.GetInstance().SendFeedBack(email, content);
            }
            catch (Exception ex)
            {
                // Any failure is logged and turned into -1, so callers check the return value
                // instead of catching.
                WriteLog(ex.Message, ex);
                return -1;
            }
        }
    }
}
