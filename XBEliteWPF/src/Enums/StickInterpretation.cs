/*
 * Whether stick input is read as absolute (0) or relative (1) deflection, with plain and localized
 * labels.
 */
using System.ComponentModel;
using JalraLia.NET.Common.Utils.Attributes;

namespace XBEliteWPF.Enums
{
public enum StickInterpretation
{
  [LocalizedDescription (11793)] [Description ("Absolute deflection")] Absolute,
  [Description ("Relative deflection")] [LocalizedDescription (11794)] Relative,
}
}
