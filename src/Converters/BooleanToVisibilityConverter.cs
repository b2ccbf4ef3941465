/*
 * Maps a bool to Visibility in inverted form: false shows the element, true hides it but keeps its
 * layout space, and any non-bool value, null included, collapses it.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SolmeRen.Converters
{
    public class BooleanToVisibilityConverter2 : IValueConverter
    {
        #region IValueConverter Members

        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object visibility;
            if (value is bool)
            {
                var b = (bool)value;
                if (!b)
                    visibility = Visibility.Visible;
                else
                    visibility = Visibility.Hidden;
            }
            else
                visibility = Visibility.Collapsed;
            return visibility;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back throws, so this converter only suits one-way bindings.
            throw new NotImplementedException();
        }

        public BooleanToVisibilityConverter2()
        {
        }

        #endregion
    }
}
