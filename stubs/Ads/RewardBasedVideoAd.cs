// Stand-in for the Google Mobile Ads plugin's rewarded video: loads at once; a shown video reports watched (rewarded, closed) after its length.
using System;
using System.Collections;
using UnityEngine;

namespace GoogleMobileAds.Api {
	public static class MobileAds {
		public static void Initialize (string appId) { Debug.Log ("ads: initialized " + appId); }
	}

	public class AdRequest {
		public class Builder {
			public AdRequest Build () { return new AdRequest (); }
		}
	}

	/// <summary>
	/// This stub's Reward carries no type or amount, unlike the plugin's Reward.
	/// </summary>
	public class Reward : EventArgs { }

	public class RewardBasedVideoAd {
		/// <summary>Simulated seconds a video plays.</summary>
		public const float VIDEO_LENGTH = 15f;
		public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd ();

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;
		string _unitId;
		RewardBasedVideoAd () { EngineLoop.AddResetHook (() => _unitId = null); }

		public bool IsLoaded () { return _unitId != null; }

		/// <summary>
		/// Loading never fails in this stub; the plugin can raise OnAdFailedToLoad instead.
		/// </summary>
		public void LoadAd (AdRequest request, string adUnitId) {
			_unitId = adUnitId;
			AdsPlugin.Later (0f, () => OnAdLoaded?.Invoke (this, EventArgs.Empty));
		}

		public void Show () {
			if (_unitId == null) return;
			Debug.Log ("ads: rewarded video " + _unitId + " playing (" + VIDEO_LENGTH + " s)");
			_unitId = null;
			AdsPlugin.Later (VIDEO_LENGTH, () => {
				OnAdRewarded?.Invoke (this, new Reward ());
				OnAdClosed?.Invoke (this, EventArgs.Empty);
			});
		}
	}

	/// <summary>The plugin's own object, which runs its timers.</summary>
	class AdsPlugin : MonoBehaviour {
		static AdsPlugin _plugin;

		internal static void Later (float seconds, Action action) {
			if (_plugin == null) {
				GameObject go = new GameObject ("AdsPlugin");
				DontDestroyOnLoad (go);
				_plugin = go.AddComponent<AdsPlugin> ();
			}
			_plugin.StartCoroutine (Wait (seconds, action));
		}

		static IEnumerator Wait (float seconds, Action action) {
			yield return new WaitForSeconds (seconds);
			action ();
		}
	}
}
