/*
 * License kinds numbered 0 to 4, ltNotSelected being the zero default.
 */
namespace XBEliteWPF.License.Licensing.Enums
{
public enum LicenseType
{
  ltNotSelected,
  ltFree,
  ltTrial,
  ltPaid,
  ltSubscription,
}
}
