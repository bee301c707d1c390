using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace UI.Converters
{
    public class BoolOrConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any non-bool value, such as UnsetValue before a binding resolves, counts as false;
            // an empty array gives false.
            var match = Array.Exists(values, v => v is bool b && b);

            // When bound to Visibility the result is Collapsed rather than Hidden, so the element
            // takes no space.
            if (targetType == typeof(Visibility))
            {
                return match ? Visibility.Visible : Visibility.Collapsed;
            }

            return match;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
