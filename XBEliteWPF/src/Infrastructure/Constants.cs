/*
 * Holds the fixed values that the rest of the program reads, and a few small types built from
 * them. Most timing values are kept both as a count of 10 ms units and as the product in
 * milliseconds. A blank multi-slot controller profile is built here by giving each of its four
 * slot profiles and its manager profile a distinct GuiContext under one shared wrapper id. The
 * static readonly fields at the end of Constants are computed when the type is first initialized,
 * from a call into the macro compiler. Every const is checked by the compiler, so a value that
 * does not fit its declared type fails the build.
 */
using System;
using System.Collections.Generic;

using XBEliteWPF.Enums;
using XBEliteWPF.MacroCompilers;

namespace XBEliteWPF.Infrastructure
{
  public static class Constants
  {
    #region const
    public const string TraceWriteTagComposite = " - Composite";
    public const string TraceWriteTagControllers = " - Controllers";
    public const string TraceWriteTagApply = " - Apply";
    public const string TraceWriteFeatureFlags = " - FeatureFlags";
    public const string TraceWriteGoogleAnalytics = " - Google Analytics";
    public const double SEMI_TRANSPARENT_OPACITY_FOR_COLLECTION_BRUSHES = 0.1;
    #endregion

    #region StringRes
    /// <summary>
    /// Each message constant is a literal identifier that must stay byte-for-byte the same on every
    /// side that sends or compares it, because only the text is matched.
    /// </summary>
    public const string REWASD_MESSAGE_CONTROLLER_CHANGED = "JalraLiaReWASD_msg_1";
    public const string REWASD_MESSAGE_SERVICE_PROFILES_CHANGED = "JalraLiaReWASD_msg_3";
    public const string REWASD_MESSAGE_PROFILES_CHANGED = "JalraLiaReWASD_msg_6";
    public const string REWASD_MESSAGE_PROFILE_RELATIONS_CHANGED = "JalraLiaReWASD_msg_7";
    public const string REWASD_MESSAGE_AUTO_PROFILE_RELATIONS_CHANGED = "JalraLiaReWASD_msg_8";
    public const string REWASD_MESSAGE_REMAP_ON = "JalraLiaReWASD_msg_9";
    public const string REWASD_MESSAGE_GUI_PREFERENCES_CHANGED = "JalraLiaReWASD_msg_10";
    public const string REWASD_MESSAGE_SLOT_HOTKEYS_CHANGED = "JalraLiaReWASD_msg_11";
    public const string REWASD_MESSAGE_COMPOSITE_DEVICES_CHANGED = "JalraLiaReWASD_msg_12";
    public const string REWASD_MESSAGE_GAMEPAD_SETTINGS_CHANGED = "JalraLiaReWASD_msg_13";
    public const string REWASD_MESSAGE_GAMEPAD_BLACKLIST_CHANGED = "JalraLiaReWASD_msg_14";
    public const string REWASD_MESSAGE_INITIALIZED_PERIPHERAL_CHANGED = "JalraLiaReWASD_msg_15";
    public const string REWASD_MESSAGE_PHYS_SLOT_1_SELECTED = "JalraLiaReWASD_msg_phys_slot_1";
    public const string REWASD_MESSAGE_PHYS_SLOT_2_SELECTED = "JalraLiaReWASD_msg_phys_slot_2";
    /// <summary>
    /// This string does not use the JalraLiaReWASD prefix that its three neighbouring slot messages
    /// use. Any part that matches on it must use this exact text.
    /// </summary>
    public const string REWASD_MESSAGE_PHYS_SLOT_3_SELECTED = "Disc SoftReWASD_msg_phys_slot_3";
    public const string REWASD_MESSAGE_PHYS_SLOT_4_SELECTED = "JalraLiaReWASD_msg_phys_slot_4";
    public const string REWASD_MESSAGE_MACRO_COMMAND = "JalraLiaReWASD_msg_macro_command";
    public const string REWASD_MESSAGE_EXIT_UNINSTALL = "JalraLiaReWASD_msg_uninstall";
    #endregion

    #region Parameters
    // Message send/receive Parameters
    public const int REWASD_SERVICE_CHECK_TIME = 50; // ms

    /// <summary>
    /// Sets the length of the per-slot arrays and the loop count in
    /// REWASD_CONTROLLER_PROFILE_EX.CreateBlankInstance, so changing it changes the shape of every
    /// blank profile.
    /// </summary>
    public const byte MaxSlots = 4;

    /// <summary>
    /// Is ORed into bit 0 of the slot manager profile's GuiContext in CreateBlankInstance. Slot
    /// profiles leave bit 0 clear, so it tells the manager apart from slot 0, whose GuiContext
    /// otherwise equals the base.
    /// </summary>
    public const byte GuiContextSlotManagerProfileFlag = 0x1;

    public const String DefaultAppName = "Game";
    #endregion

    #region Peripheral
    /// <summary>
    /// The three peripheral indexes and the virtual gamepad index are four distinct values, 1, 2, 3
    /// and 0.
    /// </summary>
    public const byte PeripheralKeyboardStandartOrSytemDeviceIndex = 1;
    public const byte PeripheralKeyboardMediaDeviceIndex = 2;
    public const byte PeripheralMouseDeviceIndex = 3;
    public const byte VirtualGamepadDefaultIndex = 0;


    /// <summary>
    /// KeyboardData uses this rate and VirtualKeyboardRepeatFastValueInMs, 10 ms, as its two
    /// constructor defaults, so the two should stay a matching pair.
    /// </summary>
    public const KeyboardRepeatType VirtualKeyboardRepeatRate = KeyboardRepeatType.Fast;
    public const ushort VirtualKeyboardRepeatFastValueInMs = 10;
    public const ushort VirtualKeyboardRepeatDisabledValueInMs = 0;
    public const ushort VirtualKeyboardRepeatSlowValueInMs = 50;
    public const ushort VirtualKeyboardRepeatRandomValueInMs = 30;
    public const double VirtualKeyboardRepeatRandomRange = 0.2;
    public const ushort VirtualKeyboardAnalogFastValueInMs = 30;
    public const bool IsVirtualKeyboardAnalogEnabled = false;



    #endregion

    #region Vitrual gamepad
    public const byte VirtualTimerPeriod = 4;
    public const byte VirtualTimerRelativePeriod = 2;

    public const byte GyroTiltVirtualTimerPeriod = 4;
    public const byte GyroTiltVirtualTimerRelativePeriod = 1;

    public const byte RumblePriority = 1;
    public const bool IsVirtualTriggerMotorEnabled = false;
    public const ushort VirtualStickRelativeDeadzoneValue = 255;
    public const ushort VirtualTriggerRelativeDeadzoneValue = 255;
    public const ushort GyroRelativeDeadzoneValue = 255;

    public const byte MaxKeyboardScanCodes = 238;
    public const byte MaxKeyBytes = 4;

    public const byte DoNotInherit = 0x55;

    public const ushort TriggerMaxValue = 32768;

    /// <summary>
    /// The rumble durations follow the units-times-10 pattern. The default is 15 × 10 = 150 ms,
    /// which still fits a byte. The maximum of 255 units gives 2550 ms, and the minimum is 100 ms,
    /// so both need ushort.
    /// </summary>
    public const byte RumbleDurationUnit = 10;
    private const byte RumbleDurationInUnits = 15;
    public const byte RumbleDefaultDurationInMS = RumbleDurationInUnits * RumbleDurationUnit;
    public const byte RumbleDurationMaxValueInUnits = 255;
    public const ushort RumbleDurationMaxValueInMS = RumbleDurationMaxValueInUnits * RumbleDurationUnit;
    public const ushort RumbleDurationMinValueInMS = 10 * RumbleDurationUnit;
    /// <summary>
    /// Is 30 × 10 = 300 ms, paired with an amplitude of 50 on the same 0–100 scale as the motor
    /// speeds below.
    /// </summary>
    public const ushort FindGamepadRumbleDurationInMS = 30 * RumbleDurationUnit;
    public const byte FindGamepadRumbleAmplitude = 50;

    public const byte RumbleLeftMotorSpeed = 80;
    public const byte RumbleRightMotorSpeed = 80;
    public const byte RumbleMotorSpeedMaxValue = 100;

    public const byte RumbleLeftTriggerSpeed = 60;
    public const byte RumbleRightTriggerSpeed = 60;

    public const byte RumbleTriggerSpeedMinValue = 10;
    public const byte RumbleTriggerSpeedMaxValue = 100;

    #region Sticks
    /// <summary>
    /// Stick, gyro, trigger and mouse zone values share a full scale of 32768, which does not fit a
    /// short and is why these are UInt16.
    /// </summary>
    public const UInt16 DefaultStickSensitivity = 13573; // 13 573
    public const UInt16 StickSensitivityMaxValue = 32768;
    public const UInt16 GyroZonesMaxValue = 32768;
    public const UInt16 StickZonesMaxValue = 32768;
    public const UInt16 TriggerZonesMaxValue = 32768; //1023 od старого звня
    public const UInt16 TriggerZonesMaxValueOld = 1023;
    public const UInt16 MouseZonesMaxValue = 32768;

    /// <summary>
    /// Both stick sets are evenly spaced. The left stick's low, med and high zones are 8306 apart
    /// (7849, 16155, 24461), and the right stick's are 8026 apart (8689, 16715, 24741).
    /// </summary>
    public const UInt16 LeftStickLowZone = 7849;
    public const UInt16 LeftStickMedZone = 16155;
    public const UInt16 LeftStickHighZone = 24461;

    /// <summary>
    /// The Y-axis defaults are aliases of the X-axis values, so editing an X constant moves the
    /// matching Y default as well.
    /// </summary>
    public const UInt16 LeftStickLowZoneY = LeftStickLowZone;
    public const UInt16 LeftStickMedZoneY = LeftStickMedZone;
    public const UInt16 LeftStickHighZoneY = LeftStickHighZone;

    public const UInt16 RightStickLowZone = 8689;
    public const UInt16 RightStickMedZone = 16715;
    public const UInt16 RightStickHighZone = 24741;

    public const UInt16 RightStickLowZoneY = RightStickLowZone;
    public const UInt16 RightStickMedZoneY = RightStickMedZone;
    public const UInt16 RightStickHighZoneY = RightStickHighZone;


    #endregion

    #region Gyro stick
    public const UInt16 GyroDeadzoneMinimum = 1;

    public const UInt16 GyroLowZone = 50;
    public const UInt16 GyroMedZone = 4000;
    public const UInt16 GyroHighZone = 9000;

    public const UInt16 GyroLowZoneY = GyroLowZone;
    public const UInt16 GyroMedZoneY = GyroMedZone;
    public const UInt16 GyroHighZoneY = GyroHighZone;
    #endregion
    #region Tilt stick
    public const UInt16 TiltLowZone = 500;
    public const UInt16 TiltMedZone = 16155;
    public const UInt16 TiltHighZone = 24461;

    public const UInt16 TiltLowZoneY = TiltLowZone;
    public const UInt16 TiltMedZoneY = TiltMedZone;
    public const UInt16 TiltHighZoneY = TiltHighZone;

    public const UInt16 AccelLowZone = 4096;
    public const UInt16 AccelMedZone = 12000;
    public const UInt16 AccelHighZone = 24000;
    #endregion
    #region Mouse stick
    public const UInt16 MouseDeadzoneMinimum = 100;

    /// <summary>
    /// Low and med are both 100, equal to MouseDeadzoneMinimum, so only the high zone, 16000, is
    /// spread out by default.
    /// </summary>
    public const UInt16 MouseLowZone = 100;
    public const UInt16 MouseMedZone = 100;
    public const UInt16 MouseHighZone = 16000;

    public const UInt16 MouseLowZoneY = MouseLowZone;
    public const UInt16 MouseMedZoneY = MouseMedZone;
    public const UInt16 MouseHighZoneY = MouseHighZone;

    #endregion

    #region Triggers
    public const UInt16 TriggerLowZoneOld = 30;
    public const UInt16 TriggerMedZoneOld = 361;
    public const UInt16 TriggerHighZoneOld = 692;
    /// <summary>
    /// Uses integer division, so 32768 / 1023 gives 32 rather than about 32.03. TriggerLowZone is
    /// then 30 × 32 = 960, while the med and high zones are given directly on the new scale.
    /// </summary>
    public const UInt16 TriggerZoneMultiplier = (TriggerZonesMaxValue / TriggerZonesMaxValueOld);

    public const UInt16 TriggerLowZone = (TriggerLowZoneOld * TriggerZoneMultiplier);
    public const UInt16 TriggerMedZone = 11562;
    public const UInt16 TriggerHighZone = 22164;

    #endregion

    public const ushort MouseSensitivity = 4;
    public const ushort MouseSensitivityMaxValue = 32;
    public const ushort MouseDeflection = 8;
    public const ushort MouseDeflectionMaxValue = 16;
    public const ushort MouseAcceleration = 8;
    public const ushort MouseAccelerationMaxValue = 16;
    public const ushort WheelDeflection = 13;
    public const ushort WheelDeflectionMaxValue = 16;

    /// <summary>
    /// Each preset is two pairs of a travel distance and the new value at that distance. The
    /// default preset's second point maps 24575 to itself. The instant preset reaches 13435 by a
    /// travel of 8200, and the delay preset gives only 19000 at 28000.
    /// </summary>
    public const ushort StickDeflectionDefaultPoint1TravelDistance = 8190;
    public const ushort StickDeflectionDefaultPoint1NewValue = 8195;
    public const ushort StickDeflectionDefaultPoint2TravelDistance = 24575;
    public const ushort StickDeflectionDefaultPoint2NewValue = StickDeflectionDefaultPoint2TravelDistance;

    public const ushort StickDeflectionDelayPoint1TravelDistance = 8191;
    public const ushort StickDeflectionDelayPoint1NewValue = 8195;
    public const ushort StickDeflectionDelayPoint2TravelDistance = 28000;
    public const ushort StickDeflectionDelayPoint2NewValue = 19000;

    public const ushort StickDeflectionAggressivePoint1TravelDistance = 8192;
    public const ushort StickDeflectionAggressivePoint1NewValue = 8195;
    public const ushort StickDeflectionAggressivePoint2TravelDistance = 18000;
    public const ushort StickDeflectionAggressivePoint2NewValue = 26000;

    public const ushort StickDeflectionInstantPoint1TravelDistance = 8193;
    public const ushort StickDeflectionInstantPoint1NewValue = 8195;
    public const ushort StickDeflectionInstantPoint2TravelDistance = 8200;
    public const ushort StickDeflectionInstantPoint2NewValue = 13435;

    public const ushort StickDeflectionSmoothPoint1TravelDistance = 17814;
    public const ushort StickDeflectionSmoothPoint1NewValue = 17815;
    public const ushort StickDeflectionSmoothPoint2TravelDistance = 27852;
    public const ushort StickDeflectionSmoothPoint2NewValue = 20000;

    #region Deflection constants
    public const ushort GyroDeflectionDefaultPoint1TravelDistance = GyroMedZone * 2; // 8000
    public const ushort GyroDeflectionDefaultPoint1NewValue = GyroMedZone * 4; // 16000
    public const ushort GyroDeflectionDefaultPoint2TravelDistance = 16384;
    public const ushort GyroDeflectionDefaultPoint2NewValue = 32768;

    public const ushort GyroDeflectionAggressivePoint1TravelDistance = 2730; // (10922/ 4) => 1/3 zone
    public const ushort GyroDeflectionAggressivePoint1NewValue = 8195;
    /// <summary>
    /// The float product is cast back to ushort, which truncates. With GyroMedZone at 4000, 1.5 and
    /// 6.5 give exactly 6000 and 26000, but other base values could lose a fraction.
    /// </summary>
    public const ushort GyroDeflectionAggressivePoint2TravelDistance = (ushort)(GyroMedZone * 1.5f); //6000
    public const ushort GyroDeflectionAggressivePoint2NewValue = (ushort)(GyroMedZone * 6.5f); //26000
    #endregion

    #endregion


    #region Touchpad Phys
    public const ushort DS4TouchpadWidth = 1920;
    public const ushort DS4TouchpadHeight = 942;

    /// <summary>
    /// Each swipe and zoom coordinate is a float fraction of the 1920×942 touchpad, truncated by
    /// the cast. For example, 0.2 × 942 = 188.4 becomes 188.
    /// </summary>
    public const ushort SwipeStartX = (ushort)(0.2f * DS4TouchpadWidth); // 384
    public const ushort SwipeEndX = (ushort)(0.8f * DS4TouchpadWidth); // 1536
    public const ushort SwipeStartY = (ushort)(0.2f * DS4TouchpadHeight); // 188
    public const ushort SwipeEndY = 754;

    public const ushort ZoomLeftFingerStartX = (ushort)(0.1f * DS4TouchpadWidth); // 192
    public const ushort ZoomLeftFingerEndX = (ushort)(0.4f * DS4TouchpadWidth); // 768

    public const ushort ZoomRightFingerStartX = 1728;
    public const ushort ZoomRightFingerEndX = (ushort)(0.6f * DS4TouchpadWidth); // 1152

    public const byte SwipeTimerPeriod = 4;

    public const byte SwipeDurationUnit = 10;
    /// <summary>
    /// Swipe durations use 10 ms units. The default and the one- and two-finger values are 250 ms,
    /// the minimum is 10 ms, and the maximum of 1000 units is 10000 ms.
    /// </summary>
    public const ushort SwipeDefaultDurationInMS = 25 * SwipeDurationUnit;
    public const ushort SwipeDurationMinInMs = SwipeDurationUnit * 1;
    public const ushort SwipeDurationMaxInMs = 1000 * SwipeDurationUnit;
    public const ushort SwipeOneFingerDurationInMs = 25 * SwipeDurationUnit;
    public const ushort SwipeTwoFingersDurationInMs = 25 * SwipeDurationUnit;

    #endregion

    #region Thresholds
    public const byte TotalThresholds = 6;
    /// <summary>
    /// The indexes run from 0 to 17 without gaps. The X-axis stick and trigger zones take 0 to 11,
    /// and the Y-axis stick zones take 12 to 17, in the same left-then-right, low-med-high order.
    /// </summary>
    public const byte LeftStickLowZoneThresholdIndex = 0;
    public const byte LeftStickMedZoneThresholdIndex = 1;
    public const byte LeftStickHighZoneThresholdIndex = 2;
    public const byte RightStickLowZoneThresholdIndex = 3;
    public const byte RightStickMedZoneThresholdIndex = 4;
    public const byte RightStickHighZoneThresholdIndex = 5;
    public const byte LeftTriggerLowZoneThresholdIndex = 6;
    public const byte LeftTriggerMedZoneThresholdIndex = 7;
    public const byte LeftTriggerHighZoneThresholdIndex = 8;
    public const byte RightTriggerLowZoneThresholdIndex = 9;
    public const byte RightTriggerMedZoneThresholdIndex = 10;
    public const byte RightTriggerHighZoneThresholdIndex = 11;
    public const byte LeftStickLowZoneYThresholdIndex = 12;
    public const byte LeftStickMedZoneYThresholdIndex = 13;
    public const byte LeftStickHighZoneYThresholdIndex = 14;
    public const byte RightStickLowZoneYThresholdIndex = 15;
    public const byte RightStickMedZoneYThresholdIndex = 16;
    public const byte RightStickHighZoneYThresholdIndex = 17;
    #endregion

    #region Virtual stick

    /// <summary>
    /// Both maximums equal StickZonesMaxValue, 32768, and the default initial deflection is 7000 on
    /// that scale. The maximum deflection default also equals the full scale, which is what
    /// MaxDeflectionData.InitMaxDeflectionData uses when called with no argument.
    /// </summary>
    public const ushort VirtualStickInitialDeflectionMaxValue = StickZonesMaxValue;
    public const ushort VirtualStickInitialDeflection = 7000;
    public const ushort VirtualStickMaxDeflectionMaxValue = StickZonesMaxValue;
    public const ushort VirtualStickMaxDeflection = StickZonesMaxValue;
    public const ushort VirtualStickInitialSpeedMaxValue = 16;
    public const ushort VirtualStickInitialSpeed = 8;
    public const ushort VirtualStickAccelerationMaxValue = 4;
    public const ushort VirtualStickAcceleration = 1;
    public const ushort VirtualStickMultiplierMaxValue = 5;
    public const ushort VirtualStickMultiplier = 1;

    public const bool MouseStickDefaultSpringMode = true;
    private const byte MouseStickReturnTimeInUnit = 3;
    /// <summary>
    /// Is 3 × 10 = 30 ms, below the byte limit of 255 that MouseStickReturnTimeInMsMaxValue allows.
    /// </summary>
    public const byte MouseStickReturnTimeInMs = MouseStickReturnTimeInUnit * 10;
    public const byte MouseStickReturnTimeInMsMaxValue = 255;
    public const ushort MouseStickDeadZoneMaxValue = StickZonesMaxValue;
    public const ushort MouseStickSmoothingMaxValue = 9;
    public const ushort MouseStickSmoothing = 3;
    public const ushort MouseStickZoneSmoothing = 10;
    public const ushort MouseStickNoiseFilter = 3;
    public const ushort MouseStickNoiseFilterMaxValue = 20;
    public const ushort MouseStickScaleFactorNonSpring = 200;
    public const ushort MouseStickScaleFactor = 15 * 100; // Scale acceleration factor of mouse stick
    public const ushort MouseStickScaleFactorMaxValue = 5000;
    #endregion

    #region Colors
    /// <summary>
    /// There are five RGB triples, one for Main and one each for Shift1 to Shift4, the same
    /// five-way split MaxDeflectionData uses per stick.
    /// </summary>
    public const byte LedRedMain = 230;
    public const byte LedGreenMain = 200;
    public const byte LedBlueMain = 30;
    public const byte LedRedShift1 = 240;
    public const byte LedGreenShift1 = 100;
    public const byte LedBlueShift1 = 20;
    public const byte LedRedShift2 = 110;
    public const byte LedGreenShift2 = 255;
    public const byte LedBlueShift2 = 40;
    public const byte LedRedShift3 = 40;
    public const byte LedGreenShift3 = 160;
    public const byte LedBlueShift3 = 250;
    public const byte LedRedShift4 = 170;
    public const byte LedGreenShift4 = 130;
    public const byte LedBlueShift4 = 210;
    #endregion

    #region Gyro
    public const ushort GyroStickScaleFactor = 15;
    public const ushort GyroStickSmoothing = 3;
    public const ushort GyroStickNoiseFilter = 3;
    public const ushort GyroStickNoiseFilterMaxValue = 20;

    public const ushort GyroMouseScaleFactor = 1000;
    public const ushort GyroMouseInitialPixel = 1;
    public const ushort GyroMouseInitialPixelDeadzone = 1;
    public const ushort GyroStickDeadzone = 100; // Relative value
    public const ushort TiltStickDeadzone = 25; // Virtual value
    #endregion

    #region Macro constants

    public const byte MacroDelayUnit = 10;
    private const byte MacroDelayInUnits = 5;
    /// <summary>
    /// Is 5 × 10 = 50 ms and private, so it is not visible outside this class.
    /// </summary>
    private const byte MacroDelayInMs = MacroDelayInUnits * MacroDelayUnit;
    public const byte MacroPauseRecorderThreshold = 0;
    public const byte MacroKeyDownFirstDelayInUnits = 50;
    public const byte MacroKeyDownSecondDelayInUnits = 1;
    public const int MacroRepeatCountMaxValue = 9999;

    public const byte MacroRepeatIntervalUnit = 10;
    public const byte MacroRepeatIntervalMaxValue = 255;
    /// <summary>
    /// Is 255 × 10 = 2550 ms, which is why it is ushort while its inputs are bytes.
    /// </summary>
    public const ushort MacroRepeatIntervalMaxValueMS = MacroRepeatIntervalMaxValue * MacroRepeatIntervalUnit;


    public const byte MacroPauseDurationUnit = 10;
    private const byte MacroPauseDefault = 50;
    public const ushort MacroPauseDefaultInMs = MacroPauseDefault * MacroPauseDurationUnit;
    private const int MacroPauseMaxValueInUnits = 214748300;
    /// <summary>
    /// Is 214748300 × 10 = 2147483000, which fits int (max 2147483647) with 647 to spare. Raising
    /// the unit count by even 65 would overflow the const and fail to compile.
    /// </summary>
    public const int MacroPauseMaxValueInMS = MacroPauseMaxValueInUnits * MacroPauseDurationUnit;

    public const byte MacroTurboDelayUnit = 10;
    private const byte MacroTurboDelayDefaultInUnits = 20;
    /// <summary>
    /// Is 20 × 10 = 200 ms, which still fits a byte. The maximum, 255 × 10 = 2550 ms, needs ushort.
    /// </summary>
    public const byte MacroTurboDelayDefaultInMs = MacroTurboDelayDefaultInUnits * MacroTurboDelayUnit;
    private const byte MacroTurboDelayMaxValueInUnits = 255;
    public const ushort MacroTurboDelayMaxValueInMS = MacroTurboDelayMaxValueInUnits * MacroTurboDelayUnit;

    public const byte MacroKeyDelayUnit = 10;
    private const byte MacroKeyDelayDefault = 1;
    /// <summary>
    /// The key delay default is 1 × 10 = 10 ms, and its range is 0 to 50 × 10 = 500 ms.
    /// </summary>
    public const ushort MacroKeyDelayDefaultInMs = MacroKeyDelayDefault * MacroKeyDelayUnit;
    public const byte MacroKeyDelayMaxValueInUnits = 50;
    public const ushort MacroKeyDelayMinValueInMS = 0;
    public const ushort MacroKeyDelayMaxValueInMS = MacroKeyDelayMaxValueInUnits * MacroKeyDelayUnit;

    public const byte MacroRetIndex = 0;
    public const byte MacroResetAndRetIndex = 0x1;
    public const byte MacroStopPressMacroIndex = 0x3;
    public const byte MacroStopPressMacroAndRetIndex = 0x5;
    public const byte MacroStopPressMacroResetAndRetIndex = 0x7;
    public const byte MacroExecuteReleaseIndex = 0x8;
    public const byte MacroStartIndex = 55;

    public const ushort MacroKeyUpDownNodesMax = 1024;
    public const ushort MacroPauseNodesMax = 1024;
    public const ushort MacroRumbleNodesMax = 32;
    public const ushort MacroBreakNodesMax = 32;

    #endregion

    #region Mapping constants
    public const byte WaitTimeUnit = 10;
    /// <summary>
    /// Reads SingleDoubleWaitMinDifferenceInUnits, declared on the next line. C# consts may refer
    /// to consts declared later in the same class, so this evaluates to 10 × 10 = 100 ms.
    /// </summary>
    public const byte SingleDoubleWaitMinDifferenceInMs = SingleDoubleWaitMinDifferenceInUnits * WaitTimeUnit;
    private const byte SingleDoubleWaitMinDifferenceInUnits = 10;
    public const byte SingleWaitTimeInUnits = 15;
    /// <summary>
    /// The single wait default is 15 × 10 = 150 ms, within its range of 50 to 900 ms.
    /// </summary>
    private const ushort SingleWaitTimeInMs = SingleWaitTimeInUnits * WaitTimeUnit;
    public const ushort SingleWaitTimeMinInMs = 5 * WaitTimeUnit;
    public const ushort SingleWaitTimeMaxInMs = 90 * WaitTimeUnit;
    public const ushort SingleWaitTimeDefaultInMs = SingleWaitTimeInMs;
    public const byte DoubleWaitTimeInUnits = 15;
    private const ushort DoubleWaitTimeInMs = DoubleWaitTimeInUnits * WaitTimeUnit;
    public const ushort DoubleWaitTimeMaxInMs = 100 * WaitTimeUnit;
    /// <summary>
    /// The double wait default is the 150 ms from 15 units, doubled to 300 ms, within a maximum of
    /// 1000 ms.
    /// </summary>
    public const ushort DoubleWaitTimeDefaultInMs = DoubleWaitTimeInMs * 2;
    public const byte LongWaitTimeInUnits = 30;
    public const ushort LongWaitTimeMinInMs = 10 * WaitTimeUnit;
    public const ushort LongWaitTimeMaxInMs = 250 * WaitTimeUnit;
    /// <summary>
    /// The long wait default is 30 × 10 = 300 ms, within its range of 100 to 2500 ms.
    /// </summary>
    public const ushort LongWaitTimeDefaultInMs = LongWaitTimeInUnits * WaitTimeUnit;

    private const byte ShortcutPressTimeInUnits = 5;
    public const ushort ShortcutPressTimeMinInMs = 5 * WaitTimeUnit;
    public const ushort ShortcutPressTimeMaxInMs = 150 * WaitTimeUnit;
    /// <summary>
    /// The shortcut default is 5 × 10 = 50 ms, which equals its minimum. The maximum is 1500 ms.
    /// </summary>
    public const ushort ShortcutPressTimeDefaultInMs = ShortcutPressTimeInUnits * WaitTimeUnit;

    private const byte SlotHotkeyPressTimeInUnits = 5;
    public const ushort SlotHotkeyPressTimeMinInMs = 5 * WaitTimeUnit;
    public const ushort SlotHotkeyPressTimeMaxInMs = 250 * WaitTimeUnit;
    /// <summary>
    /// Multiplies by 100 rather than WaitTimeUnit, giving 500 ms, within the 50 to 2500 ms range
    /// above.
    /// </summary>
    public const ushort SlotHotkeyPressTimeDefaultInMs = SlotHotkeyPressTimeInUnits * 100;

    public const byte ReleaseWaitTimeInUnits = 25;

    /// <summary>
    /// The four defaults are semicolon-separated strings that share their first two fields and
    /// differ only in the last one: 2, 3, 1 and 0 for slots 1 to 4.
    /// </summary>
    public const String Slot1HotkeyDefaultString = "4;5;2";
    public const String Slot2HotkeyDefaultString = "4;5;3";
    public const String Slot3HotkeyDefaultString = "4;5;1";
    public const String Slot4HotkeyDefaultString = "4;5;0";


    #region Masks wait parameter
    public const byte MaskWaitOnRelease = 20;
    #endregion

    #region Masks fixed wait parameter
    public const byte MaskWaitOnLongPressTimeRelease = 70;
    public const byte VirtualGamepadWaitOnRelease = 20;
    public const byte StartActivatorDelayOnRelease = 20;
    public const byte OneKeyPauseOnRelease = 10;
    public const byte OneKeyCustomPauseOnRelease = 20;
    #endregion

    #endregion

    /// <summary>
    /// Is computed once, on type initialization, from the length of the array that
    /// MacroCompilerVirtualMouse.CalculateMouseDelta returns. The cast to ushort would wrap a
    /// length above 65535.
    /// </summary>
    public static readonly ushort MouseDeltaSize = (ushort)MacroCompilerVirtualMouse.CalculateMouseDelta().Length;
    /// <summary>
    /// Static readonly fields initialize in textual order, so MouseDeltaSize must stay above this
    /// line. For a delta of 512 entries, the offset would be 131072 − 512 = 130560.
    /// </summary>
    public static readonly long CalculateMouseDeltaOffset = 131072 - MouseDeltaSize;
    /// <summary>
    /// Holds the same value as CalculateMouseDeltaOffset, so the macro table size limit shrinks
    /// exactly as the mouse delta grows.
    /// </summary>
    public static readonly long MaxRewasdMacroTableSize = CalculateMouseDeltaOffset;
  }

  /// <summary>
  /// Pairs a repeat rate with its interval in milliseconds. The constructor defaults give Fast and
  /// 10 ms, but new KeyboardData() with no arguments and default(KeyboardData) bind to the implicit
  /// parameterless struct constructor and yield zeroed fields.
  /// </summary>
  public struct KeyboardData
  {
    public KeyboardRepeatType VirtualKeyboardRepeatRate;
    public ushort VirtualKeyboardRepeatValueInMs;

    public KeyboardData(
      KeyboardRepeatType virtualKeyboardRepeatRate = Constants.VirtualKeyboardRepeatRate,
      ushort virtualKeyboardRepeatValueInMs = Constants.VirtualKeyboardRepeatFastValueInMs
    )
    {
      VirtualKeyboardRepeatRate = virtualKeyboardRepeatRate;
      VirtualKeyboardRepeatValueInMs = virtualKeyboardRepeatValueInMs;
    }
  }


  /// <summary>
  /// The constructor parameters are not in field order: turbo comes second and advanced mapping
  /// fourth. Positional callers must follow the parameter list. Every flag defaults to false, which
  /// also matches default(LicenseData).
  /// </summary>
  public struct LicenseData
  {
    public bool IsMacroFeatureUnlocked;
    public bool IsAdvancedMappingFeatureUnlocked;
    public bool IsTurboFeatureUnlocked;
    public bool IsToggleFeatureUnlocked;
    public bool IsSlotFeatureUnlocked;

    public LicenseData(
      bool isMacroFeatureUnlocked = false,
      bool isTurboFeatureUnlocked = false,
      bool isToggleFeatureUnlocked = false,
      bool isAdvancedMappingFeatureUnlocked = false,
      bool isSlotFeatureUnlocked = false
    )
    {
      IsMacroFeatureUnlocked = isMacroFeatureUnlocked;
      IsTurboFeatureUnlocked = isTurboFeatureUnlocked;
      IsToggleFeatureUnlocked = isToggleFeatureUnlocked;
      IsAdvancedMappingFeatureUnlocked = isAdvancedMappingFeatureUnlocked;
      IsSlotFeatureUnlocked = isSlotFeatureUnlocked;
    }
  }

  /// <summary>
  /// Describes max deflection of stick
  /// </summary>
  public struct MaxDeflectionData
  {
    public UInt16 VirtualLeftStickMaxDeflectionMain;
    public UInt16 VirtualLeftStickMaxDeflectionShift1;
    public UInt16 VirtualLeftStickMaxDeflectionShift2;
    public UInt16 VirtualLeftStickMaxDeflectionShift3;
    public UInt16 VirtualLeftStickMaxDeflectionShift4;

    public UInt16 VirtualRightStickMaxDeflectionMain;
    public UInt16 VirtualRightStickMaxDeflectionShift1;
    public UInt16 VirtualRightStickMaxDeflectionShift2;
    public UInt16 VirtualRightStickMaxDeflectionShift3;
    public UInt16 VirtualRightStickMaxDeflectionShift4;

    /// <summary>
    /// Sets all ten fields to one value, 32768 when no argument is given. Because this is a struct,
    /// calling it on a copy, such as one read from a property, leaves the original unchanged.
    /// </summary>
    public void InitMaxDeflectionData(ushort maxDeflection = Constants.VirtualStickMaxDeflection)
    {
      VirtualLeftStickMaxDeflectionMain = VirtualLeftStickMaxDeflectionShift1 = VirtualLeftStickMaxDeflectionShift2 =
      VirtualLeftStickMaxDeflectionShift3 = VirtualLeftStickMaxDeflectionShift4 = maxDeflection;
      VirtualRightStickMaxDeflectionMain = VirtualRightStickMaxDeflectionShift1 = VirtualRightStickMaxDeflectionShift2 =
      VirtualRightStickMaxDeflectionShift3 = VirtualRightStickMaxDeflectionShift4 = maxDeflection;
    }
  }

  /// <summary>
  /// Defaults are sensitivity 4, deflection 8, acceleration 8 and wheel deflection 13, against
  /// maximums of 32, 16, 16 and 16. As with KeyboardData, these apply only through the constructor
  /// with arguments, not through default(MouseData).
  /// </summary>
  public struct MouseData
  {
    public ushort MouseSensitivity;
    public ushort MouseDeflection;
    public ushort MouseAcceleration;
    public ushort WheelDeflection;

    public MouseData(
      ushort mouseSensitivityValue = Constants.MouseSensitivity,
      ushort mouseDeflectionValue = Constants.MouseDeflection,
      ushort mouseAccelerationValue = Constants.MouseAcceleration,
      ushort wheelDeflectionValue = Constants.WheelDeflection
    )
    {
      MouseSensitivity = mouseSensitivityValue;
      MouseDeflection = mouseDeflectionValue;
      MouseAcceleration = mouseAccelerationValue;
      WheelDeflection = wheelDeflectionValue;
    }
  }


  /// <summary>
  /// Groups a slot with its config path and a second path string. The constructor stores the three
  /// values as given and checks none of them.
  /// </summary>
  public struct CacheSlotInfo
  {
    public Slot Slot;
    public string ConfigPath;
    public string ConfigPathMd5;

    public CacheSlotInfo(Slot slot, string configPath, string configPathMd5)
    {
      Slot = slot;
      ConfigPath = configPath;
      ConfigPathMd5 = configPathMd5;
    }
  }

  /// <summary>
  /// Structure for cached data of controller profiles
  /// </summary>
  public struct REWASD_CONTROLLER_PROFILE_CACHE
  {
    /// <summary>
    /// The struct only holds references to these arrays, lists and the profile class, so copying it
    /// shares them, and a change through one copy is seen through every copy.
    /// </summary>
    public UInt64[] ControllerIds;
    public ControllerTypeEnum[] ControllerTypes;
    public List<CacheSlotInfo> SlotInfoList;
    public Slot? FirstSlotWithConfig;
    public List<UInt32> VirtualGamepadList;
    public REWASD_CONTROLLER_PROFILE_EX ControllerProfileEx;

    public REWASD_CONTROLLER_PROFILE_CACHE(
      ulong[] controllerIds,
      ControllerTypeEnum[] controllerTypes,
      List<CacheSlotInfo> slotInfoList,
      Slot? firstSlotWithConfig,
      List<uint> virtualGamepadList,
      REWASD_CONTROLLER_PROFILE_EX controllerProfileEx
    )
    {
      ControllerIds = controllerIds;
      ControllerTypes = controllerTypes;
      SlotInfoList = slotInfoList;
      FirstSlotWithConfig = firstSlotWithConfig;
      VirtualGamepadList = virtualGamepadList;
      ControllerProfileEx = controllerProfileEx;
    }
  }

  /// <summary>
  /// Polymorfic controller profile
  /// </summary>
  public class REWASD_CONTROLLER_PROFILE_EX
  {
    public UInt32 SlotWrapperId;
    public UInt32[] ControllerPhysicalTypes;
    public UInt32 SlotManagerSessionId;
    public UInt16 SlotManagerProfileId;
    public BelsaZo.REWASD_CONTROLLER_PROFILE SlotManagerProfile;
    public Boolean[] Enabled;
    public UInt32[] ServiceSessionIds;
    public UInt16[] ServiceProfileIds;
    public BelsaZo.REWASD_CONTROLLER_PROFILE[] Profiles;

    /// <summary>
    /// Builds a four-slot wrapper whose profiles all carry the wrapper id in the high 32 bits of
    /// GuiContext. An id of 0 means "pick one," and XBUtils.RNGRandomUInt32 supplies it. Any other
    /// id is kept. The per-slot arrays are sized by Constants.MaxSlots and the physical-type array
    /// has 15 entries. The manager profile is enabled, gets bit 0 and BroadcastFlags bit 2 set.
    /// Each slot profile keeps its default enabled state and gets its index at bit 8 and
    /// BroadcastFlags 0x4. For example, id 0x12345678 gives a manager context of 0x1234567800000001
    /// and a slot 2 context of 0x1234567800000200.
    /// </summary>
    public static REWASD_CONTROLLER_PROFILE_EX CreateBlankInstance(uint slotWrapperId = 0)
    {
      var slotWrapperProfile = new REWASD_CONTROLLER_PROFILE_EX()
      {
        SlotWrapperId = slotWrapperId == 0 ? XBEliteWPF.Utils.XBUtil.XBUtils.RNGRandomUInt32() : slotWrapperId,
        ControllerPhysicalTypes = BelsaZo.GeneratorUtils.CreateInitializedArray<UInt32>(15),
        Enabled = BelsaZo.GeneratorUtils.CreateInitializedArray<Boolean>(Constants.MaxSlots),
        ServiceSessionIds = BelsaZo.GeneratorUtils.CreateInitializedArray<UInt32>(Constants.MaxSlots),
        ServiceProfileIds = BelsaZo.GeneratorUtils.CreateInitializedArray<UInt16>(Constants.MaxSlots),
        Profiles = BelsaZo.GeneratorUtils.CreateInitializedArray<BelsaZo.REWASD_CONTROLLER_PROFILE>(Constants.MaxSlots)
      };

      // The shift already leaves the low 32 bits zero, so the mask changes nothing, and the cast
      // to UInt64 before shifting keeps the id from being lost.
      UInt64 guiContextBase = (UInt64)slotWrapperProfile.SlotWrapperId << 32 & 0xFFFFFFFF00000000; // high 32 bits

      slotWrapperProfile.SlotManagerProfile = BelsaZo.REWASD_CONTROLLER_PROFILE.CreateBlankInstance();
      slotWrapperProfile.SlotManagerProfile.Enabled = true;
      slotWrapperProfile.SlotManagerProfile.GuiContext = guiContextBase;
      slotWrapperProfile.SlotManagerProfile.GuiContext |= Constants.GuiContextSlotManagerProfileFlag;
      slotWrapperProfile.SlotManagerProfile.BroadcastFlags |= 2;

      for (int i = 0; i < Constants.MaxSlots; i++)
      {
        // Replaces the element that CreateInitializedArray put in the slot, so the GuiContext and
        // flag changes below apply to a fresh blank profile for each index.
        slotWrapperProfile.Profiles[i] = BelsaZo.REWASD_CONTROLLER_PROFILE.CreateBlankInstance();
        slotWrapperProfile.Profiles[i].GuiContext = guiContextBase;
        slotWrapperProfile.Profiles[i].GuiContext |= (UInt64)((UInt64)i << 8); // index is in bits 8-11
        slotWrapperProfile.Profiles[i].BroadcastFlags |= 0x4;
      }

      return slotWrapperProfile;
    }
  }

  /// <summary>
  /// Describes threshold
  /// </summary>
  public struct THRESHOLD_DESCRIPTION
  {
    /// <summary>
    /// Groups an offset, a maximum value and a description. The constructor stores them unchanged.
    /// </summary>
    public UInt32 Offset;
    public UInt16 MaxValue;
    public String Description;

    public THRESHOLD_DESCRIPTION(uint offset, UInt16 maxValue, String description)
    {
      Offset = offset;
      MaxValue = maxValue;
      Description = description;
    }
  }

  public class VirtualSticks
  {
    private VirtualStickSettings _virtualLeftStick;
    private VirtualStickSettings _virtualRightStick;

    public VirtualStickSettings VirtualLeftStick { get => _virtualLeftStick; }
    public VirtualStickSettings VirtualRightStick { get => _virtualRightStick; }

    public event EventHandler OnStickSettingsChanged;

    /// <summary>
    /// Both settings objects are created with the same shift value. Each one's PropertyChanged is
    /// forwarded to OnStickSettingsChanged with the original sender and arguments, so a listener
    /// can tell left from right only by checking the sender.
    /// </summary>
    public VirtualSticks(ShiftModificatorNum? shiftModificatorNum)
    {
      _virtualLeftStick = new VirtualStickSettings(Stick.Left, shiftModificatorNum);
      _virtualRightStick = new VirtualStickSettings(Stick.Right, shiftModificatorNum);

      _virtualLeftStick.PropertyChanged += (s, e) => OnStickSettingsChanged?.Invoke(s, e);
      _virtualRightStick.PropertyChanged += (s, e) => OnStickSettingsChanged?.Invoke(s, e);
    }

    /// <summary>
    /// After this call both properties return null. The lambdas attached in the constructor are
    /// not detached.
    /// </summary>
    public void Dispose()
    {
      _virtualLeftStick = null;

      _virtualRightStick = null;
    }
  }
}
