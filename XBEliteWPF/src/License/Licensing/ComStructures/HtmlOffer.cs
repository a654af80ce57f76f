/*
 * Receives an offer from native code in declared field order as fixed-size UTF-16 buffers: 8192
 * characters for the text, 1024 for the link, and 256 for each label, feature and extra URL. Each
 * buffer size counts the terminator too.
 */
using System.Runtime.InteropServices;

namespace XBEliteWPF.License.Licensing.ComStructures
{
[StructLayout (LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct HtmlOffer
{
  [MarshalAs (UnmanagedType.ByValTStr, SizeConst = 8192),] 
  public string OfferText;
  [MarshalAs (UnmanagedType.ByValTStr, SizeConst = 1024)]
  public string OfferLink;
  [MarshalAs (UnmanagedType.ByValTStr, SizeConst = 256)]
  public string OfferButtonText;
  [MarshalAs (UnmanagedType.ByValTStr, SizeConst = 256)]
  public string OfferFeature;
  [MarshalAs (UnmanagedType.ByValTStr, SizeConst = 256)]
  public string AdditionalURL;
  [MarshalAs (UnmanagedType.ByValTStr, SizeConst = 256)]
  public string AdditionalURLText;
  public int OfferType;
}
}
