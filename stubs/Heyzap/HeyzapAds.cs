// Stand-in for the Heyzap ads SDK: an incentivized ad is available after a fetch and is shown and closed at once.
namespace Heyzap {
	public static class HeyzapAds {
		public static void Start(string publisherId, int options) {}
	}

	public static class HZIncentivizedAd {
		public delegate void AdDisplayListener(string adState, string adTag);

		static bool available;
		static AdDisplayListener listener;

		public static void Fetch() { available = true; }
		public static bool IsAvailable() { return available; }
		public static void SetDisplayListener(AdDisplayListener l) { listener = l; }
		internal static void Forget() { available = false; listener = null; }

		public static void Show() {
			if (!available) {
				if (listener != null) listener("failed", "");
				return;
			}
			available = false;
			if (listener != null) listener("show", "");
			System.Console.WriteLine("ad shown");
			if (listener != null) listener("hide", "");
		}
	}
}
