// Stand-in for the Blend SDK's drawing library (no registry serves it): a callout bubble, a content
// control with a shape style, a fill and a stroke. Its look is in Themes/Generic.xaml.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Drawing")]

namespace Microsoft.Expression.Drawing
{
    public enum CalloutStyle
    {
        Rectangle,
        RoundedRectangle,
        Oval,
        Cloud
    }

    public class Callout : ContentControl
    {
        public static readonly DependencyProperty CalloutStyleProperty =
            DependencyProperty.Register("CalloutStyle", typeof(CalloutStyle), typeof(Callout), new PropertyMetadata(CalloutStyle.RoundedRectangle));
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(Brush), typeof(Callout), new PropertyMetadata(null));
        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register("Stroke", typeof(Brush), typeof(Callout), new PropertyMetadata(null));

        static Callout()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Callout), new FrameworkPropertyMetadata(typeof(Callout)));
        }

        public CalloutStyle CalloutStyle
        {
            get { return (CalloutStyle)GetValue(CalloutStyleProperty); }
            set { SetValue(CalloutStyleProperty, value); }
        }

        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }
    }
}
