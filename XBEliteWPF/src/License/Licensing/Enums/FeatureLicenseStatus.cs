/*
 * Feature license states start at 1, so zero matches no named value.
 */
namespace XBEliteWPF.License.Licensing.Enums
{
public enum FeatureLicenseStatus
{
  flsNotActivated = 1,
  flsTrial = 2,
  flsPaid = 3,
}
}
