using System;
using System.Windows.Data;

namespace ExInspectionSurveyApp.HelperMethods
{
    /// <summary>
    /// Centres a 450-pixel popup. For example, width 1000 gives 500 - 225 = 275.
    /// </summary>
    public class CenterOffsetConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is double width)
            {
                // Popup width is 450px
                double popupWidth = 450;
                return (width / 2) - (popupWidth / 2); // Shift it to the left by half of the popup width
            }
            // Values that are not doubles get no offset.
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
