/*
 * Update prompt bound to the shared update view model. The window's template close button is
 * hooked on load so that, during a download, clicking it pauses the download instead of closing.
 * Confirming stops the download and closes. Installing starts the update and shuts the application
 * down. The remind, cancel and skip buttons only close the window and leave the view model as it
 * is.
 */
using System.Windows;
using System.Windows.Controls;
using TunesCare.ViewModels;

namespace TunesCare.Dialogs
{
    public partial class UpdateDialog : Peldabex.UI.Windows.Controls.ModernWindow
    {
        public UpdateDialog()
        {
            InitializeComponent();
            
            this.DataContext = ViewModelLocator.GetInstance().Update;
        }
        private void btn_Remind_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private Button btnClose;
        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            // While downloading, the close button pauses the download and the window stays open.
            // In any other state it closes.
            if (ViewModelLocator.GetInstance().Update.State == UpdateStatues.Downloading)
            {
                ViewModelLocator.GetInstance().Update.PauseDownloadCommand.Execute(null);
            }
            else
            {
                this.Close();
            }
        }
        private void btn_CancelDownload_Click(object sender, RoutedEventArgs e)
        {
            ViewModelLocator.GetInstance().Update.PauseDownloadCommand.Execute(null);
        }
        private void btn_Yes_Click(object sender, RoutedEventArgs e)
        {
            ViewModelLocator.GetInstance().Update.StopDownloadCommand.Execute(null);
            this.Close();
        }
        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void btn_Skip_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void btn_Install_Click(object sender, RoutedEventArgs e)
        {
            // The app shuts down right after, since the update is installed outside this process.
            ViewModelLocator.GetInstance().Update.UpdateInstall();
            this.Close();
            App.Current.Shutdown();
        }
        private void tunesCare_updateDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // The close button lives in the window template, so it is only found once the template
            // is applied. This handler runs at load for that reason.
            btnClose = this.Template.FindName("CloseButton", this) as Button;
            btnClose.Click += new RoutedEventHandler(btn_Close_Click);
        }
    }
}
