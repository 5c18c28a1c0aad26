/*
 * Sends user-operation log records through CWebLogWrapper, tagged with the product, version, site,
 * language and activity values fixed at construction. Each WriteWebLog call builds a new
 * WebLogInfo from those fields plus the operation code. The remaining methods pass through queries
 * for the product ID, user identifiers and charge-back status.
 */
using log4net;
using System;
using TunesCare.Helper;
using WebLogWrapper;

namespace TunesCare.Manager
{
    public class WebLogService : IWebLogService
    {
        private int VersionID = 0;
        private int ActivityID = 0;

        private string Email = string.Empty;
        private string Version = string.Empty;
        private int SiteID = 0;
        private int LanguageID = 0;
        private int ProductID = 0;

        public WebLogService(string email, int versionID, int activityID, string version, int siteID, int languageID, int productID)
        {
            this.Email = email;
            this.VersionID = versionID;
            this.ActivityID = activityID;
            this.Version = version;
            this.SiteID = siteID;
            this.LanguageID = languageID;
            this.ProductID = productID;
        }

        /// <summary>
        /// Unboxes code to int for the operation ID, uses the stored email and returns the result
        /// of AddUserLog unchanged.
        /// </summary>
        public int WriteWebLogWithoutResult(object code)
        {
            WebLogInfo item = new WebLogWrapper.WebLogInfo();
            item.OP_ID = (int)code;
            item.Activity_ID = this.ActivityID;
            item.Language_ID = this.LanguageID;
            item.Product_ID = this.ProductID;
            item.Reg_Email = this.Email;
            item.Site_ID = this.SiteID;
            item.Version = this.Version;
            item.Version_ID = this.VersionID;
           return WebLogWrapper.CWebLogWrapper.GetInstance().AddUserLog(item);
        }

        public int WriteWebLogWithResult(object code)
        {
            // Uses the email given at construction.
            return WriteWebLogWithResult(code,Email);
        }

        /// <summary>
        /// The email argument overrides the stored one; RegisterService passes the registration
        /// name here.
        /// </summary>
        public int WriteWebLogWithResult(object code,string email)
        {
            WebLogInfo item = new WebLogWrapper.WebLogInfo();
            item.OP_ID = (int)code;
            item.Activity_ID = this.ActivityID;
            item.Language_ID = this.LanguageID;
            item.Product_ID = this.ProductID;
            item.Reg_Email = email;
            item.Site_ID = this.SiteID;
            item.Version = this.Version;
            item.Version_ID = this.VersionID;
            return WebLogWrapper.CWebLogWrapper.GetInstance().AddUserLogWithResult(item);
        }

        public int GetProductID()
        {
            return ProductID;
        }

        public string GetUserGUID()
        {
            return CWebLogWrapper.GetInstance().GetUserGuid();
        }

        public string GetUserID()
        {
            return WebLogWrapper.CWebLogWrapper.GetInstance().GetUserID();
        }

        /// <summary>
        /// Uses the productID argument rather than the stored one, and returns true only when
        /// QueryChargeBack returns 1.
        /// </summary>
        public bool CheckBlackList(int productID, string name)
        {
            return WebLogWrapper.CWebLogWrapper.GetInstance().QueryChargeBack(productID, name) == 1;
        }
    }
}
