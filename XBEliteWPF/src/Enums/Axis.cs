/*
 * Names the two axes X and Y, each with a one-letter Description.
 */
using JalraLia.NET.Common.Utils.Attributes;
using System.ComponentModel;

namespace XBEliteWPF.Enums
{
    public enum Axis
    {
        [Description("X")]
        X,
        [Description("Y")]
        Y,
    }
}
