/*
 * Lets an object expose a settable AdminOperationsDecider that others can read or replace.
 */
using XBEliteWPF.Utils;

namespace XBEliteWPF.Infrastructure
{
public interface IAdminOperationsDeciderContainer
{
  AdminOperationsDecider AdminOperationsDecider { get; set; }
}
}
