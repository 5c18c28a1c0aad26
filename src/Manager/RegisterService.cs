/*
 * Validates a user name and registration code locally, confirms them with online checks, and saves
 * accepted registration data to a .dat file in the AppVendor folder under ApplicationData. A code
 * matches when the MD5 of the name, XOR-ed with a mask built from the product name, the
 * registration type and a fixed character set, formats to the same dash-separated hex string.
 * Register runs the local check and then up to three online checks for terminal count and expiry.
 * CheckRegFile replays Register from the saved file, while CheckRegFileWithoutNet repeats only the
 * local check. Each result is stored in CurrentState, and several are also raised through
 * RegistionChangedEvent.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Peldabex.Util.NetUtils;
using TunesCare.Helper;
using WebLogWrapper;

namespace TunesCare.Manager
{
    public class RegisterService : IRegisterService
    {
        private static readonly object _lock = new object();
        /// <summary>
        /// 注册文件路径
        /// </summary>
        private string RegFile;

        /// <summary>
        /// 注册码集
        /// </summary>
        private readonly string CodeSet = "_abcdefghijklmnopqrstuvwxyz0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ!@#$%^&*() _+-=<>,./?[]{}~:;`'|\"\\";

        /// <summary>
        /// 软件名称
        /// </summary>
        private string ProductName;

        /// <summary>
        /// 软件ID
        /// </summary>
        private int ProductID;

        private List<RegistionMaskInfo> RegistionMaskInfos = new List<RegistionMaskInfo>();

        private RegistionInfo UserInfo;

        private static RegisterService Instance;
        /// <summary>
        /// The shared instance uses product 141 and a single "Personal" type. LimitYear 0 turns off
        /// the expiry check, and LimitCount 11 turns on the terminal check.
        /// </summary>
        public static RegisterService GetInstance()
        {
            if (Instance == null)
            {
                lock (_lock)
                {
                    if (Instance == null)
                    {
                        Instance = new RegisterService("TunesCare", 141, new List<RegistionTypeInfo>() { new RegistionTypeInfo() { regType = "Personal", LimitYear=0,  LimitCount = 11 } });
                    }
                }
            }
            return Instance;
        }

        private RegistrationState currentState = RegistrationState.None;
        public RegistrationState CurrentState { get { return currentState; } }
        
        /// <summary>
        /// 注册类初始化
        /// </summary>
     
        public RegisterService(string productName, int productID, List<RegistionTypeInfo> regTypeList)
        {
            ProductName = productName;
            ProductID = productID;
            // A failure to create the folder is only logged. A later file write into it would then
            // be reported as RegError.
            if (!Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AppVendor")))
            {
                try
                {
                    Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AppVendor"));
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("Local Bookmark Export Processor : Directory Create Failed. {0}", ex);
                }
            }
            // For example, "TunesCare" gives %AppData%\AppVendor\TunesCare.dat.
            RegFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AppVendor", productName + ".dat");
            InitMask(productName, regTypeList);
        }

       private void InitMask(string productName, List<RegistionTypeInfo> regTypeList)
        {
            foreach (RegistionTypeInfo regType in regTypeList)
            {
                // One mask per registration type; CheckRegistrationCode tries them in list order.
                RegistionMaskInfos.Add(new RegistionMaskInfo() { regTypeInfo = regType,Mask = productName + regType.regType + CodeSet});
            }
        }
        /// <summary>
        /// 验证注册码
        /// </summary>
        /// <param name="name"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        private bool CheckRegistrationCode(string name, string code,out RegistionInfo info)
        {
            RegistionInfo pinfo = null;
            bool isSuccess=false;
            if(RegistionMaskInfos.Count>0)
            {
                foreach(RegistionMaskInfo mask in RegistionMaskInfos)
                {
                    // The mask's ASCII bytes are copied into a zero-filled 256-byte buffer, of
                    // which only the first 16 bytes are used.
                    byte[] pMask = new byte[256];
                    Encoding.ASCII.GetBytes(mask.Mask, 0, mask.Mask.Length, pMask, 0);
                    byte[] pName = Encoding.ASCII.GetBytes(name);
                    MD5CryptoServiceProvider md5Provider = new MD5CryptoServiceProvider();
                    // MD5 of the name's ASCII bytes yields 16 bytes, and each is XOR-ed with the
                    // mask byte at the same position.
                    byte[] result = md5Provider.ComputeHash(pName);
                    for (int i = 0; i < 16; i++)
                    {
                        result[i] = Convert.ToByte(result[i] ^ pMask[i]);
                    }
                    StringBuilder sb = new StringBuilder();
                    int j = 0;
                    // Each byte becomes two lowercase hex digits, with a dash after bytes 3, 6, 9
                    // and 12 (i = 2, 5, 8, 11). At i = 14, j is already 4, so groups of 6-6-6-6-8
                    // characters result, 36 characters in all.
                    for (int i = 0; i < 16; i++)
                    {
                        int hc = result[i];
                        sb.Append(hc.ToString("x2"));
                        if ((i + 1) % 3 == 0 && j < 4 && ((i + 1) / 3) >= 1)
                        {
                            sb.Append("-");
                            j++;
                        }
                    }
                    // The generated string is upper-cased before comparison, so the supplied code
                    // must be uppercase hex with dashes. isSuccess ends with the result of the
                    // last mask tried.
                    if(isSuccess=(sb.ToString().ToUpper().CompareTo(code) == 0))
                    {
                        // On a match, the limits are copied from the registration type whose mask
                        // matched.
                        pinfo = new RegistionInfo() { Name = name, Code = code };
                        pinfo.LimitCount = mask.regTypeInfo.LimitCount;
                        pinfo.LimitYear = mask.regTypeInfo.LimitYear;
                        break; 
                    }
                }
            }
            // info is null when no mask matched.
            info = pinfo;
            return isSuccess;
        }

        private RegistrationState CheckNetRegState(RegistionInfo info)
        {
            // When offline, returns NetException without contacting the server.
            if(!NetworkStatus.IsAvailable)
            {
                return RegistrationState.NetException;
            }
            else
            {
                WebLogService webLogService = new WebLogService(info.Name, 0, 0, string.Empty, 0, 0, ProductID);
                // Logs the name to the server before the checks and ignores the result.
                webLogService.WriteWebLogWithResult(0,info.Name);
                // The terminal check runs only when LimitCount is above 0, and a result of 0 means
                // OutOfTerminal. The expiry check follows, and RegistrationState.No is the value
                // Register treats as success.
                if (info.LimitCount>0&&this.CheckRegistionPCLimit(info.Code, info.LimitCount) == 0)
                {
                    return RegistrationState.OutOfTerminal;
                }
                else if (!this.CheckRegistionOutTime(webLogService.GetProductID(), info.Code, info.LimitYear))
                {
                    return RegistrationState.OutOfTime;
                }
                else
                {
                    return RegistrationState.No;
                }
            }
        }

        public event RegistionChangedEventHandler RegistionChangedEvent;
        private void OnRegistionChanged(RegistrationState state)
        {
            if(RegistionChangedEvent!=null)
            {
                RegistionChangedEvent(state);
            }
        }

        private void RemoveRegistrationFile()
        {
            if (File.Exists(RegFile))
            {
                File.Delete(RegFile);
            }
        }

        /// <summary>
        /// 注册
        /// </summary>
        /// <param name="name"></param>
        /// <param name="code"></param>
        public RegistrationState Register(string name, string code)
        {
            if (CheckRegistrationCode(name, code,out UserInfo))
            {
               
                RegistrationState state =RegistrationState.None;
                // Up to three online attempts, stopping at No. Any other result, such as
                // OutOfTerminal, is retried, and the last attempt's state is kept.
                for (int i = 0; i < 3 && state != RegistrationState.No;i++ )
                {
                    state = CheckNetRegState(UserInfo);
                }

                if (state == RegistrationState.No)
                {
                    try
                    {
                        // A failed write raises RegError, yet the state is still set to No and
                        // raised afterwards, so listeners see RegError and then No.
                        byte[] datas = ObjSerializer.Object2Binary(UserInfo);
                        using (FileStream fs = new FileStream(RegFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                        {
                            fs.Write(datas, 0, datas.Length);
                        }
                    }
                    catch
                    {
                        OnRegistionChanged(RegistrationState.RegError);
                    }
                }
                else
                {
                    // Any result other than No clears the in-memory user and deletes the saved
                    // file. NetException after three tries therefore removes an existing
                    // registration.
                    UserInfo = null;
                    RemoveRegistrationFile();
                }
                currentState = state;
                OnRegistionChanged(state);
                return state;
            }
            else
            {
                currentState = RegistrationState.NotMatch;
                OnRegistionChanged(RegistrationState.NotMatch);
                return RegistrationState.NotMatch;
            }
        }

        
        /// <summary>
        /// 检查注册文件是否合法
        /// </summary>
        /// <returns></returns>
        public RegistrationState CheckRegFile()
        {
            if (File.Exists(RegFile))
            {
                try
                {
                    // The whole file is read, deserialized and then passed back through Register,
                    // which goes online. An exception raises RegError and falls through to
                    // NoRegFile.
                    using (FileStream fs = new FileStream(RegFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        byte[] datas = new byte[fs.Length];
                        fs.Read(datas, 0, datas.Length);
                        UserInfo = (RegistionInfo)ObjSerializer.Binary2Object(datas);
                        if (UserInfo == null)
                        {
                            return currentState = RegistrationState.NoRegFile;
                        }
                    }
                    // Register has already set currentState, so this assignment stores the same
                    // value.
                    return currentState = Register(UserInfo.Name, UserInfo.Code);
                }
                catch
                {
                    OnRegistionChanged(RegistrationState.RegError);
                }
            }
            return currentState = RegistrationState.NoRegFile;
        }

        /// <summary>
        /// 检查注册文件是否合法,不判断登录时间
        /// </summary>
        /// <returns></returns>
        public RegistrationState CheckRegFileWithoutNet()
        {
            if (File.Exists(RegFile))
            {
                try
                {
                    // Offline variant: only the local code check runs. A match returns No, and a
                    // mismatch deletes the file.
                    using (FileStream fs = new FileStream(RegFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        byte[] datas = new byte[fs.Length];
                        fs.Read(datas, 0, datas.Length);
                        UserInfo = (RegistionInfo)ObjSerializer.Binary2Object(datas);
                        if (UserInfo == null)
                        {
                            return currentState = RegistrationState.NoRegFile;
                        }
                        // The out argument replaces UserInfo with a fresh object whose limits come
                        // from the current registration types.
                        if (!CheckRegistrationCode(UserInfo.Name, UserInfo.Code, out UserInfo))
                        {
                            OnRegistionChanged(RegistrationState.NotMatch);
                            RemoveRegistrationFile();
                            return currentState = RegistrationState.NotMatch;
                        }
                       
                        return currentState = RegistrationState.No;
                    }
                }
                catch
                {
                    OnRegistionChanged(RegistrationState.RegError);
                }
            }
            return currentState = RegistrationState.NoRegFile;
        }

        public RegistionInfo GetRegistionInfo()
        {
            return UserInfo;
        }
        /// <summary>
        /// 获取用户名
        /// </summary>
        /// <returns></returns>
        public string GetUserName()
        {
            if (UserInfo != null)
            {
                return UserInfo.Name;
            }
            return string.Empty;
        }
        /// <summary>
        /// 检查是否超过允许pc限制
        /// </summary>
        /// <param name="code"></param>
        /// <param name="max_num"></param>
        /// <returns></returns>
        private int CheckRegistionPCLimit(string code,int max_num)
        {
            // Returns the wrapper's result unchanged; the caller treats 0 as over the limit.
            return CWebLogWrapper.GetInstance().CheckReg(code,max_num);
        }

        public int CheckRegLimit(int func_id,string email,int max_num,ref int reged_num)
        {
            // Pass-through; the wrapper fills reged_num.
            return CWebLogWrapper.GetInstance().CheckRegExt(func_id, email, max_num,ref reged_num);
        }
        /// <summary>
        /// 检查注册是否超过有效期限
        /// </summary>
        /// <param name="productID"></param>
        /// <param name="name"></param>
        /// <param name="limitYear"></param>
        /// <returns></returns>
        private bool CheckRegistionOutTime(int productID,string name,int limitYear)
        {
            // limitYear 0 turns off the check. For example, with limitYear 1 a gap of 366 days
            // between the registration date and the server date is expired. Dates that fail to
            // parse count as valid, and a nonzero query result counts as expired.
            if(limitYear==0)
            {
                return true;
            }
            string strRegDate = null;
            string servDate = null;
            int isSysTime = 0;
            if (CWebLogWrapper.GetInstance().QueryRegTime(productID, name, ref strRegDate, ref isSysTime, ref servDate) == 0)
            {
                DateTime dtRegDate = new DateTime();
                DateTime dtServDate = new DateTime();
                if(DateTime.TryParse(strRegDate,out dtRegDate)&&DateTime.TryParse(servDate,out dtServDate))
                {
                    if ((dtServDate - dtRegDate).Days > limitYear * 365)
                    {
                        return false;
                    }    
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检查是否不合法注册 true合法 false 不合法
        /// </summary>
        /// <param name="productID"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private bool CheckBlackList(int productID, string name)
        {
            // Returns true only when QueryChargeBack returns 1.
            return CWebLogWrapper.GetInstance().QueryChargeBack(productID, name) == 1;
        }
    }
}
