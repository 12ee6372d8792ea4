using System;
using UnityEngine;
using GoogleMobileAds.Api;

namespace App.Common.Global
{
	/// <summary>The game's side of the ad and web view plugins.</summary>
	public partial class PluginManager
	{
		private const string ADS_APP_ID = "ca-app-pub-0000000000000000~0000000000";

		private static bool _adsInitialized;
		private static WebViewObject _webView;

		public static void InitAds()
		{
			if (_adsInitialized)
				return;
			_adsInitialized = true;
			MobileAds.Initialize(ADS_APP_ID);
		}

		/// <summary>Loads the rewarded video of the unit; callback gets result 0 once it is ready.</summary>
		public static void ShowReward(string unitId, Action<EventArgs> callback)
		{
			RewardBasedVideoAd ad = RewardBasedVideoAd.Instance;
			EventHandler<EventArgs> loaded = null;
			loaded = delegate(object sender, EventArgs args) {
				ad.OnAdLoaded -= loaded;
				callback(new AdsEventArgs { result = 0 });
			};
			ad.OnAdLoaded += loaded;
			ad.LoadAd(new AdRequest.Builder().Build(), unitId);
		}

		/// <summary>Plays the unit's rewarded video (loading it first when needed); result 0 when watched to the end.</summary>
		public static void PlayReward(string unitId, Action<EventArgs> callback)
		{
			RewardBasedVideoAd ad = RewardBasedVideoAd.Instance;
			if (!ad.IsLoaded())
			{
				ShowReward(unitId, args => PlayReward(unitId, callback));
				return;
			}
			bool rewarded = false;
			EventHandler<Reward> onRewarded = (sender, reward) => rewarded = true;
			EventHandler<EventArgs> closed = null;
			closed = delegate(object sender, EventArgs args) {
				ad.OnAdRewarded -= onRewarded;
				ad.OnAdClosed -= closed;
				callback(new AdsEventArgs { result = rewarded ? 0 : 1 });
			};
			ad.OnAdRewarded += onRewarded;
			ad.OnAdClosed += closed;
			ad.Show();
		}

		public static void ShowWebView(string url)
		{
			if (_webView == null)
			{
				_webView = new GameObject("WebViewObject").AddComponent<WebViewObject>();
				_webView.Init();
			}
			_webView.LoadURL(url);
			_webView.SetVisibility(true);
		}
	}
}
