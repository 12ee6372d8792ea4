// Stand-in for the Google Mobile Ads plugin's banner, native express and interstitial ads: a loaded ad prints that it is shown; no drawing.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api {
	public enum AdPosition { Top, Bottom }

	public class AdSize {
		public static readonly AdSize Banner = new AdSize ();
	}

	public class AdFailedToLoadEventArgs : EventArgs { }

	public class CustomNativeEventArgs : EventArgs { }

	public class BannerView {
		readonly string _unitId, _kind;
		bool _loaded, _visible = true;

		/// <summary>
		/// This stub ignores adSize and position; the plugin uses them to size and place the
		/// banner.
		/// </summary>
		public BannerView (string adUnitId, AdSize adSize, AdPosition position) : this (adUnitId, "banner") { }
		protected BannerView (string adUnitId, string kind) { _unitId = adUnitId; _kind = kind; }

		public void LoadAd (AdRequest request) { AdsPlugin.Later (0f, () => { _loaded = true; Print (); }); }
		public void Hide () { _visible = false; Debug.Log ("ads: " + _kind + " " + _unitId + " hidden"); }
		public void Destroy () { _loaded = false; }
		void Print () { if (_loaded && _visible) Debug.Log ("ads: " + _kind + " " + _unitId + " shown"); }
	}

	public class NativeExpressAdView : BannerView {
		public NativeExpressAdView (string adUnitId, AdSize adSize, AdPosition position) : base (adUnitId, "native express") { }
	}

	public class InterstitialAd {
		readonly string _unitId;
		bool _loaded;
		public event EventHandler<EventArgs> OnAdLoaded;

		public InterstitialAd (string adUnitId) { _unitId = adUnitId; }

		public void LoadAd (AdRequest request) { AdsPlugin.Later (0f, () => { _loaded = true; OnAdLoaded?.Invoke (this, EventArgs.Empty); }); }
		/// <summary>
		/// Show only logs in this stub; the plugin shows a full-screen ad.
		/// </summary>
		public void Show () { if (_loaded) Debug.Log ("ads: interstitial " + _unitId + " shown"); }
		public void Destroy () { if (_loaded) Debug.Log ("ads: interstitial " + _unitId + " closed"); _loaded = false; }
	}
}
