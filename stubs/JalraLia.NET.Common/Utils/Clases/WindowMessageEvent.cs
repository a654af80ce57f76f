// Stand-in for the maker's shared library (JalraLia.NET.Common): the payload of a window message
// handed on as an event.
namespace JalraLia.NET.Common.Utils.Clases
{
    public class WindowMessageEvent
    {
    }
}
