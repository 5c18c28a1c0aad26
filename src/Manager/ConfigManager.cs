/*
 * Defines the XML shape of config.xml as a tree of serializable classes and a process-wide
 * ConfigManager that writes or reads that tree. ConfigInfo holds SiteConfig, VersionConfig and
 * ICareFoneConfig, and SiteConfig holds a LanguageConfig. XmlElement and XmlAttribute decide which
 * values become child elements and which become attributes, so changing one changes the file
 * format. WriteConfig builds a fixed ConfigInfo, keeps it as the current config and serializes it.
 * ReadConfig deserializes a file and replaces the current config, and AppConfig stays null until
 * one of the two has run on the shared instance from GetInstance.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Xml;



namespace TunesCare.Manager
{
    //config.xml配置文件
    [XmlRoot("Config")]
    public class ConfigInfo
    {
        /// <summary>
        /// 站点信息
        /// </summary>
        [XmlElement("SiteInfo")]
        public SiteConfig SiteInfo{ get; set; }

        /// <summary>
        /// 版本信息
        /// </summary>
        [XmlElement("VersionInfo")]
        public VersionConfig VersionInfo { get; set; }

        /// <summary>
        /// ICareFone相关信息
        /// </summary>
        [XmlElement("ICareFoneInfo")]
        public ICareFoneConfig ICareFoneInfo;
    }

    /// <summary>
    /// ICareFone相关信息
    /// </summary>
    public class ICareFoneConfig
    {
        /// <summary>
        /// 下载url
        /// </summary>
        [XmlElement("DownloadUrl")]
        public string DownloadUrl { get; set; }

        /// <summary>
        /// 产品试用地址
        /// </summary>
        [XmlElement("FreeTrialUrl")]
        public string FreeTrialUrl { get; set; }
    }

    /// <summary>
    /// 语言信息
    /// </summary>
    public class LanguageConfig
    {
        /// <summary>
        /// 语言代码
        /// </summary>
        [XmlAttribute("LCID")]
        public int LCID{ get; set; }

        /// <summary>
        /// 语言名
        /// </summary>
        [XmlAttribute("Name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// 网站信息
    /// </summary>
    public class SiteConfig
    {
        /// <summary>
        /// 网站ID
        /// </summary>
        [XmlAttribute("SiteID")]
        public int SiteID{ get; set;}

        /// <summary>
        /// 网站名
        /// </summary>
        [XmlAttribute("SiteName")]
        public string SiteName { get; set; }

        /// <summary>
        /// 语言信息
        /// </summary>
        [XmlElement("LanguageInfo")]
        public LanguageConfig LanguageInfo{ get;set;}

        /// <summary>
        /// 首页地址
        /// </summary>
        [XmlElement("HomeURL")]
        public string HomeURL { get; set; }

        /// <summary>
        /// 帮助文档首页地址
        /// </summary>
        [XmlElement("HelpURL")]
        public string HelpURL { get; set; }

        /// <summary>
        /// 售后服务地址
        /// </summary>
        [XmlElement("SupportURL")]
        public string SupportURL { get; set; }

        /// <summary>
        /// 产品首页URL
        /// </summary>
        [XmlElement("ProductURL")]
        public string ProductURL { get; set; }
        
        /// <summary>
        /// Facebook主页地址
        /// </summary>
        [XmlElement("FaceBookURL")]
        public string FaceBookURL { get; set; }

        /// <summary>
        /// 下载URL
        /// </summary>
        [XmlElement("DownloadURL")]
        public string DownloadURL { get; set; }

        /// <summary>
        /// 购买URL
        /// </summary>
        [XmlElement("PurchaseURL")]
        public string PurchaseURL { get; set; }

        /// <summary>
        /// 注册URL
        /// </summary>
        [XmlElement("RegisterURL")]
        public string RegisterURL { get; set; }
    }

    /// <summary>
    /// 版本信息
    /// </summary>
    public class VersionConfig
    {
        /// <summary>
        /// 版本号
        /// </summary>
        [XmlElement("Version")]
        public string Version { get; set; }

        /// <summary>
        /// 产品ID
        /// </summary>
        [XmlElement("ProductID")]
        public int ProductID { get; set; }
    }

    /// <summary>
    /// config.xml管理
    /// </summary>
    public class ConfigManager
    {
        /// <summary>
        /// 全局根信息类
        /// </summary>
        private ConfigInfo appConfig;

        /// <summary>
        /// 用于多线程的等待单例实例化锁
        /// </summary>
        private readonly static object _lock = new object();

        /// <summary>
        /// 单例的配置管理对象
        /// </summary>
        private static ConfigManager Instance;

        /// <summary>
        /// 得到全局配置信息
        /// </summary>
        public ConfigInfo AppConfig { get { return this.appConfig; } }

        /// <summary>
        /// 构造函数
        /// </summary>
        private ConfigManager()
        {
        }

        /// <summary>
        /// 得到单例配置管理对象
        /// </summary>
        /// <returns></returns>
        public static ConfigManager GetInstance()
        {
            // Double-checked locking: the unlocked test skips the lock once the instance exists,
            // and the second test inside the lock stops two threads that both saw null from each
            // creating a manager.
            if (Instance == null)
            {
                lock (_lock)
                {
                    if (Instance == null)
                    {
                        // The constructor loads nothing, so a new instance's AppConfig is null
                        // until WriteConfig or ReadConfig runs.
                        Instance = new ConfigManager();
                    }
                }
            }
            return Instance;
        }

        /// <summary>
        /// 写入配置信息
        /// </summary>
        /// <param name="localFileName"></param>
        public void WriteConfig(string localFileName)
        {
            // Replaces whatever config was in memory with hard-coded values before writing, so
            // after this call AppConfig matches what was written, not what the file held before.
            // PurchaseURL and RegisterURL are left null here, and XmlSerializer omits null
            // elements, so they do not appear in the output.
            appConfig = new ConfigInfo()
            {
                 SiteInfo = new SiteConfig()
                 {
                     SiteID = 101,
                     SiteName = "VS",
                     FaceBookURL = "https://www.facebook.com/TunesCare/",
                     HelpURL = "http://www.vendor-site.example/howtouse/how-to-fix-itunes-error-crash.html",
                     HomeURL = "http://www.vendor-site.example/",
                     ProductURL = "http://www.vendor-site.example/product/itunes-issue-fixing-software.html",
                     SupportURL = "http://www.vendor-site.example/support/",
                     DownloadURL = "http://www.vendor-site.example/downloads/tunescare-trial.exe",
					 LanguageInfo = new LanguageConfig() { LCID = 1033, Name = "en-US" }
                 },
                 VersionInfo = new VersionConfig(){ Version = "1.0.0.0", ProductID = 21},
                 ICareFoneInfo = new ICareFoneConfig() { DownloadUrl = "http://download.vendor-main.example/downloads/iPhoneCareProtrial503.exe", FreeTrialUrl = "http://www.vendor-main.example/products/iphone-care-pro.html" }
			};

            // FileMode.Create truncates an existing file or creates a new one, so earlier content
            // at localFileName is lost even if serialization then fails; the using block closes
            // the stream either way.
            using (FileStream fileStream = new FileStream(localFileName, FileMode.Create))
            {
                // The serializer is built for ConfigInfo, whose XmlRoot attribute names the
                // document element Config; ReadConfig must use the same type to read the file
                // back.
                XmlSerializer serializer = new XmlSerializer(typeof(ConfigInfo));
                serializer.Serialize(fileStream, appConfig);
            }
        }

        //将config.xml文件读入ConfigInfo对象
        public void ReadConfig(string configName)
        {
            try
            {
                // Read access alone, so a read-only config file, or one another reader holds open,
                // still loads.
                using (FileStream fileStream = new FileStream(configName, System.IO.FileMode.Open, FileAccess.Read))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ConfigInfo));
                    // For typeof(ConfigInfo) the result is a ConfigInfo, and a malformed document
                    // makes Deserialize throw InvalidOperationException before the assignment, so
                    // appConfig keeps its earlier value.
                    appConfig = serializer.Deserialize(fileStream) as ConfigInfo;
                }
            }
            catch (Exception e)
            {
                // Every failure, such as a missing file (FileNotFoundException) or invalid XML, is
                // passed on to the caller, so callers of ReadConfig must handle it.
                throw e;
            }
        }
    }
}
