/*
 * Drives a feedback window. Submit first checks the email, then checks that the message is not
 * empty; on the first failure it opens that field's error popup and stops. Otherwise it swaps the
 * shared content_presenter to a submitting template, animates the window shorter and lower, and
 * sends the feedback on a worker task. The worker posts later template changes back through
 * DispatcherHelper, ending on a failed or succeeded view. Retry restores the main template and
 * grows and raises the window again. Pressing the mouse closes both popups and drags the window,
 * and typing in a box hides that box's popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Threading.Tasks;
using TunesCare.ViewModels;
using TunesCare.Helper;
using Peldabex.Util;
using Peldabex.UI.Presentation;

namespace TunesCare.Dialogs
{
    /// <summary>
    /// Interaction logic for FeedbackDialog.xaml
    /// </summary>
    public partial class FeedbackDialog
    {
        public FeedbackDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A check runs only when both its text box and its popup were found in the visual tree.
        /// Email is checked before content, so when both are bad only the email popup opens.
        /// </summary>
        private void btn_submit_Click(object sender, RoutedEventArgs e)
        {
            #region 数据验证
            var email = VisualTreeHelper.GetChildObject<TextBox>(this, "tb_emailText");
            var content = VisualTreeHelper.GetChildObject<TextBox>(this, "tb_ContentText");
            var emailPop = VisualTreeHelper.GetChildObject<Popup>(this, "popupEmailError");
            var contentPop = VisualTreeHelper.GetChildObject<Popup>(this, "popupContentEmpty");

            if (email != null && emailPop != null)
            {
                if (!Verify.IsEmail(email.Text))
                {
                    emailPop.IsOpen = true;
                    return;
                }
                else
                {
                    emailPop.IsOpen = false;
                }
            }
            if (content != null && contentPop != null)
            {
                // Whitespace counts as text here, so a message made only of spaces passes.
                if (string.IsNullOrEmpty(content.Text))
                {
                    contentPop.IsOpen = true;
                    return;
                }
                else
                {
                    contentPop.IsOpen = false;
                }
            }
            #endregion

            #region 中心部分切换为反馈中动画
            // The presenter is hidden while its template is swapped and the storyboard is started,
            // and it is shown again right after Begin.
            content_presenter.Opacity = 0;
            content_presenter.ContentTemplate = (DataTemplate)TryFindResource("SubmittingTemplate");

            Storyboard enterStoryboard = new Storyboard();

            #region 动态变高--对话框
            // Height runs from its current value at 0 ms to 240 at 300 ms; for a 400-high window
            // that is a 160-unit shrink.
            DoubleAnimationUsingKeyFrames dialogValueAnimation = new DoubleAnimationUsingKeyFrames();
            /*抽动动画*/
            DoubleKeyFrameCollection dialogKeyFrames = dialogValueAnimation.KeyFrames;
            /*添加第一帧，借鉴弹性动画Exponent参数考虑*/
            dialogKeyFrames.Add(new EasingDoubleKeyFrame(Height, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0)), new ExponentialEase { EasingMode = EasingMode.EaseInOut, Exponent = 0.5 }));
            /*添加第二帧*/
            dialogKeyFrames.Add(new EasingDoubleKeyFrame(240, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(300)), new ExponentialEase { EasingMode = EasingMode.EaseInOut, Exponent = 0.5 }));
            enterStoryboard.Children.Add(dialogValueAnimation);
            Storyboard.SetTarget(dialogValueAnimation, this);
            Storyboard.SetTargetProperty(dialogValueAnimation, new PropertyPath(Window.HeightProperty));
            #endregion

            #region 动态变位置--对话框
            // Top holds its value until 300 ms, after the height change, and then drops by 80 by
            // 400 ms, so Top 100 ends at 180. Both key frames capture Top at click time.
            DoubleAnimationUsingKeyFrames borderValueAnimation = new DoubleAnimationUsingKeyFrames();
            /*抽动动画*/
            DoubleKeyFrameCollection borderKeyFrames = borderValueAnimation.KeyFrames;
            /*添加第一帧，借鉴弹性动画Exponent参数考虑*/
            borderKeyFrames.Add(new EasingDoubleKeyFrame(Top, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(300)), new ExponentialEase { EasingMode = EasingMode.EaseInOut, Exponent = 0.5 }));
            /*添加第二帧*/
            borderKeyFrames.Add(new EasingDoubleKeyFrame(Top + 80, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(400)), new ExponentialEase { EasingMode = EasingMode.EaseInOut, Exponent = 0.5 }));
            enterStoryboard.Children.Add(borderValueAnimation);
            Storyboard.SetTarget(borderValueAnimation, this);
            Storyboard.SetTargetProperty(borderValueAnimation, new PropertyPath(Window.TopProperty));
            #endregion

            // Both animations sit in one storyboard and run together against this window's Height
            // and Top.
            enterStoryboard.Begin();
            content_presenter.Opacity = 1;
            #endregion

            #region 异步提交反馈信息
            // The text is read into locals on the UI thread because WPF controls must not be read
            // from the worker task.
            string email1 = email.Text;
            string content1 = content.Text;
            // The worker first posts the running template, then blocks on LogHelper.SendFeedBack.
            // A result of -1 selects the failed template and any other value selects the succeeded
            // one.
            Task.Factory.StartNew(new Action(() =>
            {
                DispatcherHelper.CheckBeginInvokeOnUI(new Action(() =>
                {
                    content_presenter.ContentTemplate = (DataTemplate)TryFindResource("SubmitRunningTemplate");
                }));
                if (LogHelper.SendFeedBack(email1, content1) == -1)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(new Action(() =>
                    {
                        content_presenter.ContentTemplate = (DataTemplate)TryFindResource("SubmitFailedTemplate");
                    }));
                }
                else
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(new Action(() =>
                    {
                        content_presenter.ContentTemplate = (DataTemplate)TryFindResource("SubmitSucceedTemplate");
                    }));
                }
            }));
            #endregion
        }

        /// <summary>
        /// Any press first closes both error popups. The empty catch swallows the exception
        /// DragMove throws when the left button is not the one held down.
        /// </summary>
        private void FeedbackDialog_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                var email = VisualTreeHelper.GetChildObject<Popup>(this, "popupEmailError");
                var content = VisualTreeHelper.GetChildObject<Popup>(this, "popupContentEmpty");
                if (email != null)
                {
                    email.IsOpen = false;
                }
                if (content != null)
                {
                    content.IsOpen = false;
                }
                DragMove();
            }
            catch { }
        }

        /// <summary>
        /// Editing the email hides its error popup as soon as the user starts correcting it.
        /// </summary>
        private void tb_emailText_TextChanged(object sender, TextChangedEventArgs e)
        {
            var emailPop = VisualTreeHelper.GetChildObject<Popup>(this, "popupEmailError");
            if (emailPop != null && emailPop.IsOpen == true)
            {
                emailPop.IsOpen = false;
            }
        }

        /// <summary>
        /// The message box does the same for its own popup.
        /// </summary>
        private void tb_ContentText_TextChanged(object sender, TextChangedEventArgs e)
        {
            var contentPop = VisualTreeHelper.GetChildObject<Popup>(this, "popupContentEmpty");
            if (contentPop != null && contentPop.IsOpen == true)
            {
                contentPop.IsOpen = false;
            }
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public class ReportInfo
        {
            public string Content { get; set; }
            public string ReportEmail { get; set; }
        }

        /// <summary>
        /// Loaded sets the first view, and submit and retry later replace the template on this same
        /// presenter.
        /// </summary>
        private void FeedbackDialog_Loaded(object sender, RoutedEventArgs e)
        {
            content_presenter.ContentTemplate = (DataTemplate)TryFindResource("mainTemplate");
        }
        //重试--变回原来的界面
        private void btn_retry_Click(object sender, RoutedEventArgs e)
        {
            // Retry reverses the submit motion. Height eases to 240 by 100 ms, then to 400 by 400
            // ms, while Top rises by 80 within the first 100 ms, so a window at Top 180 returns to
            // 100.
            content_presenter.Opacity = 0;
            content_presenter.ContentTemplate = (DataTemplate)TryFindResource("mainTemplate");

            Storyboard enterStoryboard = new Storyboard();

            #region 动态变高--对话框
            DoubleAnimationUsingKeyFrames dialogValueAnimation = new DoubleAnimationUsingKeyFrames();
            /*抽动动画*/
            DoubleKeyFrameCollection dialogKeyFrames = dialogValueAnimation.KeyFrames;
            /*添加第一帧，借鉴弹性动画Exponent参数考虑*/
            dialogKeyFrames.Add(new EasingDoubleKeyFrame(240, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(100)), new ExponentialEase { EasingMode = EasingMode.EaseInOut, Exponent = 0.5 }));
            /*添加第二帧*/
            dialogKeyFrames.Add(new EasingDoubleKeyFrame(400, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(400)), new ExponentialEase { EasingMode = EasingMode.EaseInOut, Exponent = 0.5 }));
            enterStoryboard.Children.Add(dialogValueAnimation);
            Storyboard.SetTarget(dialogValueAnimation, this);
            Storyboard.SetTargetProperty(dialogValueAnimation, new PropertyPath(Window.HeightProperty));
            #endregion

            #region 动态变位置--对话框
            DoubleAnimationUsingKeyFrames borderValueAnimation = new DoubleAnimationUsingKeyFrames();
            /*抽动动画*/
            DoubleKeyFrameCollection borderKeyFrames = borderValueAnimation.KeyFrames;
            /*添加第一帧，借鉴弹性动画Exponent参数考虑*/
            borderKeyFrames.Add(new EasingDoubleKeyFrame(Top, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0)), new ExponentialEase { EasingMode = EasingMode.EaseInOut, Exponent = 0.5 }));
            /*添加第二帧*/
            borderKeyFrames.Add(new EasingDoubleKeyFrame(Top - 80, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(100)), new ExponentialEase { EasingMode = EasingMode.EaseInOut, Exponent = 0.5 }));
            enterStoryboard.Children.Add(borderValueAnimation);
            Storyboard.SetTarget(borderValueAnimation, this);
            Storyboard.SetTargetProperty(borderValueAnimation, new PropertyPath(Window.TopProperty));
            #endregion
            enterStoryboard.Begin();
            content_presenter.Opacity = 1;
        }

    }
}
