/*
 * Multi-value converter that turns a width and height into a Rect at the origin, and back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace UI
{
    public class Size2RectConverter : IMultiValueConverter
    {
        /// <summary>
        /// values[0] is the width and values[1] the height; both must be boxed doubles or the cast
        /// throws.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            => new Rect(0, 0, (double)values[0], (double)values[1]);

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            Rect rect = (Rect)value;
            return new object[] { rect.Width, rect.Height };
        }
    }
}
