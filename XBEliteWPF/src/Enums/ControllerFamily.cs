/*
 * Device families, numbered explicitly from Unknown at 0 to Composite at 4, each with a
 * Description and a LocalizedDescription naming the StringsEnum member of the same name.
 */
using JalraLia.NET.Common.Utils.Attributes;
using System.ComponentModel;

namespace XBEliteWPF.Enums
{
    public enum ControllerFamily
    {
        /// <summary>
        /// Unknown being 0 makes it the default value.
        /// </summary>
        [Description("Unknown")]
        [LocalizedDescription(StringsEnum.Unknown)]
        Unknown = 0,
        [Description("Gamepad")]
        [LocalizedDescription(StringsEnum.Gamepad)]
        Gamepad = 1,
        [Description("Keyboard")]
        [LocalizedDescription(StringsEnum.Keyboard)]
        Keyboard = 2,
        [Description("Mouse")]
        [LocalizedDescription(StringsEnum.Mouse)]
        Mouse = 3,
        [Description("Composite")]
        [LocalizedDescription(StringsEnum.Composite)]
        Composite = 4
    }
}
