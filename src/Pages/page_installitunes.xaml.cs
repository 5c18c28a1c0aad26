/*
 * Code-behind for a WPF page that drives one shared install-component view model taken from
 * ViewModelLocator. The back and stop handlers read its Step and CanStopDownload, run its
 * StopDownloadCommand, and set Step to State_Error or State_OK according to IsNeedInstall. A text
 * block that loads on the page runs a countdown ending in Restart, which launches a new
 * TunesCare.exe and iTunes and then shuts this application down. Feedback opens a modal dialog
 * over the main window.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Peldabex.UI.Presentation;
using Peldabex.Util;
using TunesCare.Dialogs;
using TunesCare.Helper;
using TunesCare.ViewModels;
using System.Windows.Threading;
namespace TunesCare.Pages
{
	/// <summary>
	/// page_installitunes.xaml 的交互逻辑
	/// </summary>
	public partial class page_installitunes : UserControl
    {
        public page_installitunes()
        {
            this.InitializeComponent();
            // The bindings use the same InstallComponent instance that every handler below reads
            // and writes, so changes to Step made here show up in the view.
            this.DataContext = ViewModelLocator.GetInstance().InstallComponent;
        }

        private void Frame_InstallItunes_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        ///   Click this to back the the homepage 
        /// </summary>

        private void btn_back_Click(object sender, RoutedEventArgs e)
        {
            // Downloading and Installing only show a message and keep the page and state as they
            // are, so the user must stop the download or wait for the install to finish first.
            if (ViewModelLocator.GetInstance().InstallComponent.Step == InstallComponentStep.Downloading)
            {
                MessageDialog.ShowMessageA(LanguageHelper.GetInstance().GetString("messagebox_click_stop_then_return"), Application.Current.MainWindow ,MessageDialogType.None);
                return;
            }
            if (ViewModelLocator.GetInstance().InstallComponent.Step == InstallComponentStep.Installing)
            {
                MessageDialog.ShowMessageA(LanguageHelper.GetInstance().GetString("page_repair_fixing_iTunes"), Application.Current.MainWindow, MessageDialogType.None);

                return;
            }

            // On timeout the back button does not navigate. It stops any stoppable download and
            // settles Step into a final state, so the next click falls through to the main page.
            if (ViewModelLocator.GetInstance().InstallComponent.Step == InstallComponentStep.DownloadTimeOut)
            {
                if (ViewModelLocator.GetInstance().InstallComponent.CanStopDownload)
                {
                    ViewModelLocator.GetInstance().InstallComponent.StopDownloadCommand.Execute(null);
                }

                //state switch


                if (ViewModelLocator.GetInstance().InstallComponent.IsNeedInstall())
                {
                    // IsNeedInstall returning true gives State_Error and false gives State_OK, the
                    // same rule btn_stop_Click uses.
                    ViewModelLocator.GetInstance().InstallComponent.Step = InstallComponentStep.State_Error;
                }
                else
                {
                    ViewModelLocator.GetInstance().InstallComponent.Step = InstallComponentStep.State_OK;
                }

                return;
            }

            // Stops any download that can still be stopped before navigating, so leaving the page
            // does not leave one running.
            if (ViewModelLocator.GetInstance().InstallComponent.CanStopDownload)
            {
                ViewModelLocator.GetInstance().InstallComponent.StopDownloadCommand.Execute(null);
            }
            NavigationCommands.GoToPage.Execute("/Pages/page_main.xaml", null);

        }

        private void btn_stop_Click(object sender, RoutedEventArgs e)
        {

            if (ViewModelLocator.GetInstance().InstallComponent.CanStopDownload)
            {
                var messageAResult = MessageDialog.ShowMessageA(LanguageHelper.GetInstance().GetString("messagebox_Are_you_sure_to_stop_downloading_the_drivers"), Application.Current.MainWindow, MessageDialogType.QuestionWithOKCancelTemplate);
                // Only OK stops the download. Any other dialog result leaves the download and Step
                // untouched.
                if (messageAResult == MessageDialogResult.OK)
                {
                    ViewModelLocator.GetInstance().InstallComponent.StopDownloadCommand.Execute(null);

                    if (ViewModelLocator.GetInstance().InstallComponent.IsNeedInstall())
                    {
                        ViewModelLocator.GetInstance().InstallComponent.Step = InstallComponentStep.State_Error;
                  
                    }
                    else
                    {
                        ViewModelLocator.GetInstance().InstallComponent.Step = InstallComponentStep.State_OK;
                     
                    }

                }
            }
            else
            {
                // With CanStopDownload false, nothing is stopped and Step is unchanged. The user
                // only sees a notice.
                MessageDialog.ShowMessageA(LanguageHelper.GetInstance().GetString("messagebox_cannotstopdownload"), Application.Current.MainWindow, MessageDialogType.InformationWithOKTemplate);
            }
        }

        /// <summary>
        ///    FeedBack
        /// </summary>
        private void FeedBack_Click(object sender, RoutedEventArgs e)
        {
            Window dialog = new FeedbackDialog();
            // The owner lets CenterOwner place the dialog over the main window. ShowDialog blocks
            // until the dialog closes.
            dialog.Owner = Application.Current.MainWindow;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dialog.ShowDialog();
        }

        private void RestartITunes_Click(object sender, RoutedEventArgs e)
        {
            Restart();
        }

        /// <summary>
        ///    5 seconds的倒计时代码
        /// </summary>
        private void reboot_time_Loaded(object sender, RoutedEventArgs e)
        {
            DispatcherTimer timer = new DispatcherTimer();
            // i starts at 5 with a one-second tick. Ticks one to five show 5, 4, 3, 2, 1, and the
            // sixth tick sees i == 0, calls Restart and shows 0. So the restart comes about six
            // seconds after load.
            timer.Interval = new TimeSpan(0, 0, 1);
            int i = 5;
            timer.Tick += new EventHandler((p, q) =>
            {
                // When i reaches 0 Restart runs, but the label is still rewritten afterwards and i
                // goes negative; ticks continue until Shutdown ends the process, or until the text
                // block unloads, which stops this countdown (a new load starts a new one).
                if (i == 0)
                {
                    Restart();
                }
                (sender as TextBlock).Text = string.Format(LanguageHelper.GetInstance().GetString("page_repair_restart"), i--);
            });
            (sender as TextBlock).Unloaded += (p, q) => timer.Stop();
            // Setting IsEnabled to true already starts the timer, and the Start call that follows
            // has the same effect.
            timer.IsEnabled = true;
            timer.Start();
        }

        private void Restart()
        {
            // Launches a new instance from the application's base directory with the "Restart"
            // argument, without shell execute.
            Process.Start(new ProcessStartInfo(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "TunesCare.exe")) { Arguments = "Restart", UseShellExecute = false });


            // Starts iTunes from the path that iTunesHelper reports.
            Process.Start(Peldabex.Util.iTunesHelper.GetiTunesPath());
            Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            // Ends this process once both launches have returned. If either Process.Start throws,
            // this line is not reached.
            Application.Current.Shutdown();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
