namespace QuaroLix.Converters
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class InvertableBooleanToVisibilityConverter : IValueConverter
    {
        private enum Parameters
        {
            Normal,
            Inverted
        }

        /// <summary>
        /// The value must be a bool, or the cast throws. The parameter must be null or the exact
        /// string "Normal" or "Inverted". Enum.Parse is case-sensitive here and throws on any other
        /// text. Normal maps true to Visible and false to Collapsed; Inverted maps the other way.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var boolValue = (bool)value;
            var direction = Parameters.Normal;

            if (parameter != null)
            {
                direction = (Parameters)Enum.Parse(typeof(Parameters), (string)parameter);
            }

            if (direction == Parameters.Inverted)
            {
                return !boolValue ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                return boolValue ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// This converter is one-way only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
