// Stand-in for the AdMob Android plugin (AdMobAndroid, AdMobAndroidAd, AdMobAdPlacement).
// No ads are shown: it keeps and prints the banner's state.
public enum AdMobAndroidAd { smartBanner }

public enum AdMobAdPlacement { BottomCenter }

public static class AdMobAndroid {
	// null before a banner is created; then "shown", "hidden" or "destroyed".
	public static string bannerState { get; private set; }

	public static void init(string publisherId) {
		bannerState = null;
		Console.WriteLine("Ads: init");
	}

	public static void createBanner(AdMobAndroidAd type, AdMobAdPlacement placement) {
		SetState("shown");
	}

	public static void hideBanner(bool shouldHide) {
		if (bannerState != null && bannerState != "destroyed") SetState(shouldHide ? "hidden" : "shown");
	}

	public static void destroyBanner() {
		SetState("destroyed");
	}

	static void SetState(string state) {
		bannerState = state;
		Console.WriteLine("Banner: " + state);
	}
}
