/*
 * WPF one-way value converter that maps an Ear value to the brush used to draw it, so bindings can
 * colour elements by ear; ConvertBack returns null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Privevex.Velnelin.ExternalComponents
{
    public class Ear2Brush : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Audiogram colours: the right ear red, the left ear blue, both ears black.
            if (!(value is Ear))
                return Brushes.Transparent;
            switch ((Ear)value)
            {
                case Ear.Right:
                    return Brushes.Red;
                case Ear.Left:
                    return Brushes.Blue;
                case Ear.Binaural:
                    return Brushes.Black;
                // An Ear value with no case here gets a transparent brush, the same as non-Ear
                // input, so the element is hidden rather than throwing.
                default:
                    return Brushes.Transparent;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
