/*
 * One controller state snapshot: a 64-bit button mask, two unsigned triggers, and signed X and Y
 * values for both thumbsticks, in sequential interop layout.
 */
using System.Runtime.InteropServices;

namespace XBEliteWPF.DataModels
{
    // User for GUI only
    [StructLayout(LayoutKind.Sequential)]
    internal struct XB_ELITE_GET_CONTROLLER_STATE
    {
        public ulong Buttons;
        public ushort LeftTrigger;
        public ushort RightTrigger;
        public short LeftThumbstickX;
        public short LeftThumbstickY;
        public short RightThumbstickX;
        public short RightThumbstickY;
    }
}
