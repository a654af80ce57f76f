/*
 * Stores a profile's controller type as its enum name in AdditionalParameters under the
 * "ControllerTypeEnum" key, and reads it back by parsing that name.
 */
using XBEliteWPF.DataModels.GamepadActiveProfiles;
using XBEliteWPF.Enums;

namespace XBEliteWPF.Utils.Extensions
{
    public static class GamepadProfilesExtensions
    {
        public static ControllerTypeEnum GetControllerType(this GamepadProfiles gp)
        {
            // Enum.Parse throws ArgumentException when the stored text is neither a member name
            // nor a number.
            return (ControllerTypeEnum)System.Enum.Parse(typeof(ControllerTypeEnum), gp.AdditionalParameters["ControllerTypeEnum"]);
        }

        public static void SetControllerType(this GamepadProfiles gp, ControllerTypeEnum controllerType)
        {
            gp.AdditionalParameters["ControllerTypeEnum"] = controllerType.ToString();
        }
    }
}
