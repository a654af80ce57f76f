// Stand-in for the maker's shared library (JalraLia.NET.Common): the ping contract of the elevated
// helper's channel.
namespace JalraLia.NET.Common.Interfaces
{
    public interface IInterProcessCommunicationServiceWCF
    {
        bool Ping();
    }
}
