/*
 * Decides from the current view model whether the back button shows. It hides the button for a
 * null view and for the two view model types named below.
 */
namespace QuaroLix.Converters
{
    using System.Windows;
    using System.Windows.Data;
    using ViewModel;

    class CurrentViewToBackButtonVisibilityConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // Uses type tests, so subclasses of these view models also hide the button.
                if (value is LetsStartViewModel
                    || value is InstallationFailedViewModel)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Used one-way only. It returns null rather than mapping Visibility back to a view.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
