/*
 * Gathers the compile-time constants for a game-controller mapping Windows service and its helper
 * processes. These include the service identity and install switches, the local pipe path, and the
 * log provider GUIDs with their session names. The rest are notification message names, numeric
 * command codes, capacity limits, mapping codes, flag bits, and the controller type, connection
 * and battery codes. The class holds no state and no methods. C# inlines const values into each
 * assembly that reads them, so changing one requires rebuilding every user.
 */
using System;
namespace MiraRen
{
    internal static class JalraLiaXBEliteService
    {
        /// <summary>
        /// The same text forms the last segment of the pipe path below, so the service name and the
        /// pipe name must be changed together.
        /// </summary>
        internal const string XB_ELITE_SERVICE_NAME = "reWASDService";
        internal const string XB_ELITE_SERVICE_DISPLAY_NAME = "Game Controller Mapping Service";
        internal const string XB_ELITE_SERVICE_DESCRIPTION = "Used to map buttons on game controller to keyboard and mouse events";
        /// <summary>
        /// The @ verbatim prefix keeps the backslashes literal, giving the Windows local named-pipe
        /// form \\.\pipe\&lt;name&gt;.
        /// </summary>
        internal const string XB_ELITE_PIPE_NAME = @"\\.\pipe\reWASDService";
        /// <summary>
        /// Command-line switches, each with a leading hyphen. Separate switches install and
        /// uninstall the service and the driver, and one more checks the driver.
        /// </summary>
        internal const string XB_ELITE_SERVICE_INSTALL_CMD_PARAM = "-install";
        internal const string XB_ELITE_SERVICE_DRIVER_INSTALL_CMD_PARAM = "-drvinstall";
        internal const string XB_ELITE_SERVICE_UNINSTALL_CMD_PARAM = "-uninstall";
        internal const string XB_ELITE_SERVICE_DRIVER_UNINSTALL_CMD_PARAM = "-drvuninstall";
        internal const string XB_ELITE_SERVICE_DRIVER_CHECK_CMD_PARAM = "-drvcheck";
        /// <summary>
        /// Each logged component pairs a braced GUID with a session name. The three pairs cover the
        /// service, the driver and the GUI.
        /// </summary>
        internal const string XB_ELITE_SERVICE_LOG_GUID = "{0CEA7670-4CD6-45B1-9133-71A9DC48464E}";
        internal const string XB_ELITE_SERVICE_LOGMAN_NAME = "REWASD_service";
        internal const string XB_ELITE_DRIVER_LOG_GUID = "{CC6AEC39-B441-4BC8-A92D-2EC99B921C82}";
        internal const string XB_ELITE_DRIVER_LOGMAN_NAME = "REWASD_driver";
        internal const string XB_ELITE_GUI_LOG_GUID = "{943676D3-5C28-557C-7BCE-DE0610309B00}";
        internal const string XB_ELITE_GUI_LOGMAN_NAME = "REWASD_gui";
        /// <summary>
        /// The message names share one prefix. The first nine are numbered 1 to 9.
        /// </summary>
        internal const string XB_ELITE_MESSAGE_CONTROLLER_ADDED = "JalraLiaReWASD_msg_1";
        internal const string XB_ELITE_MESSAGE_CONTROLLER_REMOVED = "JalraLiaReWASD_msg_2";
        internal const string XB_ELITE_MESSAGE_SERVICE_PROFILES_CHANGED = "JalraLiaReWASD_msg_3";
        internal const string XB_ELITE_MESSAGE_PHYS_SLOT_1_SELECTED = "JalraLiaReWASD_msg_4";
        internal const string XB_ELITE_MESSAGE_PHYS_SLOT_2_SELECTED = "JalraLiaReWASD_msg_5";
        internal const string XB_ELITE_MESSAGE_PROFILES_CHANGED = "JalraLiaReWASD_msg_6";
        internal const string XB_ELITE_MESSAGE_PROFILE_RELATIONS_CHANGED = "JalraLiaReWASD_msg_7";
        internal const string XB_ELITE_MESSAGE_AUTO_PROFILE_RELATIONS_CHANGED = "JalraLiaReWASD_msg_8";
        internal const string XB_ELITE_MESSAGE_REMAP_ON = "JalraLiaReWASD_msg_9";
        /// <summary>
        /// The slot messages run from slot_1 to slot_4, one for each of the XB_ELITE_MAX_SLOTS
        /// slots.
        /// </summary>
        internal const string XB_ELITE_MESSAGE_SLOT_1_SELECTED = "JalraLiaReWASD_msg_slot_1";
        internal const string XB_ELITE_MESSAGE_SLOT_2_SELECTED = "JalraLiaReWASD_msg_slot_2";
        internal const string XB_ELITE_MESSAGE_SLOT_3_SELECTED = "JalraLiaReWASD_msg_slot_3";
        internal const string XB_ELITE_MESSAGE_SLOT_4_SELECTED = "JalraLiaReWASD_msg_slot_4";
        internal const string XB_ELITE_MESSAGE_EXIT_UNINSTALL = "JalraLiaReWASD_msg_uninstall";
        /// <summary>
        /// A certificate subject name, paired with a 40-hex-digit hash string on the next line.
        /// </summary>
        internal const string XB_ELITE_SERVICE_ALLOWED_CERTIFICATE_SUBJECT = "JalraLia Ltd";
        internal const string XB_ELITE_SERVICE_ALLOWED_CERTIFICATE_HASH = "d746e939c441859c93e2299040e2f51c6372c599";
        internal const int XB_ELITE_SERVICE_TIMEOUT = 500; // time in ms before service timeout
        internal const int XB_ELITE_MAX_CONTROLLERS = 64; // max number of controllers
        internal const int XB_ELITE_MAX_HID_BUTTONS = 24; // max number of HID buttons on any controller
        /// <summary>
        /// Defined as the controller limit, so both are 64, and raising XB_ELITE_MAX_CONTROLLERS
        /// raises this one too.
        /// </summary>
        internal const int XB_ELITE_MAX_MAPPED_BUTTONS = XB_ELITE_MAX_CONTROLLERS; // max number of mapped buttons
        /// <summary>
        /// Zero means no mapping for HID buttons, Xbox buttons, sticks and triggers alike, so a
        /// zero-filled mapping field reads as unmapped.
        /// </summary>
        internal const int JALRALIA_HID_BUTTON_MAPPING_NONE = 0;
        internal const int JALRALIA_XBOX_BUTTON_MAPPING_NONE = 0x0000;
        internal const int JALRALIA_HID_STICK_MAPPING_NONE = 0;
        /// <summary>
        /// Stick and trigger codes run contiguously from 65 to 74. The four axes come first, then
        /// the same four inverted at an offset of 4 (65 becomes 69, 68 becomes 72), then the left
        /// and right triggers.
        /// </summary>
        internal const int JALRALIA_HID_STICK_MAPPING_LEFT_X = 65;
        internal const int JALRALIA_HID_STICK_MAPPING_LEFT_Y = 66;
        internal const int JALRALIA_HID_STICK_MAPPING_RIGHT_X = 67;
        internal const int JALRALIA_HID_STICK_MAPPING_RIGHT_Y = 68;
        internal const int JALRALIA_HID_STICK_MAPPING_LEFT_X_INVERTED = 69;
        internal const int JALRALIA_HID_STICK_MAPPING_LEFT_Y_INVERTED = 70;
        internal const int JALRALIA_HID_STICK_MAPPING_RIGHT_X_INVERTED = 71;
        internal const int JALRALIA_HID_STICK_MAPPING_RIGHT_Y_INVERTED = 72;
        internal const int JALRALIA_HID_TRIGGER_MAPPING_NONE = 0;
        internal const int JALRALIA_HID_TRIGGER_MAPPING_LEFT = 73;
        internal const int JALRALIA_HID_TRIGGER_MAPPING_RIGHT = 74;
        internal const int JALRALIA_HID_NUM_DEFLECTION_POINTS = 4;
        /// <summary>
        /// Evaluated at compile time: 16380 * 2 = 32760, well inside the UInt32 range.
        /// </summary>
        internal const UInt32 MACRO_TABLE_SIZE = 16380 * 2;
        /// <summary>
        /// The five mouse buttons are consecutive codes 0xF8 to 0xFC, which is 248 to 252.
        /// </summary>
        internal const UInt32 MOUSE_BTN_1 = 0x000000f8;
        internal const UInt32 MOUSE_BTN_2 = 0x000000f9;
        internal const UInt32 MOUSE_BTN_3 = 0x000000fa;
        internal const UInt32 MOUSE_BTN_4 = 0x000000fb;
        internal const UInt32 MOUSE_BTN_5 = 0x000000fc;
        internal const int XB_ELITE_MAX_PROFILES = 256;
        internal const int XB_ELITE_MAXIMUM_THRESHOLDS = 3;
        internal const int XB_ELITE_MAX_COMMANDS_PER_MACRO_STEP = 256;
        internal const int XB_ELITE_MAX_SCAN_CODES_PER_MACRO_STEP = 32;
        internal const int XB_ELITE_MAX_SLOTS = 4;
        /// <summary>
        /// Command codes run sequentially from 0 to 8.
        /// </summary>
        internal const int XB_ELITE_COMMAND_GET_VERSION = 0;
        internal const int XB_ELITE_COMMAND_GET_PROFILE_LIST = 1;
        internal const int XB_ELITE_COMMAND_GET_PROFILE = 2;
        internal const int XB_ELITE_COMMAND_SET_PROFILE = 3;
        internal const int XB_ELITE_COMMAND_DEL_PROFILES = 4;
        internal const int XB_ELITE_COMMAND_GET_CONTROLLER_LIST = 5;
        internal const int XB_ELITE_COMMAND_GET_CONTROLLER_STATE = 6;
        internal const int XB_ELITE_COMMAND_SET_CONTROLLER_STATE = 7;
        internal const int XB_ELITE_COMMAND_SET_VIBRATION = 8;
        /// <summary>
        /// Each flag is a distinct power of two, so flags combine with bitwise OR and are tested
        /// with AND. For example, 1 | 8 = 9 has both the 64-bit OS bit and the miniports-hooked bit
        /// set.
        /// </summary>
        internal const UInt32 XB_ELITE_SERVICE_FLAG_CHEATS_ENABLED = 1;
        internal const UInt32 XB_ELITE_DRIVER_FLAG_OS_64_BIT = 1;
        internal const UInt32 XB_ELITE_DRIVER_FLAG_WIRELESS_FILTER_REGISTERED = 2;
        internal const UInt32 XB_ELITE_DRIVER_FLAG_LOAD_IMAGE_NOTIFY_REGISTERED = 4;
        internal const UInt32 XB_ELITE_DRIVER_FLAG_HID_MINIPORTS_HOOKED = 8;
        /// <summary>
        /// The specific controller types are the small integers 1 to 6.
        /// </summary>
        internal const int XB_ELITE_CONTROLLER_TYPE_XBOX_360 = 1;
        internal const int XB_ELITE_CONTROLLER_TYPE_XBOX_ONE = 2;
        internal const int XB_ELITE_CONTROLLER_TYPE_XBOX_ELITE = 3;
        internal const int XB_ELITE_CONTROLLER_TYPE_DUALSHOCK4 = 4;
        internal const int XB_ELITE_CONTROLLER_TYPE_DUALSHOCK3 = 5;
        internal const int XB_ELITE_CONTROLLER_TYPE_PS3_ADAPTER = 6;
        /// <summary>
        /// All bits are set here, which cannot be an int constant in C# (4294967295 exceeds
        /// int.MaxValue), hence UInt32.
        /// </summary>
        internal const UInt32 XB_ELITE_CONTROLLER_TYPE_HID = 0xFFFFFFFF;

        internal const int XB_ELITE_CONTROLLER_CONNECTION_TYPE_UNKNOWN = 0;
        internal const int XB_ELITE_CONTROLLER_CONNECTION_TYPE_WIRED = 1;
        internal const int XB_ELITE_CONTROLLER_CONNECTION_TYPE_WIRELESS = 2;
        internal const int XB_ELITE_CONTROLLER_CONNECTION_TYPE_SYNTHETIC = 3;
        /// <summary>
        /// The replug value 0xFF (255) is UInt32 and sits well apart from the 0 to 3 connection
        /// codes.
        /// </summary>
        internal const UInt32 XB_ELITE_CONTROLLER_CONNECTION_TYPE_REPLUG = 0xFF;

        /// <summary>
        /// Battery kinds run from 0 to 3, with 3 meaning unknown.
        /// </summary>
        internal const int XB_ELITE_CONTROLLER_BATTERY_KIND_NONE = 0;
        internal const int XB_ELITE_CONTROLLER_BATTERY_KIND_STANDARD = 1;
        internal const int XB_ELITE_CONTROLLER_BATTERY_KIND_RECHARGEABLE = 2;
        internal const int XB_ELITE_CONTROLLER_BATTERY_KIND_UNKNOWN = 3;
        
        /// <summary>
        /// Charging states also run from 0 to 3, again with 3 meaning unknown.
        /// </summary>
        internal const int XB_ELITE_CONTROLLER_BATTERY_CHARGING_STATE_INACTIVE = 0;
        internal const int XB_ELITE_CONTROLLER_BATTERY_CHARGING_STATE_ACTIVE = 1;
        internal const int XB_ELITE_CONTROLLER_BATTERY_CHARGING_STATE_ERROR = 2;
        internal const int XB_ELITE_CONTROLLER_BATTERY_CHARGING_STATE_UNKNOWN = 3;


        /// <summary>
        /// Levels ascend from 0 (critical) to 3 (high), so a larger value means more charge and
        /// levels can be compared numerically.
        /// </summary>
        internal const int XB_ELITE_CONTROLLER_BATTERY_LEVEL_CRITICAL = 0;
        internal const int XB_ELITE_CONTROLLER_BATTERY_LEVEL_LOW = 1;
        internal const int XB_ELITE_CONTROLLER_BATTERY_LEVEL_MEDIUM = 2;
        internal const int XB_ELITE_CONTROLLER_BATTERY_LEVEL_HIGH = 3;
    }
}
