namespace Trakker.Views.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    using Trakker.Resources;

    /// <summary>
    /// Convert a DateTime value to/from a String
    /// </summary>
    [ValueConversion(typeof(DateTime), typeof(String))]
    public class DateTimeToStringConverter : IValueConverter
    {
        /// <summary>
        /// Convert a dateTime to a string
        /// </summary>
        /// <param name="value">The dateTime</param>
        /// <param name="targetType">Unused</param>
        /// <param name="parameter">Unused</param>
        /// <param name="culture">Unused</param>
        /// <returns>String equivalent of the date</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null source shows as an empty field instead of failing on the DateTime unbox.
            if (value == null)
            {
                return string.Empty;
            }
            else
            {
                // This formats with the current culture, but ConvertBack parses with the invariant
                // culture. A change to the format must still produce text that invariant parsing
                // reads.
                return ((DateTime)value).ToString(Constants.ApplicationDateTimeFormat, CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Convert a string to a dateTime
        /// </summary>
        /// <param name="value">The string to convert</param>
        /// <param name="targetType">Unused</param>
        /// <param name="parameter">Unused</param>
        /// <param name="culture">Unused</param>
        /// <returns>The string equivaent as a DateTime</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unparseable text throws FormatException, and null text throws ArgumentNullException.
            return DateTime.Parse((string)value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Convert a date - time to a string
        /// </summary>
        /// <param name="value">The dateTime</param>
        /// <returns>String equivalent of the date - time</returns>
        public string Convert(DateTime value)
        {
            // The four-argument Convert ignores the culture passed here and always uses the
            // current culture. The boxed value is never null, so the result is never empty.
            return Convert(value, typeof(DateTime), null, CultureInfo.InvariantCulture).ToString();
        }
    }
}
