// Stand-in for the client of the maker's usage-statistics and licence servers. Usage records and
// feedback are appended to a local file, named by the setting TUNESCARE_WEBLOG_FILE (by default
// weblog.txt in the temp folder). The licence calls always refuse.
using System;
using System.IO;

namespace WebLogWrapper
{
    public enum RegistrationState
    {
        None,
        No,
        NetException,
        OutOfTerminal,
        OutOfTime,
        NotMatch,
        RegError,
        NoRegFile
    }

    public enum UserOperation
    {
        TunesService_Register = 1,
        TunesService_Register_Result,
        REPAIR_ITUNES_NORMAL,
        REPAIR_ITUNES_DEEP,
        UserClickTCInstall,
        ic_file_try_btn_click,
        ic_cleaner_try_btn_click,
        ic_fix_try_btn_click,
        ic_repair_try_btn_click,
        uop_dlg_GotoFixSysFailed,
        uop_dlg_GotoInstallItunes
    }

    public class WebLogInfo
    {
        public int OP_ID { get; set; }
        public int Activity_ID { get; set; }
        public int Language_ID { get; set; }
        public int Product_ID { get; set; }
        public string Reg_Email { get; set; }
        public int Site_ID { get; set; }
        public string Version { get; set; }
        public int Version_ID { get; set; }

        public override string ToString()
        {
            return string.Format("OP_ID={0} Activity_ID={1} Language_ID={2} Product_ID={3} Reg_Email={4} Site_ID={5} Version={6} Version_ID={7}",
                OP_ID, Activity_ID, Language_ID, Product_ID, Reg_Email, Site_ID, Version, Version_ID);
        }
    }

    public class CWebLogWrapper
    {
        private static readonly object _lock = new object();
        private static CWebLogWrapper Instance;
        private readonly string userGuid = Guid.NewGuid().ToString();

        public static CWebLogWrapper GetInstance()
        {
            lock (_lock)
            {
                return Instance ?? (Instance = new CWebLogWrapper());
            }
        }

        /// <summary>
        /// Appends a line to the record file: 1 on success, -1 on failure.
        /// </summary>
        private int Append(string kind, string text)
        {
            string file = Environment.GetEnvironmentVariable("TUNESCARE_WEBLOG_FILE");
            try
            {
                lock (_lock)
                {
                    File.AppendAllText(string.IsNullOrEmpty(file) ? Path.Combine(Path.GetTempPath(), "weblog.txt") : file,
                        string.Format("{0:o}\t{1}\t{2}{3}", DateTime.Now, kind, text.Replace("\r", " ").Replace("\n", " "), Environment.NewLine));
                }
                return 1;
            }
            catch
            {
                return -1;
            }
        }

        public int AddUserLog(WebLogInfo info)
        {
            return Append("log", info.ToString());
        }

        /// <summary>
        /// Keeps the record; the answer is the blacklist result: 0, not on the list.
        /// </summary>
        public int AddUserLogWithResult(WebLogInfo info)
        {
            return Append("log", info.ToString()) < 0 ? -1 : 0;
        }

        public int SendFeedBack(string email, string content)
        {
            return Append("feedback", "Email=" + email + " Content=" + content);
        }

        public string GetUserGuid()
        {
            return userGuid;
        }

        public string GetUserID()
        {
            return Environment.UserName;
        }

        public int QueryChargeBack(int productID, string name)
        {
            return 0;
        }

        /// <summary>
        /// Licence server: no terminal is ever granted.
        /// </summary>
        public int CheckReg(string code, int maxNum)
        {
            return 0;
        }

        /// <summary>
        /// Licence server: no terminal is ever granted.
        /// </summary>
        public int CheckRegExt(int funcID, string email, int maxNum, ref int regedNum)
        {
            return 0;
        }

        /// <summary>
        /// Licence server: the registration time is never found (non-zero).
        /// </summary>
        public int QueryRegTime(int productID, string name, ref string regDate, ref int isSysTime, ref string servDate)
        {
            return -1;
        }
    }
}
