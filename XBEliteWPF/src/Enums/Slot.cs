/*
 * Four slots numbered from zero, so Slot1 is 0; each has a plain label and a localized text id.
 */
using System.ComponentModel;
using JalraLia.NET.Common.Utils.Attributes;

namespace XBEliteWPF.Enums
{
public enum Slot
{
  [Description ("Slot 1")] [LocalizedDescription (11637)] Slot1,
  [Description ("Slot 2")] [LocalizedDescription (11638)] Slot2,
  [Description ("Slot 3")] [LocalizedDescription (11639)] Slot3,
  [Description ("Slot 4")] [LocalizedDescription (11640)] Slot4,
}
}
