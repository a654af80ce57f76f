/*
 * Declares the binary layouts of the requests and replies exchanged with the background service
 * over its pipe. Each one is a sequential struct with Pack = 1, so its byte size is the plain sum
 * of its fields and no padding is inserted. Requests open with REWASD_REQUEST_HEADER and replies
 * with REWASD_RESPONSE_HEADER, followed by fixed fields and fixed-length arrays whose lengths are
 * set by SizeConst. A default struct leaves those arrays null, so most types offer
 * CreateBlankInstance, which allocates every array, nested ones included, at exactly its declared
 * length. The table types take a two-part index, turn it into one flat index, and return a
 * reference, so writes go into the stored element.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace BelsaZo
{
    /// <summary>
    /// Request and reply structures of the background service's pipe protocol. Every request
    /// starts with REWASD_REQUEST_HEADER and every reply with REWASD_RESPONSE_HEADER; the sizes and
    /// offsets are listed in Infrastructure/XBEliteService/ServiceStructSizes.cs. A structure that
    /// holds a union (controller state, kernel remap) keeps each view of the union as its own
    /// field, so its marshalled size is larger than its size on the pipe: the union part is
    /// written and read by hand (GetBytes / FillWithBytes in Utils/Extensions), by device type.
    /// </summary>
    public enum REWASD_COMMAND : uint
    {
        /// <summary>
        /// Every member has an explicit number, so reordering the members keeps their values;
        /// renumbering or inserting one changes the number sent for a command. The enum is uint,
        /// the same width as REWASD_REQUEST_HEADER.Command.
        /// </summary>
        REWASD_CMD_GET_VERSION = 0,
        REWASD_CMD_GET_PROFILE_INFO = 1,
        REWASD_CMD_GET_PROFILE = 2,
        REWASD_CMD_ADD_PROFILE = 3,
        REWASD_CMD_DEL_PROFILES = 4,
        REWASD_CMD_GET_CONTROLLER_LIST = 5,
        REWASD_CMD_GET_CONTROLLER_STATE = 6,
        REWASD_CMD_SET_CONTROLLER_STATE = 7,
        REWASD_CMD_SET_VIBRATION = 8,
        REWASD_CMD_GET_PROFILE_STATE = 9,
        REWASD_CMD_SET_PROFILE_STATE = 10,
        REWASD_CMD_SET_CONTROLLER_OPTIONS = 11,
        REWASD_CMD_SET_LED = 12,
        REWASD_CMD_LICENSE_CONTROL = 13,
    }

    public enum REWASD_ERROR : uint
    {
        /// <summary>
        /// Zero is the success value and every other member is a distinct non-zero code; the enum
        /// is uint, the same width as REWASD_RESPONSE_HEADER.Status.
        /// </summary>
        REWASD_ERROR_OK = 0,
        REWASD_ERROR_INVALID_PARAMETER = 1,
        REWASD_ERROR_NOT_FOUND = 2,
        REWASD_ERROR_ACCESS_DENIED = 3,
        REWASD_ERROR_UNKNOWN_COMMAND = 4,
        REWASD_ERROR_MAPPING_EXPORT_NOT_ALLOWED = 5,
    }

    /// <summary>
    /// Device type codes as the service reports them. The gamepad codes and the keyboard, mouse,
    /// consumer and HID codes are the ones ControllerTypeExtensions.ConvertEnumToPhysicalType
    /// gives.
    /// </summary>
    public enum PhysicalType : uint
    {
        /// <summary>
        /// A zeroed Type field reads as Unknown, so an unfilled slot in any of the 15-entry Type
        /// arrays compares equal to this member.
        /// </summary>
        Unknown = 0,
        IDPS4 = 7,
        IDSW = 9,
        IDJOY = 11,
        IDJOY2 = 12,
        /// <summary>
        /// Each interface code below is this bit ORed with a gamepad code: 0x40000000 | 7 gives
        /// IDPS4Interface 0x40000007, | 11 gives IDJOYInterface 0x4000000B and | 12 gives
        /// IDJOY2Interface 0x4000000C. IDSW has no such counterpart.
        /// </summary>
        Virtual = 0x40000000,
        IDPS4Interface = 0x40000007,
        IDJOYInterface = 0x4000000B,
        IDJOY2Interface = 0x4000000C,
        /// <summary>
        /// The high bit 0x80000000 sets these codes apart from the gamepad codes; Mouse and
        /// Consumer follow as 0x80000001 and 0x80000002.
        /// </summary>
        Keyboard = 0x80000000,
        Mouse = 0x80000001,
        Consumer = 0x80000002,
        /// <summary>
        /// All 32 bits are set, so this value also carries the high bit: testing bit 31 alone does
        /// not single out Keyboard, Mouse and Consumer.
        /// </summary>
        Gamepad = 0xFFFFFFFF,
    }

    /// <summary>
    /// A flags enum with only bit 0 defined; it is uint, the same width as
    /// REWASD_SET_LED_REQUEST.Flags.
    /// </summary>
    [Flags]
    public enum LedFlagsEnum : uint
    {
        LED_FLAGS_SET = 1,
    }

    public static class GeneratorUtils
    {
        /// <summary>
        /// Fills each slot with new T(). For a reference type every slot becomes its own object
        /// instead of null. For a struct, new T() is the zeroed default, so the loop leaves the
        /// array as it was and array fields inside those structs stay null. A length of 0 gives an
        /// empty array, and a negative length throws when the array is created.
        /// </summary>
        public static T[] CreateInitializedArray<T>(int length) where T : new()
        {
            T[] array = new T[length];
            for (int i = 0; i < length; i++)
            {
                array[i] = new T();
            }
            return array;
        }
    }

    /// <summary>
    /// 8 bytes: Size, then Command, each a UInt32.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_REQUEST_HEADER
    {
        public UInt32 Size;
        public UInt32 Command;
    }

    /// <summary>
    /// 8 bytes: Size, then Status, each a UInt32.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_RESPONSE_HEADER
    {
        public UInt32 Size;
        public UInt32 Status;
    }

    #region Shared records

    /// <summary>
    /// 4 bytes: two UInt16 values.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT
    {
        public UInt16 TravelDistance;
        public UInt16 NewValue;
    }

    /// <summary>
    /// Four points per axis at 4 bytes each give 16 bytes per axis and 32 per curve; the gamepad
    /// remap view holds two of these curves inline.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct JALRALIA_GAMEPAD_STICK_DEFLECTION
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT[] HorizontalPoint;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT[] VerticalPoint;

        /// <summary>
        /// Both arrays get exactly the four elements SizeConst declares, all zero; without this the
        /// arrays would be null.
        /// </summary>
        public static JALRALIA_GAMEPAD_STICK_DEFLECTION CreateBlankInstance()
        {
            return new JALRALIA_GAMEPAD_STICK_DEFLECTION()
            {
                HorizontalPoint = new JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT[4],
                VerticalPoint = new JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT[4]
            };
        }
    }

    /// <summary>
    /// The byte sum is Flags 4 + Buttons 32 + six axis and trigger bytes 6 + two curves 64 +
    /// Reserved 22 = 128, which fills the whole union width. Example of a Buttons entry: sending
    /// source button 3 to destination button 0 stores 1 in Buttons[3].
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct JALRALIA_KERNEL_REMAP_Gamepad
    {
        public UInt32 Flags;
        /// <summary>
        /// One entry per source button 0..31: destination button index + 1, 0 for none.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] Buttons;
        public byte LeftStickX;
        public byte LeftStickY;
        public byte RightStickX;
        public byte RightStickY;
        public byte LeftTrigger;
        public byte RightTrigger;
        public JALRALIA_GAMEPAD_STICK_DEFLECTION LeftStickCurve;
        public JALRALIA_GAMEPAD_STICK_DEFLECTION RightStickCurve;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public byte[] Reserved;
    }   /// size: 128

    /// <summary>
    /// A union on the pipe (128 bytes): the view that counts is picked by the device type.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct JALRALIA_KERNEL_REMAP
    {
        /// <summary>
        /// The three views are separate fields here, so Marshal.SizeOf of this struct is their sum
        /// and larger than the 128-byte union. Keep the view that matches the controller's type
        /// filled.
        /// </summary>
        public JALRALIA_KERNEL_REMAP_Gamepad Gamepad;
        public JALRALIA_KERNEL_REMAP_KeyboardOrMouse KeyboardOrMouse;
        public JALRALIA_KERNEL_REMAP_Consumer Consumer;

        /// <summary>
        /// Fills every view: Gamepad gets 32 button bytes, two blank curves and 22 reserved bytes,
        /// KeyboardOrMouse gets a 32-byte UnmappedKeys and Consumer a 128-byte UnmappedButtons. Any
        /// view can then be written without meeting a null array.
        /// </summary>
        public static JALRALIA_KERNEL_REMAP CreateBlankInstance()
        {
            return new JALRALIA_KERNEL_REMAP()
            {
                Gamepad = new JALRALIA_KERNEL_REMAP_Gamepad()
                {
                    Buttons = new byte[32],
                    LeftStickCurve = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance(),
                    RightStickCurve = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance(),
                    Reserved = new byte[22]
                },
                KeyboardOrMouse = new JALRALIA_KERNEL_REMAP_KeyboardOrMouse() { UnmappedKeys = new byte[32] },
                Consumer = new JALRALIA_KERNEL_REMAP_Consumer() { UnmappedButtons = new byte[128] }
            };
        }
    }

    /// <summary>
    /// The profile's remap table: 15 controllers by 5 modes (main and four shifts), indexed as
    /// [controllerIndex, modeIndex].
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct JALRALIA_KERNEL_REMAP_TABLE
    {
        /// <summary>
        /// 15 matches the 15-entry per-controller arrays of REWASD_CONTROLLER_PROFILE (Type, Id,
        /// sensitivities, deltas, PowerDownTimeout).
        /// </summary>
        public const int Controllers = 15;
        /// <summary>
        /// 5 matches the five entries of FeatureFlags and NumMacroButtons.
        /// </summary>
        public const int Modes = 5;

        /// <summary>
        /// 75 entries at 128 bytes each on the pipe, 9600 bytes in all.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Controllers * Modes)]
        public JALRALIA_KERNEL_REMAP[] Items;

        /// <summary>
        /// Flat index = controllerIndex * 5 + modeIndex; for example [2, 3] is Items[13] and [14,
        /// 4] is Items[74], the last entry. The element is returned by ref, so table[c,
        /// m].Gamepad.Flags = x changes the stored element rather than a copy. Only the flat index
        /// is bounds-checked, so [0, 5] reaches the same entry as [1, 0].
        /// </summary>
        public ref JALRALIA_KERNEL_REMAP this[int controllerIndex, int modeIndex] => ref Items[controllerIndex * Modes + modeIndex];
    }

    /// <summary>
    /// Three thresholds (low, medium, high) for each of 15 controllers: [controllerIndex, level].
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_THRESHOLDS
    {
        /// <summary>
        /// 45 = 15 controllers × 3 levels, 90 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 45)]
        public UInt16[] Items;

        /// <summary>
        /// Flat index = controllerIndex * 3 + level; for example [4, 2] is Items[14]. A level above
        /// 2 spills into the next controller's slots, since only the flat index is checked.
        /// </summary>
        public ref UInt16 this[int controllerIndex, int level] => ref Items[controllerIndex * 3 + level];
    }   /// size: 90

    /// <summary>
    /// 4 bytes; each mask table holds 16 of these.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_BUTTON_MASK
    {
        public UInt16 ButtonAndFlags;
        public UInt16 ControllerMask;
    }

    /// <summary>
    /// Four shift modes by four buttons: [shiftIndex, buttonIndex].
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_BUTTON_MASK_TABLE
    {
        /// <summary>
        /// 16 = 4 shift modes × 4 buttons, 64 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public REWASD_BUTTON_MASK[] Items;

        /// <summary>
        /// Flat index = shiftIndex * 4 + buttonIndex; for example [3, 3] is Items[15]. A
        /// buttonIndex above 3 reaches the next shift's entries. The element is returned by ref, so
        /// field writes are stored.
        /// </summary>
        public ref REWASD_BUTTON_MASK this[int shiftIndex, int buttonIndex] => ref Items[shiftIndex * 4 + buttonIndex];
    }   /// size: 64

    /// <summary>
    /// One compiled macro of the profile: where its press and release byte code start in
    /// REWASD_CONTROLLER_PROFILE.Macros (byte offsets), then the 24-byte header the compiler's
    /// macro-table writers (MacroCompiler.AddMacrosToList and its twins) fill: the four input codes
    /// that fire it (a button index + 1, a scan-code index or a virtual button id; 0 for none),
    /// the controller bitmask of each, the binding type (161 for a binding of its own), a binding
    /// parameter, the activator flags (REWASD_MACRO_ACTIVATOR_TYPE_MODIFY), the mode it belongs
    /// to (0 main, 1-4 the shifts) and whether it runs whatever the mode (the always-running
    /// managers, the zero-rumble macro that stops a rumble).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_BUTTON_MACRO
    {
        /// <summary>
        /// Offsets into the 131072-byte Macros array, so they range over 0..131071. Record sum: 4 +
        /// 4 + KeyCode 8 + ControllerMask 8 + BindingType 2 + BindingParam 2 + four single bytes 4
        /// = 32.
        /// </summary>
        public UInt32 PressMacro;
        public UInt32 ReleaseMacro;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public UInt16[] KeyCode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public UInt16[] ControllerMask;
        public UInt16 BindingType;
        public UInt16 BindingParam;
        public byte ActivatorFlags;
        public byte Mode;
        /// <summary>
        /// U1 marshals this bool as one byte instead of the default four-byte Win32 BOOL, which
        /// keeps the record at 32 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool IsAnyMode;
        public byte Reserved;
    }   /// size: 32

    /// <summary>
    /// A union on the pipe (64 bytes): gamepad, keyboard/mouse or consumer, by device type.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_CONTROLLER_STATE
    {
        /// <summary>
        /// As in the remap union, the three views sit side by side here, while the pipe carries a
        /// single 64-byte block holding one of them.
        /// </summary>
        public REWASD_CONTROLLER_STATE_Gamepad Gamepad;
        public REWASD_CONTROLLER_STATE_KeyboardOrMouse KeyboardOrMouse;
        public REWASD_CONTROLLER_STATE_Consumer Consumer;

        /// <summary>
        /// Gamepad.Buttons gets two UInt64 values (128 bits); KeyboardOrMouse.Keys and
        /// Consumer.Buttons get 32 bytes (256 bits) each.
        /// </summary>
        public static REWASD_CONTROLLER_STATE CreateBlankInstance()
        {
            return new REWASD_CONTROLLER_STATE()
            {
                Gamepad = new REWASD_CONTROLLER_STATE_Gamepad() { Buttons = new UInt64[2] },
                KeyboardOrMouse = new REWASD_CONTROLLER_STATE_KeyboardOrMouse() { Keys = new byte[32] },
                Consumer = new REWASD_CONTROLLER_STATE_Consumer() { Buttons = new byte[32] }
            };
        }
    }

    /// <summary>
    /// CharSet.Unicode with ArraySubType U2 makes every char of ContainerDescription two bytes
    /// wide, so 108 chars take 216 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct REWASD_CONTROLLER_INFO
    {
        /// <summary>
        /// Sum: Id 8 + Type 4 + VendorId 2 + ProductId 2 + ContainerId 16 + description 216 = 248.
        /// </summary>
        public UInt64 Id;
        /// <summary>
        /// PhysicalType is uint, so this value casts to it without loss.
        /// </summary>
        public UInt32 Type;
        public UInt16 VendorId;
        public UInt16 ProductId;
        public Guid ContainerId;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 108, ArraySubType = UnmanagedType.U2)]
        public char[] ContainerDescription;
    }   /// size: 248

    /// <summary>
    /// Sum: ProfileId 2 + Enabled 1 + Reserved1 1 + SessionId 4 + GuiContext 8 + Type 60 + Id 120 +
    /// Reserved2 8 = 204.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_CONTROLLER_PROFILE_INFO
    {
        public UInt16 ProfileId;
        /// <summary>
        /// Without U1 the marshaller would write a four-byte BOOL, and every later offset would
        /// shift by three bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool Enabled;
        public byte Reserved1;
        public UInt32 SessionId;
        public UInt64 GuiContext;
        /// <summary>
        /// Type and Id are parallel 15-entry arrays, the same count as
        /// JALRALIA_KERNEL_REMAP_TABLE.Controllers.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public UInt32[] Type;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public UInt64[] Id;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Reserved2;
    }   /// size: 204

    #endregion

    #region Controller profile

    /// <summary>
    /// 210400 bytes on the pipe: everything up to Remap (200800 bytes) is marshalled as is, the
    /// 75 remap unions follow, each written with the view of its controller's type.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_CONTROLLER_PROFILE
    {
        /// <summary>
        /// Byte offsets: Type 0, VirtualType 60, Id 64, GuiContext 184, StopMacrosMask 192,
        /// ShiftTypeMask 208, ToggleShiftTypeMask 272, threshold tables from 336, ProfileVariables
        /// 2016, NumMacroButtons 4182, Buttons 4192, Macros 69728, Remap 200800.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public UInt32[] Type;
        public UInt32 VirtualType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public UInt64[] Id;
        public UInt64 GuiContext;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] StopMacrosMask;
        public REWASD_BUTTON_MASK_TABLE ShiftTypeMask;
        public REWASD_BUTTON_MASK_TABLE ToggleShiftTypeMask;
        /// <summary>
        /// Fourteen threshold tables at 90 bytes each take 1260 bytes, bytes 336..1595, each
        /// indexed [controllerIndex, level].
        /// </summary>
        public REWASD_THRESHOLDS LeftTriggerThresholds;
        public REWASD_THRESHOLDS RightTriggerThresholds;
        public REWASD_THRESHOLDS LeftStickXThresholds;
        public REWASD_THRESHOLDS LeftStickYThresholds;
        public REWASD_THRESHOLDS RightStickXThresholds;
        public REWASD_THRESHOLDS RightStickYThresholds;
        public REWASD_THRESHOLDS TiltXThresholds;
        public REWASD_THRESHOLDS TiltYThresholds;
        public REWASD_THRESHOLDS GyroXThresholds;
        public REWASD_THRESHOLDS GyroYThresholds;
        public REWASD_THRESHOLDS GyroZThresholds;
        public REWASD_THRESHOLDS AccelXThresholds;
        public REWASD_THRESHOLDS AccelYThresholds;
        public REWASD_THRESHOLDS AccelZThresholds;
        /// <summary>
        /// The sensitivities and deltas have one 2-byte entry per controller, 30 bytes per array.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public UInt16[] LeftStickXSensitivity;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public UInt16[] LeftStickYSensitivity;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public UInt16[] RightStickXSensitivity;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public UInt16[] RightStickYSensitivity;
        /// <summary>
        /// Main mode and four shift modes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public UInt32[] FeatureFlags;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
        public byte[] Reserved1;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public UInt16[] LeftStickXDelta;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public UInt16[] LeftStickYDelta;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public UInt16[] RightStickXDelta;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public UInt16[] RightStickYDelta;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 120)]
        public byte[] Reserved2;
        /// <summary>
        /// 256 signed 64-bit values, 2048 bytes; the profile-state request and reply carry the same
        /// count.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public Int64[] ProfileVariables;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] Reserved3;
        /// <summary>
        /// One byte per controller, 15 in all.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public byte[] PowerDownTimeout;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 37)]
        public byte[] Reserved4;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 35)]
        public byte[] Reserved;
        /// <summary>
        /// The three U1 bools fill bytes 4167..4169, so BroadcastFlags starts at 4170, which is not
        /// a multiple of 4; Pack = 1 is what lets it sit there.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool CheatsEnabled;
        [MarshalAs(UnmanagedType.U1)]
        public bool Global;
        [MarshalAs(UnmanagedType.U1)]
        public bool Enabled;
        public UInt32 BroadcastFlags;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Reserved5;
        public UInt16 HiddenControllersMask;
        public UInt16 PaddleLockMask;
        /// <summary>
        /// Five entries, the same count as JALRALIA_KERNEL_REMAP_TABLE.Modes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public UInt16[] NumMacroButtons;
        /// <summary>
        /// 2048 records, equal to REWASD_MAX_MACROS, at 32 bytes each: 65536 bytes starting at
        /// offset 4192.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
        public REWASD_BUTTON_MACRO[] Buttons;
        /// <summary>
        /// 131072 bytes of macro byte code starting at offset 69728; the macro records point into
        /// it by byte offset.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 131072)]
        public byte[] Macros;
        /// <summary>
        /// On the pipe, entry [c, m] starts at 200800 + (c * 5 + m) * 128; for example, [1, 0]
        /// starts at 201440.
        /// </summary>
        public JALRALIA_KERNEL_REMAP_TABLE Remap;

        /// <summary>
        /// Gives every array its exact SizeConst length, nested table arrays included, so no field
        /// is null or short. Buttons gets 2048 records, each with four-slot KeyCode and
        /// ControllerMask arrays, and Remap gets 75 blank unions. Each call allocates more than 128
        /// KB through Macros alone.
        /// </summary>
        public static REWASD_CONTROLLER_PROFILE CreateBlankInstance()
        {
            return new REWASD_CONTROLLER_PROFILE()
            {
                Type = new UInt32[15],
                Id = new UInt64[15],
                StopMacrosMask = new byte[16],
                ShiftTypeMask = new REWASD_BUTTON_MASK_TABLE() { Items = new REWASD_BUTTON_MASK[16] },
                ToggleShiftTypeMask = new REWASD_BUTTON_MASK_TABLE() { Items = new REWASD_BUTTON_MASK[16] },
                LeftTriggerThresholds = new REWASD_THRESHOLDS() { Items = new UInt16[45] },
                RightTriggerThresholds = new REWASD_THRESHOLDS() { Items = new UInt16[45] },
                LeftStickXThresholds = new REWASD_THRESHOLDS() { Items = new UInt16[45] },
                LeftStickYThresholds = new REWASD_THRESHOLDS() { Items = new UInt16[45] },
                RightStickXThresholds = new REWASD_THRESHOLDS() { Items = new UInt16[45] },
                RightStickYThresholds = new REWASD_THRESHOLDS() { Items = new UInt16[45] },
                TiltXThresholds = new REWASD_THRESHOLDS() { Items = new UInt16[45] },
                TiltYThresholds = new REWASD_THRESHOLDS() { Items = new UInt16[45] },
                GyroXThresholds = new REWASD_THRESHOLDS() { Items = new UInt16[45] },
                GyroYThresholds = new REWASD_THRESHOLDS() { Items = new UInt16[45] },
                GyroZThresholds = new REWASD_THRESHOLDS() { Items = new UInt16[45] },
                AccelXThresholds = new REWASD_THRESHOLDS() { Items = new UInt16[45] },
                AccelYThresholds = new REWASD_THRESHOLDS() { Items = new UInt16[45] },
                AccelZThresholds = new REWASD_THRESHOLDS() { Items = new UInt16[45] },
                LeftStickXSensitivity = new UInt16[15],
                LeftStickYSensitivity = new UInt16[15],
                RightStickXSensitivity = new UInt16[15],
                RightStickYSensitivity = new UInt16[15],
                FeatureFlags = new UInt32[5],
                Reserved1 = new byte[40],
                LeftStickXDelta = new UInt16[15],
                LeftStickYDelta = new UInt16[15],
                RightStickXDelta = new UInt16[15],
                RightStickYDelta = new UInt16[15],
                Reserved2 = new byte[120],
                ProfileVariables = new Int64[256],
                Reserved3 = new byte[16],
                PowerDownTimeout = new byte[15],
                Reserved4 = new byte[37],
                Reserved = new byte[35],
                Reserved5 = new byte[4],
                NumMacroButtons = new UInt16[5],
                Buttons = Enumerable.Range(0, 2048).Select(i => new REWASD_BUTTON_MACRO() { KeyCode = new UInt16[4], ControllerMask = new UInt16[4] }).ToArray(),
                Macros = new byte[131072],
                Remap = new JALRALIA_KERNEL_REMAP_TABLE()
                {
                    Items = Enumerable.Range(0, JALRALIA_KERNEL_REMAP_TABLE.Controllers * JALRALIA_KERNEL_REMAP_TABLE.Modes).Select(i => JALRALIA_KERNEL_REMAP.CreateBlankInstance()).ToArray()
                }
            };
        }
    }

    #endregion

    #region Requests and responses

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_GET_VERSION_REQUEST
    {
        public REWASD_REQUEST_HEADER Header;

        /// <summary>
        /// The struct has no array fields, so new() already gives a complete zeroed request.
        /// </summary>
        public static REWASD_GET_VERSION_REQUEST CreateBlankInstance()
        {
            return new REWASD_GET_VERSION_REQUEST();
        }
    }

    /// <summary>
    /// 28 bytes: header 8, the four UInt16 version parts 8, then ServiceFlags, DriverFlags and
    /// DriverVersion, 12 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_GET_VERSION_RESPONSE
    {
        public REWASD_RESPONSE_HEADER Header;
        public UInt16 Major;
        public UInt16 Minor;
        public UInt16 Build;
        public UInt16 Revision;
        public UInt32 ServiceFlags;
        public UInt32 DriverFlags;
        public UInt32 DriverVersion;

        public static REWASD_GET_VERSION_RESPONSE CreateBlankInstance()
        {
            return new REWASD_GET_VERSION_RESPONSE();
        }
    }

    /// <summary>
    /// Header 8 + Buffer 65536 = 65544 bytes; the reply below has the same shape.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_LICENSE_CONTROL_REQUEST
    {
        public REWASD_REQUEST_HEADER Header;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 65536)]
        public byte[] Buffer;

        /// <summary>
        /// The buffer is allocated at its full 65536 bytes, so the marshalled size stays fixed
        /// whatever the content.
        /// </summary>
        public static REWASD_LICENSE_CONTROL_REQUEST CreateBlankInstance()
        {
            return new REWASD_LICENSE_CONTROL_REQUEST() { Buffer = new byte[65536] };
        }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_LICENSE_CONTROL_RESPONSE
    {
        public REWASD_RESPONSE_HEADER Header;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 65536)]
        public byte[] Buffer;

        public static REWASD_LICENSE_CONTROL_RESPONSE CreateBlankInstance()
        {
            return new REWASD_LICENSE_CONTROL_RESPONSE() { Buffer = new byte[65536] };
        }
    }

    /// <summary>
    /// A request with no fields after its 8-byte header.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_GET_PROFILE_INFO_REQUEST
    {
        public REWASD_REQUEST_HEADER Header;

        public static REWASD_GET_PROFILE_INFO_REQUEST CreateBlankInstance()
        {
            return new REWASD_GET_PROFILE_INFO_REQUEST();
        }
    }

    /// <summary>
    /// 128 profile-info records at 204 bytes each make 26112 bytes, plus the header, 26120.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_GET_PROFILE_INFO_RESPONSE
    {
        public REWASD_RESPONSE_HEADER Header;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public REWASD_CONTROLLER_PROFILE_INFO[] Info;

        /// <summary>
        /// Each record gets its 15-entry Type and Id arrays and 8 reserved bytes; the records are
        /// structs, so a default one would carry null arrays.
        /// </summary>
        public static REWASD_GET_PROFILE_INFO_RESPONSE CreateBlankInstance()
        {
            return new REWASD_GET_PROFILE_INFO_RESPONSE()
            {
                Info = Enumerable.Range(0, 128).Select(i => new REWASD_CONTROLLER_PROFILE_INFO() { Type = new UInt32[15], Id = new UInt64[15], Reserved2 = new byte[8] }).ToArray()
            };
        }
    }

    /// <summary>
    /// 10 bytes: header and a 16-bit ProfileId.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_GET_PROFILE_REQUEST
    {
        public REWASD_REQUEST_HEADER Header;
        public UInt16 ProfileId;

        public static REWASD_GET_PROFILE_REQUEST CreateBlankInstance()
        {
            return new REWASD_GET_PROFILE_REQUEST();
        }
    }

    /// <summary>
    /// There are 16 bytes ahead of Profile, so the profile starts at offset 16 and the reply is 16
    /// + 210400 = 210416 bytes on the pipe.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_GET_PROFILE_RESPONSE
    {
        public REWASD_RESPONSE_HEADER Header;
        public UInt16 ProfileId;
        [MarshalAs(UnmanagedType.U1)]
        public bool Enabled;
        public byte Reserved;
        public UInt32 SessionId;
        public REWASD_CONTROLLER_PROFILE Profile;

        public static REWASD_GET_PROFILE_RESPONSE CreateBlankInstance()
        {
            return new REWASD_GET_PROFILE_RESPONSE() { Profile = REWASD_CONTROLLER_PROFILE.CreateBlankInstance() };
        }
    }

    /// <summary>
    /// Like the get-profile reply, it has 16 bytes before Profile (header, OldProfileId 2, Flags 2,
    /// Reserved 4), making 210416 bytes on the pipe.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_ADD_PROFILE_REQUEST
    {
        public REWASD_REQUEST_HEADER Header;
        public UInt16 OldProfileId;
        public UInt16 Flags;
        public UInt32 Reserved;
        public REWASD_CONTROLLER_PROFILE Profile;

        public static REWASD_ADD_PROFILE_REQUEST CreateBlankInstance()
        {
            return new REWASD_ADD_PROFILE_REQUEST() { Profile = REWASD_CONTROLLER_PROFILE.CreateBlankInstance() };
        }
    }

    /// <summary>
    /// 14 bytes: with Pack = 1, SessionId follows ProfileId directly at offset 10, with no two-byte
    /// gap.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_ADD_PROFILE_RESPONSE
    {
        public REWASD_RESPONSE_HEADER Header;
        public UInt16 ProfileId;
        public UInt32 SessionId;

        public static REWASD_ADD_PROFILE_RESPONSE CreateBlankInstance()
        {
            return new REWASD_ADD_PROFILE_RESPONSE();
        }
    }

    /// <summary>
    /// Header + 128 ids of 2 bytes = 264 bytes; the list has 128 slots, the same count as the
    /// profile-info reply.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_DEL_PROFILES_REQUEST
    {
        public REWASD_REQUEST_HEADER Header;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public UInt16[] ProfileId;

        public static REWASD_DEL_PROFILES_REQUEST CreateBlankInstance()
        {
            // The id array is created at its full 128 entries, all zero.
            return new REWASD_DEL_PROFILES_REQUEST() { ProfileId = new UInt16[128] };
        }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_DEL_PROFILES_RESPONSE
    {
        public REWASD_RESPONSE_HEADER Header;

        public static REWASD_DEL_PROFILES_RESPONSE CreateBlankInstance()
        {
            return new REWASD_DEL_PROFILES_RESPONSE();
        }
    }

    /// <summary>
    /// 10 bytes: header and a 16-bit ProfileId.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_GET_PROFILE_STATE_REQUEST
    {
        public REWASD_REQUEST_HEADER Header;
        public UInt16 ProfileId;

        public static REWASD_GET_PROFILE_STATE_REQUEST CreateBlankInstance()
        {
            return new REWASD_GET_PROFILE_STATE_REQUEST();
        }
    }

    /// <summary>
    /// 3296 bytes on the pipe: 2272 bytes of fixed fields, then the 64-byte state of each of 16
    /// controllers.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_GET_PROFILE_STATE_RESPONSE
    {
        public REWASD_RESPONSE_HEADER Header;
        public UInt16 ProfileId;
        [MarshalAs(UnmanagedType.U1)]
        public bool Enabled;
        [MarshalAs(UnmanagedType.U1)]
        public bool VirtualKeepOnDisableOverride;
        public UInt32 SessionId;
        public UInt64 GuiContext;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public UInt32[] Type;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public UInt64[] Id;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public Int64[] ProfileVariables;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] Reserved;
        /// <summary>
        /// 16 states, one more than the 15 slots in Type and Id.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public REWASD_CONTROLLER_STATE[] State;

        /// <summary>
        /// State gets 16 blank unions, while Type and Id get 15 entries each.
        /// </summary>
        public static REWASD_GET_PROFILE_STATE_RESPONSE CreateBlankInstance()
        {
            return new REWASD_GET_PROFILE_STATE_RESPONSE()
            {
                Type = new UInt32[15],
                Id = new UInt64[15],
                ProfileVariables = new Int64[256],
                Reserved = new byte[20],
                State = Enumerable.Range(0, 16).Select(i => REWASD_CONTROLLER_STATE.CreateBlankInstance()).ToArray()
            };
        }
    }

    /// <summary>
    /// Header 8 + ProfileId 2 + four U1 bools 4 + mask 32 + 256 variables × 8 = 2094 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_SET_PROFILE_STATE_REQUEST
    {
        public REWASD_REQUEST_HEADER Header;
        public UInt16 ProfileId;
        [MarshalAs(UnmanagedType.U1)]
        public bool Enabled;
        [MarshalAs(UnmanagedType.U1)]
        public bool VirtualKeepOnDisableOverride;
        [MarshalAs(UnmanagedType.U1)]
        public bool DebugMaskProcessing;
        [MarshalAs(UnmanagedType.U1)]
        public bool DebugMacroCommands;
        /// <summary>
        /// One bit per profile variable: which of ProfileVariables to set.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] ProfileVariablesMask;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public Int64[] ProfileVariables;

        public static REWASD_SET_PROFILE_STATE_REQUEST CreateBlankInstance()
        {
            return new REWASD_SET_PROFILE_STATE_REQUEST() { ProfileVariablesMask = new byte[32], ProfileVariables = new Int64[256] };
        }
    }

    /// <summary>
    /// A reply with only its header; it has no arrays, so default(...) is already complete, which
    /// is why no blank-instance method is given.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_SET_PROFILE_STATE_RESPONSE
    {
        public REWASD_RESPONSE_HEADER Header;
    }

    /// <summary>
    /// A request with no fields after its 8-byte header.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_GET_CONTROLLER_LIST_REQUEST
    {
        public REWASD_REQUEST_HEADER Header;

        public static REWASD_GET_CONTROLLER_LIST_REQUEST CreateBlankInstance()
        {
            return new REWASD_GET_CONTROLLER_LIST_REQUEST();
        }
    }

    /// <summary>
    /// 512 controller records at 248 bytes each make 126976 bytes, plus the header, 126984.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_GET_CONTROLLER_LIST_RESPONSE
    {
        public REWASD_RESPONSE_HEADER Header;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
        public REWASD_CONTROLLER_INFO[] Controller;

        public static REWASD_GET_CONTROLLER_LIST_RESPONSE CreateBlankInstance()
        {
            // Each record's description array is allocated at its full 108 chars.
            return new REWASD_GET_CONTROLLER_LIST_RESPONSE()
            {
                Controller = Enumerable.Range(0, 512).Select(i => new REWASD_CONTROLLER_INFO() { ContainerDescription = new char[108] }).ToArray()
            };
        }
    }

    /// <summary>
    /// 20 bytes: header, 8-byte Id, 4-byte Type.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_GET_CONTROLLER_STATE_REQUEST
    {
        public REWASD_REQUEST_HEADER Header;
        public UInt64 Id;
        public UInt32 Type;

        public static REWASD_GET_CONTROLLER_STATE_REQUEST CreateBlankInstance()
        {
            return new REWASD_GET_CONTROLLER_STATE_REQUEST();
        }
    }

    /// <summary>
    /// 80 bytes on the pipe: 16 bytes of fields, then the 64-byte state.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_GET_CONTROLLER_STATE_RESPONSE
    {
        public REWASD_RESPONSE_HEADER Header;
        public UInt64 Id;
        /// <summary>
        /// Starts at offset 16, right after Id.
        /// </summary>
        public REWASD_CONTROLLER_STATE State;

        public static REWASD_GET_CONTROLLER_STATE_RESPONSE CreateBlankInstance()
        {
            return new REWASD_GET_CONTROLLER_STATE_RESPONSE() { State = REWASD_CONTROLLER_STATE.CreateBlankInstance() };
        }
    }

    /// <summary>
    /// 96 bytes on the pipe: 32 bytes of fields, then the 64-byte state.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_SET_CONTROLLER_STATE_REQUEST
    {
        public REWASD_REQUEST_HEADER Header;
        public UInt64 Id;
        public UInt32 Type;
        /// <summary>
        /// Id sits at offset 8, Type at 16, DigitalMask at 20 and AnalogMask at 28, so State begins
        /// at 32.
        /// </summary>
        public UInt64 DigitalMask;
        public UInt32 AnalogMask;
        public REWASD_CONTROLLER_STATE State;

        public static REWASD_SET_CONTROLLER_STATE_REQUEST CreateBlankInstance()
        {
            return new REWASD_SET_CONTROLLER_STATE_REQUEST() { State = REWASD_CONTROLLER_STATE.CreateBlankInstance() };
        }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_SET_CONTROLLER_STATE_RESPONSE
    {
        public REWASD_RESPONSE_HEADER Header;
    }

    /// <summary>
    /// 28 bytes: header 8, Id 8, Type 4, four U1 bools 4, Reserved 4.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_SET_CONTROLLER_OPTIONS_REQUEST
    {
        public REWASD_REQUEST_HEADER Header;
        public UInt64 Id;
        public UInt32 Type;
        [MarshalAs(UnmanagedType.U1)]
        public bool PowerDown;
        [MarshalAs(UnmanagedType.U1)]
        public bool DisableBluetoothPowerManagement;
        [MarshalAs(UnmanagedType.U1)]
        public bool ChangeTiltMode;
        [MarshalAs(UnmanagedType.U1)]
        public bool TiltMode2;
        public UInt32 Reserved;

        public static REWASD_SET_CONTROLLER_OPTIONS_REQUEST CreateBlankInstance()
        {
            return new REWASD_SET_CONTROLLER_OPTIONS_REQUEST();
        }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_SET_CONTROLLER_OPTIONS_RESPONSE
    {
        public REWASD_RESPONSE_HEADER Header;
    }

    /// <summary>
    /// 24 bytes: header 8, Id 8, Type 4, and one byte for each of the four motors.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_SET_VIBRATION_REQUEST
    {
        public REWASD_REQUEST_HEADER Header;
        public UInt64 Id;
        public UInt32 Type;
        public byte LeftMotor;
        public byte RightMotor;
        public byte LeftTriggerMotor;
        public byte RightTriggerMotor;

        public static REWASD_SET_VIBRATION_REQUEST CreateBlankInstance()
        {
            return new REWASD_SET_VIBRATION_REQUEST();
        }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_SET_VIBRATION_RESPONSE
    {
        public REWASD_RESPONSE_HEADER Header;
    }

    /// <summary>
    /// 28 bytes: header 8, Id 8, Type 4, Flags 4, then the Red, Green, Blue and UserLeds bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_SET_LED_REQUEST
    {
        public REWASD_REQUEST_HEADER Header;
        public UInt64 Id;
        public UInt32 Type;
        /// <summary>
        /// LedFlagsEnum is uint like this field; its only member, LED_FLAGS_SET, is bit 0.
        /// </summary>
        public UInt32 Flags;
        public byte Red;
        public byte Green;
        public byte Blue;
        public byte UserLeds;

        public static REWASD_SET_LED_REQUEST CreateBlankInstance()
        {
            return new REWASD_SET_LED_REQUEST();
        }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REWASD_SET_LED_RESPONSE
    {
        public REWASD_RESPONSE_HEADER Header;
    }

    #endregion
}
