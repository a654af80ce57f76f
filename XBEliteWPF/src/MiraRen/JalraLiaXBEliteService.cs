/*
 * Constants shared by the GUI, the service and the driver: service and pipe names, install
 * switches, log identifiers, broadcast message names, button bit masks, mapping codes, macro table
 * limits, command numbers, flag words and controller descriptors. Button state is one 64-bit mask
 * with one bit per input. Mapping codes are small integers, and mapping code n names the input
 * whose mask bit is n-1. For example, HID button 10 is mapping code 10 and mask 1 << 9, and the
 * left trigger is code 50 and mask 1 << 49. Stick and trigger codes 65-74 fall past bit 63, so
 * they have no mask bit.
 */
namespace MiraRen
{
    public static class JalraLiaXBEliteService
    {
        public const string XB_ELITE_SERVICE_NAME = "reWASDService";
        public const string XB_ELITE_SERVICE_DISPLAY_NAME = "Game Controller Mapping Service";
        public const string XB_ELITE_SERVICE_DESCRIPTION = "Used to map buttons on game controller to keyboard and mouse events";
        /// <summary>
        /// The pipe path is the local-machine pipe prefix joined to the service name, so renaming
        /// the service also moves the pipe. Both ends must be built from these same constants.
        /// </summary>
        public const string XB_ELITE_PIPE_NAME = "\\\\.\\pipe\\" + XB_ELITE_SERVICE_NAME;
        /// <summary>
        /// Each service action (install, uninstall) has a separate driver counterpart with the drv
        /// prefix. The driver also has a check-only switch with no service counterpart.
        /// </summary>
        public const string XB_ELITE_SERVICE_INSTALL_CMD_PARAM = "-install";
        public const string XB_ELITE_SERVICE_DRIVER_INSTALL_CMD_PARAM = "-drvinstall";
        public const string XB_ELITE_SERVICE_UNINSTALL_CMD_PARAM = "-uninstall";
        public const string XB_ELITE_SERVICE_DRIVER_UNINSTALL_CMD_PARAM = "-drvuninstall";
        public const string XB_ELITE_SERVICE_DRIVER_CHECK_CMD_PARAM = "-drvcheck";
        /// <summary>
        /// The service, the driver and the GUI each have a GUID paired with a logman name. If
        /// either value of a pair changes, change the other with it.
        /// </summary>
        public const string XB_ELITE_SERVICE_LOG_GUID = "{0CEA7670-4CD6-45B1-9133-71A9DC48464E}";
        public const string XB_ELITE_SERVICE_LOGMAN_NAME = "REWASD_service";

        public const string XB_ELITE_DRIVER_LOG_GUID = "{CC6AEC39-B441-4BC8-A92D-2EC99B921C82}";
        public const string XB_ELITE_DRIVER_LOGMAN_NAME = "REWASD_driver";

        public const string XB_ELITE_GUI_LOG_GUID = "{943676D3-5C28-557C-7BCE-DE0610309B00}";
        public const string XB_ELITE_GUI_LOGMAN_NAME = "REWASD_gui";

        /// <summary>
        /// Every message name shares one prefix and differs only by suffix: 1-9 here, then slot_1
        /// to slot_4 and uninstall below. Any new message needs a suffix not already used.
        /// </summary>
        public const string XB_ELITE_MESSAGE_CONTROLLER_ADDED = "JalraLiaReWASD_msg_1";
        public const string XB_ELITE_MESSAGE_CONTROLLER_REMOVED = "JalraLiaReWASD_msg_2";
        public const string XB_ELITE_MESSAGE_SERVICE_PROFILES_CHANGED = "JalraLiaReWASD_msg_3";
        /// <summary>
        /// These two physical-slot messages are separate from the four virtual-slot messages
        /// further down.
        /// </summary>
        public const string XB_ELITE_MESSAGE_PHYS_SLOT_1_SELECTED = "JalraLiaReWASD_msg_4";
        public const string XB_ELITE_MESSAGE_PHYS_SLOT_2_SELECTED = "JalraLiaReWASD_msg_5";
        public const string XB_ELITE_MESSAGE_PROFILES_CHANGED = "JalraLiaReWASD_msg_6";
        public const string XB_ELITE_MESSAGE_PROFILE_RELATIONS_CHANGED = "JalraLiaReWASD_msg_7";
        public const string XB_ELITE_MESSAGE_AUTO_PROFILE_RELATIONS_CHANGED = "JalraLiaReWASD_msg_8";
        public const string XB_ELITE_MESSAGE_REMAP_ON = "JalraLiaReWASD_msg_9";
        public const string XB_ELITE_MESSAGE_SLOT_1_SELECTED = "JalraLiaReWASD_msg_slot_1";            // First virtual controller slot
        public const string XB_ELITE_MESSAGE_SLOT_2_SELECTED = "JalraLiaReWASD_msg_slot_2";            // Second virtual controller slot
        public const string XB_ELITE_MESSAGE_SLOT_3_SELECTED = "JalraLiaReWASD_msg_slot_3";            // Third virtual controller slot
        public const string XB_ELITE_MESSAGE_SLOT_4_SELECTED = "JalraLiaReWASD_msg_slot_4";            // Fourth virtual controller slot
        public const string XB_ELITE_MESSAGE_EXIT_UNINSTALL = "JalraLiaReWASD_msg_uninstall";          // Exit for uninstall
        public const string XB_ELITE_SERVICE_ALLOWED_CERTIFICATE_SUBJECT = "JalraLia Ltd";
        public const string XB_ELITE_SERVICE_ALLOWED_CERTIFICATE_HASH = "d746e939c441859c93e2299040e2f51c6372c599";
        public const int XB_ELITE_SERVICE_TIMEOUT = 500;
        /// <summary>
        /// This bounds controllers, which is a different limit from XB_ELITE_MAX_SLOTS (4).
        /// </summary>
        public const int XB_ELITE_MAX_CONTROLLERS = 64;

        /// <summary>
        /// Equals the count of numbered HID button masks and HID mapping codes (1 through 24). The
        /// hat directions follow immediately at bits 24-27 and codes 25-28.
        /// </summary>
        public const int XB_ELITE_MAX_HID_BUTTONS = 24;
        /// <summary>
        /// HID button n occupies bit n-1. For example, JALRALIA_HID_BUTTON_10 is 1 &lt;&lt; 9 =
        /// 0x200, and buttons 1-24 fill bits 0-23.
        /// </summary>
        public const ulong JALRALIA_HID_BUTTON_1 = 1UL << (1 - 1);
        public const ulong JALRALIA_HID_BUTTON_2 = 1UL << (2 - 1);
        public const ulong JALRALIA_HID_BUTTON_3 = 1UL << (3 - 1);
        public const ulong JALRALIA_HID_BUTTON_4 = 1UL << (4 - 1);
        public const ulong JALRALIA_HID_BUTTON_5 = 1UL << (5 - 1);
        public const ulong JALRALIA_HID_BUTTON_6 = 1UL << (6 - 1);
        public const ulong JALRALIA_HID_BUTTON_7 = 1UL << (7 - 1);
        public const ulong JALRALIA_HID_BUTTON_8 = 1UL << (8 - 1);
        public const ulong JALRALIA_HID_BUTTON_9 = 1UL << (9 - 1);
        public const ulong JALRALIA_HID_BUTTON_10 = 1UL << (10 - 1);
        public const ulong JALRALIA_HID_BUTTON_11 = 1UL << (11 - 1);
        public const ulong JALRALIA_HID_BUTTON_12 = 1UL << (12 - 1);
        public const ulong JALRALIA_HID_BUTTON_13 = 1UL << (13 - 1);
        public const ulong JALRALIA_HID_BUTTON_14 = 1UL << (14 - 1);
        public const ulong JALRALIA_HID_BUTTON_15 = 1UL << (15 - 1);
        public const ulong JALRALIA_HID_BUTTON_16 = 1UL << (16 - 1);
        public const ulong JALRALIA_HID_BUTTON_17 = 1UL << (17 - 1);
        public const ulong JALRALIA_HID_BUTTON_18 = 1UL << (18 - 1);
        public const ulong JALRALIA_HID_BUTTON_19 = 1UL << (19 - 1);
        public const ulong JALRALIA_HID_BUTTON_20 = 1UL << (20 - 1);
        public const ulong JALRALIA_HID_BUTTON_21 = 1UL << (21 - 1);
        public const ulong JALRALIA_HID_BUTTON_22 = 1UL << (22 - 1);
        public const ulong JALRALIA_HID_BUTTON_23 = 1UL << (23 - 1);
        public const ulong JALRALIA_HID_BUTTON_24 = 1UL << (24 - 1);

        /// <summary>
        /// Xbox buttons use bits 0-17, the same bits as HID buttons 1-18, so JALRALIA_XBOX_BUTTON_A
        /// equals JALRALIA_HID_BUTTON_1. The OR with zero does not change the value.
        /// </summary>
        public const ulong JALRALIA_XBOX_BUTTON_A = 0x00000000L | (1L << 0);
        public const ulong JALRALIA_XBOX_BUTTON_B = 0x00000000L | (1L << 1);
        public const ulong JALRALIA_XBOX_BUTTON_X = 0x00000000L | (1L << 2);
        public const ulong JALRALIA_XBOX_BUTTON_Y = 0x00000000L | (1L << 3);
        public const ulong JALRALIA_XBOX_BUTTON_LS = 0x00000000L | (1L << 4);
        public const ulong JALRALIA_XBOX_BUTTON_RS = 0x00000000L | (1L << 5);
        public const ulong JALRALIA_XBOX_BUTTON_VIEW = 0x00000000L | (1L << 6);
        public const ulong JALRALIA_XBOX_BUTTON_MENU = 0x00000000L | (1L << 7);
        public const ulong JALRALIA_XBOX_BUTTON_LTMB = 0x00000000L | (1L << 8);
        public const ulong JALRALIA_XBOX_BUTTON_RTMB = 0x00000000L | (1L << 9);
        public const ulong JALRALIA_XBOX_BUTTON_GUIDE = 0x00000000L | (1L << 10);
        public const ulong JALRALIA_XBOX_BUTTON_CONNECT = 0x00000000L | (1L << 11);
        public const ulong JALRALIA_XBOX_BUTTON_LUP = 0x00000000L | (1L << 12);
        public const ulong JALRALIA_XBOX_BUTTON_RUP = 0x00000000L | (1L << 13);
        public const ulong JALRALIA_XBOX_BUTTON_LLP = 0x00000000L | (1L << 14);
        public const ulong JALRALIA_XBOX_BUTTON_RLP = 0x00000000L | (1L << 15);
        /// <summary>
        /// SLOT and LOCK are the top two Xbox bits, 16 and 17. No Xbox button here uses bits 18-23,
        /// and the D-pad starts at bit 24.
        /// </summary>
        public const ulong JALRALIA_XBOX_BUTTON_SLOT = 0x00000000L | (1L << 16);
        public const ulong JALRALIA_XBOX_BUTTON_LOCK = 0x00000000L | (1L << 17);

        /// <summary>
        /// The D-pad masks equal the HID hat masks (bits 24-27), so a single bit test covers both.
        /// For example, DPAD_UP and HAT_UP are both 1UL &lt;&lt; 24 = 0x1000000.
        /// </summary>
        public const ulong JALRALIA_XBOX_BUTTON_DPAD_UP = 1UL << (25 - 1);
        public const ulong JALRALIA_XBOX_BUTTON_DPAD_DOWN = 1UL << (26 - 1);
        public const ulong JALRALIA_XBOX_BUTTON_DPAD_LEFT = 1UL << (27 - 1);
        public const ulong JALRALIA_XBOX_BUTTON_DPAD_RIGHT = 1UL << (28 - 1);

        public const ulong JALRALIA_HID_BUTTON_HAT_UP = 1UL << (25 - 1);
        public const ulong JALRALIA_HID_BUTTON_HAT_DOWN = 1UL << (26 - 1);
        public const ulong JALRALIA_HID_BUTTON_HAT_LEFT = 1UL << (27 - 1);
        public const ulong JALRALIA_HID_BUTTON_HAT_RIGHT = 1UL << (28 - 1);

        /// <summary>
        /// Bits 28-31 are unused. Stick and trigger masks fill bits 32-53, so they need the ulong
        /// width. For example, LEFT_STICK_LOW is 1UL &lt;&lt; 32 = 0x100000000.
        /// </summary>
        public const ulong JALRALIA_HID_BUTTON_LEFT_STICK_LOW = 1UL << (33 - 1);
        public const ulong JALRALIA_HID_BUTTON_LEFT_STICK_MED = 1UL << (34 - 1);
        public const ulong JALRALIA_HID_BUTTON_LEFT_STICK_HIGH = 1UL << (35 - 1);
        public const ulong JALRALIA_HID_BUTTON_LEFT_STICK_UP = 1UL << (36 - 1);
        public const ulong JALRALIA_HID_BUTTON_LEFT_STICK_DOWN = 1UL << (37 - 1);
        public const ulong JALRALIA_HID_BUTTON_LEFT_STICK_LEFT = 1UL << (38 - 1);
        public const ulong JALRALIA_HID_BUTTON_LEFT_STICK_RIGHT = 1UL << (39 - 1);
        /// <summary>
        /// The right stick uses the same seven-entry order as the left stick, shifted up by seven
        /// bits. For example, LEFT_STICK_UP is bit 35 and RIGHT_STICK_UP is bit 42.
        /// </summary>
        public const ulong JALRALIA_HID_BUTTON_RIGHT_STICK_LOW = 1UL << (40 - 1);
        public const ulong JALRALIA_HID_BUTTON_RIGHT_STICK_MED = 1UL << (41 - 1);
        public const ulong JALRALIA_HID_BUTTON_RIGHT_STICK_HIGH = 1UL << (42 - 1);
        public const ulong JALRALIA_HID_BUTTON_RIGHT_STICK_UP = 1UL << (43 - 1);
        public const ulong JALRALIA_HID_BUTTON_RIGHT_STICK_DOWN = 1UL << (44 - 1);
        public const ulong JALRALIA_HID_BUTTON_RIGHT_STICK_LEFT = 1UL << (45 - 1);
        public const ulong JALRALIA_HID_BUTTON_RIGHT_STICK_RIGHT = 1UL << (46 - 1);

        /// <summary>
        /// Each trigger gets four bits in the order LOW, MED, HIGH, then the plain trigger: left
        /// uses bits 46-49 and right uses bits 50-53. Only the plain trigger bits have mapping
        /// codes (50 and 54, declared below).
        /// </summary>
        public const ulong JALRALIA_HID_BUTTON_LEFT_TRIGGER_LOW = 1UL << (47 - 1);
        public const ulong JALRALIA_HID_BUTTON_LEFT_TRIGGER_MED = 1UL << (48 - 1);
        public const ulong JALRALIA_HID_BUTTON_LEFT_TRIGGER_HIGH = 1UL << (49 - 1);
        public const ulong JALRALIA_HID_BUTTON_LEFT_TRIGGER = 1UL << (50 - 1);
        public const ulong JALRALIA_HID_BUTTON_RIGHT_TRIGGER_LOW = 1UL << (51 - 1);
        public const ulong JALRALIA_HID_BUTTON_RIGHT_TRIGGER_MED = 1UL << (52 - 1);
        public const ulong JALRALIA_HID_BUTTON_RIGHT_TRIGGER_HIGH = 1UL << (53 - 1);
        public const ulong JALRALIA_HID_BUTTON_RIGHT_TRIGGER = 1UL << (54 - 1);
        /// <summary>
        /// 64 equals the number of bits in the ulong masks, one per bit. The highest mask actually
        /// defined is bit 53.
        /// </summary>
        public const int XB_ELITE_MAX_MAPPED_BUTTONS = 64;              // + Left Stick + Right Stick + Left Trigger + Right Trigger
                                                                        // HID Gamepads

        public const int JALRALIA_HID_BUTTON_MAPPING_NONE = 0;
        /// <summary>
        /// HID mapping code n corresponds to mask 1UL &lt;&lt; (n - 1). For example, code 24 gives
        /// bit 23. NONE (0) has no corresponding bit.
        /// </summary>
        public const int JALRALIA_HID_BUTTON_MAPPING_1 = 1;
        public const int JALRALIA_HID_BUTTON_MAPPING_2 = 2;
        public const int JALRALIA_HID_BUTTON_MAPPING_3 = 3;
        public const int JALRALIA_HID_BUTTON_MAPPING_4 = 4;
        public const int JALRALIA_HID_BUTTON_MAPPING_5 = 5;
        public const int JALRALIA_HID_BUTTON_MAPPING_6 = 6;
        public const int JALRALIA_HID_BUTTON_MAPPING_7 = 7;
        public const int JALRALIA_HID_BUTTON_MAPPING_8 = 8;
        public const int JALRALIA_HID_BUTTON_MAPPING_9 = 9;
        public const int JALRALIA_HID_BUTTON_MAPPING_10 = 10;
        public const int JALRALIA_HID_BUTTON_MAPPING_11 = 11;
        public const int JALRALIA_HID_BUTTON_MAPPING_12 = 12;
        public const int JALRALIA_HID_BUTTON_MAPPING_13 = 13;
        public const int JALRALIA_HID_BUTTON_MAPPING_14 = 14;
        public const int JALRALIA_HID_BUTTON_MAPPING_15 = 15;
        public const int JALRALIA_HID_BUTTON_MAPPING_16 = 16;
        public const int JALRALIA_HID_BUTTON_MAPPING_17 = 17;
        public const int JALRALIA_HID_BUTTON_MAPPING_18 = 18;
        public const int JALRALIA_HID_BUTTON_MAPPING_19 = 19;
        public const int JALRALIA_HID_BUTTON_MAPPING_20 = 20;
        public const int JALRALIA_HID_BUTTON_MAPPING_21 = 21;
        public const int JALRALIA_HID_BUTTON_MAPPING_22 = 22;
        public const int JALRALIA_HID_BUTTON_MAPPING_23 = 23;
        public const int JALRALIA_HID_BUTTON_MAPPING_24 = 24;

        /// <summary>
        /// The hat codes 25-28 follow the 24 button codes with no gap and match the hat mask bits
        /// 24-27.
        /// </summary>
        public const int JALRALIA_HID_BUTTON_MAPPING_HAT_UP = 25;
        public const int JALRALIA_HID_BUTTON_MAPPING_HAT_DOWN = 26;
        public const int JALRALIA_HID_BUTTON_MAPPING_HAT_LEFT = 27;
        public const int JALRALIA_HID_BUTTON_MAPPING_HAT_RIGHT = 28;

        // Xbox
        public const int JALRALIA_XBOX_BUTTON_MAPPING_NONE = 0;
        /// <summary>
        /// For A through CONNECT, the mapping code is the Xbox mask bit plus one: A is bit 0 and
        /// code 1, VIEW is bit 6 and code 7, CONNECT is bit 11 and code 12. The Xbox bits 12-17
        /// have no mapping code here.
        /// </summary>
        public const int JALRALIA_XBOX_BUTTON_MAPPING_A = 1;
        public const int JALRALIA_XBOX_BUTTON_MAPPING_B = 2;
        public const int JALRALIA_XBOX_BUTTON_MAPPING_X = 3;
        public const int JALRALIA_XBOX_BUTTON_MAPPING_Y = 4;
        public const int JALRALIA_XBOX_BUTTON_MAPPING_LS = 5;
        public const int JALRALIA_XBOX_BUTTON_MAPPING_RS = 6;
        /// <summary>
        /// BACK and VIEW share the value 7, and START and MENU share 8. A C# switch over these
        /// constants therefore cannot list both names of a pair as separate cases, because that
        /// would be a duplicate case label.
        /// </summary>
        public const int JALRALIA_XBOX_BUTTON_MAPPING_BACK = 7;
        public const int JALRALIA_XBOX_BUTTON_MAPPING_VIEW = 7;
        public const int JALRALIA_XBOX_BUTTON_MAPPING_START = 8;
        public const int JALRALIA_XBOX_BUTTON_MAPPING_MENU = 8;
        public const int JALRALIA_XBOX_BUTTON_MAPPING_LTMB = 9;
        public const int JALRALIA_XBOX_BUTTON_MAPPING_RTMB = 10;
        public const int JALRALIA_XBOX_BUTTON_MAPPING_GUIDE = 11;
        public const int JALRALIA_XBOX_BUTTON_MAPPING_CONNECT = 12;

        /// <summary>
        /// The D-pad codes are defined as the hat codes, so Xbox and HID directions map to the same
        /// values 25-28.
        /// </summary>
        public const int JALRALIA_XBOX_BUTTON_MAPPING_DPAD_UP = JALRALIA_HID_BUTTON_MAPPING_HAT_UP;
        public const int JALRALIA_XBOX_BUTTON_MAPPING_DPAD_DOWN = JALRALIA_HID_BUTTON_MAPPING_HAT_DOWN;
        public const int JALRALIA_XBOX_BUTTON_MAPPING_DPAD_LEFT = JALRALIA_HID_BUTTON_MAPPING_HAT_LEFT;
        public const int JALRALIA_XBOX_BUTTON_MAPPING_DPAD_RIGHT = JALRALIA_HID_BUTTON_MAPPING_HAT_RIGHT;

        /// <summary>
        /// 50 and 54 are the plain trigger mask bits plus one (bits 49 and 53). The LOW, MED and
        /// HIGH trigger bits have no mapping code.
        /// </summary>
        public const int JALRALIA_HID_BUTTON_MAPPING_LEFT_TRIGGER = 50;
        public const int JALRALIA_HID_BUTTON_MAPPING_RIGHT_TRIGGER = 54;
        public const int JALRALIA_XBOX_BUTTON_MAPPING_LEFT_TRIGGER = JALRALIA_HID_BUTTON_MAPPING_LEFT_TRIGGER;     // Same as HID
        public const int JALRALIA_XBOX_BUTTON_MAPPING_RIGHT_TRIGGER = JALRALIA_HID_BUTTON_MAPPING_RIGHT_TRIGGER;  // Same as HID

        // Sticks
        public const int JALRALIA_HID_STICK_MAPPING_NONE = 0;
        /// <summary>
        /// There are four axes, then the same four inverted, so an inverted code is its plain code
        /// plus 4. For example, LEFT_X is 65 and LEFT_X_INVERTED is 69. MIN and MAX bound the range
        /// 65..72 for range checks.
        /// </summary>
        public const int JALRALIA_HID_STICK_MAPPING_LEFT_X = 65;
        public const int JALRALIA_HID_STICK_MAPPING_LEFT_Y = 66;
        public const int JALRALIA_HID_STICK_MAPPING_RIGHT_X = 67;
        public const int JALRALIA_HID_STICK_MAPPING_RIGHT_Y = 68;
        public const int JALRALIA_HID_STICK_MAPPING_LEFT_X_INVERTED = 69;
        public const int JALRALIA_HID_STICK_MAPPING_LEFT_Y_INVERTED = 70;
        public const int JALRALIA_HID_STICK_MAPPING_RIGHT_X_INVERTED = 71;
        public const int JALRALIA_HID_STICK_MAPPING_RIGHT_Y_INVERTED = 72;
        public const int JALRALIA_HID_STICK_MAPPING_MIN = JALRALIA_HID_STICK_MAPPING_LEFT_X;
        public const int JALRALIA_HID_STICK_MAPPING_MAX = JALRALIA_HID_STICK_MAPPING_RIGHT_Y_INVERTED;

        // Trigers
        public const int JALRALIA_HID_TRIGGER_MAPPING_NONE = 0;
        /// <summary>
        /// The trigger codes 73 and 74 start right after the highest stick code (72), so the
        /// button, stick and trigger code ranges do not overlap.
        /// </summary>
        public const int JALRALIA_HID_TRIGGER_MAPPING_LEFT = 73;
        public const int JALRALIA_HID_TRIGGER_MAPPING_RIGHT = 74;
        public const int JALRALIA_HID_TRIGGER_MAPPING_MIN = JALRALIA_HID_TRIGGER_MAPPING_LEFT;
        public const int JALRALIA_HID_TRIGGER_MAPPING_MAX = JALRALIA_HID_TRIGGER_MAPPING_RIGHT;
        public const int JALRALIA_HID_NUM_DEFLECTION_POINTS = 4;

        public const uint MACRO_TABLE_SIZE = 32760U;  // = ScanCodesOutputArraySize - MACRO_TABLE_SIZE for scan codes (32760), [32760;32767] - for mouse bindings

        /// <summary>
        /// The eight mouse directions use 32760-32767, directly after the scan-code range, ending
        /// at 2^15 - 1. Opposite directions sit on adjacent values: X left/right, Y up/down, wheel
        /// left/right, wheel up/down.
        /// </summary>
        public const uint MOUSE_X_LEFT = 32760U;
        public const uint MOUSE_X_RIGHT = 32761U;
        public const uint MOUSE_Y_UP = 32762U;
        public const uint MOUSE_Y_DOWN = 32763U;
        public const uint MOUSE_WHEEL_LEFT = 32764U;
        public const uint MOUSE_WHEEL_RIGHT = 32765U;
        public const uint MOUSE_WHEEL_UP = 32766U;
        public const uint MOUSE_WHEEL_DOWN = 32767U;

        /// <summary>
        /// The mouse buttons 248-252 fit in a single byte, unlike the mouse direction codes at
        /// 32760 and above.
        /// </summary>
        public const uint MOUSE_BTN_1 = 248;
        public const uint MOUSE_BTN_2 = 249;
        public const uint MOUSE_BTN_3 = 250;
        public const uint MOUSE_BTN_4 = 251;
        public const uint MOUSE_BTN_5 = 252;

        public const int XB_ELITE_MAX_PROFILES = 256;   // x255 + Default
        public const int XB_ELITE_MAXIMUM_THRESHOLDS = 3;

        public const int XB_ELITE_MAX_COMMANDS_PER_MACRO_STEP = 256;
        public const int XB_ELITE_MAX_SCAN_CODES_PER_MACRO_STEP = 32;

        public const int XB_ELITE_MAX_SLOTS = 4;                        // 4 controllers are supported at once

        // Commands (public only side)
        public const int XB_ELITE_COMMAND_GET_VERSION = 0;              // Get service driver version
        public const int XB_ELITE_COMMAND_GET_PROFILE_LIST = 1;         // Get list of profiles
        public const int XB_ELITE_COMMAND_GET_PROFILE = 2;              // Get specific profile
        public const int XB_ELITE_COMMAND_SET_PROFILE = 3;              // Set profile
        public const int XB_ELITE_COMMAND_DEL_PROFILES = 4;             // Delete all profiles
        public const int XB_ELITE_COMMAND_GET_CONTROLLER_LIST = 5;      // Get controller connection list
        public const int XB_ELITE_COMMAND_GET_CONTROLLER_STATE = 6;     // Get current controller state
        public const int XB_ELITE_COMMAND_SET_CONTROLLER_STATE = 7;     // Set controller state for button remmapper configuration mode
        public const int XB_ELITE_COMMAND_SET_VIBRATION = 8;            // Set current controller vibration

        /// <summary>
        /// The service flags and the driver flags are separate uint words, so bit 0 means a
        /// different thing in each. Test a value only against constants from its own group.
        /// </summary>
        public const uint XB_ELITE_SERVICE_FLAG_CHEATS_ENABLED = 1U << 0;

        /// <summary>
        /// The driver flags occupy bits 0-3, so a value with all four set is 0xF.
        /// </summary>
        public const uint XB_ELITE_DRIVER_FLAG_OS_64_BIT = 1U << 0;
        public const uint XB_ELITE_DRIVER_FLAG_WIRELESS_FILTER_REGISTERED = 1U << 1;
        public const uint XB_ELITE_DRIVER_FLAG_LOAD_IMAGE_NOTIFY_REGISTERED = 1U << 2;
        public const uint XB_ELITE_DRIVER_FLAG_HID_MINIPORTS_HOOKED = 1U << 3;

        public const int XB_ELITE_CONTROLLER_TYPE_XBOX_360 = 1;
        public const int XB_ELITE_CONTROLLER_TYPE_XBOX_ONE = 2;
        public const int XB_ELITE_CONTROLLER_TYPE_XBOX_ELITE = 3;
        public const int XB_ELITE_CONTROLLER_TYPE_DUALSHOCK4 = 4;
        public const int XB_ELITE_CONTROLLER_TYPE_DUALSHOCK3 = 5;
        public const int XB_ELITE_CONTROLLER_TYPE_PS3_ADAPTER = 6;
        /// <summary>
        /// 0xFFFFFFFF is outside the int range, so it cannot be an int constant like the types 1-6.
        /// Read as an int, the same bits give -1.
        /// </summary>
        public const uint XB_ELITE_CONTROLLER_TYPE_HID = 0xFFFFFFFF;

        public const int XB_ELITE_CONTROLLER_CONNECTION_TYPE_UNKNOWN = 0;
        public const int XB_ELITE_CONTROLLER_CONNECTION_TYPE_WIRED = 1;
        public const int XB_ELITE_CONTROLLER_CONNECTION_TYPE_WIRELESS = 2;
        public const int XB_ELITE_CONTROLLER_CONNECTION_TYPE_SYNTHETIC = 3;
        /// <summary>
        /// REPLUG (0xFF) lies outside the 0-3 range of the other connection types and, like the HID
        /// type, is declared uint.
        /// </summary>
        public const uint XB_ELITE_CONTROLLER_CONNECTION_TYPE_REPLUG = 0xFF;

        /// <summary>
        /// The battery kind values run 0-3, with UNKNOWN last.
        /// </summary>
        public const int XB_ELITE_CONTROLLER_BATTERY_KIND_NONE = 0;
        public const int XB_ELITE_CONTROLLER_BATTERY_KIND_STANDARD = 1;
        public const int XB_ELITE_CONTROLLER_BATTERY_KIND_RECHARGEABLE = 2;
        public const int XB_ELITE_CONTROLLER_BATTERY_KIND_UNKNOWN = 3;

        /// <summary>
        /// The charging states also run 0-3, with UNKNOWN as 3.
        /// </summary>
        public const int XB_ELITE_CONTROLLER_BATTERY_CHARGING_STATE_INACTIVE = 0;
        public const int XB_ELITE_CONTROLLER_BATTERY_CHARGING_STATE_ACTIVE = 1;
        public const int XB_ELITE_CONTROLLER_BATTERY_CHARGING_STATE_ERROR = 2;
        public const int XB_ELITE_CONTROLLER_BATTERY_CHARGING_STATE_UNKNOWN = 3;

        /// <summary>
        /// The battery levels rise with charge, from CRITICAL (0) to HIGH (3), so a numeric
        /// comparison orders them, for example LOW &lt; MEDIUM.
        /// </summary>
        public const int XB_ELITE_CONTROLLER_BATTERY_LEVEL_CRITICAL = 0;
        public const int XB_ELITE_CONTROLLER_BATTERY_LEVEL_LOW = 1;
        public const int XB_ELITE_CONTROLLER_BATTERY_LEVEL_MEDIUM = 2;
        public const int XB_ELITE_CONTROLLER_BATTERY_LEVEL_HIGH = 3;
    }
}
