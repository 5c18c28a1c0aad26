using System;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using TunesCare.Manager;
using TunesCare.Helper;

namespace TunesCare.Dialogs
{
    public partial class AboutDialog : Peldabex.UI.Windows.Controls.ModernWindow
    {
        public AboutDialog()
        {
            InitializeComponent();
        }
        private void dlg_about_Loaded(object sender, RoutedEventArgs e)
        {
            // The version string comes from the shared configuration singleton, so it matches the
            // running build's configured version info.
            tb_versionText.Text = ConfigManager.GetInstance().AppConfig.VersionInfo.Version;
            link_home.Text = LanguageHelper.GetInstance().GetString("about_help");
            // The year is read when the dialog loads, e.g. a load in 2031 shows 2007-2031.
            tb_copyRight.Text = string.Format("Copyright© 2007-{0} Sample Soft Co.,Ltd", DateTime.Now.Year);
        }
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The localized "about_help" string is passed to Process.Start as the target, so it
            // must be something the shell can open.
            Process.Start(LanguageHelper.GetInstance().GetString("about_help"));
        }
    }
}
