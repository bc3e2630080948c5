using System;
using System.Windows;
using System.Windows.Data;

namespace Privevex.Velnelin.ExternalComponents
{
    /// <summary>
    /// WPF binding converter that maps an Ear value to the brush used to draw it.
    /// </summary>
    public class Ear2Brush : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {



            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
