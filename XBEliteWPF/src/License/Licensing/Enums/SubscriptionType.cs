/*
 * Subscription tier: free is 0, paid is 1.
 */
namespace XBEliteWPF.License.Licensing.Enums
{
public enum SubscriptionType
{
  ltsFree,
  ltsPaid,
}
}
