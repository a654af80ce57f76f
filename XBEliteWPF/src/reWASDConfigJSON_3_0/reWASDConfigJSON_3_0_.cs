/*
 * Declares the enums of a JSON config schema, each member with an explicit number starting at 0.
 * Because the numbers are fixed, reordering or inserting members must keep the existing values, or
 * any config that stores these as numbers will read back as different members.
 */
namespace reWASDConfigJSON_3_0
{
    /// <remarks/>
    public enum Action
    {
        Down = 0,
        SingleDown = 1,
        Up = 2,
    }

    /// <remarks/>
    public enum ActivatorType
    {
        Single = 0,
        Long = 1,
        Double = 2,
        Triple = 3,
        Release = 4,
        Start = 5,
    }

    /// <remarks/>
    public enum Axis
    {
        X = 0,
        Y = 1,
    }

    /// <remarks/>
    public enum Direction
    {
        Down = 0,
        Left = 1,
        Right = 2,
        Up = 3,
    }

    /// <remarks/>
    public enum GamepadType
    {
        Ds4 = 0,
        The360 = 1,
    }

    /// <remarks/>
    public enum HardwareDeviceType
    {
        Multimedia = 0,
        Standard = 1,
    }

    /// <remarks/>
    public enum LeftRightEnum
    {
        Left = 0,
        Right = 1,
    }

    /// <remarks/>
    public enum Mode
    {
        HoldUntilRelease = 0,
        Onetime = 1,
        Repeat = 2,
        Toggle = 3,
        Turbo = 4,
    }

    /// <remarks/>
    public enum RepeatMode
    {
        Fixed = 0,
        Random = 1,
    }

    /// <remarks/>
    public enum ShiftType
    {
        Default = 0,
        Toggle = 1,
    }

    /// <remarks/>
    public enum StickEnum
    {
        Left = 0,
        Mouse = 1,
        Right = 2,
        /// <summary>
        /// Gyro is 3 and sits after Right rather than in name order, so new members must not
        /// renumber it.
        /// </summary>
        Gyro = 3,
    }

    /// <remarks/>
    public enum ZoneName
    {
        /// <summary>
        /// ZoneName numbers follow name order, not level: High is 0, Low is 1 and Med is 2.
        /// </summary>
        High = 0,
        Low = 1,
        Med = 2,
    }
}
