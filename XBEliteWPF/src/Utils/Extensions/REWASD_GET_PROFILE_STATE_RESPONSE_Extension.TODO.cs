/*
 * Unpacks fields from the response's GuiContext value. The upper 32 bits hold a slot wrapper id,
 * bits 8 to 15 hold a slot index, and bit 0 holds a flag. For example, 0x0000000500000201 gives id
 * 5, slot 2 and true.
 */
using BelsaZo;
using XBEliteWPF.Enums;

namespace XBEliteWPF.Utils.Extensions
{
    public static class REWASD_GET_PROFILE_STATE_RESPONSE_Extension
    {
        public static uint GetSlotWrapperId(this REWASD_GET_PROFILE_STATE_RESPONSE instance)
        {
            return (uint)((instance.GuiContext >> 32) & 0xFFFFFFFF);
        }

        public static Slot GetSlot(this REWASD_GET_PROFILE_STATE_RESPONSE instance)
        {
            var value = (int)((instance.GuiContext >> 8) & 0xFF);
            // An index at or beyond the number of Slot names, such as 255, falls back to Slot1.
            if (value < System.Enum.GetNames(typeof(Slot)).Length)
            {
                return (Slot)value;
            }
            else
            {
                return Slot.Slot1;
            }
        }

        public static bool IsSlotManagerProfile(this REWASD_GET_PROFILE_STATE_RESPONSE instance)
        {
            // Only the lowest bit is tested, and a set bit converts to true.
            return System.Convert.ToBoolean(instance.GuiContext & 0x1);
        }
    }
}
