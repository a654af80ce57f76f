/*
 * Five shift levels, from none through four, with Max as an alias of level four.
 */
namespace MiraRen
{
    public enum HID_BUTTON_SHIFT_TYPE
    {
        HidButtonShiftTypeNone = 0,
        HidButtonShiftType1 = 1,
        HidButtonShiftType2 = 2,
        HidButtonShiftType3 = 3,
        HidButtonShiftType4 = 4,
        HidButtonShiftTypeMax = HidButtonShiftType4
    }
}
