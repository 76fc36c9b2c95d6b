// Stand-in for Prism's event aggregator (Prism is not served here); written from this program's calls.
using System;
using System.Collections.Generic;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>
    /// Hands out one instance of each event type.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType();
                    _events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }

    public abstract class EventBase
    {
    }

    public sealed class SubscriptionToken
    {
        internal SubscriptionToken(Delegate action)
        {
            Action = action;
        }

        internal Delegate Action { get; }
    }

    /// <summary>
    /// Subscribers are kept alive and called on the publisher's thread, in the order they subscribed.
    /// </summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        private readonly List<SubscriptionToken> _subscriptions = new List<SubscriptionToken>();

        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            var token = new SubscriptionToken(action);
            lock (_subscriptions) _subscriptions.Add(token);
            return token;
        }

        public void Publish(TPayload payload)
        {
            SubscriptionToken[] subscribers;
            lock (_subscriptions) subscribers = _subscriptions.ToArray();
            foreach (var subscriber in subscribers)
            {
                ((Action<TPayload>)subscriber.Action)(payload);
            }
        }
    }
}
