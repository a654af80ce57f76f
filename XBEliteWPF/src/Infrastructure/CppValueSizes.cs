/*
 * Byte sizes of native C++ types, used to match native layouts: WCHAR is 2 bytes, ULONG 4 and
 * ULONG64 8.
 */
namespace XBEliteWPF.Infrastructure
{
public static class CppValueSizes
{
  public const int BOOLEAN_SIZE = 1;
  public const int USHORT_SIZE = 2;
  public const int SHORT_SIZE = 2;
  public const int UCHAR_SIZE = 1;
  public const int WCHAR_SIZE = 2;
  public const int ULONG_SIZE = 4;
  public const int ULONG64_SIZE = 8;
}
}
