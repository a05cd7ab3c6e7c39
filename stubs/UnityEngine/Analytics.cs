// Stand-in for Unity Analytics (UnityEngine.Analytics): nothing is sent; every event is recorded for the host.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        InvalidData
    }

    public static class Analytics
    {
        public class RecordedEvent
        {
            public RecordedEvent(string name, Dictionary<string, object> data)
            {
                Name = name;
                Data = data;
            }

            public string Name { get; private set; }
            public Dictionary<string, object> Data { get; private set; } // a copy taken when the event was sent; empty when none
        }

        public static readonly List<RecordedEvent> Events = new List<RecordedEvent>(); // host hook: every event sent, oldest first

        public static AnalyticsResult CustomEvent(string customEventName)
        {
            return CustomEvent(customEventName, null);
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (string.IsNullOrEmpty(customEventName))
            {
                return AnalyticsResult.InvalidData;
            }
            Dictionary<string, object> copy = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData);
            Events.Add(new RecordedEvent(customEventName, copy));
            return AnalyticsResult.Ok;
        }

        // Called by EngineLoop.Reset: forgets the recorded events
        internal static void Reset()
        {
            Events.Clear();
        }
    }
}
