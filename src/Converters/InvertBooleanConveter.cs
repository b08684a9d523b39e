/*
 * Two one-way WPF value converters that flip a boolean binding: one returns the negated bool, the
 * other maps true to Collapsed and false to Visible. Both cast the bound value straight to
 * Boolean, and ConvertBack throws NotSupportedException, so bindings using them must not write
 * back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace BrileBex.UI.Converters
{
    public class  InvertBooleanConveter :IValueConverter
    {
        public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(Boolean)value;
        }

        public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class InvertBooleanToVisibilityConverter :IValueConverter
    {
        public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (Boolean)value?Visibility.Collapsed:Visibility.Visible;
        }

        public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }

}
