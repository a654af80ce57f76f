using BelsaZo;

namespace XBEliteWPF.MacroCompilers
{
    /// <summary>
    /// The small byte-code pieces the templates share: the deflection curve set-up, the shift mode
    /// check and the copies between the profile's global variables and a macro's local ones.
    /// </summary>
    public static partial class MacroCompiler
    {
        /// <summary>
        /// The index of the lowest set bit of the bitmask (the first controller of a controller
        /// bitmask); 0 for an empty bitmask.
        /// </summary>
        internal static byte GetFirstNonZeroBitFromBitmask(ushort bitmask)
        {
            for (byte bit = 0; bit < 16; bit++)
            {
                if ((bitmask & (1 << bit)) != 0)
                {
                    return bit;
                }
            }
            return 0;
        }

        /// <summary>
        /// local = 1 when the bit of the global variable is set, else 0.
        /// </summary>
        internal static byte[] SetVarGlobalBitToLocal(byte varGlobal, byte varLocal, byte bit)
        {
            return new byte[]
            {
                (byte)REWASD_MACRO_COMMAND.m_var_set_ushort, varLocal, 0, 0,
                (byte)REWASD_MACRO_COMMAND.m_is_profile_bit_not_set, varGlobal, bit, 4, 0,
                (byte)REWASD_MACRO_COMMAND.m_var_set_ushort, varLocal, 1, 0
            };
        }

        /// <summary>
        /// local = global.
        /// </summary>
        private static byte[] SetVarGlobalToLocal(byte varGlobal, byte varLocal, byte getFlags)
        {
            return new byte[] { (byte)REWASD_MACRO_COMMAND.m_get_profile_variable, varGlobal, varLocal, getFlags };
        }

        /// <summary>
        /// global = local = 1.
        /// </summary>
        private static byte[] SetVarGlobalTrue(byte varGlobal, byte varLocal)
        {
            return new byte[]
            {
                (byte)REWASD_MACRO_COMMAND.m_var_set_ushort, varLocal, 1, 0,
                (byte)REWASD_MACRO_COMMAND.m_set_profile_variable, varGlobal, varLocal
            };
        }

        /// <summary>
        /// global = local = 0.
        /// </summary>
        private static byte[] SetVarGlobalFalse(byte varGlobal, byte varLocal)
        {
            return new byte[]
            {
                (byte)REWASD_MACRO_COMMAND.m_var_set_ushort, varLocal, 0, 0,
                (byte)REWASD_MACRO_COMMAND.m_set_profile_variable, varGlobal, varLocal
            };
        }

        /// <summary>
        /// Jumps when the profile is in the shift mode modeIndex. The last two bytes are the jump
        /// length, left 0 for the caller to patch. Global variable 1 holds the mode bits.
        /// </summary>
        internal static byte[] CompileModeCheck(byte modeIndex)
        {
            return new byte[] { (byte)REWASD_MACRO_COMMAND.m_is_profile_bit_set, 1, modeIndex, 0, 0 };
        }

        /// <summary>
        /// Loads the curve's four points into the travel distance / new value variables that
        /// m_scale_deflection reads (VarMacroTravelDistance1 to VarMacroNewValue4).
        /// </summary>
        internal static byte[] InitDeflection(ref JALRALIA_GAMEPAD_STICK_DEFLECTION deflection)
        {
            byte[] result = new byte[deflection.HorizontalPoint.Length * 8];
            for (int i = 0; i < deflection.HorizontalPoint.Length; i++)
            {
                JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT point = deflection.HorizontalPoint[i];
                byte varTravelDistance = (byte)(VarMacroTravelDistance1 + i * 2);
                result[i * 8] = (byte)REWASD_MACRO_COMMAND.m_var_set_ushort;
                result[i * 8 + 1] = varTravelDistance;
                result[i * 8 + 2] = (byte)(point.TravelDistance % 256);
                result[i * 8 + 3] = (byte)(point.TravelDistance / 256);
                result[i * 8 + 4] = (byte)REWASD_MACRO_COMMAND.m_var_set_ushort;
                result[i * 8 + 5] = (byte)(varTravelDistance + 1);
                result[i * 8 + 6] = (byte)(point.NewValue % 256);
                result[i * 8 + 7] = (byte)(point.NewValue / 256);
            }
            return result;
        }
    }
}
