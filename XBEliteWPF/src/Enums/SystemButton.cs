/*
 * System actions such as power, sleep or wake; InvalidButton is the zero default.
 */
namespace XBEliteWPF.Enums
{
public enum SystemButton
{
  InvalidButton,
  Power,
  Sleep,
  DismissNotification,
  Wake,
}
}
