/*
 * Directions with explicit values: All is 0 and the default, then Left, Right, Up and Down as 1 to
 * 4.
 */
using System.ComponentModel;

namespace XBEliteWPF.Enums
{
    public enum Direction
    {
        [Description("All")]
        All = 0,
        [Description("Left")]
        Left = 1,
        [Description("Right")]
        Right = 2,
        [Description("Up")]
        Up = 3,
        [Description("Down")]
        Down = 4
    }
}
