/*
 * Formats a double through Peldabex.Util.Common.GetStringFromSize and passes any other value
 * through unchanged. Converting back returns null, so a two-way binding gets no value back.
 */
using System;
using System.Windows.Data;

namespace TunesCare.Converters
{
    public class DoubleToStorageConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a boxed double matches here, so an int or float size takes the pass-through
            // branch and stays a number.
            if (value is double)
            {
                return Peldabex.Util.Common.GetStringFromSize((double)value);
            }
            else
            {
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
