/*
 * Sorts controller type values into brand and device groups and converts them to and from numeric
 * codes, display strings and a family category. The small predicates compare against fixed sets of
 * enum members. The broader tests, such as IsXBOX, IsGamepad, GetLetter and GetControllerFamily,
 * are built from those predicates, so changing one group changes every test built on it.
 * ConvertEnumToPhysicalType and ConvertPhysicalTypeToEnum are mirror tables and must be edited
 * together to keep round trips intact. ConvertEnumToStatsType is a separate one-way table, and the
 * array helpers apply the single-value conversions element by element in order.
 */
using System.Collections.Generic;
using System.Linq;
using JalraLia.NET.Common.Utils.ExtensionMethods;
using XBEliteWPF.Enums;

namespace XBEliteWPF.Utils.Extensions
{
    // multi-purpose extension for families of similar controllers
    public static class ControllerTypeExtensions
    {
        /// <summary>
        /// True for the four Switch members. IsNintendoSwitchPro, IsNintendoSwitchWired and the
        /// Joy-Con predicates below each cover a subset of this set, and IsGamepad relies on it for
        /// the whole Switch group.
        /// </summary>
        public static bool IsNintendoSwitch(this ControllerTypeEnum ct)
        {
            return ct == ControllerTypeEnum.NintendoSwitchPro
                   || ct == ControllerTypeEnum.NintendoSwitchWired
                   || ct == ControllerTypeEnum.NintendoSwitchJoyConL
                   || ct == ControllerTypeEnum.NintendoSwitchJoyConR;
        }

        /// <summary>
        /// Covers both DualShock 3 variants, the PS3 Navigation and both DualShock 4 connections,
        /// so it is exactly the union of IsSonyDS3, IsSonyDS4 and IsPS3Navigation.
        /// </summary>
        public static bool IsSony(this ControllerTypeEnum ct)
        {
            return ct == ControllerTypeEnum.SonyDualshock3
                   || ct == ControllerTypeEnum.SonyDualshock3Adapter
                   || ct == ControllerTypeEnum.SonyPs3Navigation
                   || ct == ControllerTypeEnum.SonyDualshock4USB
                   || ct == ControllerTypeEnum.SonyDualshock4BT;
        }

        public static bool IsGoogle(this ControllerTypeEnum ct)
        {
            return ct == ControllerTypeEnum.GoogleStadia;
        }

        public static bool IsLogitech(this ControllerTypeEnum ct)
        {
            return ct == ControllerTypeEnum.Logitech;
        }

        public static bool IsSteam(this ControllerTypeEnum ct)
        {
            return ct == ControllerTypeEnum.Steam;
        }

        public static bool IsPS3Navigation(this ControllerTypeEnum ct)
        {
            return ct == ControllerTypeEnum.SonyPs3Navigation;
        }

        /// <summary>
        /// The plain DualShock 3 and the adapter variant both count; ConvertEnumToStatsType also
        /// groups these two under one code, 64.
        /// </summary>
        public static bool IsSonyDS3(this ControllerTypeEnum ct)
        {
            return ct == ControllerTypeEnum.SonyDualshock3
                   || ct == ControllerTypeEnum.SonyDualshock3Adapter;
        }

        /// <summary>
        /// USB and BT connections both count, and IsLedAllowed and IsTouchpadExpected treat the two
        /// connections as the same device through this pair.
        /// </summary>
        public static bool IsSonyDS4(this ControllerTypeEnum ct)
        {
            return ct == ControllerTypeEnum.SonyDualshock4USB
                   || ct == ControllerTypeEnum.SonyDualshock4BT;
        }

        /// <summary>
        /// Elite and Elite 2 come in through IsXboxElite, so adding another member there also
        /// widens this test, IsXboxEliteOrOne and IsGamepad.
        /// </summary>
        public static bool IsXBOX(this ControllerTypeEnum ct)
        {
            return IsXboxElite(ct)
                   || ct == ControllerTypeEnum.XboxOne
                   || ct == ControllerTypeEnum.Xbox360;
        }

        public static bool IsXBOX360(this ControllerTypeEnum ct)
        {
            return ct == ControllerTypeEnum.Xbox360;
        }

        /// <summary>
        /// Unlike IsXBOX, this leaves out Xbox360 and is true only for XboxElite, XboxElite2 and
        /// XboxOne.
        /// </summary>
        public static bool IsXboxEliteOrOne(this ControllerTypeEnum ct)
        {
            return IsXboxElite(ct) || IsXboxOne(ct);
        }

        public static bool IsXboxElite(this ControllerTypeEnum ct)
        {
            return ct == ControllerTypeEnum.XboxElite
                   || ct == ControllerTypeEnum.XboxElite2;
        }

        public static bool IsXboxElite2(this ControllerTypeEnum ct)
        {
            return ct == ControllerTypeEnum.XboxElite2;
        }

        public static bool IsXboxOne(this ControllerTypeEnum ct)
        {
            return ct == ControllerTypeEnum.XboxOne;
        }

        public static bool IsNintendoSwitchPro(this ControllerTypeEnum ct)
        {
            return ct == ControllerTypeEnum.NintendoSwitchPro;
        }

        public static bool IsNintendoSwitchWired(this ControllerTypeEnum ct)
        {
            return ct == ControllerTypeEnum.NintendoSwitchWired;
        }

        public static bool IsNintendoSwitchJoyConL(this ControllerTypeEnum ct)
        {
            return ct == ControllerTypeEnum.NintendoSwitchJoyConL;
        }

        public static bool IsNintendoSwitchJoyConR(this ControllerTypeEnum ct)
        {
            return ct == ControllerTypeEnum.NintendoSwitchJoyConR;
        }

        /// <summary>
        /// Both the left and right Joy-Con count; both LED predicates use this pair, while Switch
        /// Pro is tested separately.
        /// </summary>
        public static bool IsNintendoSwitchJoyCon(this ControllerTypeEnum ct)
        {
            return ct == ControllerTypeEnum.NintendoSwitchJoyConL
                   || ct == ControllerTypeEnum.NintendoSwitchJoyConR;
        }

        /// <summary>
        /// The gamepad set is the union of six brand groups. Keyboard, Consumer, System, Mouse, HID
        /// and Unknown are all false here, and GetLetter and GetControllerFamily depend on that.
        /// </summary>
        public static bool IsGamepad(this ControllerTypeEnum ct)
        {
            return IsXBOX(ct)
                   || IsSony(ct)
                   || IsNintendoSwitch(ct)
                   || IsGoogle(ct)
                   || IsSteam(ct)
                   || IsLogitech(ct);
        }

        /// <summary>
        /// Controller where we can set colored Led
        /// </summary>
        public static bool IsLedAllowed(this ControllerTypeEnum ct)
        {
            // Both DualShock 4 connections and Steam pass here but not IsLedUserAllowed. Every
            // type that passes IsLedUserAllowed also passes this check, but not the reverse.
            return
               IsSonyDS4(ct)
            || IsNintendoSwitchPro(ct)
            || IsNintendoSwitchJoyCon(ct)
            || IsSteam(ct);
        }

        /// <summary>
        /// Controllers where the user can set a Led
        /// </summary>
        public static bool IsLedUserAllowed(this ControllerTypeEnum ct)
        {
            // Only Switch Pro and the two Joy-Cons pass. Switch Wired is excluded here and in
            // IsLedAllowed.
            return
               IsNintendoSwitchPro(ct)
            || IsNintendoSwitchJoyCon(ct);
        }

        /// <summary>
        /// Steam and DS4 have touchpad; returns true for gamepads where touchpad expected
        /// </summary>
        public static bool IsTouchpadExpected(this ControllerTypeEnum ct)
        {
            return IsSonyDS4(ct) || IsSteam(ct);
        }

        public static bool IsAnyKeyboardTypes(this ControllerTypeEnum ct)
        {
            // Consumer and System count as keyboard types along with Keyboard, so
            // GetControllerFamily puts all three in the Keyboard family; Mouse is tested
            // separately by IsMouse.
            switch (ct)
            {
                case ControllerTypeEnum.Keyboard:
                case ControllerTypeEnum.Consumer:
                case ControllerTypeEnum.System:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsMouse(this ControllerTypeEnum ct)
        {
            return ct == ControllerTypeEnum.Mouse;
        }

        public static bool IsAnyKeyboardTypesOrMouse(this ControllerTypeEnum ct)
        {
            // True for Keyboard, Consumer, System and Mouse; HID is not included.
            return IsAnyKeyboardTypes(ct) || IsMouse(ct);
        }

        public static bool IsConsumer(this ControllerTypeEnum ct)
        {
            return ct == ControllerTypeEnum.Consumer;
        }

        public static bool IsSystem(this ControllerTypeEnum ct)
        {
            return ct == ControllerTypeEnum.System;
        }

        public static bool IsKeyboardStandart(this ControllerTypeEnum ct)
        {
            return ct == ControllerTypeEnum.Keyboard;
        }

        public static bool IsKeyboardStandartOrSystem(this ControllerTypeEnum ct)
        {
            // Leaves out Consumer, which IsAnyKeyboardTypes includes.
            return IsKeyboardStandart(ct) || IsSystem(ct);
        }

        public static uint ConvertEnumToPhysicalType(this ControllerTypeEnum ct)
        {
            // Members without a case below, including Unknown, keep this 0, and
            // ConvertPhysicalTypeToEnum turns 0 back into Unknown.
            uint result = 0; // unknown
            // Gamepad codes fill 1 to 16 with no gaps but not in enum order; DualShock 4 USB is 7
            // while DualShock 4 BT is 14. The keyboard, mouse and HID codes all have the top bit
            // set, so they cannot collide with gamepad codes. Each case here has a matching case
            // in ConvertPhysicalTypeToEnum.
            switch (ct)
            {
                case ControllerTypeEnum.Xbox360:
                    result = 1;
                    break;
                case ControllerTypeEnum.XboxOne:
                    result = 2;
                    break;
                case ControllerTypeEnum.XboxElite:
                    result = 3;
                    break;
                case ControllerTypeEnum.XboxElite2:
                    result = 4;
                    break;
                case ControllerTypeEnum.SonyDualshock4USB:
                    result = 7;
                    break;
                case ControllerTypeEnum.SonyDualshock4BT:
                    result = 14;
                    break;
                case ControllerTypeEnum.SonyDualshock3:
                    result = 5;
                    break;
                case ControllerTypeEnum.SonyDualshock3Adapter:
                    result = 8;
                    break;
                case ControllerTypeEnum.SonyPs3Navigation:
                    result = 6;
                    break;
                case ControllerTypeEnum.NintendoSwitchPro:
                    result = 9;
                    break;
                case ControllerTypeEnum.NintendoSwitchWired:
                    result = 10;
                    break;
                case ControllerTypeEnum.NintendoSwitchJoyConL:
                    result = 11;
                    break;
                case ControllerTypeEnum.NintendoSwitchJoyConR:
                    result = 12;
                    break;
                case ControllerTypeEnum.GoogleStadia:
                    result = 13;
                    break;
                case ControllerTypeEnum.Logitech:
                    result = 16;
                    break;
                case ControllerTypeEnum.Steam:
                    result = 15;
                    break;
                // KBMs
                case ControllerTypeEnum.Keyboard:
                    result = 0x80000000;
                    break;
                case ControllerTypeEnum.Consumer:
                    result = 0x80000002;
                    break;
                case ControllerTypeEnum.System:
                    result = 0x80000003;
                    break;
                case ControllerTypeEnum.Mouse:
                    result = 0x80000001;
                    break;
                case ControllerTypeEnum.HID:
                    // HID uses all 32 bits set, which also has the top bit set like the keyboard
                    // and mouse codes.
                    result = 0xffffffff;
                    break;
            }
            return result;
        }

        public static ulong ConvertEnumToStatsType(this ControllerTypeEnum ct)
        {
            // Several members share a code: both Elite models give 4, both DualShock 4 connections
            // give 32, and Keyboard, Consumer and System all give 2. Unlike the physical code,
            // this value cannot be mapped back to a single member. Each code is a single power of
            // two, and Unknown, HID and unlisted members stay 0.
            ulong result = 0;
            switch (ct)
            {
                case ControllerTypeEnum.Xbox360:
                    result = 16;
                    break;
                case ControllerTypeEnum.XboxOne:
                    result = 8;
                    break;
                case ControllerTypeEnum.XboxElite:
                case ControllerTypeEnum.XboxElite2:   
                    result = 4;
                    break;
                case ControllerTypeEnum.SonyDualshock4USB:
                case ControllerTypeEnum.SonyDualshock4BT:
                    result = 32;
                    break;
                case ControllerTypeEnum.SonyDualshock3:
                case ControllerTypeEnum.SonyDualshock3Adapter:
                    result = 64;
                    break;
                case ControllerTypeEnum.SonyPs3Navigation:
                    result = 128;
                    break;
                case ControllerTypeEnum.NintendoSwitchPro:
                case ControllerTypeEnum.NintendoSwitchWired:
                    result = 512;
                    break;
                case ControllerTypeEnum.NintendoSwitchJoyConL:
                case ControllerTypeEnum.NintendoSwitchJoyConR:
                    result = 256;
                    break;
                case ControllerTypeEnum.GoogleStadia:
                    result = 1024;
                    break;
                case ControllerTypeEnum.Logitech:
                    result = 2048;
                    break;
                case ControllerTypeEnum.Steam:
                    result= 4096;
                    break;
                // KBMs
                case ControllerTypeEnum.Keyboard:
                case ControllerTypeEnum.Consumer:
                case ControllerTypeEnum.System:
                    result = 2;
                    break;
                case ControllerTypeEnum.Mouse:
                    result = 1;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Reads only physicalType; the receiver ct is not used, so any value, for example
        /// ControllerTypeEnum.Unknown, can serve as the target. This is the inverse of
        /// ConvertEnumToPhysicalType; for example, 14 gives SonyDualshock4BT and 0x80000001 gives
        /// Mouse.
        /// </summary>
        public static ControllerTypeEnum ConvertPhysicalTypeToEnum(this ControllerTypeEnum ct, uint physicalType)
        {
            switch (physicalType)
            {
                case 1:
                    return ControllerTypeEnum.Xbox360;
                case 2:
                    return ControllerTypeEnum.XboxOne;
                case 3:
                    return ControllerTypeEnum.XboxElite;
                case 4:
                    return ControllerTypeEnum.XboxElite2;
                case 7:
                    return ControllerTypeEnum.SonyDualshock4USB;
                case 14:
                    return ControllerTypeEnum.SonyDualshock4BT;
                case 5:
                    return ControllerTypeEnum.SonyDualshock3;
                case 8:
                    return ControllerTypeEnum.SonyDualshock3Adapter;
                case 6:
                    return ControllerTypeEnum.SonyPs3Navigation;
                case 9:
                    return ControllerTypeEnum.NintendoSwitchPro;
                case 10:
                    return ControllerTypeEnum.NintendoSwitchWired;
                case 11:
                    return ControllerTypeEnum.NintendoSwitchJoyConL;
                case 12:
                    return ControllerTypeEnum.NintendoSwitchJoyConR;
                case 13:
                    return ControllerTypeEnum.GoogleStadia;
                case 16:
                    return ControllerTypeEnum.Logitech;
                case 15:
                    return ControllerTypeEnum.Steam;
                // KBMs
                case 0x80000000:
                    return ControllerTypeEnum.Keyboard;
                case 0x80000002:
                    return ControllerTypeEnum.Consumer;
                case 0x80000003:
                    return ControllerTypeEnum.System;
                case 0x80000001:
                    return ControllerTypeEnum.Mouse;
                case 0xffffffff:
                    return ControllerTypeEnum.HID;
            }
            // Any code without a case ends here, including 0 and values such as 17.
            return ControllerTypeEnum.Unknown;
        }

        public static string GetLetter(this ControllerTypeEnum ct)
        {
            // The groups tested below do not overlap, so each member matches at most one branch.
            if (IsGamepad(ct))
            {
                return "G";
            }

            if (IsKeyboardStandart(ct))
            {
                return "K";
            }

            if (IsConsumer(ct))
            {
                return "C";
            }

            if (IsSystem(ct))
            {
                return "S";
            }

            if (IsMouse(ct))
            {
                return "M";
            }

            // HID, Unknown and members outside every group fall through to an empty string.
            return "";
        }

        public static string GetDescription(this ControllerTypeEnum ct)
        {
            // This display-text table is separate from GetFriendlyName; members without a case
            // return an empty string.
            switch (ct)
            {
                case ControllerTypeEnum.Unknown:
                    return "Unknown";
                case ControllerTypeEnum.Xbox360:
                    return "Xbox 360";
                case ControllerTypeEnum.XboxOne:
                    return "Xbox One";
                case ControllerTypeEnum.XboxElite:
                    return "Xbox Elite";
                case ControllerTypeEnum.XboxElite2:
                    return "Xbox Elite 2";
                case ControllerTypeEnum.SonyDualshock4USB:
                    return "DualShock 4 USB";
                case ControllerTypeEnum.SonyDualshock4BT:
                    return "DualShock 4 BT";
                case ControllerTypeEnum.SonyDualshock3:
                    return "DualShock 3";
                case ControllerTypeEnum.SonyDualshock3Adapter:
                    return "DualShock 3 Adapter";
                case ControllerTypeEnum.SonyPs3Navigation:
                    return "PS3 Navigation";
                case ControllerTypeEnum.NintendoSwitchPro:
                    return "Nintendo Switch Pro";
                case ControllerTypeEnum.NintendoSwitchWired:
                    return "Nintendo Switch Wired";
                case ControllerTypeEnum.NintendoSwitchJoyConL:
                    return "Nintendo Switch Joy-Con L";
                case ControllerTypeEnum.NintendoSwitchJoyConR:
                    return "Nintendo Switch Joy-Con R";
                case ControllerTypeEnum.GoogleStadia:
                    return "Google Stadia";
                case ControllerTypeEnum.Logitech:
                    return "Logitech";
                case ControllerTypeEnum.Steam:
                    return "Steam";
                // KBMs
                case ControllerTypeEnum.Keyboard:
                    return "Keyboard";
                case ControllerTypeEnum.Consumer:
                    return "Consumer";
                case ControllerTypeEnum.System:
                    return "System";
                case ControllerTypeEnum.Mouse:
                    return "Mouse";
                case ControllerTypeEnum.HID:
                    return "HID compatible";
                default:
                    return "";
            }
        }

        public static ControllerTypeEnum[] ConvertPhysicalTypesToEnums(this ControllerTypeEnum ct, uint[] array)
        {
            // As in ConvertPhysicalTypeToEnum, ct is only the receiver. The output has the same
            // length and order as the input; for example, {1, 0x80000000, 99} gives {Xbox360,
            // Keyboard, Unknown}. A null array throws at array.Length.
            ControllerTypeEnum[] result = new ControllerTypeEnum[array.Length];
            for (int i = 0; i < array.Length; i++)
            {
                result[i] = ct.ConvertPhysicalTypeToEnum(array[i]);
            }
            return result;
        }

        public static uint[] ConvertEnumsToPhysicalTypes(this ControllerTypeEnum[] array)
        {
            // Element-wise inverse of ConvertPhysicalTypesToEnums; members without a physical code
            // become 0 in the same position.
            uint[] result = new uint[array.Length];
            for (int i = 0; i < array.Length; i++)
            {
                result[i] = array[i].ConvertEnumToPhysicalType();
            }
            return result;
        }

        public static uint[] ConvertEnumsToPhysicalTypes(this IEnumerable<ControllerTypeEnum> collection)
        {
            // ToArray makes the call resolve to the array overload instead of back to this one, so
            // there is no recursion, and the collection is enumerated once.
            return collection.ToArray().ConvertEnumsToPhysicalTypes();
        }

        public static string GetFriendlyName(this ControllerTypeEnum ct)
        {
            // Delegates to the TryGetDescription extension from the common utilities namespace,
            // not to the GetDescription switch in this class.
            return ct.TryGetDescription();
        }

        public static ControllerFamily GetControllerFamily(this ControllerTypeEnum ct)
        {
            // The keyboard, mouse and gamepad groups are disjoint, so the order of checks does not
            // change the result; HID and Unknown reach the final Unknown family.
            if (ct.IsAnyKeyboardTypes())
            {
                return ControllerFamily.Keyboard;
            }
            if (ct.IsMouse())
            {
                return ControllerFamily.Mouse; 
            }
            if (ct.IsGamepad())
            {
                return ControllerFamily.Gamepad;
            }

            return ControllerFamily.Unknown;
        }

        public static ControllerTypeEnum GetFirstOfFamily(this IEnumerable<ControllerTypeEnum> array, ControllerFamily family)
        {
            // Returns the first item in enumeration order whose family matches, and Unknown for an
            // empty collection or when nothing matches. When family is Unknown, an HID or Unknown
            // item matches, so an Unknown result alone does not show whether a match was found. A
            // null collection throws when the foreach starts.
            foreach (var item in array)
            {
                if (item.GetControllerFamily() == family)
                {
                    return item;
                }
            }

            return ControllerTypeEnum.Unknown;
        }
    }
}
