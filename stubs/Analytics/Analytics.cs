// Stand-in for Unity Analytics: events are printed to standard output instead of being sent.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics {
	public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

	public static class Analytics {
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) {
			System.Console.WriteLine("analytics: {0} {1}", customEventName, string.Join(" ", eventData.Select(p => p.Key + "=" + p.Value)));
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult Transaction(string productId, decimal amount, string currency) {
			System.Console.WriteLine("analytics: transaction {0} {1} {2}", productId, amount, currency);
			return AnalyticsResult.Ok;
		}
	}
}
