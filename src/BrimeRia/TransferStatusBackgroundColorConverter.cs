/*
 * Converts an integer transfer status into a background colour for bindings: 0 Gray, 1 Yellow, 2
 * Orange, 3 Green, 4 Red, and any other value White.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace BrimeRia
{
    public class TransferStatusBackgroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value has to be a boxed int, so a status of 7 gives White.
            switch ((int)value)
            {
                case 0:
                    return Colors.Gray;
                case 1:
                    return Colors.Yellow;
                case 2:
                    return Colors.Orange;
                case 3:
                    return Colors.Green;
                case 4:
                    return Colors.Red;
                default:
                    return Colors.White;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The conversion works in one direction only.
            throw new NotImplementedException();
        }
    }
}
