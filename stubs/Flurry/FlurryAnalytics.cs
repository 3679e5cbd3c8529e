// Stand-in for the TORVONO Flurry plugin: sessions and events are printed to standard output.
using System.Collections.Generic;
using System.Linq;

namespace TORVONO {
	public class FlurryAnalytics {
		static FlurryAnalytics instance;
		public static FlurryAnalytics Instance { get { return instance ?? (instance = new FlurryAnalytics()); } }

		public void StartSession(string iosApiKey, string androidApiKey, bool reportErrors) {
			System.Console.WriteLine("flurry: session started");
		}

		public void LogEventWithParameters(string eventName, Dictionary<string, string> parameters) {
			System.Console.WriteLine("flurry: {0} {1}", eventName, string.Join(" ", parameters.Select(p => p.Key + "=" + p.Value)));
		}
	}
}
