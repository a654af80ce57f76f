// Stand-in for Prism (Prism.Events.PubSubEvent): the base of the program's event types. Publish
// calls every subscribed action with the payload.
using System;
using System.Collections.Generic;

namespace Prism.Events
{
    public abstract class PubSubEvent<TPayload>
    {
        private readonly List<Action<TPayload>> _subscribers = new List<Action<TPayload>>();

        public void Subscribe(Action<TPayload> action)
        {
            lock (_subscribers)
            {
                _subscribers.Add(action);
            }
        }

        public void Publish(TPayload payload)
        {
            Action<TPayload>[] subscribers;
            lock (_subscribers)
            {
                subscribers = _subscribers.ToArray();
            }
            foreach (Action<TPayload> action in subscribers)
            {
                action(payload);
            }
        }
    }
}
