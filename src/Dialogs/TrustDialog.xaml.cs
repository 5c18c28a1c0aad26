/*
 * Window with no code-behind logic beyond loading its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace TunesCare.Dialogs
{
    /// <summary>
    /// TrustDialog.xaml 的交互逻辑
    /// </summary>
    public partial class TrustDialog : Peldabex.UI.Windows.Controls.ModernWindow
    {
        public TrustDialog()
        {
            InitializeComponent();
        }

    }
}
