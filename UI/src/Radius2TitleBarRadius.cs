/*
 * Holds a one-way value converter that keeps only the top two corners of a CornerRadius, so a
 * title bar area stays rounded at the top and square at the bottom.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Interop;
using Microsoft.Xaml.Behaviors;

namespace UI
{
    #region Converter

    #region Radius2TitleBarRadius

    /// <summary>
    /// border radiusをタイトルバー領域に適用すると下側の2つの角丸が消えてしまいますが、消えないようするための
    /// コンバーターです。
    /// </summary>
    public class Radius2TitleBarRadius : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The input must be a CornerRadius, and any other type fails the cast. For example, a
            // radius of 8,8,8,8 becomes 8,8,0,0.
            var radius = (CornerRadius)value;
            return new CornerRadius(radius.TopLeft, radius.TopRight, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter supports only one-way bindings, and converting back always throws.
            throw new NotSupportedException();
        }
    }

    #endregion Radius2TitleBarRadius

    #endregion Converter
}
