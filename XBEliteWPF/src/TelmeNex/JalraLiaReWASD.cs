/*
 * Declares two enums, one for device types and one for feature flags, with an explicit number on
 * every member.
 */
namespace TelmeNex
{
    /// <summary>
    /// Numbers run from 0 to 12 without gaps.
    /// </summary>
    public enum REWASD_STATS_DEVICE_TYPE
    {
        Mouse=0,
        Keyboard=1,
        XboxElite=2,
        XboxOne=3,
        Xbox360=4,
        DS4=5,
        DS3=6,
        Nav=7,
        JoyCon=8,
        SwitchPro=9,
        Stadia=10,
        Logitech=11,
        Steam=12
    }

    /// <summary>
    /// Numbers run from 0 to 6, so reordering the members does not change their values.
    /// </summary>
    public enum REWASD_STATS_FEATURE_FLAG
    {
        VirtualGamepadOnly=0,
        VirtualBTGamepadOnly=1,
        AdvancedMapping=2,
        Combo=3,
        RapidFire=4,
        BasicRemap=5,
        Slot=6
    }
}
