using System.Linq;

namespace MiraRen
{
    /// <summary>
    /// The values follow declaration order, so a default-initialized curve is Parabolic (0).
    /// </summary>
    public enum XB_ELITE_CURVE_TYPE
    {
        XBEliteCurveParabolic,
        XBEliteCurveLinear
    }

    /// <summary>
    /// Opcodes are implicit and follow declaration order: m_ret is 0 and m_nop is 33. Inserting or
    /// reordering entries shifts every opcode after that point and changes how stored macro bytes
    /// are read.
    /// </summary>
    public enum XB_ELITE_MACRO_COMMAND
    {
        /// <summary>
        /// Each opcode takes one byte. The sizes given count that byte plus its operands.
        /// </summary>
        m_ret,                                                          // 1(1) size; Just return (end of program) 
        m_reset,                                                        // 1(1) size; Reset counter to starting value and hold the button
        m_reset_and_ret,                                                // 1(1) size; Reset and return as above
        m_key_down,                                                     // 5(1 + n + 1 ecn) size; + 1 byte of counter, 1-3 scan code bytes + 1 byte of extended key values
        m_key_up,                                                       // 5(1 + n + 1 ecn) size; + 1 byte of counter, 1-3 scan code bytes + 1 byte of extended key values
        m_pause,                                                        // 2(1 + 1) size; + 1 byte of counter
        m_pause_ushort,                                                 // 4(1 + 2)
        m_pause_until_press_time,                                       // 2(1 + 1)
        m_pause_until_release_time,                                     // 2(1 + 1)
        m_stop_press_macro,                                             // 2(1 + 1); Wait for another button for the time counter, if another is pressed press it, otherwise skip
        m_stop_press_macro_and_ret,                                     // 2(1 + 1); Same as above, and also return
        m_stop_press_macro_reset_and_ret,                               // 2(1 + 1); Same as above, and also reset
        m_stop_release_macro,                                           // 2(1 + 1) size; Wait for release for the time counter, if released release it, otherwise skip
        /// <summary>
        /// The long form carries a 4-byte address, while m_goto_short carries 2 bytes.
        /// </summary>
        m_goto,                                                         // 5(1 + 4) size; Absolute useless action, here for convenience and compatibility sake
        m_goto_short,                                                   // 3(1 + 2) size; + 2 bytes of address to go to
        m_if_counter_ge,                                                // 6(1 + 5) size; + 4 bytes (uint) of counter + 1 byte of if variable
        m_if_counter_less,                                              // 6(1 + 5) size; + 4 bytes (uint) of counter + 1 byte of if variable
        /// <summary>
        /// The short forms hold the counter in one byte instead of four, so only small counters
        /// fit.
        /// </summary>
        m_if_counter_ge_short,                                          // 4(1 + 3) size; + 1 byte (uint) of counter + 1 byte of if variable
        m_if_counter_less_short,                                        // 4(1 + 3) size; + 1 byte (uint) of counter + 1 byte of if variable
        m_if_press_time_ge,                                             // 1(1) size; No functional difference from m_if_counter_ge on virtual machine level, only GUI visualization, no 32-bit version
        m_if_press_time_less,                                           // 1(1) size; No functional difference from m_if_counter_ge on virtual machine level, only GUI visualization, no 32-bit version
        m_if_release_time_ge,                                           // 1(1) size; No functional difference from m_if_counter_ge on virtual machine level, only GUI visualization, no 32-bit version
        m_if_release_time_less,                                         // 1(1) size; No functional difference from m_if_counter_ge on virtual machine level, only GUI visualization, no 32-bit version
        m_rumble,                                                       // 3(1 + 1) size; + 1 byte (uint) of counter
        m_set_v_counter,                                                // 3(1 + 1) size; + 1 byte (uint) of counter (for later de/increment or skip (multiple) actions)
        m_set_loop_counter,                                             // 3(1 + 1) size; + 1 byte (uint) of counter
        /// <summary>
        /// Each loop opcode pairs with the set-loop-counter entry just before it in this list.
        /// </summary>
        m_loop,                                                         // 3(1 + 2) size; + 2 byte (ushort) of address to go to
        m_set_loop_counter_2,                                           // 3(1 + 1)
        m_loop_2,                                                       // 3(1 + 2)
        m_set_loop_counter_3,                                           // 3(1 + 1)
        m_loop_3,                                                       // 3(1 + 2)
        m_set_loop_counter_4,                                           // 3(1 + 1)
        m_loop_4,                                                       // 3(1 + 2)
        m_nop,                                                          // 1(1) size
    };
}
