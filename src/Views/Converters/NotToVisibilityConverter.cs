namespace Trakker.Views.Converters
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Converter for Boolean not to visibility
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class NotToVisibilityConverter : IValueConverter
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
            // Null or non-bool input gives Hidden, the same as true, so an unset binding hides the
            // element rather than showing it.
            if (value == null || value.GetType() != typeof(bool))
            {
                return Visibility.Hidden;
            }
            else
            {
                if ((bool)value)
                {
                    return Visibility.Hidden;
                }
                else
                {
                    return Visibility.Visible;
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
            // This is the inverse of Convert: Visible gives false, while Hidden and Collapsed both
            // give true. The cast throws on a non-Visibility value.
            if ((Visibility)value == Visibility.Visible)
            {
                return false;
            }
            return true;
        }

    }
}
