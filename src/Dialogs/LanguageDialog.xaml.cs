/*
 * Window bound to the Language view model taken from ViewModelLocator.GetInstance(); its OK button
 * only closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using TunesCare.ViewModels;

namespace TunesCare.Dialogs
{
    /// <summary>
    /// Interaction logic for LanguageDialog.xaml
    /// </summary>
    public partial class LanguageDialog
    {
        public LanguageDialog()
        {
            InitializeComponent();
            DataContext = ViewModelLocator.GetInstance().Language;
        }

        private void PART_OK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
