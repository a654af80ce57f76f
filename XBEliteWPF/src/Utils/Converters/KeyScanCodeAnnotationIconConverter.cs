/*
 * One-way WPF converter that turns a KeyScanCodeV2 into an annotation image URI through XBUtils.
 * It is exposed as a cached markup extension, and converting back is refused.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.XBUtil;

namespace XBEliteWPF.Utils.Converters
{
    [ValueConversion(typeof(KeyScanCodeV2), typeof(String))]
    public class KeyScanCodeAnnotationIconConverter : MarkupExtension, IValueConverter
    {
        private static KeyScanCodeAnnotationIconConverter _converter;
        
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new KeyScanCodeAnnotationIconConverter());
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {            
            // The cast requires a KeyScanCodeV2, and any other type throws InvalidCastException.
            // The second argument is true exactly when no ConverterParameter is supplied.
            return XBUtils.GetAnnotationImageUriForKeyScanCode((KeyScanCodeV2)value, parameter == null); //put a parameter: something like "shortRC"            
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
