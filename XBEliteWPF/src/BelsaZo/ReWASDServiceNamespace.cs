using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace BelsaZo
{
    /// <summary>
    /// Pack = 1 leaves no padding, so these 32 bytes are the whole record. The layout must match
    /// the service byte for byte.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct JALRALIA_KERNEL_REMAP_KeyboardOrMouse
    {
        /// <summary>
        /// A new struct holds a null array. Allocate exactly 32 bytes before marshaling.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32, ArraySubType = UnmanagedType.I1)]
        public byte[] UnmappedKeys;
    }   /// size: 32

    /// <summary>
    /// This uses the same layout rule as the keyboard record, but the unmapped set here is 128
    /// bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct JALRALIA_KERNEL_REMAP_Consumer
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128, ArraySubType = UnmanagedType.I1)]
        public byte[] UnmappedButtons;
    }   /// size: 128

    #region CONTROLLER_STATE

    /// <summary>
    /// This is a fixed 64-byte record: 16 bytes of button bits, 42 bytes of 16-bit values, 2 finger
    /// id bytes and 4 motor bytes. With Pack = 1 each field follows the previous one directly, so
    /// reordering or retyping a field moves every later offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_CONTROLLER_STATE_Gamepad
    {
        /// <summary>
        /// Two UInt64 elements are needed when marshaling. A new struct holds a null array here.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public UInt64[] Buttons;	// 128 bits
        /// <summary>
        /// Stick and tilt axes are signed, while the radii and triggers below are unsigned.
        /// </summary>
        public Int16 LeftStickX;
        public Int16 LeftStickY;
        public Int16 RightStickX;
        public Int16 RightStickY;
        public Int16 TiltX;
        public Int16 TiltY;
        public UInt16 LeftStickRadius;
        public UInt16 RightStickRadius;
        public UInt16 TiltRadius;
        public UInt16 LeftTrigger;
        public UInt16 RightTrigger;
        public Int16 GyroX;
        public Int16 GyroY;
        public Int16 GyroZ;
        public Int16 AccelX;
        public Int16 AccelY;
        public Int16 AccelZ;
        /// <summary>
        /// The finger ids are single bytes at offsets 50 and 51, so LeftFingerX starts at offset
        /// 52.
        /// </summary>
        public byte LeftFingerId;
        public byte RightFingerId;
        public UInt16 LeftFingerX;
        public UInt16 LeftFingerY;
        public UInt16 RightFingerX;
        public UInt16 RightFingerY;
        /// <summary>
        /// The four motor bytes sit at offsets 60 to 63, ending the record at 64 bytes.
        /// </summary>
        public byte LeftMotor;
        public byte RightMotor;
        public byte LeftTriggerMotor;
        public byte RightTriggerMotor;
    };

    /// <summary>
    /// 32 key bytes plus four 64-bit deltas give 64 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_CONTROLLER_STATE_KeyboardOrMouse
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32, ArraySubType = UnmanagedType.I1)]
        public byte[] Keys;
        /// <summary>
        /// Deltas are signed, so motion either way fits in one field.
        /// </summary>
        public Int64 MouseXDelta;
        public Int64 MouseYDelta;
        public Int64 WheelXDelta;
        public Int64 WheelYDelta;
    }

    /// <summary>
    /// Consumer state is 32 bytes, a quarter of the 128-byte unmapped consumer set.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_CONTROLLER_STATE_Consumer
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32, ArraySubType = UnmanagedType.I1)]
        public byte[] Buttons;
    };
    #endregion
    /// <summary>
    /// Values are implicit, so parabolic is 0 and also the default.
    /// </summary>
    public enum REWASD_CURVE_TYPE
    {
        XBEliteCurveParabolic,
        XBEliteCurveLinear,
    }

    /// <summary>
    /// Codes 0 to 31 are physical buttons shared by every brand. Brand names are aliases of the
    /// same values, so two names can print as each other and cannot both be case labels in one
    /// switch.
    /// </summary>
    public enum JALRALIA_GAMEPAD_BUTTON
    {
        JalraLiaGamepadButton1,
        JalraLiaGamepadButton2,
        JalraLiaGamepadButton3,
        JalraLiaGamepadButton4,
        JalraLiaGamepadLeftShoulder,
        JalraLiaGamepadRightShoulder,
        JalraLiaGamepadButton7,
        JalraLiaGamepadButton8,
        JalraLiaGamepadLeftThumb,
        JalraLiaGamepadRightThumb,
        JalraLiaGamepadButton11,
        JalraLiaGamepadButton12,	// 11	
        JalraLiaGamepadButton13,	// 12	
        JalraLiaGamepadButton14,	// 13	
        JalraLiaGamepadButton15,	// 14	
        JalraLiaGamepadButton16,	// 15	
        JalraLiaGamepadButton17,	// 16	
        JalraLiaGamepadButton18,	// 17	
        JalraLiaGamepadButton19,	// 18	
        JalraLiaGamepadButton20,	// 19	
        JalraLiaGamepadButton21,	// 20	
        JalraLiaGamepadButton22,	// 21	
        JalraLiaGamepadButton23,	// 22	
        JalraLiaGamepadButton24,	// 23	
        JalraLiaGamepadButton25,	// 24	
        JalraLiaGamepadButton26,	// 25	
        JalraLiaGamepadLeftTriggerDigital,	// 26
        JalraLiaGamepadRightTriggerDigital,	// 27
        JalraLiaGamepadDpadUp,	// 28	
        JalraLiaGamepadDpadDown,	// 29	
        JalraLiaGamepadDpadLeft,	// 30	
        JalraLiaGamepadDpadRight,	// 31	
        // Xbox	
        JalraLiaXboxButtonA = JalraLiaGamepadButton1,	// 0	
        JalraLiaXboxButtonB,	// 1	
        JalraLiaXboxButtonX,	// 2	
        JalraLiaXboxButtonY,	// 3	
        JalraLiaXboxButtonLS,	// 4	
        JalraLiaXboxButtonRS,	// 5	
        JalraLiaXboxButtonBack,	// 6	
        /// <summary>
        /// View aliases Back and Menu aliases Start: one code with two labels.
        /// </summary>
        JalraLiaXboxButtonView = JalraLiaXboxButtonBack, // 6
        JalraLiaXboxButtonStart,	// 7
        JalraLiaXboxButtonMenu = JalraLiaXboxButtonStart, // 7
        JalraLiaXboxButtonLTMB,	// 8
        JalraLiaXboxButtonRTMB,	// 9
        JalraLiaXboxButtonGuide,	// 10
        JalraLiaXboxButtonConnect,	// 11
        JalraLiaXboxButtonLUP,	// 12	
        JalraLiaXboxButtonRUP,	// 13	
        JalraLiaXboxButtonLLP,	// 14	
        JalraLiaXboxButtonRLP,	// 15	
        JalraLiaXboxButtonSlot,	// 16	
        JalraLiaXboxButtonLock,	// 17	
        JalraLiaXboxButtonProfile0,	// 18
        JalraLiaXboxButtonProfile1,	// 19
        // 20 .. 27 - Reserved
        JalraLiaXboxButtonDpadUp =	JalraLiaGamepadDpadUp, 	// 28
        JalraLiaXboxButtonDpadDown,	// 29	
        JalraLiaXboxButtonDpadLeft,	// 30	
        JalraLiaXboxButtonDpadRight,	// 31	
        // DualShock	
        JalraLiaDualshockButtonCross = JalraLiaGamepadButton1,	// 0	
        JalraLiaDualshockButtonCircle = JalraLiaGamepadButton2,	// 1	
        JalraLiaDualshockButtonSquare = JalraLiaGamepadButton3,	// 2	
        JalraLiaDualshockButtonTriangle = JalraLiaGamepadButton4,	// 3	
        JalraLiaDualshockButtonL1 = JalraLiaGamepadLeftShoulder,	// 4	
        JalraLiaDualshockButtonR1 = JalraLiaGamepadRightShoulder,	// 5	
        JalraLiaDualshockButtonShare,	// 6	
        JalraLiaDualshockButtonSelect = JalraLiaDualshockButtonShare, // 6
        JalraLiaDualshockButtonOptions,	// 7
        JalraLiaDualshockButtonStart = JalraLiaDualshockButtonOptions, // 7

        JalraLiaDualshockButtonL3 = JalraLiaGamepadLeftThumb, // 8
        JalraLiaDualshockButtonR3 = JalraLiaGamepadRightThumb,// 9

        JalraLiaDualshockButtonPS, // 10
        JalraLiaDualshockButtonTouchPad, // 11
        // Nintendo	
        JalraLiaNintendoButtonA = JalraLiaGamepadButton2,	// 1	
        JalraLiaNintendoButtonB = JalraLiaGamepadButton1,	// 0	
        JalraLiaNintendoButtonX = JalraLiaGamepadButton4,	// 3	
        JalraLiaNintendoButtonY = JalraLiaGamepadButton3,	// 2		
        JalraLiaNintendoButtonL = JalraLiaGamepadLeftShoulder,	// 4	
        /// <summary>
        /// R is implicit after L, so it is 5 and Plus ends at 7.
        /// </summary>
        JalraLiaNintendoButtonR,	// 5	
        JalraLiaNintendoButtonMinus,	// 6	
        JalraLiaNintendoButtonPlus,	// 7
        // 8, 9 - Reserved
        JalraLiaNintendoButtonHome = JalraLiaGamepadButton11,		// 10
        JalraLiaNintendoButtonCapture = JalraLiaGamepadButton12,	// 11

        // pseudobuttons
        JalraLiaGamepadLeftStick = 32,
        JalraLiaGamepadLeftStickLow,
        JalraLiaGamepadLeftStickMed,
        JalraLiaGamepadLeftStickHigh,
        JalraLiaGamepadLeftStickUp,
        JalraLiaGamepadLeftStickDown,
        JalraLiaGamepadLeftStickLeft,		// 38	
        JalraLiaGamepadLeftStickRight,		// 39	

        /// <summary>
        /// Mouse-stick names alias the left-stick codes 32 to 39 rather than adding new codes.
        /// </summary>
        JalraLiaGamepadMouseStick = JalraLiaGamepadLeftStick,	// 32	
        JalraLiaGamepadMouseStickLow = JalraLiaGamepadLeftStickLow,	// 33	
        JalraLiaGamepadMouseStickMed = JalraLiaGamepadLeftStickMed,	// 34	
        JalraLiaGamepadMouseStickHigh = JalraLiaGamepadLeftStickHigh, // 35	
        JalraLiaGamepadMouseStickUp = JalraLiaGamepadLeftStickUp,	// 36	
        JalraLiaGamepadMouseStickDown = JalraLiaGamepadLeftStickDown,	// 37	
        JalraLiaGamepadMouseStickLeft = JalraLiaGamepadLeftStickLeft,	// 38	
        JalraLiaGamepadMouseStickRight = JalraLiaGamepadLeftStickRight, // 39	

        /// <summary>
        /// The right stick is implicit after 39, so its group runs from 40 to 47.
        /// </summary>
        JalraLiaGamepadRightStick,
        JalraLiaGamepadRightStickLow,
        JalraLiaGamepadRightStickMed,
        JalraLiaGamepadRightStickHigh,
        JalraLiaGamepadRightStickUp,
        JalraLiaGamepadRightStickDown,
        JalraLiaGamepadRightStickLeft,		// 46	
        JalraLiaGamepadRightStickRight,		// 47	

        JalraLiaGamepadTilt,
        JalraLiaGamepadTiltLow,
        JalraLiaGamepadTiltMed,
        JalraLiaGamepadTiltHigh,
        JalraLiaGamepadTiltUp,		// 52	
        JalraLiaGamepadTiltDown,		// 53	
        JalraLiaGamepadTiltLeft,		// 54	
        JalraLiaGamepadTiltRight,		// 55	

        JalraLiaGamepadLeftTrigger,
        JalraLiaGamepadLeftTriggerLow,
        JalraLiaGamepadLeftTriggerMed,
        JalraLiaGamepadLeftTriggerHigh,

        JalraLiaGamepadRightTrigger, 	// 60	
        JalraLiaGamepadRightTriggerLow,	// 61	
        JalraLiaGamepadRightTriggerMed,	// 62	
        JalraLiaGamepadRightTriggerHigh, // 63	

        /// <summary>
        /// Gyro and accel groups are six codes each: base, three levels, Plus and Minus. For
        /// example, GyroX runs from 64 to 69.
        /// </summary>
        JalraLiaGamepadGyroX,
        JalraLiaGamepadGyroXLow,
        JalraLiaGamepadGyroXMed,
        JalraLiaGamepadGyroXHigh,
        JalraLiaGamepadGyroXPlus,		// 68	
        JalraLiaGamepadGyroXMinus,	// 69	

        JalraLiaGamepadGyroY,
        JalraLiaGamepadGyroYLow,
        JalraLiaGamepadGyroYMed,
        JalraLiaGamepadGyroYHigh,
        JalraLiaGamepadGyroYPlus,		// 74	
        JalraLiaGamepadGyroYMinus,	// 75	

        JalraLiaGamepadGyroZ,
        JalraLiaGamepadGyroZLow,
        JalraLiaGamepadGyroZMed,
        JalraLiaGamepadGyroZHigh,
        JalraLiaGamepadGyroZPlus,		// 80	
        JalraLiaGamepadGyroZMinus,	// 81	

        JalraLiaGamepadAccelX,  // 82
        JalraLiaGamepadAccelXLow,
        JalraLiaGamepadAccelXMed,
        JalraLiaGamepadAccelXHigh,
        JalraLiaGamepadAccelXPlus,	// 86	
        JalraLiaGamepadAccelXMinus, // 87	

        JalraLiaGamepadAccelY,	// 88	
        JalraLiaGamepadAccelYLow,
        JalraLiaGamepadAccelYMed,
        JalraLiaGamepadAccelYHigh,
        JalraLiaGamepadAccelYPlus,	// 92	
        JalraLiaGamepadAccelYMinus,	// 93	

        JalraLiaGamepadAccelZ, // 94	
        JalraLiaGamepadAccelZLow,
        JalraLiaGamepadAccelZMed = 96,
        JalraLiaGamepadAccelZHigh,
        JalraLiaGamepadAccelZPlus,	// 98	
        JalraLiaGamepadAccelZMinus,	// 99	

        /// <summary>
        /// Motor and touch codes 100 to 105 follow directly after the accel groups.
        /// </summary>
        JalraLiaGamepadLeftMotor,  // 100
        JalraLiaGamepadRightMotor, // 101
        JalraLiaGamepadLeftTriggerMotor, // 102
        JalraLiaGamepadRightTriggerMotor, // 103
        JalraLiaGamepadTouchOneFinger, // 104
        JalraLiaGamepadTouchTwoFingers, // 105

        /// <summary>
        /// The combined gyro group starts at 106, and GyroYZMinus ends the enum at 112.
        /// </summary>
        JalraLiaGamepadGyro, // 106		
        JalraLiaGamepadGyroYZ,
        JalraLiaGamepadGyroLow,
        JalraLiaGamepadGyroMed,
        JalraLiaGamepadGyroHigh,
        JalraLiaGamepadGyroYZPlus, // 111
        JalraLiaGamepadGyroYZMinus, // 112

        // The hardware remap targets the compiler writes into the kernel remap's button table.
        // These values are this program's own: the internal triggers and first paddles are the
        // digital trigger and upper paddle codes above, and the unmapped target is a code past
        // every button.
        BTN__INTERNAL_TRIGGER_L2 = JalraLiaGamepadLeftTriggerDigital, // 26
        BTN__INTERNAL_TRIGGER_R2 = JalraLiaGamepadRightTriggerDigital, // 27
        BTN__INTERNAL_PADDLE_LEFT1 = JalraLiaXboxButtonLUP, // 12
        BTN__INTERNAL_PADDLE_RIGHT1 = JalraLiaXboxButtonRUP, // 13
        BTN__UNMAPPED = 0x7F,
    }

    /// <summary>
    /// The positions of the digital trigger buttons in the kernel remap's button table.
    /// </summary>
    public enum XInputButton
    {
        LT = JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftTriggerDigital,
        RT = JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightTriggerDigital,
    }

    /// <summary>
    /// What an axis of the kernel remap reads. 0, the value of a blank remap, leaves the axis its
    /// own; NORMAL names the left stick's axes and ALT2 the right stick's, so a swapped stick
    /// reads the other's. The values are this program's own.
    /// </summary>
    public enum DISC_SOFT_AXIS : byte
    {
        XINPUT_AXIS_NONE = 1,
        XINPUT_AXIS_NORMAL_X = 2,
        XINPUT_AXIS_NORMAL_Y = 3,
        XINPUT_AXIS_INV_X = 4,
        XINPUT_AXIS_INV_Y = 5,
        XINPUT_AXIS_ALT2_X = 6,
        XINPUT_AXIS_ALT2_Y = 7,
        XINPUT_AXIS_INV_ALT2_X = 8,
        XINPUT_AXIS_INV_ALT2_Y = 9,
        /// <summary>
        /// A trigger that stays analog; SOFT1 and SOFT2 make it follow the right and left internal
        /// trigger.
        /// </summary>
        XINPUT_AXIS_ANALOG = 10,
        XINPUT_AXIS_SOFT1 = 11,
        XINPUT_AXIS_SOFT2 = 12,
    }

    /// <summary>
    /// The virtual trigger variables (MacroCompiler.VarVirtualLeftTrigger / Right) a hardware
    /// trigger macro works in.
    /// </summary>
    public enum DISC_SOFT_GAMEPAD_TRIGGER : byte
    {
        DS_GAMEPAD_TRIGGER_LEFT = 4,
        DS_GAMEPAD_TRIGGER_RIGHT = 5,
    }

    /// <summary>
    /// Feature flags of a macro and of its mode (REWASD_CONTROLLER_PROFILE.FeatureFlags),
    /// combined with |; the compiler also writes 4 (a real remap), 16 (a toggle shift) and 32 as
    /// numbers. ADVANCED, a mapping that needs the advanced mapping feature, is this program's own
    /// value.
    /// </summary>
    [Flags]
    public enum DISC_SOFT_WASD_CONTROLLER_ADDITIONAL_FLAGS : uint
    {
        ADVANCED = 1,
    }

    /// <summary>
    /// The feature flag of a binding that has none of its own: the 32 the main pass writes as a
    /// number in the same place.
    /// </summary>
    [Flags]
    public enum REWASD_PROFILE_FEATURE_FLAGS : uint
    {
        REWASD_FLAGS_BIND_SHIFTTOUCH = 32,
    }

    /// <summary>
    /// The activator flags of a macro (REWASD_BUTTON_MACRO.ActivatorFlags), combined with |: the
    /// values the main pass writes as numbers in the same place (4 for a stick or gyro deflection,
    /// 16 for rumble, 2 for a gyro Y/Z direction outside tilt mode).
    /// </summary>
    [Flags]
    public enum REWASD_MACRO_ACTIVATOR_TYPE_MODIFY : byte
    {
        REWASD_MACRO_ACTIVATOR_TYPE_MODIFY_YZ = 2,
        REWASD_MACRO_ACTIVATOR_TYPE_MODIFY_SET_DEFLECTION = 4,
        REWASD_MACRO_ACTIVATOR_TYPE_MODIFY_RUMBLE = 16,
    }

    /// <summary>
    /// The activator flag a shift layer's stick-to-mouse macro takes where the main layer's takes
    /// 4: the same value.
    /// </summary>
    public enum REWASD_MACRO_ACTIVATOR_SHIFT : byte
    {
        REWASD_MACRO_ACTIVATOR_SHIFT_1 = 4,
    }

    /// <summary>
    /// Command codes are implicit from 0 up to m_get_left_finger at 38. Inserting or moving a
    /// member above an explicit value renumbers the commands after it.
    /// </summary>
    public enum REWASD_MACRO_COMMAND
    {
        m_ret,
        m_reset_and_ret,
        m_key_down,
        m_key_up,
        m_pause_ushort,
        m_pause_ulong,
        m_pause_var,
        m_stop_press_macro,
        m_stop_press_macro_and_ret,
        m_stop_press_macro_reset_and_ret,
        m_stop_release_macro,

        m_goto_rel,
        m_goto_abs,
        m_goto_var,
        m_call_rel,
        m_call_abs,
        m_loop,

        m_get_press_time,
        m_get_release_time,

        m_if_button_pressed,
        m_if_button_released,

        m_get_left_trigger,
        m_get_right_trigger,

        m_get_left_stick_x,
        m_get_left_stick_y,
        m_get_left_stick_radius,

        m_get_right_stick_x,
        m_get_right_stick_y,
        m_get_right_stick_radius,

        m_get_gyro_x,
        m_get_gyro_y,
        m_get_gyro_z,

        m_get_accel_x,
        m_get_accel_y,
        m_get_accel_z,

        m_get_tilt_x,
        m_get_tilt_y,
        m_get_tilt_radius,

        m_get_left_finger,
        /// <summary>
        /// The explicit 40 leaves 39 without a command, and 42 below likewise leaves 41 unused.
        /// </summary>
        m_get_right_finger = 40,

        /// <summary>
        /// Numbering restarts at 42 here, so changes to members above this line cannot shift the
        /// ones after it.
        /// </summary>
        m_get_left_motor = 42,	//42
        m_get_right_motor,
        m_get_left_trigger_motor,
        m_get_right_trigger_motor,

        m_left_motor_rumble,	//46
        m_right_motor_rumble,
        m_left_trigger_rumble,
        m_right_trigger_rumble,

        /// <summary>
        /// The _var rumble forms start at 50, four after the fixed forms at 46.
        /// </summary>
        m_left_motor_rumble_var,	//50
        m_right_motor_rumble_var,
        m_left_trigger_rumble_var,
        m_right_trigger_rumble_var,

        /// <summary>
        /// From here on every code is implicit from 54, so member order is part of the encoding.
        /// </summary>
        m_mouse_x_left,
        m_mouse_x_right,
        m_mouse_y_up,
        m_mouse_y_down,
        m_wheel_left,
        m_wheel_right,
        m_wheel_up,
        m_wheel_down,

        m_mouse_abs,

        m_virtual_key_down,
        m_virtual_key_up,

        m_virtual_left_trigger_press,
        m_virtual_left_trigger_release,

        m_virtual_right_trigger_press,
        m_virtual_right_trigger_release,

        m_virtual_left_stick_left,
        m_virtual_left_stick_right,
        m_virtual_left_stick_up,
        m_virtual_left_stick_down,

        m_virtual_right_stick_left,
        m_virtual_right_stick_right,
        m_virtual_right_stick_up,
        m_virtual_right_stick_down,

        m_virtual_gyro_x_plus,
        m_virtual_gyro_x_minus,

        m_virtual_gyro_y_plus,
        m_virtual_gyro_y_minus,

        m_virtual_gyro_z_plus,
        m_virtual_gyro_z_minus,

        m_virtual_accel_x_plus,
        m_virtual_accel_x_minus,

        m_virtual_accel_y_plus,
        m_virtual_accel_y_minus,

        m_virtual_accel_z_plus,
        m_virtual_accel_z_minus,


        m_virtual_left_finger_left,
        m_virtual_left_finger_right,
        m_virtual_left_finger_up,
        m_virtual_left_finger_down,

        m_virtual_right_finger_left,
        m_virtual_right_finger_right,
        m_virtual_right_finger_up,
        m_virtual_right_finger_down,

        m_virtual_left_trigger_abs,
        m_virtual_right_trigger_abs,

        m_virtual_left_stick_x_abs,
        m_virtual_left_stick_y_abs,
        m_virtual_right_stick_x_abs,
        m_virtual_right_stick_y_abs,

        m_virtual_gyro_x_abs,
        m_virtual_gyro_y_abs,
        m_virtual_gyro_z_abs,

        m_virtual_accel_x_abs,
        m_virtual_accel_y_abs,
        m_virtual_accel_z_abs,

        m_virtual_left_finger_x_abs,
        m_virtual_left_finger_y_abs,
        m_virtual_right_finger_x_abs,
        m_virtual_right_finger_y_abs,

        m_var_set_ushort,
        m_var_set_ulong,

        m_var_add_ushort,
        m_var_add_ulong,

        m_var_sub_ushort,
        m_var_sub_ulong,

        m_var_mul_ushort,
        m_var_mul_ulong,

        m_var_div_ushort,
        m_var_div_ulong,


        m_if_var_ge_ushort,
        m_if_var_ge_ulong,

        m_if_var_less_ushort,
        m_if_var_less_ulong,

        m_if_var_equal_ushort,
        m_if_var_equal_ulong,


        m_var_set_var,

        m_var_add_var,
        m_var_sub_var,
        m_var_mul_var,
        m_var_div_var,

        m_if_var_ge_var,
        m_if_var_less_var,
        m_if_var_equal_var,

        m_var_neg,
        m_var_mod,
        m_var_invert,

        m_if_var_positive,
        m_if_var_negative,

        m_broadcast,

        /// <summary>
        /// Mode numbers 0 to 4 give five tests, the same count as the HID_BUTTON_SHIFT_TYPE values.
        /// </summary>
        m_if_shift_mode_0,
        m_if_shift_mode_1,
        m_if_shift_mode_2,
        m_if_shift_mode_3,
        m_if_shift_mode_4,

        m_consumer_key_down,
        m_consumer_key_up,

        m_power_down,

        m_rand_short,
        m_scale_stick_to_rectangle,

        m_set_led_var,
        m_set_user_leds,

        // profile variables functions
        m_get_profile_variable,
        m_set_profile_variable,

        // get mouse delta functions
        m_get_mouse_x_delta,
        m_get_mouse_y_delta,
        m_get_wheel_x_delta,
        m_get_wheel_y_delta,

        // left and right stick raw value calibration functions
        m_calibrate_left_stick,
        m_calibrate_right_stick,
        m_calibrate_tilt,

        // calculate radius from x and y
        m_calc_radius,

        // print var's to log
        m_print_var,

        // absolute jumps.
        m_goto_abs_ulong,
        m_call_abs_ulong,

        // connect/disconnect controller to/from host
        m_connect,
        m_disconnect,

        // scale deflection function
        m_scale_deflection,

        // enable & disable profile functions
        m_enable_profile,
        m_disable_profile,

        // bit functions
        m_bit_set,
        m_bit_reset,
        m_is_bit_set,
        m_is_bit_not_set,
        m_profile_bit_set,
        m_profile_bit_reset,
        m_is_profile_bit_set,
        m_is_profile_bit_not_set,

        // Initialize circular buffer
        m_init_cyclic_buffer,
        // Add element to circular buffer
        m_add_to_cyclic_buffer,

        m_set_led,

        /// <summary>
        /// m_nop is last, so any member added before it changes its code.
        /// </summary>
        m_nop,

        // Names the macro compilers use for codes above; the values are the ones that the same
        // byte code has where it is written with numbers.
        m_jmp = 11,
        REWASD_MACRO_IC_FIRST = 23,
        REWASD_MACRO_IC_LAST_NUMBER = 24,
        REWASD_MACRO_HW_PRESS_BUTTON_INDEX = 25,
        REWASD_COMMAND_MODIFY_VIRTUAL_LY_REL = 23,
        REWASD_COMMAND_MODIFY_VIRTUAL_LZ_REL = 24,
        REWASD_COMMAND_MODIFY_VIRTUAL_LX_REL = 25,
        REWASD_COMMAND_MODIFY_VIRTUAL_RY_REL = 26,
        REWASD_COMMAND_MODIFY_VIRTUAL_RZ_REL = 27,
        REWASD_COMMAND_MODIFY_VIRTUAL_RX_REL = 28,
        REWASD_COMMAND_VIRTUAL_GAMEPAD_LEFT_STICK_RIGHT = 99,
        REWASD_COMMAND_VIRTUAL_GAMEPAD_LEFT_STICK_DOWN = 100,
        REWASD_COMMAND_VIRTUAL_GAMEPAD_RIGHT_STICK_RIGHT = 101,
        REWASD_COMMAND_VIRTUAL_GAMEPAD_RIGHT_STICK_DOWN = 102,
        REWASD_MACRO_VIRT_LEFT_STICK_X = 99,
        REWASD_MACRO_VIRT_LEFT_STICK_Y = 100,
        REWASD_MACRO_VIRT_RIGHT_STICK_X = 101,
        REWASD_MACRO_VIRT_RIGHT_STICK_Y = 102,

        // Hardware triggers and motors relayed to the virtual gamepad, as the trigger and motor
        // builders (MacroCompiler.VirtualButtonsAndRelativeStick.cs) read their arguments: the
        // hardware trigger reads, the virtual trigger writes (absolute-axis commands), the virtual
        // motor reads, the hardware motor writes (the _var form, and the fixed form for off). The
        // LOW/HIGH_THRESHOLD names are the two variables the motor relay keeps the previous and
        // current value in. The choice of commands and variables is this program's own; light is
        // the right motor, heavy the left.
        REWASD_MACRO_HW_PRESS_TRIGGER_LEFT = m_get_left_trigger,
        REWASD_MACRO_HW_PRESS_TRIGGER_RIGHT = m_get_right_trigger,
        REWASD_MACRO_VIRT_LEFT_TRIGGER_SET_DIGITAL = m_virtual_left_trigger_abs,
        REWASD_MACRO_VIRT_RIGHT_TRIGGER_SET_DIGITAL = m_virtual_right_trigger_abs,
        REWASD_MACRO_VIRT_GET_GAMEPAD_LIGHT_MOTOR_VALUE = m_get_right_motor,
        REWASD_MACRO_VIRT_GET_GAMEPAD_HEAVY_MOTOR_VALUE = m_get_left_motor,
        REWASD_MACRO_HW_SET_GAMEPAD_LIGHT_MOTOR_VALUE = m_right_motor_rumble_var,
        REWASD_MACRO_HW_SET_GAMEPAD_HEAVY_MOTOR_VALUE = m_left_motor_rumble_var,
        REWASD_MACRO_HW_SET_GAMEPAD_LIGHT_MOTOR_VALUE_OFF = m_right_motor_rumble,
        REWASD_MACRO_HW_SET_GAMEPAD_HEAVY_MOTOR_VALUE_OFF = m_left_motor_rumble,
        REWASD_MACRO_VIRT_GET_GAMEPAD_LIGHT_MOTOR_LOW_THRESHOLD = 162,
        REWASD_MACRO_VIRT_GET_GAMEPAD_LIGHT_MOTOR_HIGH_THRESHOLD = 163,
        REWASD_MACRO_VIRT_GET_GAMEPAD_HEAVY_MOTOR_LOW_THRESHOLD = 164,
        REWASD_MACRO_VIRT_GET_GAMEPAD_HEAVY_MOTOR_HIGH_THRESHOLD = 165,
    }

    /// <summary>
    /// Max aliases Type4, so an inclusive run from None to Max covers five values. Max is not a
    /// member of its own.
    /// </summary>
    public enum HID_BUTTON_SHIFT_TYPE
    {
        HidButtonShiftTypeNone,
        HidButtonShiftType1,
        HidButtonShiftType2,
        HidButtonShiftType3,
        HidButtonShiftType4,
        HidButtonShiftTypeMax = HidButtonShiftType4,
    }
}
