using System.Windows;
using System.Windows.Media;

namespace TunesCare.Helper
{
    /// <summary>
    /// 按名称查找可视树中的控件
    /// </summary>
    public static class VisualTreeHelper
    {
        /// <summary>
        /// 第一个类型为T且名称为name的子孙控件，没有则返回null
        /// </summary>
        public static T GetChildObject<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            // Fully qualified because this class has the WPF class's name, and the short name
            // would resolve to this class.
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(obj, i);
                T found = child as T;
                // A child of type T with another name is still searched below, so the search is
                // depth-first, in child order.
                if (found == null || found.Name != name)
                {
                    found = GetChildObject<T>(child, name);
                }
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// 最近的类型为T且名称为name的祖先控件，没有则返回null
        /// </summary>
        public static T GetParentObject<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            DependencyObject parent = obj;
            // The start object itself is never tested. Visuals step up the visual tree; anything
            // else, such as a content element, steps up the logical tree.
            while ((parent = parent is Visual ? System.Windows.Media.VisualTreeHelper.GetParent(parent) : LogicalTreeHelper.GetParent(parent)) != null)
            {
                T found = parent as T;
                if (found != null && found.Name == name)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
