/*
 * Its Slot1 is 1 and Slot2 is 2, unlike Slot.Slot1, which is 0.
 */
namespace XBEliteWPF.Enums
{
public enum SlotToApplyProfile
{
  Current,
  Slot1,
  Slot2,
}
}
