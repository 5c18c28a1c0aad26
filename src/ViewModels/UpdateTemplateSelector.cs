/*
 * Picks data templates for status values shown in the update dialog, the download window and the
 * install frame, plus one string-keyed picker that reads application resources. Each selector maps
 * one value to a resource key. The enum-based selectors find the named ancestor of the container
 * and look the key up in its resources, so those templates must be declared there. Unmatched
 * values fall back to the base DataTemplateSelector, which returns null.
 */
using System.Windows;
using System.Windows.Controls;
using TunesCare.Dialog;
using TunesCare.Helper;
using Peldabex.UI.Windows.Controls;

namespace TunesCare.ViewModels
{
    /// <summary>
    /// The item must be an object array whose first element's text is a template key. For item {
    /// "DownloadTemplate" }, the application's DownloadTemplate resource is returned, and an
    /// unknown key falls through to the base call.
    /// </summary>
    public class DTSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            if (item != null)
            {

                switch ((item as object[])[0].ToString())
                {
                    case "CancelDownloadTemplate":
                        // Application.FindResource throws when the key is missing, so each listed
                        // name must exist in application resources.
                        return Application.Current.FindResource("CancelDownloadTemplate") as DataTemplate;
                    case "CheckVersionTemplate":
                        return Application.Current.FindResource("CheckVersionTemplate") as DataTemplate;
                    case "NewVersionTemplate":
                        return Application.Current.FindResource("NewVersionTemplate") as DataTemplate;
                    case "CurrentVersionTemplate":
                        return Application.Current.FindResource("CurrentVersionTemplate") as DataTemplate;
                    case "DownloadTemplate":
                        return Application.Current.FindResource("DownloadTemplate") as DataTemplate;
                    default:
                        break;
                }
            }
            return base.SelectTemplate(item, container);
        }
    }

    public class UpdateTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            // The item is unboxed to UpdateStatues, so it must be exactly that enum type. A null
            // item or container skips straight to the base call.
            if (container!=null && item!=null)
            {
                // Resources come from the ModernWindow that GetParentObject returns for the name
                // tunesCare_updateDialog, so these keys must be defined in that dialog.
                ModernWindow window = VisualTreeHelper.GetParentObject<ModernWindow>(container, "tunesCare_updateDialog");
                switch ((UpdateStatues)item)
                {
                    case UpdateStatues.Checking:
                        return window.FindResource("CheckingTemplate") as DataTemplate;
                    // Key names differ from the enum names here: NoNewVersion uses
                    // CurrentVersionTemplate and DownloadTimeOut uses NetBrokenTemplate.
                    case UpdateStatues.NoNewVersion:
                        return window.FindResource("CurrentVersionTemplate") as DataTemplate;
                    case UpdateStatues.HasNewVersion:
                        return window.FindResource("NewVersionTemplate") as DataTemplate;
                    case UpdateStatues.Downloading:
                        return window.FindResource("DownloadingTemplate") as DataTemplate;
                    case UpdateStatues.DownloadComplete:
                        return window.FindResource("DownloadCompleteTemplate") as DataTemplate;
                    case UpdateStatues.CancelDownload:
                        return window.FindResource("CancelDownloadTemplate") as DataTemplate;
                    case UpdateStatues.DownloadTimeOut:
                        return window.FindResource("NetBrokenTemplate") as DataTemplate;

                }
            }
            return base.SelectTemplate(item, container);
        }
    }

    /// <summary>
    /// Follows the same pattern as UpdateTemplateSelector, with ICareFoneDownloadStatus values and
    /// resources from the ancestor named TunesCare_DownloadingWindow.
    /// </summary>
    public class ICareFoneDownloadTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            if (container != null && item != null)
            {
                ModernWindow window = VisualTreeHelper.GetParentObject<ModernWindow>(container, "TunesCare_DownloadingWindow");
                switch ((ICareFoneDownloadStatus)item)
                {
                    case ICareFoneDownloadStatus.Downloading:
                        return window.FindResource("DownloadingTemplate") as DataTemplate;
                    case ICareFoneDownloadStatus.DownloadComplete:
                        return window.FindResource("DownloadCompleteTemplate") as DataTemplate;
                    // A canceled download and a failed download share NetBrokenTemplate, so the
                    // window shows both the same way.
                    case ICareFoneDownloadStatus.DownloadCanceled:
                        return window.FindResource("NetBrokenTemplate") as DataTemplate;
                    case ICareFoneDownloadStatus.DownloadDefeated:
                        return window.FindResource("NetBrokenTemplate") as DataTemplate;

                }
            }
            return base.SelectTemplate(item, container);
        }
    }

    // 安装itunes的过程在哪个阶段
    public class InstallComponentTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        /// <summary>
        /// Resources come from the UserControl that GetParentObject returns for the name
        /// Frame_InstallItunes, and the item must be an InstallComponentStep value.
        /// </summary>
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            if (container != null && item != null)
            {
                System.Windows.Controls.UserControl userControl = VisualTreeHelper.GetParentObject<System.Windows.Controls.UserControl>(container, "Frame_InstallItunes");
                switch ((InstallComponentStep)item)
                {
                    case InstallComponentStep.State_Error:
                        return userControl.FindResource("iTunesErrorTemplate") as DataTemplate;
                    case InstallComponentStep.State_OK:
                        return userControl.FindResource("iTunesOKTemplate") as DataTemplate;
                    case InstallComponentStep.DownloadTimeOut:
                        return userControl.FindResource("FixTimeOutTemplate") as DataTemplate;
                    // Downloading and DownloadFinished share one template, so finishing a download
                    // does not change the displayed template.
                    case InstallComponentStep.Downloading:
                    case InstallComponentStep.DownloadFinished:
                        return userControl.FindResource("DownloadingTemplate") as DataTemplate;
                    case InstallComponentStep.Installing:
                        return userControl.FindResource("FixingTemplate") as DataTemplate;
                    case InstallComponentStep.InstallSucceed:
                        return userControl.FindResource("FixSucceedTemplate") as DataTemplate;
                    // Low disk space during the download or on the system disk shows the same
                    // template as a failed install.
                    case InstallComponentStep.InstallFailed:
                    case InstallComponentStep.DownloadLowDisk:
                    case InstallComponentStep.InstallLowSysDisk:
                        return userControl.FindResource("FixFailedTemplate") as DataTemplate;
                }
            }
            return base.SelectTemplate(item, container);
        }
    } 

}
