/*
 * Maps virtual gamepad stick and trigger directions, and macro axis commands, to one-byte variable
 * slots and command codes, and emits the byte sequences that set or reset virtual stick axes. All
 * methods are static and keep no state, and each lookup returns 0 (or m_ret) for input it does not
 * match. CompileVirtualGamepadStickAbsoluteDirection validates a direction, clamps its value to
 * the signed 16-bit range and fills a fixed 23-byte template from several of these lookups.
 * CompileResetVirtualStick prefixes the toggle reset, the axis reset and a closing step with a
 * header that holds their combined length, so those parts must be built before the header is
 * finished.
 */
using System;
using System.Linq;

namespace XBEliteWPF.MacroCompilers
{
    static public partial class MacroCompiler
    {
        #region VVV


        /// <summary>
        /// Each slot returned here is exactly 3 above the local slot that
        /// GetVarLocalVirtualStickRelativeAxisByCommand gives for the same axis. For example, left
        /// stick X gives 0x5e against 0x5b, and the right trigger gives 0x77 against 0x74. The axis
        /// command can come from StickGetAxisCommand or StickGetSecondAxisCommand. Their m_ret
        /// fallback, and any other unmatched command, gives 0.
        /// </summary>
        private static byte GetVarVirtualStickRelativeAxisLack(BelsaZo.REWASD_MACRO_COMMAND virtualStickAxis)
        {
            // Only the six m_get_* axis commands are matched. The slots step by 5 in the order
            // left X, left Y, right X, right Y, left trigger, right trigger.
            switch (virtualStickAxis)
            {
                case BelsaZo.REWASD_MACRO_COMMAND.m_get_left_stick_x:
                    return 0x5e;
                case BelsaZo.REWASD_MACRO_COMMAND.m_get_left_stick_y:
                    return 0x63;
                case BelsaZo.REWASD_MACRO_COMMAND.m_get_right_stick_x:
                    return 0x68;                
                case BelsaZo.REWASD_MACRO_COMMAND.m_get_right_stick_y:
                    return 0x6d;
                case BelsaZo.REWASD_MACRO_COMMAND.m_get_left_trigger:
                    return 0x72;                
                case BelsaZo.REWASD_MACRO_COMMAND.m_get_right_trigger:
                    return 0x77;
                default:
                    return 0;
            }
        }


        /// <summary>
        /// This is the global counterpart of GetVarLocalVirtualStickRelativeAxisByCommand. The six
        /// *_abs commands map to the consecutive slots 0xa to 0xf, and any other command gives 0.
        /// </summary>
        public static byte GetVarGlobalVirtualStickRelativeAxisByCommand(BelsaZo.REWASD_MACRO_COMMAND command)
        {
            switch (command)
            {
                case BelsaZo.REWASD_MACRO_COMMAND.m_virtual_left_stick_x_abs:
                    return 0xa;
                case BelsaZo.REWASD_MACRO_COMMAND.m_virtual_left_stick_y_abs:
                    return 0xb;                
                case BelsaZo.REWASD_MACRO_COMMAND.m_virtual_right_stick_x_abs:
                    return 0xc;                
                case BelsaZo.REWASD_MACRO_COMMAND.m_virtual_right_stick_y_abs:
                    return 0xd;
                case BelsaZo.REWASD_MACRO_COMMAND.m_virtual_left_trigger_abs:
                    return 0xe;
                case BelsaZo.REWASD_MACRO_COMMAND.m_virtual_right_trigger_abs:
                    return 0xf;                
                default:
                    return 0;
            }
        }

        /// <summary>
        /// This gives the local slot for each *_abs command. The values step by 5 from 0x5b, in the
        /// same axis order as the global slots 0xa to 0xf.
        /// </summary>
        public static byte GetVarLocalVirtualStickRelativeAxisByCommand(BelsaZo.REWASD_MACRO_COMMAND command)
        {
            switch (command)
            {
                case BelsaZo.REWASD_MACRO_COMMAND.m_virtual_left_stick_x_abs:
                    return 0x5b;
                case BelsaZo.REWASD_MACRO_COMMAND.m_virtual_left_stick_y_abs:
                    return 0x60;                
                case BelsaZo.REWASD_MACRO_COMMAND.m_virtual_right_stick_x_abs:
                    return 0x65;                
                case BelsaZo.REWASD_MACRO_COMMAND.m_virtual_right_stick_y_abs:
                    return 0x6a;
                case BelsaZo.REWASD_MACRO_COMMAND.m_virtual_left_trigger_abs:
                    return 0x6f;
                case BelsaZo.REWASD_MACRO_COMMAND.m_virtual_right_trigger_abs:
                    return 0x74;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// The input is a global relative slot from the ByCommand or direction lookups. Each slot
        /// maps to a value 6 higher, so 0xa gives 0x10 and 0xf gives 0x15. Any other byte,
        /// including 0, gives 0.
        /// </summary>
        public static byte GetVarGlobalLockedVirtualRelativeAxis(byte globalRelativeAxis)
        {
            switch (globalRelativeAxis)
            {
                case 0xa:
                    return 0x10;
                case 0xb:
                    return 0x11;
                case 0xc:
                    return 0x12;
                case 0xd:
                    return 0x13;
                case 0xe:
                    return 0x14;
                case 0xf:
                    return 0x15;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// The argument is the output of GetVarGlobalLockedVirtualRelativeAxis (0x10 to 0x15), not
        /// a plain global slot. Calling it with 0xa to 0xf returns 0. A chain for the left stick X
        /// axis runs 0xa, then 0x10, then 0x79.
        /// </summary>
        public static byte GetVarLocalLockedVirtualRelativeAxis(byte globalRelativeAxis)
        {
            switch (globalRelativeAxis)
            {
                case 0x10:
                    return 0x79;
                case 0x11:
                    return 0x7a;
                case 0x12:
                    return 0x7b;
                case 0x13:
                    return 0x7c;
                case 0x14:
                    return 0x7d;
                case 0x15:
                    return 0x7e;
                default:
                    return 0;
            }
        }



        #endregion

        //относительные псевдопеременные стиков
        private static byte GetVarLocalVirtualStickRelativeAxis(BelsaZo.JALRALIA_GAMEPAD_BUTTON virtualStickDirection)
        {
            // Both directions of one stick axis share a slot, because the slot is per axis and not
            // per direction. The values agree with GetVarLocalVirtualStickRelativeAxisByCommand
            // for the matching axis: Up/Down is the Y axis, so it gives 0x60, the same as
            // m_virtual_left_stick_y_abs.
            switch (virtualStickDirection)
            {
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickUp:
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickDown:
                    return 0x60;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickLeft:
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickRight:
                    return 0x5b;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickUp:
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickDown:
                    return 0x6a;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickLeft:
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickRight:
                    return 0x65;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftTrigger:
                    return 0x6f;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightTrigger:
                    return 0x74;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Up/Down map to the Y-axis slot and Left/Right to the X-axis slot. For example,
        /// LeftStickUp gives 0xb, which GetVarGlobalVirtualStickRelativeAxisByCommand also returns
        /// for m_virtual_left_stick_y_abs. Triggers get 0xe and 0xf, and any other button gives 0.
        /// </summary>
        public static byte GetVarGlobalVirtualStickRelativeAxis(BelsaZo.JALRALIA_GAMEPAD_BUTTON virtualStickDirection)
        {
            switch (virtualStickDirection)
            {
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickUp:
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickDown:
                    return 0xb;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickLeft:
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickRight:
                    return 0xa;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickUp:
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickDown:
                    return 0xd;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickLeft:
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickRight:
                    return 0xc;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftTrigger:
                    return 0xe;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightTrigger:
                    return 0xf;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// This is true only for the four left-stick directions. Triggers and all other buttons
        /// give false.
        /// </summary>
        private static bool IsVirtualLeftStickDirection(BelsaZo.JALRALIA_GAMEPAD_BUTTON virtualStickDirection)
        {
            return virtualStickDirection == BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickUp ||
                virtualStickDirection == BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickDown ||
                virtualStickDirection == BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickLeft ||
                virtualStickDirection == BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickRight;
        }

        /// <summary>
        /// This is true only for the four right-stick directions.
        /// </summary>
        private static bool IsVirtualRightStickDirection(BelsaZo.JALRALIA_GAMEPAD_BUTTON virtualStickDirection)
        {
            return virtualStickDirection == BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickUp ||
                virtualStickDirection == BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickDown ||
                virtualStickDirection == BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickLeft ||
                virtualStickDirection == BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickRight;
        }

        /// <summary>
        /// This is true only for the left and right trigger values, which the stick-only checks
        /// exclude.
        /// </summary>
        private static bool IsVirtualTriggerDirection(BelsaZo.JALRALIA_GAMEPAD_BUTTON virtualStickDirection)
        {
            return virtualStickDirection == BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftTrigger ||
                virtualStickDirection == BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightTrigger;
        }

        /// <summary>
        /// Triggers are excluded here. Because the validation in
        /// CompileVirtualGamepadStickAbsoluteDirection calls this, it rejects trigger values unless
        /// skipValidation is set.
        /// </summary>
        private static bool IsVirtualStickDirection(BelsaZo.JALRALIA_GAMEPAD_BUTTON virtualStickCommand)
        {
            return IsVirtualLeftStickDirection(virtualStickCommand) || IsVirtualRightStickDirection(virtualStickCommand);
        }

        /// <summary>
        /// This widens IsVirtualStickDirection by also accepting the two trigger values.
        /// </summary>
        private static bool IsVirtualStickOrTriggerDirection(BelsaZo.JALRALIA_GAMEPAD_BUTTON virtualStickCommand)
        {
            return IsVirtualLeftStickDirection(virtualStickCommand) || 
                IsVirtualRightStickDirection(virtualStickCommand) ||
                IsVirtualTriggerDirection(virtualStickCommand);
        }

        /// <summary>
        /// Unlike the per-axis lookups, each of the eight stick directions gets its own variable,
        /// 0xa to 0x11, and the triggers get 0x04 and 0x05.
        /// CompileVirtualGamepadStickAbsoluteDirection loads the magnitude into this variable and
        /// refers to it four times.
        /// </summary>
        private static byte GetVirtualStickVar(BelsaZo.JALRALIA_GAMEPAD_BUTTON virtualStickDirection)
        {
            switch (virtualStickDirection)
            {
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickUp:
                    return 0xa;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickDown:
                    return 0xb;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickLeft:
                    return 0xc;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickRight:
                    return 0xd;                
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickUp:
                    return 0xe;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickDown:
                    return 0xf;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickLeft:
                    return 0x10;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickRight:
                    return 0x11;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftTrigger:
                    return 0x04;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightTrigger:
                    return 0x05;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// This is the variable that the last 0x71 step of
        /// CompileVirtualGamepadStickAbsoluteDirection sets to 1 or 0. Both directions of one axis
        /// share it, so a later command on the opposite direction overwrites the same variable.
        /// Triggers fall to the default and give 0.
        /// </summary>
        private static byte GetVirtualStickAxisVar(BelsaZo.JALRALIA_GAMEPAD_BUTTON virtualStickDirection)
        {
            switch (virtualStickDirection)
            {
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickUp:
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickDown:
                    return 0x2a;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickLeft:
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickRight:
                    return 0x2b;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickUp:
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickDown:
                    return 0x2c;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickLeft:
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickRight:
                    return 0x2d;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// There is one value per stick axis. For each stick the X pair is one below the Y pair:
        /// left X gives 0x26 and left Y gives 0x27, while right X gives 0x28 and right Y gives
        /// 0x29. Triggers and other buttons give 0.
        /// </summary>
        public static byte GetVirtualStickRunningVar(BelsaZo.JALRALIA_GAMEPAD_BUTTON virtualStickDirection)
        {
            switch (virtualStickDirection)
            {
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickUp:
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickDown:
                    return 0x27;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickLeft:
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickRight:
                    return 0x26;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickUp:
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickDown:
                    return 0x29;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickLeft:
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickRight:
                    return 0x28;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Up and Right count as positive. Down, Left, both triggers and every other button give
        /// false.
        /// </summary>
        public static bool IsVirtualStickCommandPositive(BelsaZo.JALRALIA_GAMEPAD_BUTTON virtualStickDirection)
        {
            switch (virtualStickDirection)
            {
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickUp:
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickRight:
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickUp:
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickRight:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Both directions of an axis map to that axis's m_get_* command, and each trigger maps to
        /// its own command. Unmatched buttons give m_ret, which GetVarVirtualStickRelativeAxisLack
        /// turns into 0.
        /// </summary>
        private static BelsaZo.REWASD_MACRO_COMMAND StickGetAxisCommand(BelsaZo.JALRALIA_GAMEPAD_BUTTON virtualStickDirection)
        {
            switch (virtualStickDirection)
            {
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickUp:
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickDown:
                    return BelsaZo.REWASD_MACRO_COMMAND.m_get_left_stick_y;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickLeft:
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickRight:
                    return BelsaZo.REWASD_MACRO_COMMAND.m_get_left_stick_x;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickUp:
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickDown:
                    return BelsaZo.REWASD_MACRO_COMMAND.m_get_right_stick_y;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickLeft:
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickRight:
                    return BelsaZo.REWASD_MACRO_COMMAND.m_get_right_stick_x;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftTrigger:
                    return BelsaZo.REWASD_MACRO_COMMAND.m_get_left_trigger;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightTrigger:
                    return BelsaZo.REWASD_MACRO_COMMAND.m_get_right_trigger;

                default:
                    return BelsaZo.REWASD_MACRO_COMMAND.m_ret;
            }
        }

        /// <summary>
        /// This returns the other axis of the same stick, so X and Y swap. Triggers have no partner
        /// axis, and they and any other command give m_ret.
        /// </summary>
        private static BelsaZo.REWASD_MACRO_COMMAND StickGetSecondAxisCommand(BelsaZo.REWASD_MACRO_COMMAND virtualStickAxis)
        {
            switch (virtualStickAxis)
            {
                case BelsaZo.REWASD_MACRO_COMMAND.m_get_left_stick_x:
                    return BelsaZo.REWASD_MACRO_COMMAND.m_get_left_stick_y;
                case BelsaZo.REWASD_MACRO_COMMAND.m_get_left_stick_y:
                    return BelsaZo.REWASD_MACRO_COMMAND.m_get_left_stick_x;
                case BelsaZo.REWASD_MACRO_COMMAND.m_get_right_stick_x:
                    return BelsaZo.REWASD_MACRO_COMMAND.m_get_right_stick_y;
                case BelsaZo.REWASD_MACRO_COMMAND.m_get_right_stick_y:
                    return BelsaZo.REWASD_MACRO_COMMAND.m_get_right_stick_x;

                default:
                    return BelsaZo.REWASD_MACRO_COMMAND.m_ret;
            }
        }


        /// <summary>
        /// These are the per-axis codes placed after the local slot in the 0x82 step. Triggers take
        /// 97 and 98, and the sticks take 99 to 102 in the order left X, left Y, right X, right Y.
        /// </summary>
        private static byte GetVirtualStickAbsoluteCommand(BelsaZo.JALRALIA_GAMEPAD_BUTTON virtualStickDirection)
        {
            switch (virtualStickDirection)
            {
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickUp:
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickDown:
                    return 100;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickLeft:
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickRight:
                    return 99;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickUp:
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickDown:
                    return 102;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickLeft:
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickRight:
                    return 101;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftTrigger:
                    return 97;
                case BelsaZo.JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightTrigger:
                    return 98;

                default:
                    return 0;
            }
        }


        /// <summary>
        /// The fixed table is emitted first. When resetRelative is true, the bytes from
        /// ResetVirtualGamepadStickRelativeDirection(0xff) are appended after it.
        /// CompileResetVirtualStick uses the default, so its body always includes that second part.
        /// </summary>
        public static byte[] ResetVirtualStickAxis(bool resetRelative = true)
        {
            var macroBytes = new System.Collections.Generic.List<byte[]>();
            // This table is a single static sequence of 87 bytes. It does not depend on either
            // argument and is emitted unchanged.
            var axisTable = new byte[] { 0x7f, 0x2a, 0x00, 0x00,
                0x0f, 0x00,
                0x71, 0x2a, 0x00, 0x00,
                0x9b, 0x0b, 0x60, 0x09, 0x82, 0x2a, 0x60, 0x64, 0x00, 0x80, 0x2a,
                0x7f, 0x2b, 0x00, 0x00,
                0x0f, 0x00,
                0x71, 0x2b, 0x00, 0x00,
                0x9b, 0x0a, 0x5b, 0x09, 0x82, 0x2b, 0x5b, 0x63, 0x00, 0x80, 0x2b,
                0x7f, 0x2c, 0x00, 0x00,
                0x0f, 0x00,
                0x71, 0x2c, 0x00, 0x00,
                0x9b, 0x0d, 0x6a, 0x09, 0x82, 0x2c, 0x6a, 0x66, 0x00, 0x80, 0x2c,
                0x7f, 0x2d, 0x00, 0x00,
                0x0f, 0x00,
                0x71, 0x2d, 0x00, 0x00,
                0x9b, 0x0c, 0x65, 0x09, 0x82, 0x2d, 0x65, 0x65, 0x00, 0x80, 0x2d,
                0x04, 0x01, 0x00 };

            macroBytes.Add(axisTable);
            if (resetRelative)
                macroBytes.Add(ResetVirtualGamepadStickRelativeDirection(0xff));
            // The parts are flattened in the order they were added into a new array. A new array
            // is built on each call.
            return macroBytes.SelectMany(item => item).ToArray();
        }

        /// <summary>
        /// This always returns a new four-byte array, so callers can append or change it without
        /// affecting other calls.
        /// </summary>
        public static byte[] ResetVirtualStickToggle()
        {
            //reset toggle state
            return new byte[] { 0x71, 0x2e, 0x00, 0x00 };
        }
        /// <summary>
        /// The result is the head, then the toggle reset, then the axis reset, then the tail. The
        /// caller's variable appears in both the head's 0x7f step and the tail's 0x71 step.
        /// </summary>
        public static byte[] CompileResetVirtualStick(byte variable)
        {
            var macroBytes = new System.Collections.Generic.List<byte[]>();
            // Bytes 4 and 5 are placeholders that are filled with the body length once the other
            // parts have been built.
            var head = new byte[]
            {
                0x7f, variable, 0x00, 0x00,
                0x00, 0x00
            };

            var toggleReset = ResetVirtualStickToggle();
            var axisReset = ResetVirtualStickAxis();
            // The tail is five bytes: 0x71, the caller's variable and three zeros.
            var tail = new byte[] { 0x71, variable, 0x00, 0x00, 0x00 };
            // The header counts the bytes after it, not including itself. That is 4 bytes of
            // toggle reset, 87 table bytes plus whatever the relative reset adds, and 5 tail
            // bytes, so 96 plus the length of the relative reset.
            int bodyLength = toggleReset.Length + axisReset.Length + tail.Length;
            // The length is stored low byte first in two bytes. For example, a body of 300 gives
            // head[4]=0x2c and head[5]=0x01, while head[2] and head[3] stay 0.
            head[4] = (byte)(bodyLength & 0xFF);
            head[5] = (byte)((bodyLength >> 8) & 0xFF);

            // Parts are appended in the order the header length assumes. Reordering them keeps the
            // length the same but changes the emitted sequence.
            macroBytes.Add(head);
            macroBytes.Add(toggleReset);
            macroBytes.Add(axisReset);
            macroBytes.Add(tail);
            return macroBytes.SelectMany(item => item).ToArray();
        }

        /// <summary>
        /// This returns either null or a 23-byte sequence. Null is returned when validation rejects
        /// the direction byte. The value is signed, and its sign only selects the two-byte step at
        /// index 6, while its magnitude is stored in the 0x72 step.
        /// </summary>
        public static byte[] CompileVirtualGamepadStickAbsoluteDirection(byte virtualStickCommand, int stickDirectionValue, bool skipValidation = false)
        {
            // The raw byte is cast directly to the button enum. Even with validation skipped, the
            // lookups below return 0 for values they do not match instead of throwing.
            var command = (BelsaZo.JALRALIA_GAMEPAD_BUTTON)virtualStickCommand;
            // With skipValidation set, trigger values and bytes of 0x71 or above are also
            // compiled. For a trigger, the axis-variable lookup then gives 0.
            if (!skipValidation)
            {
                // A byte of 0x71 or more is rejected before the enum check is run.
                if (virtualStickCommand >= 0x71)
                {
                    return null;
                }

                if (!IsVirtualStickDirection(command))
                {
                    return null;
                }
            }



            // The value is clamped to the signed 16-bit range. For example, 40000 becomes 32767
            // and then has magnitude bytes 0xff and 0x7f, while -50000 becomes -32768.
            if (stickDirectionValue > 32767)
                stickDirectionValue = 32767;
            else if (stickDirectionValue < -32768)
                stickDirectionValue = -32768;

            // The sign is captured before Math.Abs discards it. Zero counts as non-negative, so a
            // released axis still takes the 0xb8 0xb8 branch.
            bool isNonNegative = stickDirectionValue >= 0;
            byte axisDeflected = 0;
            // axisDeflected becomes the value written to the axis variable by the final 0x71 step.
            // It is 1 when the axis is deflected and 0 when it is released.
            if(stickDirectionValue != 0)//если дельта = 0 - значит аксис отпущен
            {
                axisDeflected = 1;
            }

            // After clamping, -32768 gives 32768, which is within int range, so Math.Abs cannot
            // overflow here. 32768 still fits in the low two bytes (0x00, 0x80), so magnitude2 and
            // magnitude3 are always zero.
            stickDirectionValue = Math.Abs(stickDirectionValue);

            // All three lookups depend only on the direction, so opposite directions on one axis
            // differ here only in stickVar.
            byte stickVar = GetVirtualStickVar(command);
            byte stickVarAxis = GetVirtualStickAxisVar(command);
            byte stickDirectionCommand = GetVirtualStickAbsoluteCommand(command);


            // These supply the global and local axis slots for the 0x9b and 0x82 steps. For stick
            // input they match the slots that the *_abs command lookups give for the same axis.
            var global = GetVarGlobalVirtualStickRelativeAxis(command);
            var local = GetVarLocalVirtualStickRelativeAxis(command);

            
            // The magnitude is emitted little-endian across four bytes after opcode 0x72. For
            // example, 300 gives magnitude0=0x2c, magnitude1=0x01, magnitude2=0, magnitude3=0.
            var magnitude0 = (byte)(stickDirectionValue & 0xFF);
            // For example, -300 gives isNonNegative false, axisDeflected 1 and magnitude bytes
            // 0x2c and 0x01, and the 0x8b step is kept.
            var magnitude1 = (byte)((stickDirectionValue >> 8) & 0xFF);
            var magnitude2 = (byte)((stickDirectionValue >> 16) & 0xFF);
            var magnitude3 = (byte)((stickDirectionValue >> 24) & 0xFF);


            // Layout: load the magnitude into stickVar, then a two-byte step (0x8b, or 0xb8 0xb8
            // when non-negative). Next comes 0x9b with the global and local axis slots, and 0x82
            // combining stickVar with the local slot and the absolute command. The last step,
            // 0x71, writes axisDeflected into the axis variable.
            var compiled = new byte[]
            {
                0x72, stickVar, magnitude0, magnitude1, magnitude2, magnitude3,
                0x8b, stickVar,
                0x9b, global, local, 0x09,
                0x82, stickVar, local, stickDirectionCommand, 0x00, 0x80, stickVar,
                0x71, stickVarAxis, axisDeflected, 0x00
            };
            // Indexes 6 and 7 hold the 0x8b opcode and its stickVar operand. For zero or positive
            // values both bytes become 0xb8, so stickVar then appears only three times in the
            // sequence.
            if (isNonNegative)
            {
                compiled[6] = 0xb8;
                compiled[7] = 0xb8;
            }
            // The array is newly allocated on each call. Its length is always 23 bytes, whatever
            // the direction or value.
            return compiled;
        }




    }
}
