/*
 * Runs a modal WPF registration window that checks an email and a registration code, submits them
 * in the background and shows the outcome. The static ShowRegisterDialog creates the window over
 * the main window, blocks until it closes and returns RegisterResult, which only the three
 * commands set. The register click validates both inputs, swaps root_template to a progress
 * template, starts the begin storyboard and calls RegisterService on a worker task.
 * OnRegistionChangedEvent receives the result on that path and marshals back to the UI thread to
 * pick a success or failure template. Retry swaps back to the normal template and plays the end
 * storyboard.
 */
using Peldabex.UI.Presentation;
using Peldabex.UI.Windows.Controls;
using Peldabex.Util;
using System;
using System.ComponentModel;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Diagnostics;
using System.Windows.Media.Effects;
using Peldabex.UI.Windows;
using System.Resources;
using TunesCare.Manager;
using WebLogWrapper;
using TunesCare.Helper;
using System.Text.RegularExpressions;

namespace TunesCare.Dialog
{
    /// <summary>
    /// RegisterDialog.xaml 的交互逻辑
    /// </summary>
    public partial class RegisterDialog : ModernWindow, INotifyPropertyChanged
    {
        #region 属性
        /// <summary>
        /// Loaded once in the constructor from window resources and reused for every register and
        /// retry click.
        /// </summary>
        private Storyboard RegisterBeginStoryboard;
        private Storyboard RegisterEndStoryboard;
        /// <summary>
        /// Replaced on each ShowRegisterDialog call, so it refers to the most recently created
        /// dialog.
        /// </summary>
        private static RegisterDialog s_RegisterBox;

        /// <summary>
        /// These vertical positions are exposed through notifying properties. They are set on load,
        /// before the begin storyboard and on retry.
        /// </summary>
        private double topPosBeforeAnimation;//动画执行前的TOP坐标
        private double topPosAfterAnimation;//动画执行后的TOP坐标
        private string linkHomeText;
        private string registerFailedText;

        /// <summary>
        /// Set only by FreeTrialCommand, RegisterCommand and OKCommand. Closing any other way
        /// leaves it at its default value.
        /// </summary>
        private RegisterDialogResult registerResult;
        private string emailText = string.Empty;

        public string EmailText
        {
            get { return emailText; }
            set
            {
                emailText = value;
                this.RaisePropertyChanged("EmailText");
            }
        }
        private string codeText = string.Empty;

        public string CodeText
        {
            get { return codeText; }
            set
            {
                codeText = value;
                this.RaisePropertyChanged("CodeText");
            }
        }
        /// <summary>
        /// Starts Collapsed. It becomes Visible when the email fails the pattern check and
        /// collapses again on the next edit or a passing check.
        /// </summary>
        private System.Windows.Visibility verifyEmailVisibility = System.Windows.Visibility.Collapsed;
        public System.Windows.Visibility VerifyEmailVisibility
        {
            get { return verifyEmailVisibility; }
            set
            {
                verifyEmailVisibility = value;
                this.RaisePropertyChanged("VerifyEmailVisibility");
            }
        }

        /// <summary>
        /// Same lifecycle as the email hint, driven by the registration code check and the code
        /// text box.
        /// </summary>
        private System.Windows.Visibility verifyCodeVisibility = System.Windows.Visibility.Collapsed;

        public System.Windows.Visibility VerifyCodeVisibility
        {
            get { return verifyCodeVisibility; }
            set
            {
                verifyCodeVisibility = value;
                this.RaisePropertyChanged("VerifyCodeVisibility");
            }
        }

        public double TopPosBeforeAnimation
        {
            get
            {
                return topPosBeforeAnimation;
            }
            set
            {
                topPosBeforeAnimation = value;
                this.RaisePropertyChanged("TopPosBeforeAnimation");
            }
        }

        public double TopPosAfterAnimation
        {
            get
            {
                return topPosAfterAnimation;
            }
            set
            {
                topPosAfterAnimation = value;
                this.RaisePropertyChanged("TopPosAfterAnimation");
            }
        }

        public string LinkHomeText
        {
            get
            {
                return linkHomeText;
            }
            set
            {
                linkHomeText = value;
                this.RaisePropertyChanged("LinkHomeText");
            }
        }

        public string RegisterFailedText
        {
            get
            {
                return registerFailedText;
            }
            set
            {
                registerFailedText = value;
                this.RaisePropertyChanged("RegisterFailedText");
            }
        }
        #endregion

        #region 构造函数
        public RegisterDialog()
        {
            InitializeComponent();
            // The window is its own DataContext, so bindings resolve against these notifying
            // properties.
            this.DataContext = this;
            // FindResource throws if a key is missing. Both storyboards must exist before any
            // click handler runs.
            RegisterBeginStoryboard = (Storyboard)FindResource("RegisterBeginStoryboard");
            RegisterEndStoryboard = (Storyboard)FindResource("RegisterEndStoryboard");
            // This localized string is later passed to Process.Start by the home link.
            LinkHomeText = LanguageHelper.GetInstance().GetString("register_home");
        }
        #endregion

        #region IPropertyNotifyer
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region ICommand
        public RegisterDialogResult RegisterResult
        {
            get
            {
                return registerResult;
            }
        }

        #region ShowRegisterDialog
        /// <summary>
        /// ShowDialog blocks until the window closes. The result is read only afterwards, so it
        /// reflects whichever command ran last.
        /// </summary>
        public static RegisterDialogResult ShowRegisterDialog()
        {
            s_RegisterBox = new RegisterDialog();
            s_RegisterBox.Owner = Application.Current.MainWindow;
            s_RegisterBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            s_RegisterBox.ShowDialog();
            return s_RegisterBox.RegisterResult;
        }
        #endregion

        #region FreeTrialCommand
        public RelayCommand FreeTrialCommand
        {
            get
            {
                // Each read of the property builds a new RelayCommand. The result is stored before
                // Close so the caller sees it once ShowDialog returns.
                return new RelayCommand(p =>
                {
                    registerResult = RegisterDialogResult.RegisterDialogResult_FreeTrial;
                    Close();
                });
            }
        }
        #endregion

        #region RegisterCommand
        public RelayCommand RegisterCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    registerResult = RegisterDialogResult.RegisterDialogResult_Register;
                    this.Close();
                });
            }
        }
        #endregion

        #region OKCommand
        public RelayCommand OKCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    registerResult = RegisterDialogResult.RegisterDialogResult_OK;
                    this.Close();
                });
            }
        }
        #endregion
        #endregion

        #region Method

        #region RaisePropertyChanged
        public void RaisePropertyChanged(string propertyName)
        {
            // Without this check, raising the event with no subscribers would throw a
            // NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        #endregion

        #region 事件
        private void btn_register_Click(object sender, RoutedEventArgs e)
        {
            string mail = this.EmailText.TrimStart(' ').TrimEnd(' ');
            string key = this.CodeText.TrimStart(' ').TrimEnd(' ');

            Regex check = new Regex(@"[\w!#$%&'*+/=?^_`{|}~-]+(?:\.[\w!#$%&'*+/=?^_`{|}~-]+)*@(?:[\w](?:[\w-]*[\w])?\.)+[\w](?:[\w-]*[\w])?", RegexOptions.IgnoreCase);
            bool verify = check.IsMatch(mail);
            // Email is checked first, and a failure returns before the code is examined.
            if (!verify)
            {
                this.VerifyEmailVisibility = System.Windows.Visibility.Visible;
                return; 
            }
            this.VerifyEmailVisibility = System.Windows.Visibility.Collapsed;

            // A failed code check stops here, before any animation, logging or network work
            // starts.
            bool isVerifyRegCode = Verify.IsRegistrationCode(key);
            if (!isVerifyRegCode)
            {
                //注册码不正确
                this.VerifyCodeVisibility = System.Windows.Visibility.Visible;
                return;
            }
            this.VerifyCodeVisibility = System.Windows.Visibility.Collapsed;
            
            //正在提交注册
            this.TopPosAfterAnimation = base.Owner.Top + (base.Owner.Height - base.Height) / 2 + 100;
            RegisterBeginStoryboard.Begin();
            // The progress template stays until OnRegistionChangedEvent replaces it or retry
            // restores NormalTemplate.
            root_template.ContentTemplate = (DataTemplate)FindResource("RegistingTemplate");

            //web log
            LogHelper.WriteWebLog(UserOperation.TunesService_Register);
            
            // Registration runs off the UI thread so the window stays responsive.
            Task.Factory.StartNew(() =>
            {
                //注册
                RegisterService.GetInstance().RegistionChangedEvent -= OnRegistionChangedEvent;
                RegisterService.GetInstance().RegistionChangedEvent += OnRegistionChangedEvent;
                RegisterService.GetInstance().Register(mail, key);
            });
        }
        /// <summary>
        /// RegistrationState.No leads to the success template. Six states share the generic failure
        /// text. OutOfTerminal gets its own failure text. Any other value leaves the progress
        /// template showing.
        /// </summary>
        private void OnRegistionChangedEvent(RegistrationState state)
        {
            // The event can arrive on the worker thread. Touching root_template or bound
            // properties there would fail, so the work is posted to the UI dispatcher.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                switch (state)
                {
                    case RegistrationState.No:
                        {
                            root_template.ContentTemplate = (DataTemplate)FindResource("RegisterSucceedTemplate");
                            //web log
                            LogHelper.WriteWebLog(UserOperation.TunesService_Register_Result);
                        }
                        break;
                    case RegistrationState.None:
                    case RegistrationState.NetException:
                    case RegistrationState.OutOfTime:
                    case RegistrationState.NotMatch:
                    case RegistrationState.RegError:
                    case RegistrationState.NoRegFile:
                        {
                            // The text is set before the template switch, so the failure template
                            // shows the message that matches this state.
                            this.RegisterFailedText = LanguageHelper.GetInstance().GetString("RegisterDialog_failed");
                            root_template.ContentTemplate = (DataTemplate)FindResource("RegisterFailedTemplate");
                            //web log
                            LogHelper.WriteWebLog(UserOperation.TunesService_Register_Result);
                        }
                        break;
                    case RegistrationState.OutOfTerminal:
                        {
                            this.RegisterFailedText = LanguageHelper.GetInstance().GetString("RegisterDialog_CountOutFailed");
                            root_template.ContentTemplate = (DataTemplate)FindResource("RegisterFailedTemplate");
                            //web log
                            LogHelper.WriteWebLog(UserOperation.TunesService_Register_Result);
                        }
                        break;
                }
            });
        }

        /// <summary>
        /// Retry returns to the input form and keeps the previously entered email and code.
        /// </summary>
        private void btn_retry_Click(object sender, RoutedEventArgs e)
        {
            root_template.ContentTemplate = (DataTemplate)FindResource("NormalTemplate");
            RegisterEndStoryboard.Begin();
            // The offset of 100 matches the one added before the begin storyboard.
            this.TopPosBeforeAnimation = base.Top - 100;

        }

        /// <summary>
        /// Closes without setting registerResult, so ShowRegisterDialog returns whatever value is
        /// already stored.
        /// </summary>
        private void btn_freeTrial_Click(object sender, RoutedEventArgs e)
        {
            base.Close();
        }

        private void link_home_Click(object sender, RoutedEventArgs e)
        {
            // Whatever the localized register_home text contains is handed to the shell to open.
            System.Diagnostics.Process.Start(LinkHomeText);
        }

        /// <summary>
        /// Editing the email hides its error hint immediately rather than waiting for the next
        /// submit.
        /// </summary>
        private void tb_Email_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.VerifyEmailVisibility == Visibility.Visible)
            {
                this.VerifyEmailVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Editing the code hides its error hint immediately rather than waiting for the next
        /// submit.
        /// </summary>
        private void tb_code_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.VerifyCodeVisibility == Visibility.Visible)
            {
                this.VerifyCodeVisibility = Visibility.Collapsed;
            }
        }

        private void metroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Records the position the window actually opened at, after CenterOwner has placed it.
            this.TopPosBeforeAnimation = base.Top;
        }

        private void btn_buy_Click(object sender, RoutedEventArgs e)
        {
            // The purchase address comes from language resources, so it can differ by language.
            System.Diagnostics.Process.Start(LanguageHelper.GetInstance().GetString("purchase_url"));
        }
        #endregion
    }
}
