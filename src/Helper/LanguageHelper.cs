/*
 * Keeps a list of UI languages found on disk and switches the application's strings by copying the
 * chosen language's resource entries over the merged en-US dictionary. LoadLanguageFile builds the
 * list from folders named after cultures and picks the starting language from a saved registry
 * value or the system UI culture. ChangeLanguage later swaps the language, saves the choice to
 * that same registry value and raises ChangeLanguageEvent. GetString and FindKey translate between
 * keys and text in the current language. The constructor is private, so instances come only from
 * GetInstance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Markup;
using log4net;
using Microsoft.Win32;
using Peldabex.Util;

namespace TunesCare.Helper
{
    /// <summary>
    /// 语言对象
    /// </summary>
    public class LanguageInfo
    {
        //当前是否为当前语言
        public bool IsCurrentLanguage { get; set; }
        /// <summary>
        /// 自定义名称
        /// </summary>
        public string CustomName { get; set; }
        //语言对象
        public CultureInfo LanguageCulture { get; set; }
        /// <summary>
        /// 语言图标
        /// </summary>
        public Uri LanguageImage { get; set; }
        /// <summary>
        /// 语言包
        /// </summary>
        public ResourceDictionary LanguageResource { get; set; }
    }
    /// <summary>
    /// 语言操作类
    /// </summary>
    public class LanguageHelper : IDisposable, ILocalization
    {
        #region 字段
       
        /// <summary>
        /// 语言列表集合
        /// </summary>
        private List<LanguageInfo> languageInfos;
        /// <summary>
        /// Starts as an empty LanguageInfo with no culture or resource, so GetString returns keys
        /// unchanged until a language is loaded.
        /// </summary>
        public LanguageInfo CurrentLanguage { get; set; }
        /// <summary>
        /// 基本语言环境（没有找到更换的资源文件时，使用该资源里的内容替代）
        /// </summary>
        private ResourceDictionary defaultResource;
        public event ChangeLanguageEventHandle ChangeLanguageEvent;
        
        #endregion

        #region 属性
        /// <summary>
        /// 语言列表
        /// </summary>
        public List<LanguageInfo> LanguageInfos
        {
           get { return languageInfos; }
        }
        #endregion
        
        #region 构造函数

        /// <summary>
        /// 加载语言资源
        /// </summary>

        private LanguageHelper()
        {
            CurrentLanguage = new LanguageInfo();
              // The merged en-US dictionary is the one that gets overwritten, so the UI reads the
              // chosen language from it.
              defaultResource = Application.Current.Resources.MergedDictionaries.FirstOrDefault(p => p.Source.OriginalString == "/TunesCare;component/Languages/en-US/en-US.xaml");
            languageInfos = new List<LanguageInfo>();
        }
        #endregion

        #region 单例模式
        private static readonly object _lock = new object();
        private static LanguageHelper Instance = null;
        /// <summary>
        /// 获取单实例
        /// </summary>
        /// <returns></returns>
        public static LanguageHelper GetInstance()
        {
            if (Instance == null)
            {
                lock (_lock)
                {
                    if (Instance == null)
                    {
                        Instance = new LanguageHelper();
                    }
                }
            }

            return Instance;
        }
        #endregion

        #region 方法
        /// <summary>
        /// 将新的资源文件加载到旧的上面
        /// </summary>
        /// <param name="newRd"></param>
        /// <param name="oldRd"></param>
        [System.Security.SecurityCritical]
        private void ApplyResourceDictionary(ResourceDictionary newRd, ResourceDictionary oldRd)
        {
            // Entries from newRd replace entries with the same key in oldRd. Keys found only in
            // oldRd remain, so strings missing from a translation fall back to English.
            oldRd.BeginInit();
            foreach (System.Collections.DictionaryEntry item in newRd)
            {
                // The existing entry is removed first because ResourceDictionary.Add rejects a key
                // that is already present.
                if (oldRd.Contains(item.Key))
                {
                    oldRd.Remove(item.Key);
                }
                oldRd.Add(item.Key, item.Value);
            }
            oldRd.EndInit();
           
        }

        /// <summary>
        /// 改变语言
        /// languageCode 两字母语言代码
        /// </summary>
        public void ChangeLanguage(string languageCode)
        {
            // Clears the flag on the old language. The lookup then matches the two-letter ISO
            // code, so "de" matches a de-DE folder and the first match in list order wins; when
            // nothing matches it falls back to the entry named "English(US)".
            this.CurrentLanguage.IsCurrentLanguage = false;
            //没有对应的语言包时使用英语
            CurrentLanguage = LanguageInfos.Find(p => p.LanguageCulture.TwoLetterISOLanguageName  == languageCode) ?? LanguageInfos.Find(p => p.CustomName == "English(US)");
            CurrentLanguage.IsCurrentLanguage = true;
            //加载新语言资源文件
            try
            {
                // A failure while applying is logged, and the registry write and the event still
                // follow.
                ApplyResourceDictionary(CurrentLanguage.LanguageResource, defaultResource);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message, ex);
            }
            // Saves the code to the Inno Setup language value under the uninstall key, which is
            // the value LoadLanguageFile reads at startup.
            RegistryHelper.SetRegistryData(Microsoft.Win32.Registry.LocalMachine,
                               "SoftWare\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{TunesCare}_is1"
                              , "Inno Setup: Language", languageCode);
            ChangeLanguageEvent?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// 根据资源的Key返回语言资源字符串
        /// </summary>
        /// <param name="resKey"></param>
        /// <returns></returns>
        public string GetString(string resKey)
        {
            // A missing key returns the key itself, so callers that pass English sentences as keys
            // show that English text when no translation exists.
            if (CurrentLanguage != null && CurrentLanguage.LanguageResource != null)
            {
                string val = (string)CurrentLanguage.LanguageResource[resKey];
                return val == null ? resKey : val;
            }
            return resKey;
        }

        /// <summary>
        /// Reads the static Instance rather than this; both are the same object when obtained
        /// through GetInstance.
        /// </summary>
        public string GetCurrentLanguageName()
        {
            if(Instance!=null)
            {
                return Instance.CurrentLanguage.LanguageCulture.Name;
            }
            return  string.Empty;
        }

        public int GetCurrentLCID()
        {
            if (Instance != null)
            {
                return Instance.CurrentLanguage.LanguageCulture.LCID;
            }
            return -1;
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // Only empties the language list. CurrentLanguage and the applied resources are left
            // as they are.
            LanguageInfos.Clear();
        }
        /// <summary>
        /// 加载资源文件
        /// </summary>
        public void LoadLanguageFile(string folderPath)
        {
            try
            {
                // A folder is used only when its name equals a specific culture's Name exactly,
                // for example "en-US". A neutral name such as "en" matches nothing and is skipped.
                List<CultureInfo> cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures).ToList<CultureInfo>();//系统支持的语言列表
                string sysLanguage = System.Globalization.CultureInfo.InstalledUICulture.Name;//系统语言编号
                //添加系统支持的资源文件
                string[] files = Directory.GetDirectories(folderPath);
                foreach (var item in files)
                {
                    CultureInfo culture = cultures.Find(p => p.Name.Equals(Path.GetFileNameWithoutExtension(item)));
                    if (culture != null)
                    {
                        LanguageInfo language = new LanguageInfo();
                        language.LanguageCulture = culture;
                        language.LanguageResource = new ResourceDictionary();
                        // Setting Source loads the XAML. The folder must contain <culture>.xaml
                        // and <culture>.png, for example fr-FR\fr-FR.xaml.
                        language.LanguageResource.Source = new Uri(Path.Combine(item, culture.Name + ".xaml"));
                        language.LanguageImage = new Uri(Path.Combine(item, culture.Name + ".png"));

                        // CustomName comes from the "language_name" entry and stays null if that
                        // entry is absent. The English fallbacks rely on the en-US file giving
                        // "English(US)".
                        foreach (System.Collections.DictionaryEntry val in language.LanguageResource)
                        {
                            if (val.Key.Equals("language_name"))
                            {
                                language.CustomName = (string)val.Value;
                                break;
                            }
                        }
                        languageInfos.Add(language);
                    }
                }

                if (LanguageInfos != null && LanguageInfos.Count > 0)
                {
               

                    //当前系统语言有对应的语言包时直接使用，否则使用英语
                    string language = RegistryHelper.GetRegistryData(Microsoft.Win32.Registry.LocalMachine,
                               "SoftWare\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{TunesCare}_is1"
                              , "Inno Setup: Language");
                    // With nothing saved, an exact match on the installed UI culture name is
                    // applied. Otherwise English is selected without applying it, because the
                    // default dictionary already holds English.
                    if (string.IsNullOrEmpty(language))
                    {
                        LanguageInfo item = LanguageInfos.Find(p => p.LanguageCulture.Name.Equals(sysLanguage));
                        if (item != null)
                        {
                            CurrentLanguage = item;
                            item.IsCurrentLanguage = true;
                            ApplyResourceDictionary(item.LanguageResource, defaultResource);
                        }
                        else
                        {
                            CurrentLanguage = LanguageInfos.Find(p => p.CustomName == "English(US)");
                            LanguageInfos.Find(p => p.CustomName == "English(US)").IsCurrentLanguage = true;
                        }
                    }
                    else if ( language != string.Empty)
                    {
                        ChangeLanguage(language);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a missing folder, is rethrown as XamlParseException with
                // the original exception inside it.
                throw new XamlParseException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Reverse lookup that scans the current language's keys in order and returns the first key
        /// whose value equals the text. If nothing matches, the input is returned unchanged.
        /// </summary>
        public string FindKey(string value)
        {
            if (CurrentLanguage != null)
            {
                foreach (var item in CurrentLanguage.LanguageResource.Keys)
                {
                    if (CurrentLanguage.LanguageResource[item].Equals(value))
                    {
                        return item.ToString();
                    }
                }
            }
            return value;
        }
        #endregion
    }
}
