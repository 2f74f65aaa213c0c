namespace Melvator.Util {
	/// <summary>
	/// Builds the cache keys of the event banners, one image per event number.
	/// </summary>
	public static class KeyCombineHelper {
		public static string GetKeyHarvestBannerTop(string eventNumber) {
			return Combine("HarvestBannerTop", eventNumber);
		}

		public static string GetKeyHarvestBannerMain(string eventNumber) {
			return Combine("HarvestBannerMain", eventNumber);
		}

		public static string GetKeyCoworkBannerMain(string eventNumber) {
			return Combine("CoworkBannerMain", eventNumber);
		}

		static string Combine(string kind, string eventNumber) {
			return string.Format("{0}_{1}", kind, eventNumber);
		}
	}
}
