/*
 * Rewrites the brand text passed as the binding parameter for one user region and ignores the
 * bound value. Text outside that region is returned as given.
 */
namespace QuaroLix.Converters
{
    using System;
    using System.Windows.Data;
    using QuaroLix.Util;

    public class LocalizationRegionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                                System.Globalization.CultureInfo culture)
        {
            // The parameter must be non-null, or ToString throws.
            string text = parameter.ToString();

            // The check ignores case, but each Replace below is case-sensitive. Mixed-case forms
            // other than the three handled ones pass through unchanged.
            if (text.ToLower().Contains("calbelia"))
            {
                int userGeoId = RegionHelper.GetUserGeoId();
                switch (userGeoId)
                {
                    case 122: // Japan
                        // The domain is swapped before the brand name, so the whole address
                        // becomes the calvara.co.jp domain.
                        text = text.Replace("calbelia.com", "calvara.co.jp");
                        text = text.Replace("Calbelia", "Calvara");
                        text = text.Replace("CALBELIA", "CALVARA");
                        break;
                }
            }

            return text;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                    System.Globalization.CultureInfo culture)
        {
            // Returns the value as is, so a two-way binding writes back exactly what it received.
            return value;
        }
    }
}
