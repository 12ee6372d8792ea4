/*
 * Debug layer for trying ad placements: each button name in OnTap maps to one PluginManager call,
 * made either on its singleton instance or through a static helper, and several buttons read the
 * zone or reward id typed into the UIInput. Start initializes ads and registers the layer as an
 * updater, which drives a once-per-second countdown log in OnUpdate. CloseButton only deactivates
 * the layer's GameObject, which is how MainTestView's AdvertmentButton can show it again.
 */
using Qualaro.Unity.Display;
using UnityEngine;
using Qualaro.Unity.Utils;
using App.Common.Data;
using App.Common.Display;
using App.Common.Global;
using App.Common.Master;
using App.Common.Utils;

namespace App.Work.MainTest
{  
	public class AdvertmentLayer : QUALARO_View
	{
		[SerializeField] UIInput _input;

		[SerializeField] UILabel _inputLabel;

		/// <summary>
		/// Seconds summed from OnUpdate deltas; it is only ever increased, never reset.
		/// </summary>
		private float _timeCount = 0;
		
		public void Start()
		{
			PluginManager.InitAds();
			QualaroUnity.updateManager.AddUpdater( this );
		}
		
		public override void OnUpdate( float delta )
		{
			base.OnUpdate( delta );

			// A line is logged only when the whole-second part changes and the total is under 45:
			// from 0.95 with delta 0.1, count is 1.05, the int part goes 0 to 1, and the remaining
			// time logged is (int)(45 - 1.05) = 43. Past 45 the total keeps growing but nothing is
			// logged.
			float count = _timeCount + delta;
			if ((int)_timeCount != (int)count && count < 45f)
			{
				DebugUtils.Log("残り " + (int)(45f-count) + " 秒");
			}
			_timeCount = count;
		}

		public override void OnTap( GameObject target )
		{
			QUALARO_SingletonMonoBehaviour<AppTouch>.instance.DisabledTouch(0.5f);

			base.OnTap( target );

			switch ( target.name )
			{
				case "CloseButton":
					this.gameObject.SetActive(false);
					break;

				case "RewardButton":
				{
					// The zone id is whatever text the input holds at tap time; it is logged and
					// passed on unchanged, even when empty.
					string uAdsZoneId = _input.value;
					DebugUtils.Log(uAdsZoneId);
					QUALARO_Singleton<PluginManager>.instance.ShowRewardVideo( uAdsZoneId );

					break;
				}

				case "AppLovinButton":
				{
					QUALARO_Singleton<PluginManager>.instance.ShowAppLovinInterstitial();
					break;
				}

				case "AdColonyButton":
				{
					string zoneId = _input.value;
					DebugUtils.Log(zoneId);
					// Both flags are fixed to false here rather than read from the UI.
					bool testMode = false;
					bool confirm = false;
					QUALARO_Singleton<PluginManager>.instance.ShowAdColonyV4VC(zoneId, testMode, confirm);
					break;
				}

				case "VunvleButton":
				{
					// Unity runs a coroutine up to its first yield inside StartCoroutine, so the
					// interstitial is requested during this tap and the coroutine finishes on the
					// next frame.
					StartCoroutine(_ShowVungle());
					break;
				}
				
				case "BannerButton":
				{
					// The banner, interstitial and native express show calls each pass an empty
					// type, while their hide counterparts take no argument.
					string type = string.Empty;
					QUALARO_Singleton<PluginManager>.instance.ShowBanner(type);
					break;
				}
				case "InterstitialButton":
				{
					string type = string.Empty;
					QUALARO_Singleton<PluginManager>.instance.ShowInterstitial(type);
					break;
				}
				
				case "NativeExpressButton":
				{
					string type = string.Empty;
					QUALARO_Singleton<PluginManager>.instance.ShowNativeExpress(type);
					break;
				}
				
				case "BannerHideButton":
				{
					QUALARO_Singleton<PluginManager>.instance.HideBanner();
					break;
				}
				case "InterstitialHideButton":
				{
					QUALARO_Singleton<PluginManager>.instance.HideInterstitial();
					break;
				}
				
				case "NativeExpressHideButton":
				{
					QUALARO_Singleton<PluginManager>.instance.HideNativeExpress();
					break;
				}
				
				case "PuzzleResultButton":
				{
					// The placement buttons from here on call static PluginManager methods instead
					// of going through QUALARO_Singleton<PluginManager>.instance.
					PluginManager.ShowPuzzleResultAds();
					break;
				}
				
				case "LoginBonusButton":
				{
					PluginManager.ShowLoginBonusAds();
					break;
				}
				
				case "PuzzleBeforeButton":
				{
					PluginManager.ShowPuzzleBeforeAds();
					break;
				}
				
				case "PuzzleShuffleButton":
				{
					PluginManager.ShowPuzzleShuffleAds();
					break;
				}

				case "PuzzleRecoverLifeButton":
				{
					PluginManager.ShowRecoverLifeAds();
					break;
				}
				
				case "OtherButton":
				{
					PluginManager.ShowOtherAds();
					break;
				}

				case "MediationButton":
				{
					var rewardId = _input.value;
					// The handler casts args with as, which yields null instead of throwing when
					// the event is not an AdsEventArgs.
					PluginManager.ShowReward(rewardId, (args) =>
					{
						var adsEventArgs = args as AdsEventArgs;
						
					});
					break;
				}
			}
		}


		private System.Collections.IEnumerator _ShowVungle()
		{
			QUALARO_Singleton<PluginManager>.instance.ShowVungleInterstitial();
			yield return null;
		}
	}
}
