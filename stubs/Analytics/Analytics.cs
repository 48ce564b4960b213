// Stand-in for Unity Analytics (UnityEngine.Analytics): keeps the custom events in memory.
using System.Collections.Generic;

namespace UnityEngine.Analytics {
	public enum AnalyticsResult { Ok }

	public static class Analytics {
		// Stand-in only: every event sent, in order.
		public static readonly List<(string name, IDictionary<string, object> data)> events = new List<(string name, IDictionary<string, object> data)>();

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) {
			events.Add((customEventName, eventData == null ? null : new Dictionary<string, object>(eventData)));
			return AnalyticsResult.Ok;
		}
	}
}
