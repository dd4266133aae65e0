/*
 * Routes named program events to their handlers through one shared event manager. The handlers for
 * a name are kept as one multicast delegate per name, changed under a lock. RaiseEvent reads that
 * delegate under the lock and then calls it outside the lock, synchronously on the raising thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Fenvevo.Core.Services.Messaging
{
    public delegate void GlobalEventHandler(object sender, GlobalEventArgs e);

    /// <summary>
    /// An event of the program: its name and the properties that describe it.
    /// </summary>
    public class GlobalEventArgs : EventArgs
    {
        private readonly Hashtable properties;

        public GlobalEventArgs(string eventType, Hashtable properties)
        {
            EventType = eventType;
            // The table is kept as given, so GetProperties returns the caller's own instance.
            this.properties = properties;
        }

        public string EventType { get; private set; }

        public Hashtable GetProperties()
        {
            return properties;
        }
    }

    /// <summary>
    /// Hands the program's events, by name, to the handlers added for that name.
    /// </summary>
    public interface IEventManager
    {
        void AddHandler(string eventName, GlobalEventHandler handler);

        void RemoveHandler(string eventName, GlobalEventHandler handler);

        /// <summary>
        /// Calls the handlers of e.EventType on the calling thread.
        /// </summary>
        void RaiseEvent(object sender, GlobalEventArgs e);
    }

    public static class EventManagerFactory
    {
        /// <summary>
        /// One manager serves the whole process, so handlers added anywhere receive events raised
        /// anywhere.
        /// </summary>
        private static readonly IEventManager eventManager = new EventManager();

        public static IEventManager GetEventManager()
        {
            return eventManager;
        }

        private class EventManager : IEventManager
        {
            private readonly Dictionary<string, GlobalEventHandler> handlers = new Dictionary<string, GlobalEventHandler>();

            public void AddHandler(string eventName, GlobalEventHandler handler)
            {
                lock (handlers)
                {
                    GlobalEventHandler current;
                    handlers.TryGetValue(eventName, out current);
                    // Combining with a null delegate yields the handler itself. Adding the same
                    // handler twice makes it run twice per event.
                    handlers[eventName] = current + handler;
                }
            }

            public void RemoveHandler(string eventName, GlobalEventHandler handler)
            {
                lock (handlers)
                {
                    GlobalEventHandler current;
                    if (handlers.TryGetValue(eventName, out current))
                    {
                        // This removes the last added occurrence. When none remains, the name maps
                        // to null, which RaiseEvent treats as having no handlers.
                        handlers[eventName] = current - handler;
                    }
                }
            }

            public void RaiseEvent(object sender, GlobalEventArgs e)
            {
                GlobalEventHandler current;
                lock (handlers)
                {
                    handlers.TryGetValue(e.EventType, out current);
                }

                if (current != null)
                {
                    // Calling outside the lock lets a handler add or remove handlers without
                    // blocking, and such changes take effect from the next raise. An exception
                    // from a handler stops the later handlers and reaches the raiser.
                    current(sender, e);
                }
            }
        }
    }
}
