namespace Trakker.Views.Converters
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Boolean to visibility converter
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BoolToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Convert a Boolean value to a visibility
        /// </summary>
        /// <param name="value">The value to force.</param>
        /// <param name="targetType">Unused but required by interface.</param>
        /// <param name="parameter">Unused but required by interface.</param>
        /// <param name="culture">Unused but required by interface.</param>
        /// <returns>
        /// A value representing the desired property
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything that is not a boxed bool, null included, maps to Hidden rather than
            // throwing. Hidden keeps the element's layout space while the binding has no usable
            // value.
            if (value == null || value.GetType() != typeof(bool))
            {
                return Visibility.Hidden;
            }
            else
            {
                if ((bool)value)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Visible converts back to true; Hidden and Collapsed both give false. The cast
            // throws if the target supplies anything other than a Visibility.
            if ((Visibility)value == Visibility.Visible)
            {
                return true;
            }
            return false;
        }
    }
}
