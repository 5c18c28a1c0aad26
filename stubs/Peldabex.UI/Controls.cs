// Stand-in for the Peldabex UI library's windows and controls: plain WPF controls with the members
// that the program uses. Their default looks are in Themes/Generic.xaml.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace Peldabex.UI.Windows.Controls
{
    /// <summary>
    /// A borderless window whose template draws a title bar with a close button (CloseButton) and
    /// the content. The close button runs SystemCommands.CloseWindowCommand.
    /// </summary>
    public class ModernWindow : Window
    {
        static ModernWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ModernWindow), new FrameworkPropertyMetadata(typeof(ModernWindow)));
        }

        public ModernWindow()
        {
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, (s, e) => Close()));
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }

    /// <summary>
    /// A modern window used as a message box.
    /// </summary>
    public class ModernDialog : ModernWindow
    {
        public static MessageBoxResult ShowMessage(string text, string title, MessageBoxButton button, Window owner = null)
        {
            ModernDialog dialog = new ModernDialog { Title = title, SizeToContent = SizeToContent.WidthAndHeight, MaxWidth = 480 };
            MessageBoxResult result = MessageBoxResult.None;
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            Action<string, MessageBoxResult> addButton = (content, value) =>
            {
                Button b = new Button { Content = content, MinWidth = 80, Margin = new Thickness(5) };
                b.Click += (s, e) => { result = value; dialog.Close(); };
                buttons.Children.Add(b);
            };
            if (button == MessageBoxButton.YesNo || button == MessageBoxButton.YesNoCancel)
            {
                addButton("Yes", MessageBoxResult.Yes);
                addButton("No", MessageBoxResult.No);
            }
            else
            {
                addButton("OK", MessageBoxResult.OK);
            }
            if (button == MessageBoxButton.OKCancel || button == MessageBoxButton.YesNoCancel)
            {
                addButton("Cancel", MessageBoxResult.Cancel);
            }
            StackPanel panel = new StackPanel { Margin = new Thickness(20) };
            panel.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 15) });
            panel.Children.Add(buttons);
            dialog.Content = panel;
            if (owner != null)
            {
                dialog.Owner = owner;
                dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            dialog.ShowDialog();
            return result;
        }
    }

    /// <summary>
    /// A frame that answers NavigationCommands.GoToPage: the parameter is the relative URI of a XAML
    /// page of the application, which becomes the frame's content.
    /// </summary>
    public class ModernFrame : ContentControl
    {
        public ModernFrame()
        {
            CommandBindings.Add(new CommandBinding(NavigationCommands.GoToPage, (s, e) =>
            {
                Content = Application.LoadComponent(new Uri(e.Parameter.ToString(), UriKind.Relative));
                e.Handled = true;
            }));
        }
    }

    /// <summary>
    /// A busy indicator that turns while IsActive is true.
    /// </summary>
    public class ModernProgressRing : Control
    {
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(ModernProgressRing), new PropertyMetadata(false));

        static ModernProgressRing()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ModernProgressRing), new FrameworkPropertyMetadata(typeof(ModernProgressRing)));
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }
    }
}
