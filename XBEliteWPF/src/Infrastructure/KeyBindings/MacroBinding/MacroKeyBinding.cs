using System;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace XBEliteWPF.Infrastructure.KeyBindings.MacroBinding
{
    /// <summary>
    /// A key, mouse button or virtual gamepad button going down or up.
    /// </summary>
    [Serializable]
    public class MacroKeyBinding : BaseMacro
    {
        public KeyScanCodeV2 KeyScanCode { get; set; }

        public MacroKeyType MacroKeyType { get; set; }

        public MacroKeyBinding(MacroSequence hostMacroSequence, KeyScanCodeV2 keyScanCode, MacroKeyType macroKeyType) : base(hostMacroSequence)
        {
            KeyScanCode = keyScanCode;
            MacroKeyType = macroKeyType;
        }
    }
}
