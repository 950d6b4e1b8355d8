/*
 * Global events by string key: listeners register parameterless handlers and Broadcast calls every
 * handler of the key. Broadcast calls the handlers registered when it starts, so a handler may add
 * or remove listeners while it runs.
 */
using System.Collections.Generic;

namespace Branovia.BitcoinDealer.Library
{
    public static class Messenger
    {
        public delegate void Callback();

        private static readonly Dictionary<string, Callback> EventTable = new Dictionary<string, Callback>();

        public static void AddListener(string eventType, Callback handler)
        {
            Callback callback;
            EventTable.TryGetValue(eventType, out callback);
            EventTable[eventType] = callback + handler;
        }

        public static void RemoveListener(string eventType, Callback handler)
        {
            Callback callback;
            if (EventTable.TryGetValue(eventType, out callback))
            {
                EventTable[eventType] = callback - handler;
            }
        }

        public static void Broadcast(string eventType)
        {
            // Delegates are immutable, so changes made by the handlers do not affect this call.
            Callback callback;
            if (EventTable.TryGetValue(eventType, out callback) && callback != null)
            {
                callback();
            }
        }
    }
}
