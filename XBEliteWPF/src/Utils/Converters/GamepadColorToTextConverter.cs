/*
 * One-way WPF converter that shows a GamepadColor as its description text; it can be used in XAML
 * directly as a markup extension.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using JalraLia.NET.Common.Utils.ExtensionMethods;
using XBEliteWPF.Infrastructure;

namespace XBEliteWPF.Utils.Converters
{
    [ValueConversion(typeof(GamepadColor), typeof(string))]
    public class GamepadColorToTextConverter : MarkupExtension, IValueConverter
    {
        private static GamepadColorToTextConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Created on first use and then reused for every later XAML reference.
            return _converter ?? (_converter = new GamepadColorToTextConverter());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws when value is of another type.
            return ((GamepadColor)value).TryGetDescription();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings work; converting back always throws.
            throw new NotImplementedException();
        }
    }
}
