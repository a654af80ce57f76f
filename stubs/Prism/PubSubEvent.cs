// Stand-in for Prism (Prism.Events.PubSubEvent): the base of the program's event types.
namespace Prism.Events
{
    public abstract class PubSubEvent<TPayload>
    {
    }
}
