// Stand-in for SonicBloom.Koreo.Koreographer: hands music events to the callbacks registered for
// their event id. No music is analysed; the host or a test fires each event with FireEvent.
using System.Collections.Generic;

namespace SonicBloom.Koreo
{
    public delegate void KoreographyEventCallback(KoreographyEvent koreoEvent);

    public class Koreographer
    {
        private readonly Dictionary<string, KoreographyEventCallback> callbacks = new Dictionary<string, KoreographyEventCallback>();

        public static Koreographer Instance { get; } = new Koreographer();

        public void RegisterForEvents(string eventID, KoreographyEventCallback callback)
        {
            callbacks.TryGetValue(eventID, out KoreographyEventCallback registered);
            callbacks[eventID] = registered + callback;
        }

        public void UnregisterForEvents(string eventID, KoreographyEventCallback callback)
        {
            if (callbacks.TryGetValue(eventID, out KoreographyEventCallback registered))
            {
                callbacks[eventID] = registered - callback;
            }
        }

        /// <summary>
        /// The stand-in's own trigger: calls every callback registered for the event id.
        /// </summary>
        public void FireEvent(string eventID, KoreographyEvent koreoEvent)
        {
            if (callbacks.TryGetValue(eventID, out KoreographyEventCallback registered))
            {
                registered?.Invoke(koreoEvent);
            }
        }
    }
}
