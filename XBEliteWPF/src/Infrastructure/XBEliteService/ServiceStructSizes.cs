/*
 * Holds the size of each service message struct, and the offset of each member of the controller
 * profile, as named integer constants, and looks them up by name at run time. Each lookup method
 * builds a constant name from a struct name, an optional member name and a fixed infix, then
 * passes it to GetConstantValue, which finds the matching field by reflection. Names follow the
 * forms X_SIZE, X_SIZE_Member and X_OFFSET_Member, so a constant is found only if its name fits
 * exactly. An unknown name yields -1 rather than an exception.
 */
using System.Linq;
using System.Reflection;

namespace XBEliteWPF.Infrastructure.XBEliteService
{
    public static class ServiceStructSizes
    {
        /// <summary>
        /// Several sizes below equal 8 plus a payload: REWASD_LICENSE_CONTROL_REQUEST_SIZE is 8 +
        /// 65536, REWASD_GET_PROFILE_INFO_RESPONSE_SIZE is 8 + 128 × 204
        /// (REWASD_CONTROLLER_PROFILE_INFO_SIZE), and REWASD_GET_CONTROLLER_LIST_RESPONSE_SIZE is 8
        /// + 512 × 248 (REWASD_CONTROLLER_INFO_SIZE).
        /// </summary>
        public const int REWASD_REQUEST_HEADER_SIZE = 8;
        public const int REWASD_RESPONSE_HEADER_SIZE = 8;
        public const int JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT_SIZE = 4;
        public const int JALRALIA_GAMEPAD_STICK_DEFLECTION_SIZE = 32;
        /// <summary>
        /// A combined size equals its largest variant. 128 is the largest of Gamepad 128,
        /// KeyboardOrMouse 32 and Consumer 128, as REWASD_CONTROLLER_STATE_SIZE 64 is for 64, 64
        /// and 32.
        /// </summary>
        public const int JALRALIA_KERNEL_REMAP_SIZE = 128;
        public const int JALRALIA_KERNEL_REMAP_Gamepad_SIZE = 128;
        public const int JALRALIA_KERNEL_REMAP_KeyboardOrMouse_SIZE = 32;
        public const int JALRALIA_KERNEL_REMAP_Consumer_SIZE = 128;
        public const int REWASD_BUTTON_MASK_SIZE = 4;
        public const int REWASD_BUTTON_MACRO_SIZE = 32;
        public const int REWASD_GET_VERSION_REQUEST_SIZE = 8;
        public const int REWASD_GET_VERSION_RESPONSE_SIZE = 28;
        public const int REWASD_LICENSE_CONTROL_REQUEST_SIZE = 65544;
        public const int REWASD_LICENSE_CONTROL_RESPONSE_SIZE = 65544;
        public const int REWASD_CONTROLLER_PROFILE_INFO_SIZE = 204;
        public const int REWASD_GET_PROFILE_INFO_REQUEST_SIZE = 8;
        public const int REWASD_GET_PROFILE_INFO_RESPONSE_SIZE = 26120;
        public const int REWASD_GET_PROFILE_REQUEST_SIZE = 10;
        /// <summary>
        /// 210416 is REWASD_CONTROLLER_PROFILE_SIZE 210400 plus 16, the value of
        /// REWASD_ADD_PROFILE_REQUEST_SIZE_without_profile_SIZE. This is why the add-profile
        /// request below has the same size.
        /// </summary>
        public const int REWASD_GET_PROFILE_RESPONSE_SIZE = 210416;
        public const int REWASD_ADD_PROFILE_REQUEST_SIZE = 210416;
        /// <summary>
        /// The name contains _SIZE twice, so GetServiceStructSize reaches it only when given
        /// REWASD_ADD_PROFILE_REQUEST_SIZE_without_profile.
        /// </summary>
        public const int REWASD_ADD_PROFILE_REQUEST_SIZE_without_profile_SIZE = 16;
        public const int REWASD_ADD_PROFILE_RESPONSE_SIZE = 14;
        public const int REWASD_DEL_PROFILES_REQUEST_SIZE = 264;
        public const int REWASD_DEL_PROFILES_RESPONSE_SIZE = 8;
        public const int REWASD_CONTROLLER_INFO_SIZE = 248;
        public const int REWASD_GET_CONTROLLER_LIST_REQUEST_SIZE = 8;
        public const int REWASD_GET_CONTROLLER_LIST_RESPONSE_SIZE = 126984;
        public const int REWASD_CONTROLLER_STATE_SIZE = 64;
        public const int REWASD_CONTROLLER_STATE_Gamepad_SIZE = 64;
        public const int REWASD_CONTROLLER_STATE_KeyboardOrMouse_SIZE = 64;
        public const int REWASD_CONTROLLER_STATE_Consumer_SIZE = 32;
        public const int REWASD_GET_CONTROLLER_STATE_REQUEST_SIZE = 20;
        /// <summary>
        /// 80 is the without_union size 16 plus REWASD_CONTROLLER_STATE_SIZE 64. The set-state
        /// request follows the same rule: 32 + 64 = 96.
        /// </summary>
        public const int REWASD_GET_CONTROLLER_STATE_RESPONSE_SIZE = 80;
        public const int REWASD_GET_CONTROLLER_STATE_RESPONSE_without_union_SIZE = 16;
        public const int REWASD_SET_CONTROLLER_STATE_REQUEST_SIZE = 96;
        public const int REWASD_SET_CONTROLLER_STATE_REQUEST_without_union_SIZE = 32;
        public const int REWASD_SET_CONTROLLER_STATE_RESPONSE_SIZE = 8;
        public const int REWASD_SET_CONTROLLER_OPTIONS_REQUEST_SIZE = 28;
        public const int REWASD_SET_CONTROLLER_OPTIONS_RESPONSE_SIZE = 8;
        public const int REWASD_SET_VIBRATION_REQUEST_SIZE = 24;
        public const int REWASD_SET_VIBRATION_RESPONSE_SIZE = 8;
        public const int REWASD_SET_LED_REQUEST_SIZE = 28;
        public const int REWASD_SET_LED_RESPONSE_SIZE = 8;
        /// <summary>
        /// Both equal 210416, the largest message size in this class.
        /// </summary>
        public const int REWASD_REQUEST_SIZE = 210416;
        public const int REWASD_RESPONSE_SIZE = 210416;
        public const int REWASD_GET_PROFILE_STATE_REQUEST_SIZE = 10;
        public const int REWASD_GET_PROFILE_STATE_RESPONSE_SIZE = 3296;
        public const int REWASD_SET_PROFILE_STATE_REQUEST_SIZE = 2094;
        public const int REWASD_SET_PROFILE_STATE_RESPONSE_SIZE = 8;
        public const int REWASD_GET_PROFILE_STATE_RESPONSE_without_union_SIZE = 2272;
        /// <summary>
        /// 200800 is the without_union size and also OFFSET_Remap, and 200800 + 9600 (SIZE_Remap)
        /// gives 210400.
        /// </summary>
        public const int REWASD_CONTROLLER_PROFILE_SIZE = 210400;
        public const int REWASD_CONTROLLER_PROFILE_without_union_SIZE = 200800;
        /// <summary>
        /// An offset plus its SIZE constant usually gives the next offset: 336 + 90 = 426, 4192 +
        /// 65536 = 69728 (Macros), 69728 + 131072 = 200800 (Remap). Not every neighbour is
        /// contiguous. Id ends at 64 + 120 = 184, but StopMacrosMask starts at 192, so read
        /// positions from these constants rather than summing sizes.
        /// </summary>
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_Type = 0;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_VirtualType = 60;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_Id = 64;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_StopMacrosMask = 192;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_ShiftTypeMask = 208;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_ToggleShiftTypeMask = 272;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_LeftTriggerThresholds = 336;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_RightTriggerThresholds = 426;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_LeftStickXThresholds = 516;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_LeftStickYThresholds = 606;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_RightStickXThresholds = 696;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_RightStickYThresholds = 786;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_TiltXThresholds = 876;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_TiltYThresholds = 966;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_GyroXThresholds = 1056;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_GyroYThresholds = 1146;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_GyroZThresholds = 1236;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_AccelXThresholds = 1326;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_AccelYThresholds = 1416;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_AccelZThresholds = 1506;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_LeftStickXSensitivity = 1596;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_LeftStickYSensitivity = 1626;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_RightStickXSensitivity = 1656;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_RightStickYSensitivity = 1686;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_LeftStickXDelta = 1776;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_LeftStickYDelta = 1806;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_RightStickXDelta = 1836;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_RightStickYDelta = 1866;
        /// <summary>
        /// Declaration order here differs from offset order. By value, the tail runs
        /// ProfileVariables 2016, PowerDownTimeout 4080, Reserved 4132, CheatsEnabled 4167, Global
        /// 4168, HiddenControllersMask 4178 and NumMacroButtons 4182, and 4182 + 10 ends at Buttons
        /// 4192.
        /// </summary>
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_NumMacroButtons = 4182;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_HiddenControllersMask = 4178;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_CheatsEnabled = 4167;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_Global = 4168;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_Reserved = 4132;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_PowerDownTimeout = 4080;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_ProfileVariables = 2016;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_Buttons = 4192;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_Macros = 69728;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_Remap = 200800;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_Type = 60;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_VirtualType = 4;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_Id = 120;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_StopMacrosMask = 16;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_ShiftTypeMask = 64;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_ToggleShiftTypeMask = 64;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_LeftTriggerThresholds = 90;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_RightTriggerThresholds = 90;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_LeftStickXThresholds = 90;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_LeftStickYThresholds = 90;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_RightStickXThresholds = 90;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_RightStickYThresholds = 90;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_TiltXThresholds = 90;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_TiltYThresholds = 90;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_GyroXThresholds = 90;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_GyroYThresholds = 90;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_GyroZThresholds = 90;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_AccelXThresholds = 90;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_AccelYThresholds = 90;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_AccelZThresholds = 90;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_LeftStickXSensitivity = 30;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_LeftStickYSensitivity = 30;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_RightStickXSensitivity = 30;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_RightStickYSensitivity = 30;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_LeftStickXDelta = 30;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_LeftStickYDelta = 30;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_RightStickXDelta = 30;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_RightStickYDelta = 30;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_NumMacroButtons = 10;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_HiddenControllersMask = 2;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_CheatsEnabled = 1;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_Global = 1;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_Reserved = 35;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_PowerDownTimeout = 15;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_ProfileVariables = 2048;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_Buttons = 65536;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_Macros = 131072;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_Remap = 9600;

        /// <summary>
        /// For example, REWASD_GET_PROFILE_RESPONSE becomes REWASD_GET_PROFILE_RESPONSE_SIZE and
        /// returns 210416.
        /// </summary>
        public static int GetServiceStructSize(string serviceStructName)
        {
            return GetConstantValue(serviceStructName + "_SIZE");
        }
        
        /// <summary>
        /// For example, (REWASD_CONTROLLER_PROFILE, Remap) looks up
        /// REWASD_CONTROLLER_PROFILE_SIZE_Remap and returns 9600. Member names are case-sensitive.
        /// </summary>
        public static int GetServiceStructMemberSize(string serviceStructName, string fieldName)
        {
            return GetConstantValue(serviceStructName + "_SIZE_" + fieldName);
        }
    
        /// <summary>
        /// For example, (REWASD_CONTROLLER_PROFILE, Macros) looks up
        /// REWASD_CONTROLLER_PROFILE_OFFSET_Macros and returns 69728. Only
        /// REWASD_CONTROLLER_PROFILE has offset constants here.
        /// </summary>
        public static int GetServiceStructMemberOffset(string serviceStructName, string fieldName)
        {
            return GetConstantValue(serviceStructName + "_OFFSET_" + fieldName);
        }
        
        /// <summary>
        /// Reflects over the public fields on every call, with no caching, and compares names
        /// exactly and case-sensitively. Any and First each scan the array. The int cast holds
        /// because every field is an int const, and GetRawConstantValue throws for a non-const
        /// field. Callers must treat -1 as "not found", not as a size.
        /// </summary>
        public static int GetConstantValue(string constantName)
        {
            int constValue = -1;
        
            FieldInfo[] constFields = (typeof(ServiceStructSizes)).GetFields();
               
            if (constFields.Any(fi => fi.Name == constantName))
            {
                constValue = (int) constFields.First(fi => fi.Name == constantName).GetRawConstantValue();
            }
            return constValue;
        }
    }
}
