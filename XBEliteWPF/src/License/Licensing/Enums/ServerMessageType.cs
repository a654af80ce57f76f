/*
 * Server message severity: error 0, warning 1, info 2.
 */
namespace XBEliteWPF.License.Licensing.Enums
{
public enum ServerMessageType
{
  smtError,
  smtWarning,
  smtInfo,
}
}
