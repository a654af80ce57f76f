/*
 * Assigns fixed byte indices to named variable slots and to a few timer periods, for use across
 * the parts of the static partial class MacroCompiler. Indices 0 to 48 are contiguous. From 50 on
 * they come in blocks, most bracketed by private StartIndex and LastIndex markers that share the
 * values of the first and last public members. Several groups all restart at 142 inside one
 * reusable region, so one index can carry several names. VarMaxInUse sits one past the highest
 * index defined.
 */
using JalraLia.NET.Common;
using Newtonsoft.Json;

namespace XBEliteWPF.MacroCompilers
{
    public static partial class MacroCompiler
    {
        #region Constants
        /// <summary>
        /// Both periods hold the value 2 as ushort. Being private, they are visible only inside
        /// MacroCompiler's own partial parts; their unit is not given here.
        /// </summary>
        private const ushort ModeTimerPeriod = 2;
        private const ushort VirtualGlobalButtonMouseTimerPeriod = 2;
        
        /// <summary>
        /// Numbering starts at zero and runs without a gap up to VarTempPressTime at 48, so a new
        /// slot inserted here would shift or collide with every later index.
        /// </summary>
        public const byte VarCounter = 0;
        public const byte VarPressTime = 1;
        public const byte VarReleaseTime = 2;
        public const byte VarRandomPause = 3;

        public const byte VarVirtualLeftTrigger = 4;
        public const byte VarVirtualRightTrigger = 5;


        public const byte VarVirtualLeftStick = 6;
        public const byte VarVirtualRightStick = 7;

        public const byte VarVirtualGyroTilt = 8;

        public const byte VarRefreshTime = 9;

        /// <summary>
        /// Four directional slots per stick, left stick at 10 to 13 and right stick at 14 to 17, so
        /// each right-stick direction is its left-stick counterpart plus 4 (Up 10 becomes 14).
        /// </summary>
        public const byte VarVirtualLeftStickUp = 10;
        public const byte VarVirtualLeftStickDown = 11;
        public const byte VarVirtualLeftStickLeft = 12;
        public const byte VarVirtualLeftStickRight = 13;

        public const byte VarVirtualRightStickUp = 14;
        public const byte VarVirtualRightStickDown = 15;
        public const byte VarVirtualRightStickLeft = 16;
        public const byte VarVirtualRightStickRight = 17;

        public const byte VarLoopRepeat = 18;
        public const byte VarLoop = 19;

        /// <summary>
        /// Six break slots, 20 to 25, in the order Single, Long, Double, Triple, Start, Release.
        /// </summary>
        public const byte VarBreakSingle = 20;
        public const byte VarBreakLong = 21;
        public const byte VarBreakDouble = 22;
        public const byte VarBreakTriple = 23;
        public const byte VarBreakStart = 24;
        public const byte VarBreakRelease = 25;

        public const byte VarRunningPressMacro = 26;
        public const byte VarRunningReleaseMacro = 27;
        public const byte VarRunningStartMacro = 28;
        public const byte VarRunningRumble = 29;

        public const byte VarHoldRunningSingle = 30;
        public const byte VarHoldRunningLong = 31;
        public const byte VarHoldRunningDouble = 32;

        public const byte VarTemp = 33;
        public const byte VarTurboRunning = 34;
        public const byte VarDoublePressTrappedWithTripple = 35;
        public const byte VarResetCounterAfterDouble = 36;
        public const byte VarResetCounterAfterTriple = 37;

        public const byte VarRunningLeftStickX = 38;
        public const byte VarRunningLeftStickY = 39;
        public const byte VarRunningRightStickX = 40;
        public const byte VarRunningRightStickY = 41;

        /// <summary>
        /// Each pair lists Y before X: left stick Y is 42 and X is 43, right stick Y is 44 and X is
        /// 45.
        /// </summary>
        public const byte VarVirtualLeftStickAxisY = 42;
        public const byte VarVirtualLeftStickAxisX = 43;
        public const byte VarVirtualRightStickAxisY = 44;
        public const byte VarVirtualRightStickAxisX = 45;

        public const byte VarVirtualStickToggle = 46;

        public const byte VarMacroPressTime = 47;
        public const byte VarTempPressTime = 48;

        /// <summary>
        /// Four TravelDistance/NewValue pairs: the distance takes the even index and the new value
        /// the next odd one, so pair n starts at 48 + 2n (pair 3 gives 54 and 55). Index 49,
        /// between VarTempPressTime and this block, is left unassigned.
        /// </summary>
        public const byte VarMacroTravelDistance1 = 50;
        public const byte VarMacroNewValue1 = 51;

        public const byte VarMacroTravelDistance2 = 52;
        public const byte VarMacroNewValue2 = 53;

        public const byte VarMacroTravelDistance3 = 54;
        public const byte VarMacroNewValue3 = 55;

        public const byte VarMacroTravelDistance4 = 56;
        public const byte VarMacroNewValue4 = 57;

        /// <summary>
        /// Indices 58 and 59 are unassigned. The mouse block spans 60 to 70, eleven slots; the
        /// private markers equal VarMacroMouseCurrentDelta and VarMacroMouseValue, so the range is
        /// inclusive at both ends.
        /// </summary>
        private const byte VarMacroMouseStartIndex = 60;
        public const byte VarMacroMouseCurrentDelta = 60;
        public const byte VarMacroMouseLastDeltaTime = 61;
        public const byte VarMacroMouseDeflection = 62;
        public const byte VarMacroMouseRadius = 63;
        public const byte VarMacroMouseSensitivity = 64;
        public const byte VarMacroMouseAcceleration = 65;
        public const byte VarMacroMouseMouseCurve = 66;
        public const byte VarMacroMouseWheel = 67;
        public const byte VarMacroMouseReturnAddress = 68;
        public const byte VarMacroMouseDelta = 69;
        public const byte VarMacroMouseValue = 70;
        private const byte VarMacroMouseLastIndex = 70;

        /// <summary>
        /// Both stick blocks have six slots in the same field order, left at 71 to 76 and right at
        /// 77 to 82, so a right-stick field equals its left-stick field plus 6 (PrevValue 74
        /// becomes 80).
        /// </summary>
        private const byte VarMacroVirtualLeftStickStartIndex = 71;
        public const byte VarMacroVirtualLeftStickDeflection = 71;
        public const byte VarMacroVirtualLeftStickRadius = 72;
        public const byte VarMacroVirtualLeftStickPrevTravelDistance = 73;
        public const byte VarMacroVirtualLeftStickPrevValue = 74;
        public const byte VarMacroVirtualLeftStickTemp = 75;
        public const byte VarMacroVirtualLeftStickValue = 76;
        private const byte VarMacroVirtualLeftStickLastIndex = 76;

        private const byte VarMacroVirtualRightStickStartIndex = 77;
        public const byte VarMacroVirtualRightStickDeflection = 77;
        public const byte VarMacroVirtualRightStickRadius = 78;
        public const byte VarMacroVirtualRightStickPrevTravelDistance = 79;
        public const byte VarMacroVirtualRightStickPrevValue = 80;
        public const byte VarMacroVirtualRightStickTemp = 81;
        public const byte VarMacroVirtualRightStickValue = 82;
        private const byte VarMacroVirtualRightStickLastIndex = 82;

        /// <summary>
        /// Eight motor slots, 83 to 90, as Prev/Cur pairs. Only the two stick-motor pairs are
        /// public; the two trigger-motor pairs at 87 to 90 are private.
        /// </summary>
        private const byte VarVirtualMotorStartIndex = 83;
        public const byte VarVirtualLeftMotorPrevValue = 83;
        public const byte VarVirtualLeftMotorCurValue = 84;
        public const byte VarVirtualRightMotorPrevValue = 85;
        public const byte VarVirtualRightMotorCurValue = 86;
        private const byte VarVirtualLeftTriggerMotorPrevValue = 87;
        private const byte VarVirtualLeftTriggerMotorCurValue = 88;
        private const byte VarVirtualRightTriggerMotorPrevValue = 89;
        private const byte VarVirtualRightTriggerMotorCurValue = 90;
        private const byte VarVirtualMotorLastIndex = 90;

        /// <summary>
        /// Thirty slots, 91 to 120: six axes (left stick X, left stick Y, right stick X, right
        /// stick Y, left trigger, right trigger), each with five fields in the order Local,
        /// Restore, Overflow, Lack, Temp. Axis k, counted from 0, has its Local at 91 + 5k; right
        /// stick Y (k = 3) gives 106.
        /// </summary>
        private const byte VarVirtualRelativeStartIndex = 91;
        public const byte VarVirtualLeftStickRelativeAxisXLocal = 91;
        public const byte VarVirtualLeftStickRelativeAxisXRestore = 92;
        public const byte VarVirtualLeftStickRelativeAxisXOverflow = 93;
        public const byte VarVirtualLeftStickRelativeAxisXLack = 94;
        public const byte VarVirtualLeftStickRelativeAxisXTemp = 95;
        public const byte VarVirtualLeftStickRelativeAxisYLocal = 96;
        public const byte VarVirtualLeftStickRelativeAxisYRestore = 97;
        public const byte VarVirtualLeftStickRelativeAxisYOverflow = 98;
        public const byte VarVirtualLeftStickRelativeAxisYLack = 99;
        public const byte VarVirtualLeftStickRelativeAxisYTemp = 100;
        public const byte VarVirtualRightStickRelativeAxisXLocal = 101;
        public const byte VarVirtualRightStickRelativeAxisXRestore = 102;
        public const byte VarVirtualRightStickRelativeAxisXOverflow = 103;
        public const byte VarVirtualRightStickRelativeAxisXLack = 104;
        public const byte VarVirtualRightStickRelativeAxisXTemp = 105;
        public const byte VarVirtualRightStickRelativeAxisYLocal = 106;
        public const byte VarVirtualRightStickRelativeAxisYRestore = 107;
        public const byte VarVirtualRightStickRelativeAxisYOverflow = 108;
        public const byte VarVirtualRightStickRelativeAxisYLack = 109;
        public const byte VarVirtualRightStickRelativeAxisYTemp = 110;
        public const byte VarVirtualLeftTriggerRelativeAxisLocal = 111;
        public const byte VarVirtualLeftTriggerRelativeAxisRestore = 112;
        public const byte VarVirtualLeftTriggerRelativeAxisOverflow = 113;
        public const byte VarVirtualLeftTriggerRelativeAxisLack = 114;
        public const byte VarVirtualLeftTriggerRelativeAxisTemp = 115;
        public const byte VarVirtualRightTriggerRelativeAxisLocal = 116;
        public const byte VarVirtualRightTriggerRelativeAxisRestore = 117;
        public const byte VarVirtualRightTriggerRelativeAxisOverflow = 118;
        public const byte VarVirtualRightTriggerRelativeAxisLack = 119;
        public const byte VarVirtualRightTriggerRelativeAxisTemp = 120;
        private const byte VarVirtualRelativeLastIndex = 120;
        
        /// <summary>
        /// One Locked Local slot per axis, 121 to 126, in the same axis order as the relative
        /// block, so axis k sits at 121 + k.
        /// </summary>
        private const byte VarLockedRelativeStartIndex = 121;
        public const byte VarLockedVirtualLeftStickRelativeAxisXLocal = 121;
        public const byte VarLockedVirtualLeftStickRelativeAxisYLocal = 122;
        public const byte VarLockedVirtualRightStickRelativeAxisXLocal = 123;
        public const byte VarLockedVirtualRightStickRelativeAxisYLocal = 124;
        public const byte VarLockedVirtualLeftTriggerRelativeAxisLocal = 125;
        public const byte VarLockedVirtualRightTriggerRelativeAxisLocal = 126;
        private const byte VarLockedRelativeLastIndex = 126;

        /// <summary>
        /// Six absolute Local slots, 127 to 132, again in the relative block's axis order, so axis
        /// k sits at 127 + k.
        /// </summary>
        private const byte VarVirtualAbsoluteStartIndex = 127;
        public const byte VarVirtualLeftStickAbsoluteAxisXLocal = 127;
        public const byte VarVirtualLeftStickAbsoluteAxisYLocal = 128;
        public const byte VarVirtualRightStickAbsoluteAxisXLocal = 129;
        public const byte VarVirtualRightStickAbsoluteAxisYLocal = 130;
        public const byte VarVirtualLeftTriggerAbsoluteAxisLocal = 131;
        public const byte VarVirtualRightTriggerAbsoluteAxisLocal = 132;
        private const byte VarVirtualAbsoluteLastIIndex = 132;

        /// <summary>
        /// Keyboard block of nine slots, 133 to 141, ending just below the reusable region.
        /// </summary>
        private const byte VarMacroKeyboardStartIndex = 133;
        public const byte VarMacroKeyboardDeflection = 133;
        public const byte VarMacroKeyboardRadius = 134;
        public const byte VarMacroKeyboardCurrentTimerCounter = 135;
        public const byte VarMacroKeyboardValue = 136;
        public const byte VarMacroKeyboardStickInverted = 137;
        public const byte VarMacroKeyboardZoneSize = 138;
        public const byte VarMacroKeyboardResultInMs = 139;
        public const byte VarMacroKeyboardInvertedResultInMs = 140;
        public const byte VarMacroKeyboardKeyUpShouldBePressed = 141;
        private const byte VarMacroKeyboardLastIndex = 141;

        /// <summary>
        /// The reusable region starts at 142 and ends at VarMacroReusableVarsLastIndex (160). The
        /// spring, touch, virtual-stick, gyro and phys-slot groups below all begin at 142, so their
        /// indices overlap. For example, 144 is VarMacroSpringDeltaX,
        /// VarVirtualTouchRightFingerValueX, VarVirtualStickAcceleration and
        /// VarGyroTiltDisabledPrev at once.
        /// </summary>
        private const byte VarMacroReusableIndex = 142;
        /// <summary>
        /// The spring group covers 142 to 160, nineteen distinct indices. It is the only group that
        /// reaches the region's last index.
        /// </summary>
        public const byte VarMacroSpringDeltaXRaw = 142;
        public const byte VarMacroSpringDeltaXRawPrev = 143;
        /// <summary>
        /// Within the spring group itself, 143 is also VarMacroSpringDeltaXRawPrev and 146 is also
        /// VarMacroSpringDeltaYRawPrev. The NonSpring names therefore share storage with those two
        /// slots.
        /// </summary>
        public const byte VarMacroNonSpringDeltaXStickCenter = 143;
        public const byte VarMacroSpringDeltaX = 144;
        public const byte VarMacroSpringDeltaYRaw = 145;
        public const byte VarMacroSpringDeltaYRawPrev = 146;
        public const byte VarMacroNonSpringDeltaYStickCenter = 146;
        public const byte VarMacroSpringDeltaY = 147;
        public const byte VarMacroSpringStickDeflectionX = 148;
        public const byte VarMacroSpringStickDeflectionXCalc = 149;
        public const byte VarMacroSpringStickDeflectionXCalcPrev = 150;
        public const byte VarMacroSpringStickDeflectionY = 151;
        public const byte VarMacroSpringStickDeflectionYCalc = 152;
        public const byte VarMacroSpringStickDeflectionYCalcPrev = 153;
        public const byte VarMacroSpringStickRadiusDelta = 154;
        public const byte VarMacroSpringDeltaX1 = 155;
        public const byte VarMacroSpringDeltaY1 = 156;
        public const byte VarMacroSpringDeltaXZeroCount = 157;
        public const byte VarMacroSpringDeltaYZeroCount = 158;
        public const byte VarMacroSpringDeltaXCorrection = 159;
        public const byte VarMacroSpringDeltaYCorrection = 160;

        /// <summary>
        /// The touch group spans 142 to 157, sixteen slots. It overlaps every other group in the
        /// region and leaves 158 to 160 to the spring group alone.
        /// </summary>
        public const byte VarVirtualTouchLeftFingerValueX = 142;
        public const byte VarVirtualTouchLeftFingerValueY = 143;
        public const byte VarVirtualTouchRightFingerValueX = 144;
        public const byte VarVirtualTouchRightFingerValueY = 145;
        public const byte VarVirtualSwipeJmpCounter = 146;
        public const byte VarVirtualLeftFingerPrevValueX = 147;
        public const byte VarVirtualLeftFingerCurValueX = 148;
        public const byte VarVirtualLeftFingerPrevValueY = 149;
        public const byte VarVirtualLeftFingerCurValueY = 150;
        public const byte VarVirtualRightFingerPrevValueX = 151;
        public const byte VarVirtualRightFingerCurValueX = 152;
        public const byte VarVirtualRightFingerPrevValueY = 153;
        public const byte VarVirtualRightFingerCurValueY = 154;
        public const byte VarVirtualLeftFingerId = 155;
        public const byte VarVirtualRightFingerId = 156;
        public const byte VarVirtualLeftFingerTempId = 157;

        /// <summary>
        /// The virtual-stick group uses only 142 to 145.
        /// </summary>
        public const byte VarVirtualStickPressTime = 142;
        public const byte VarVirtualStickInitialSpeed = 143;
        public const byte VarVirtualStickAcceleration = 144;
        public const byte VarVirtualStickPressTimeCorrection = 145;

        /// <summary>
        /// The gyro group uses 142 to 146.
        /// </summary>
        public const byte VarGyroModeYZLocal = 142;
        public const byte VarGyroTiltDisabledLocal = 143;
        public const byte VarGyroTiltDisabledPrev = 144;
        public const byte VarGyroAxisX = 145;
        public const byte VarGyroAxisY = 146;

        /// <summary>
        /// The phys-slot group uses only 142 and 143.
        /// </summary>
        public const byte VarPhysSlotLocal = 142;
        public const byte VarPhysSlotNew = 143;
        
        /// <summary>
        /// Equals the highest spring index, 160. A new group placed in the region must stay at or
        /// below it, or it will run into VarMaxInUse.
        /// </summary>
        private const byte VarMacroReusableVarsLastIndex = 160;

        /// <summary>
        /// 161 is 160 + 1, one past the highest index defined above. An array of this length can
        /// therefore hold every slot from 0 to 160, including the unassigned 49, 58 and 59. Adding
        /// a slot above 160 would need this value raised as well.
        /// </summary>
        public const byte VarMaxInUse = 161;
        #endregion
    }
}
