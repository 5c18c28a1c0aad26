/*
 * Single-instance window that offers to launch a downloaded installer. GetInstance creates the
 * shared window on first use under double-checked locking. Its view model, taken from the locator,
 * supplies the file path. The OK and Cancel buttons close the window, and OnClosed clears the
 * static Instance so the next GetInstance builds a fresh window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

namespace TunesCare.Dialogs
{
    public partial class DownloadingDialog : Peldabex.UI.Windows.Controls.ModernWindow
    {
        private static readonly object _lock = new object();

        public static DownloadingDialog Instance;
        /// <summary>
        /// The outer null check skips the lock on the common path. The inner check stops two
        /// threads that both saw null from creating two windows.
        /// </summary>
        public static DownloadingDialog GetInstance()
        {
            if (Instance == null)
            {
                lock (_lock)
                {
                    if (Instance == null)
                    {
                        Instance = new DownloadingDialog();
                    }
                }
            }
            return Instance;
        }

        public DownloadingDialog()
        {
            InitializeComponent();
            DataContext = ViewModels.ViewModelLocator.GetInstance().Downloading;
        }

        /// <summary>
        /// The click is logged before launch. On failure the error is logged and shown, and the
        /// dialog still closes either way.
        /// </summary>
        private void btn_OK(object sender, RoutedEventArgs e)
        {
            Process p = new Process();
            try
            {
                Helper.LogHelper.WriteWebLog(WebLogWrapper.UserOperation.UserClickTCInstall, "");
                // Started through the shell, so an installer that asks for elevation gets it.
                p.StartInfo.UseShellExecute = true;
                // This cast assumes the DataContext set in the constructor implements the download
                // view model interface.
                p.StartInfo.FileName = ((ViewModels.ICareFoneDownloadViewModel)DataContext).filePath;
                p.StartInfo.CreateNoWindow = true;
                p.Start();
            }
            catch (Exception ex)
            {
                Helper.LogHelper.WriteLog(ex.Message, ex);
                MessageDialog.ShowMessageA(ex.Message, this, MessageDialogType.None);
            }
            this.Close();
            Instance = null;
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            Instance = null;
        }

        /// <summary>
        /// Clearing Instance here also covers closes that bypass the buttons, such as the window's
        /// own close control, since a closed window cannot be shown again.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            Instance = null;
            base.OnClosed(e);
        }
    }
}
