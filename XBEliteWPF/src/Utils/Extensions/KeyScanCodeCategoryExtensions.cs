/*
 * Predicates that compare a key scan code category against single members, plus one combined test
 * built from them.
 */
using XBEliteWPF.Enums;

namespace XBEliteWPF.Utils.Extensions
{
    public static class KeyScanCodeCategoryExtensions
    {
        public static bool IsKeyboardStandart(this KeyScanCodeCategory kscc)
        {
            return kscc == KeyScanCodeCategory.KeyboardStandart;
        }

        public static bool IsKeyboardSystem(this KeyScanCodeCategory kscc)
        {
            return kscc == KeyScanCodeCategory.KeyboardSystem;
        }

        public static bool IsKeyboardConsumer(this KeyScanCodeCategory kscc)
        {
            return kscc == KeyScanCodeCategory.KeyboardConsumer;
        }

        public static bool IsMouseAnalog(this KeyScanCodeCategory kscc)
        {
            return kscc == KeyScanCodeCategory.MouseAnalog;
        }

        public static bool IsMouseDigital(this KeyScanCodeCategory kscc)
        {
            return kscc == KeyScanCodeCategory.MouseDigital;
        }

        public static bool IsAllKeyboardTypesOrMouse(this KeyScanCodeCategory kscc)
        {
            // Counts the three keyboard categories and the digital mouse category; MouseAnalog is
            // not included.
            return kscc.IsKeyboardStandart() 
                   || kscc.IsKeyboardSystem() 
                   || kscc.IsKeyboardConsumer() 
                   || kscc.IsMouseDigital();
        }
    }
}
