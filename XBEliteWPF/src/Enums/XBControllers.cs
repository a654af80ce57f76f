/*
 * A flags enum, so values combine: 3 means XBElite and XBOne together.
 */
using System;

namespace XBEliteWPF.Enums
{
[Flags]
public enum XBControllers
{
  None = 0,
  XBElite = 1,
  XBOne = 2,
  XB360 = 4,
}
}
