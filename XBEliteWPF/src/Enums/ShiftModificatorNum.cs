/*
 * Four shift layers, Shift1 to Shift4, each labelled with a trailing colon.
 */
using System.ComponentModel;

namespace XBEliteWPF.Enums
{
public enum ShiftModificatorNum
{
  [Description ("Shift 1:")] Shift1,
  [Description ("Shift 2:")] Shift2,
  [Description ("Shift 3:")] Shift3,
  [Description ("Shift 4:")] Shift4,
}
}
