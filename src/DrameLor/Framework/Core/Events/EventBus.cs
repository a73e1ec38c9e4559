/*
 * Keeps one list of subscriptions for each exact event type. Subscribe appends to the list for T
 * and returns a handle whose Dispose marks it inactive and takes it out of that list. Publish
 * looks up only its static type T, so a handler subscribed to a base type or an interface never
 * sees a derived event. When no list exists for T, Publish does nothing.
 */
using System;
using System.Collections.Generic;

namespace DrameLor.Framework.Core.Events
{
    /// <summary>
    /// Delivers each event to the handlers subscribed to its exact type, in subscription order.
    /// </summary>
    public sealed class EventBus : IEventBus
    {
        private readonly Dictionary<Type, List<Subscription>> _subscriptions = new Dictionary<Type, List<Subscription>>();

        public IDisposable Subscribe<T>(Action<T> handler)
        {
            if (!_subscriptions.TryGetValue(typeof(T), out List<Subscription> subscriptions))
            {
                subscriptions = new List<Subscription>();
                // The list is created on first subscription and stays in the dictionary even after
                // all of its handles are disposed.
                _subscriptions[typeof(T)] = subscriptions;
            }

            var subscription = new Subscription(handler, subscriptions);
            subscriptions.Add(subscription);
            return subscription;
        }

        /// <summary>
        /// Handlers may unsubscribe while an event is published; one removed before its turn is skipped.
        /// </summary>
        public void Publish<T>(T eventData)
        {
            if (!_subscriptions.TryGetValue(typeof(T), out List<Subscription> subscriptions))
            {
                return;
            }

            // Handlers run from a snapshot, so a handler may subscribe or dispose during delivery
            // without changing the list being enumerated. A handler added mid-publish waits for
            // the next event.
            foreach (Subscription subscription in subscriptions.ToArray())
            {
                if (subscription.IsActive)
                {
                    ((Action<T>)subscription.Handler)(eventData);
                }
            }
        }

        private sealed class Subscription : IDisposable
        {
            private readonly List<Subscription> _owner;

            public Subscription(Delegate handler, List<Subscription> owner)
            {
                Handler = handler;
                _owner = owner;
            }

            public Delegate Handler { get; }
            public bool IsActive { get; private set; } = true;

            public void Dispose()
            {
                IsActive = false;
                _owner.Remove(this);
            }
        }
    }
}
