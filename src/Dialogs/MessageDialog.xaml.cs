/*
 * Modal message box that picks one of several XAML templates for its button layout from the dialog
 * type. It records which button closed it. ShowMessageA is the entry point: it builds the dialog,
 * stores the text, shows it modally and returns the result once it closes. The dialog is its own
 * DataContext, so the templates bind to its Text property.
 */
using System.Windows;
using System.Windows.Controls;

namespace TunesCare.Dialogs
{
    public partial class MessageDialog : Peldabex.UI.Windows.Controls.ModernWindow
    {
        private string text;
        private MessageDialogResult messageBoxResult;

        public MessageDialog()
        {
            InitializeComponent();
            messageBoxResult = MessageDialogResult.None;
            DataContext = this;
        }

        /// <summary>
        /// The result stays None unless OK or Cancel was clicked, so closing the window any other
        /// way returns None.
        /// </summary>
        public static MessageDialogResult ShowMessageA(string content, Window owner = null,MessageDialogType dlgtype =MessageDialogType.None)
        {
            MessageDialog dialog = new MessageDialog();
            switch (dlgtype)
            {
                // None and InformationWithOKTemplate both load the information-with-OK template. A
                // value not listed here leaves the presenter's template unchanged.
                case MessageDialogType.None:
                    dialog.message_presenter.ContentTemplate = (DataTemplate)dialog.FindResource("InformationWithOKTemplate");
                    break;
                case MessageDialogType.QuestionWithOKCancelTemplate:
                    dialog.message_presenter.ContentTemplate = (DataTemplate)dialog.FindResource("QuestionWithOKCancelTemplate");
                    break;
                case MessageDialogType.QuestionWithOKTemplate:
                    dialog.message_presenter.ContentTemplate = (DataTemplate)dialog.FindResource("QuestionWithOKTemplate");
                    break;
                case MessageDialogType.InformationWithOKTemplate:
                    dialog.message_presenter.ContentTemplate = (DataTemplate)dialog.FindResource("InformationWithOKTemplate");
                    break;
                default:
                    break;
            }

            // Text raises no change notification, so it is assigned before ShowDialog, which
            // blocks until the dialog closes.
            dialog.text = content;
            dialog.Owner = owner;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dialog.ShowDialog();
            return dialog.messageBoxResult;
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            this.messageBoxResult = MessageDialogResult.OK;
            this.Close();
        }

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        public MessageDialogResult MessageBoxResult
        {

            get { return messageBoxResult; }
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.messageBoxResult = MessageDialogResult.Cancel;
            this.Close();
        }
    }
}
