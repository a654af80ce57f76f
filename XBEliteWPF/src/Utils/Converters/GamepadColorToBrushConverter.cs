/*
 * XAML value converter that turns a GamepadColor into a SolidColorBrush by parsing, with WPF's
 * ColorConverter, the string that TryGetValue yields.
 */
using JalraLia.NET.Common.Utils.ExtensionMethods;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using XBEliteWPF.Infrastructure;

namespace XBEliteWPF.Utils.Converters
{
    public class GamepadColorToBrushConverter : MarkupExtension, IValueConverter
    {
        private static GamepadColorToBrushConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Lazily creates one static instance, so every XAML use shares the same converter.
            return _converter ?? (_converter = new GamepadColorToBrushConverter());
        }

        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            return new SolidColorBrush((Color)ColorConverter.ConvertFromString(((GamepadColor)value).TryGetValue()));
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // One-way only; converting back throws.
            throw new NotImplementedException();
        }
    }
}
