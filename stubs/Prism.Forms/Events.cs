// Stand-in for Prism's event aggregator (Prism.Events): no build of Prism is served here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>
    /// One instance of each event type.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var found))
                {
                    found = new TEventType();
                    _events[typeof(TEventType)] = found;
                }

                return (TEventType)found;
            }
        }
    }

    public sealed class SubscriptionToken : IDisposable
    {
        readonly Action<SubscriptionToken> _unsubscribe;

        internal SubscriptionToken(Action<SubscriptionToken> unsubscribe)
        {
            _unsubscribe = unsubscribe;
        }

        public void Dispose() => _unsubscribe(this);
    }

    /// <summary>
    /// Subscribers are held weakly, as Prism does by default: a subscriber that nothing else keeps
    /// alive is dropped (so a lambda that captures nothing of a kept object may not last).
    /// Publish calls the live subscribers on the publishing thread, in subscription order.
    /// </summary>
    public abstract class EventBase
    {
        readonly List<Subscription> _subscriptions = new List<Subscription>();

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.Token == token);
            }
        }

        public bool Contains(SubscriptionToken token)
        {
            lock (_subscriptions)
            {
                return _subscriptions.Any(s => s.Token == token);
            }
        }

        protected SubscriptionToken InternalSubscribe(Delegate subscriber)
        {
            var subscription = new Subscription(subscriber, new SubscriptionToken(Unsubscribe));
            lock (_subscriptions)
            {
                _subscriptions.Add(subscription);
            }

            return subscription.Token;
        }

        protected void InternalUnsubscribe(Delegate subscriber)
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.Matches(subscriber));
            }
        }

        /// <summary>
        /// The subscribers still alive, dropping the others.
        /// </summary>
        protected List<TDelegate> LiveSubscribers<TDelegate>() where TDelegate : Delegate
        {
            lock (_subscriptions)
            {
                var live = _subscriptions.Select(s => (TDelegate)s.Get()).ToList();
                _subscriptions.RemoveAll(s => s.Get() == null);
                return live.Where(d => d != null).ToList();
            }
        }

        sealed class Subscription
        {
            readonly Delegate _static;
            readonly WeakReference _target;
            readonly MethodInfo _method;
            readonly Type _type;

            public Subscription(Delegate subscriber, SubscriptionToken token)
            {
                Token = token;
                _type = subscriber.GetType();
                _method = subscriber.Method;
                if (subscriber.Target == null)
                {
                    _static = subscriber;
                }
                else
                {
                    _target = new WeakReference(subscriber.Target);
                }
            }

            public SubscriptionToken Token { get; }

            public Delegate Get()
            {
                if (_static != null)
                {
                    return _static;
                }

                var target = _target.Target;
                return target == null ? null : Delegate.CreateDelegate(_type, target, _method);
            }

            public bool Matches(Delegate subscriber)
                => subscriber.Method == _method && (_static != null ? subscriber.Target == null : subscriber.Target == _target.Target);
        }
    }

    public class PubSubEvent : EventBase
    {
        /// <summary>
        /// Prism's Subscribe also has overloads taking a ThreadOption, keepSubscriberReferenceAlive
        /// and a filter; with only this one, subscribers are always held weakly and run on the
        /// publishing thread.
        /// </summary>
        public SubscriptionToken Subscribe(Action action) => InternalSubscribe(action);

        public void Unsubscribe(Action subscriber) => InternalUnsubscribe(subscriber);

        public void Publish() => LiveSubscribers<Action>().ForEach(s => s());
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        /// <summary>
        /// As above, no ThreadOption, keepSubscriberReferenceAlive or filter overloads are given,
        /// so a filtered or UI-thread subscription from Prism has no counterpart here.
        /// </summary>
        public SubscriptionToken Subscribe(Action<TPayload> action) => InternalSubscribe(action);

        public void Unsubscribe(Action<TPayload> subscriber) => InternalUnsubscribe(subscriber);

        public void Publish(TPayload payload) => LiveSubscribers<Action<TPayload>>().ForEach(s => s(payload));
    }
}
