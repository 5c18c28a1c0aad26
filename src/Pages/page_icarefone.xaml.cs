/*
 * Code-behind for a page with three kinds of buttons. The back button navigates to the main page.
 * Each free-trial button opens a localized URL in the default handler and logs a usage event. The
 * download button shows the downloading dialog over the main window. The XAML wires these handlers
 * to its controls.
 */
using TunesCare.Dialogs;
using TunesCare.Helper;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WebLogWrapper;
namespace TunesCare.Pages
{
    /// <summary>
    /// page_icarefone.xaml 的交互逻辑
    /// </summary>
    public partial class page_icarefone : UserControl
    {
        public page_icarefone()
        {
            InitializeComponent();
        }
        private void Frame_ICareFone_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void btn_back_Click(object sender, RoutedEventArgs e)
        {
           
            // The command gets the page path as its parameter and null as its target, so WPF
            // routes it from the element that has keyboard focus.
            NavigationCommands.GoToPage.Execute("/Pages/page_main.xaml", null);

        }
        private void btn_FreeTrial_Click(object sender,RoutedEventArgs e)
        {
            // The case is chosen by the clicked control's x:Name, and a name with no case does
            // nothing. The sender must be a Control, because otherwise the "as" cast yields null
            // and reading Name throws.
            switch ((sender as Control).Name)
            {
                case "FileManager":
                    try
                    {
                        // If the resource lookup or Process.Start throws, the empty catch also
                        // skips the log call below. A usage event is logged only after the launch
                        // succeeds.
                        System.Diagnostics.Process.Start(LanguageHelper.GetInstance().GetString("freetrial_url"));
                        LogHelper.WriteWebLog(UserOperation.ic_file_try_btn_click, null);
                    }
                    catch { }
                    break;							                                                                            

                case"CleanAndSpeedUp":
                    try
                    {
                        System.Diagnostics.Process.Start(LanguageHelper.GetInstance().GetString("iCareFoneCleaner_url"));
                        LogHelper.WriteWebLog(UserOperation.ic_cleaner_try_btn_click, null);
                    }
                    catch { }
                    break;
                case "FixIosStuck":
                    try
                    {
                        System.Diagnostics.Process.Start(LanguageHelper.GetInstance().GetString("freetrial_url"));
                        LogHelper.WriteWebLog(UserOperation.ic_fix_try_btn_click  , null);
                    }
                    catch { }
                    break;
                case "RepairSystem":
                    try
                    {
                        System.Diagnostics.Process.Start(LanguageHelper.GetInstance().GetString("freetrial_url"));
                        LogHelper.WriteWebLog(UserOperation.ic_repair_try_btn_click , null);
                    }
                    catch { }
                    break;
            }
            
        }
        private void btn_Download_Click(object sender, RoutedEventArgs e)
        {
            // Owner is set before Show, because CenterOwner needs the owner to place the dialog
            // over the main window.
            DownloadingDialog.GetInstance().Owner = Application.Current.MainWindow;
            DownloadingDialog.GetInstance().WindowStartupLocation = WindowStartupLocation.CenterOwner;
            DownloadingDialog.GetInstance().Show();
            // This runs after Show, so a dialog that was minimized earlier comes back to normal
            // size.
            DownloadingDialog.GetInstance().WindowState = WindowState.Normal;
        }
    }
}
