using System.Windows;
using System.Windows.Media;
using XBEliteWPF.Infrastructure.reWASDMapping;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace XBEliteWPF.Utils.XBUtil
{
    public static partial class XBUtils
    {
        /// <summary>
        /// The icon of a mapping in an annotation: its own drawing; a gamepad input without one
        /// gets the unknown-button icon, any other mapping none (it is then shown by its name).
        /// </summary>
        public static Drawing GetAnnotationDrawingForBaseRewasdMapping(BaseRewasdMapping mapping, bool isShortAnnotation)
        {
            if (mapping == null)
            {
                return null;
            }
            if (mapping.SVGUri == null && mapping.IsGamepad)
            {
                return Application.Current.TryFindResource("UriBtnUnknown") as Drawing;
            }
            return mapping.SVGUri;
        }

        /// <summary>
        /// The image resource of a key scan code's annotation; none when the key has no image.
        /// </summary>
        public static string GetAnnotationImageUriForKeyScanCode(KeyScanCodeV2 keyScanCode, bool isShortAnnotation)
        {
            return keyScanCode?.ImageSourceResourceName;
        }
    }
}
