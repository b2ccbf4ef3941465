/*
 * Turns a bound value into a bitmap by treating its string form as the name of a resource, and
 * passes null through unchanged; converting back throws.
 */
using System;
using System.Text;
using System.Windows.Data;

namespace SolmeRen.Converters
{
    public class ImageConverter : IValueConverter
    {
        #region IValueConverter Members

        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool flag = value == null;
            if (flag)
            {
                return null;
            }
            // The text from value.ToString() is resolved against the assembly that holds this
            // converter, not the caller's.
            Uri resourceUri = DevExpress.Utils.AssemblyHelper.GetResourceUri(typeof(ImageConverter).Assembly, value.ToString());
            object result = new System.Windows.Media.Imaging.BitmapImage(resourceUri);
            return result;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
