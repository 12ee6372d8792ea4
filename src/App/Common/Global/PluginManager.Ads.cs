/*
 * Adds the Google Mobile Ads banner, native express and interstitial calls to PluginManager, each
 * unit id built from UNIT_ID plus the kind and a place name. Showing an ad replaces the previous
 * ad of the same kind. The reward-video entries hand off to PlayReward, and the static Show...Ads
 * helpers reach the instance through QUALARO_Singleton.
 */
using GoogleMobileAds.Api;
using Qualaro.Unity.Utils;

namespace App.Common.Global
{
	/// <summary>Banners, interstitials and the ad networks' videos (through the mediation), as the ad test panel calls them.</summary>
	public partial class PluginManager
	{
		private const string UNIT_ID = "ca-app-pub-0000000000000000/";

		private BannerView _banner;
		private BannerView _nativeExpress;
		private InterstitialAd _interstitial;

		public void ShowBanner(string type)
		{
			// ShowBanner("Map") requests unit UNIT_ID + "bannerMap" at the bottom of the screen.
			_banner = _ShowView(_banner, new BannerView(UNIT_ID + "banner" + type, AdSize.Banner, AdPosition.Bottom));
		}

		public void HideBanner()
		{
			// Only hides; the view stays alive until the next ShowBanner destroys it.
			if (_banner != null) _banner.Hide();
		}

		public void ShowNativeExpress(string type)
		{
			// Placed at the top, so it can sit together with a bottom banner.
			_nativeExpress = _ShowView(_nativeExpress, new NativeExpressAdView(UNIT_ID + "native" + type, AdSize.Banner, AdPosition.Top));
		}

		public void HideNativeExpress()
		{
			if (_nativeExpress != null) _nativeExpress.Hide();
		}

		private static BannerView _ShowView(BannerView old, BannerView view)
		{
			// The older view is destroyed before the new one loads, so at most one view of each
			// kind stays alive.
			if (old != null) old.Destroy();
			view.LoadAd(new AdRequest.Builder().Build());
			return view;
		}

		/// <summary>Loads the interstitial of the place and shows it once loaded.</summary>
		public void ShowInterstitial(string type)
		{
			HideInterstitial();
			InterstitialAd ad = _interstitial = new InterstitialAd(UNIT_ID + "interstitial" + type);
			// The handler captures the local ad rather than the field, so it shows the ad loaded
			// by this call.
			ad.OnAdLoaded += (sender, args) => ad.Show();
			ad.LoadAd(new AdRequest.Builder().Build());
		}

		public void HideInterstitial()
		{
			if (_interstitial != null) _interstitial.Destroy();
			// The field is cleared so that a second hide does not destroy the same ad again.
			_interstitial = null;
		}

		public void ShowAppLovinInterstitial() { ShowInterstitial("AppLovin"); }
		public void ShowVungleInterstitial() { ShowInterstitial("Vungle"); }
		/// <summary>
		/// The empty callback drops the reward result.
		/// </summary>
		public void ShowRewardVideo(string zoneId) { PlayReward(zoneId, args => { }); }
		public void ShowAdColonyV4VC(string zoneId, bool testMode, bool confirm) { PlayReward(zoneId, args => { }); }

		private static PluginManager _instance { get { return QUALARO_Singleton<PluginManager>.instance; } }
		public static void ShowPuzzleResultAds() { _instance.ShowInterstitial("PuzzleResult"); }
		public static void ShowLoginBonusAds() { _instance.ShowInterstitial("LoginBonus"); }
		public static void ShowPuzzleBeforeAds() { _instance.ShowInterstitial("PuzzleBefore"); }
		public static void ShowPuzzleShuffleAds() { _instance.ShowInterstitial("PuzzleShuffle"); }
		public static void ShowRecoverLifeAds() { _instance.ShowInterstitial("RecoverLife"); }
		/// <summary>
		/// Every place name is a separate interstitial unit, e.g. "interstitialOther".
		/// </summary>
		public static void ShowOtherAds() { _instance.ShowInterstitial("Other"); }
	}
}
