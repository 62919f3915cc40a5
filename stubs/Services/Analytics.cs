// Stand-in for the engine's analytics service: custom events are kept in memory instead of sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        InvalidData
    }

    /// <summary>One custom event as it was sent.</summary>
    public class SentEvent
    {
        public readonly string Name;
        public readonly IDictionary<string, object> Data;

        public SentEvent(string name, IDictionary<string, object> data)
        {
            Name = name;
            Data = data;
        }
    }

    public static class Analytics
    {
        /// <summary>Every event sent, oldest first; tests read and clear it.</summary>
        public static readonly List<SentEvent> Events = new List<SentEvent>();

        /// <summary>Keeps the name and a copy of the data; a nameless event is invalid.</summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (string.IsNullOrEmpty(customEventName))
            {
                return AnalyticsResult.InvalidData;
            }
            var data = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData);
            Events.Add(new SentEvent(customEventName, data));
            return AnalyticsResult.Ok;
        }
    }
}
