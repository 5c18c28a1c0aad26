/*
 * Wires the main window's template buttons and menu items to their actions and keeps the purchase
 * and register buttons and the logo in step with registration state. The constructor subscribes to
 * RegisterService's change event. ModernWindow_Loaded then fetches the named template parts,
 * applies the current state once, hooks the click handlers and opens the default page in
 * ContentFrame. Later state changes arrive through OnRegistionChangedEvent, which queues its
 * updates onto the UI thread. Menu items open modal dialogs or start URLs taken from language
 * strings or config, and LanguageButton adds an image property to a radio button.
 */
using System;
using System.ComponentModel;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using Peldabex.UI.Presentation;
using TunesCare.Manager;
using TunesCare.Helper;
using TunesCare.Dialog;
using TunesCare.Dialogs;

namespace TunesCare
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow 
    {
        /// <summary>
        /// These template parts are filled in ModernWindow_Loaded and are null until it runs.
        /// </summary>
        private System.Windows.Controls.Button btnFacebook;
        private System.Windows.Controls.Button Btn_purchase;
        private System.Windows.Controls.Button Btn_register;
        private System.Windows.Controls.MenuItem btnMenuAbout;
        private System.Windows.Controls.MenuItem btnMenuUpdate;
        private System.Windows.Controls.MenuItem btnMenuHelp;
        private System.Windows.Controls.MenuItem btnMenuSubmit;
        private System.Windows.Controls.MenuItem btnMenuLanguage;

        private System.Windows.Controls.Image logoImage;
        public MainWindow()
        {
            // 监听注册状态改变的消息
            RegisterService.GetInstance().RegistionChangedEvent -= OnRegistionChangedEvent;
            // Removing the handler before adding it keeps at most one subscription of this
            // window's handler on the RegisterService instance.
            RegisterService.GetInstance().RegistionChangedEvent += OnRegistionChangedEvent;

            InitializeComponent();
        }

        private void ModernWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //Button
            btnFacebook = GetTemplateChild("btn_facebook") as System.Windows.Controls.Button;
            Btn_purchase = GetTemplateChild("Btn_purchase") as System.Windows.Controls.Button;
            Btn_register = GetTemplateChild("Btn_register") as System.Windows.Controls.Button;
            // The names passed to GetTemplateChild must match the window template. A missing part
            // leaves its field null, and the Click hookup then throws.
            btnFacebook.Click += btn_Facebook_Click;
            Btn_purchase.Click += Btn_purchase_Click;
            Btn_register.Click += Btn_register_Click;
           
            
            //MenuItem
            btnMenuAbout = GetTemplateChild("menu_about") as System.Windows.Controls.MenuItem;
            btnMenuHelp = GetTemplateChild("menu_help") as System.Windows.Controls.MenuItem;
            btnMenuLanguage = GetTemplateChild("menu_language") as System.Windows.Controls.MenuItem;
            btnMenuSubmit = GetTemplateChild("menu_submit") as System.Windows.Controls.MenuItem;
            btnMenuUpdate = GetTemplateChild("menu_update") as System.Windows.Controls.MenuItem;


            // 获取注册相关控件
            logoImage = GetTemplateChild("Logo_image") as System.Windows.Controls.Image;
            // Only the No (registered) state changes the template defaults here. This must match
            // the No branch of OnRegistionChangedEvent.
            if (RegisterService.GetInstance().CurrentState == WebLogWrapper.RegistrationState.No)
            {
                //隐藏购买和注册Button
                Btn_purchase.Visibility = Visibility.Hidden;
                Btn_register.Visibility = Visibility.Hidden;
                //未注册使用免费版logo
                logoImage.Source = new BitmapImage(new Uri("pack://application:,,,/TunesCare;Component/Themes/Images/logo_TunesCare.png"));
            }

            // The menu handlers are hooked after the state check. menu_update_Checked is attached
            // to Click, not to a checked event.
            btnMenuSubmit.Click += menu_Submit_Click;
            btnMenuLanguage.Click += menu_language_Click;
            btnMenuHelp.Click += menu_help_Click;
            btnMenuAbout.Click += menu_about_Click;
            btnMenuUpdate.Click += menu_update_Checked;
            // 设置默认页面
            NavigationCommands.GoToPage.Execute(@"/Pages/page_main.xaml", ContentFrame);
        }

        private void Btn_register_Click(object sender, RoutedEventArgs e)
        {
            // 打开注册窗口
            RegisterDialog.ShowRegisterDialog();
        }


        private void Btn_purchase_Click(object sender, RoutedEventArgs e)
        {
            // The purchase URL comes from the current language's string table, so each language
            // can point to its own page. Process.Start opens it with the system's default handler.
            System.Diagnostics.Process.Start(LanguageHelper.GetInstance().GetString("purchase_url"));
        }


        //收到注册状态改变的消息
        void OnRegistionChangedEvent(WebLogWrapper.RegistrationState state)
        {
            // Only No (registered) hides the buttons. Every other state shows them again and
            // restores the title logo.
            if (state == WebLogWrapper.RegistrationState.No)
            {
                // UI elements change only through CheckBeginInvokeOnUI, so the handler does not
                // depend on the thread that raised the event.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    //隐藏购买和注册Button
                    Btn_purchase.Visibility = Visibility.Hidden;
                    Btn_register.Visibility = Visibility.Hidden;
                    //注册取消后使用免费版logo
                    logoImage.Source = new BitmapImage(new Uri("pack://application:,,,/TunesCare;Component/Themes/Images/logo_TunesCare.png"));
                });
            }
            else
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    Btn_purchase.Visibility = Visibility.Visible;
                    Btn_register.Visibility = Visibility.Visible;
                    logoImage.Source = new BitmapImage(new Uri("pack://application:,,,/TunesCare;Component/Themes/Images/logo_title.png"));
                });
            }
        }
       

        private void btn_Facebook_Click(object sender, RoutedEventArgs e)
        {
            // The Facebook link is read from ConfigManager's loaded config each time the button is
            // clicked, not kept in a field.
            Process.Start(ConfigManager.GetInstance().AppConfig.SiteInfo.FaceBookURL);
        }

        private void menu_Submit_Click(object sender, RoutedEventArgs e)
        {
            Window window = new FeedbackDialog();
            // This dialog is owned by the application's main window, while the other menu dialogs
            // use this window. All of them center on their owner, and ShowDialog blocks until the
            // dialog closes.
            window.Owner = Application.Current.MainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowDialog();
            
        }

        private void menu_about_Click(object sender, RoutedEventArgs e)
        {
            Window window = new AboutDialog();
            window.Owner = this;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowDialog();
        }

        private void menu_help_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(LanguageHelper.GetInstance().GetString("website_help"));
        }

        private void menu_language_Click(object sender, RoutedEventArgs e)
        {
            Window window = new LanguageDialog();
            window.Owner = this;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowDialog();
        }

        private void menu_update_Checked(object sender, RoutedEventArgs e)
        {
            // The version check runs before ShowDialog, which blocks this method until the dialog
            // closes. That way the check starts before UpdateDialog appears rather than after it
            // closes.
            TunesCare.ViewModels.ViewModelLocator.GetInstance().Update.CheckVersionCommand.Execute(null);

            Window window = new UpdateDialog();
            window.Owner = this;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowDialog();
        }


    }


    //语言选择Control
    namespace Controls
    {
        /// <summary>
        /// A radio button for choosing a language, so checking one button unchecks the others in
        /// its group. BackImageSource carries an image for the button's template to show.
        /// </summary>
        public class LanguageButton : RadioButton
        {
            /// <summary>
            /// The property is registered with a null default, so a button has no image until one
            /// is set.
            /// </summary>
            public static readonly DependencyProperty BackImageSourceProperty =
                DependencyProperty.Register("BackImageSource", typeof(ImageSource), typeof(LanguageButton), new PropertyMetadata(default(ImageSource)));
            public ImageSource BackImageSource
            {
                get { return (ImageSource)GetValue(BackImageSourceProperty); }
                set { SetValue(BackImageSourceProperty, value); }
            }

        }

    }


}
