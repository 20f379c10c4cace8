/*
 * A WPF binding converter that flips a boolean. Bindings can use it to show the opposite of a
 * view-model flag, for example enabling a control while a flag is false.
 */
using System;
using System.Text;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Trakker.Views.Converters
{
    [ValueConversion(typeof(bool), typeof(bool))]
    public class BoolNotConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Negation is its own inverse, so converting back reuses Convert. Either way, value
            // must be a boxed bool, or the cast fails.
            return this.Convert(value, targetType, parameter, culture);
        }
    }
}
