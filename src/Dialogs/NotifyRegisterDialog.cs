using System.Windows;
using Peldabex.UI.Windows.Controls;
using TunesCare.Helper;

namespace TunesCare.Dialogs
{
    /// <summary>
    /// 询问是否现在注册
    /// </summary>
    public static class NotifyRegisterDialog
    {
        /// <summary>
        /// Text and title are looked up by key through LanguageHelper, so the wording changes with
        /// the language resources.
        /// </summary>
        public static MessageBoxResult Show(Window owner)
        {
            return ModernDialog.ShowMessage(LanguageHelper.GetInstance().GetString("notify_register_text"),
                LanguageHelper.GetInstance().GetString("notify_register_title"), MessageBoxButton.YesNo, owner);
        }
    }
}
