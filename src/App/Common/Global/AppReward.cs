/*
 * Runs rewarded video ads through shared static state: the request argument _arg, the ad type
 * being played, the open confirmation dialog and the caller's callback. Each field holds one flow,
 * so a new flow overwrites the previous one's. A ShouldShow* method rolls against a master ratio
 * and fills _arg with the type and stage or login bonus ids. The matching PlayFor* method then
 * shows a confirmation dialog, or plays directly for result and common ads. Play starts
 * _PlayInternal, which probes the network, plays the ad through the plugin, reports it with _arg
 * and ends in _ShowResultDialog. Callbacks get 0 for success, 1 for failure or abort, and 2 when
 * the player declines.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Qualaro.Utils;
using Qualaro.Unity.Utils;
using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Display.Scene;
using Qualaro.Unity.Net;
using Qualaro.Unity.Native;
using Qualaro.Unity.Native.Module;
using App.Common.Utils;
using App.Common.Base;
using App.Common.Data;
using App.Common.Dialog;
using App.HeaderFooter.Main;

namespace App.Common.Global
{
	public class AppReward
	{
		/// <summary>
		/// Sent by API.PlayReword after a successful play, so it carries whatever the last
		/// ShouldShow* call or _ResetArg stored.
		/// </summary>
		private static API.RewardAPIArg _arg = new API.RewardAPIArg();
		// 再生中の広告種別
		private static MtRewardType _type = MtRewardType.LOGIN_BONUS;

		// ダイアログ
		private static RewardDialog _showingDialog = null;

		// コールバック
		private static Callback _callback = null;
		public delegate void Callback( int result );
		
		/**
		* 広告Manager初期化
		*/
		public static void Init(){

			// プラグイン初期化
			PluginManager.InitAds();
		}

		/**
		 *	コールバック呼び出し（1フレーム待ち）
		 */
		private static void _DelayCall( int result, Callback callback=null )
		{
			// Defers the callback by one frame; a null callback is skipped.
			QUALARO_Action.CallWaitForOneFrame(delegate(){
				if(callback!=null){ callback(result); }
			});
		}

		/**
		 * スタート直後動画視聴可否
		 */
		public static void PlayForCommon( Callback callback=null )
		{
			// Plays the common ad without a dialog and without setting _type or _arg, so the
			// result dialog and the server report use the values left by earlier calls.
			AppReward.Play ( (int)AdvertmentMaster.ADMASTERID.COMMON, callback );
		}

		/**
		 * プレイ開始時の動画広告表示可否
		 */
		public static bool ShouldShowPuzzleStartReward( int seasonId, int episodeId, int stageid )
		{
			var stageRewardMaster = AppData.mapData.GetEpisodeStageRewardMastersFromId (seasonId, episodeId, stageid);
			
			if (stageRewardMaster == null) {
				return false;
			}
			
			// _arg is filled before the roll, so it is set even when this method returns false.
			_arg.type = (int)MtRewardType.PUZZLE_START;
			_arg.seasonId = seasonId;
			_arg.episodeId = episodeId;
			_arg.stageId = stageid;

			// Integer Random.Range excludes the upper bound, so randInt is 0 to 99: a ratio of 30
			// shows the ad for 30 of the 100 values, 0 never shows it, and 100 or more always
			// does.
			int randInt = UnityEngine.Random.Range(0, 100);
			
			return randInt < stageRewardMaster.rewardStartRatio;
		}

		/**
		 * パズル開始時アイテム幅動画視聴可否
		 */
		public static bool ShouldShowPuzzleShuffleReward( int seasonId, int episodeId, int stageid )
		{
			var stageRewardMaster = AppData.mapData.GetEpisodeStageRewardMastersFromId (seasonId, episodeId, stageid);
			
			if (stageRewardMaster == null) {
				return false;
			}			

			_arg.type = (int)MtRewardType.PUZZLE_SHUFFLE;
			_arg.seasonId = seasonId;
			_arg.episodeId = episodeId;
			_arg.stageId = stageid;
			
			int randInt = UnityEngine.Random.Range (0, 100);
			
			return randInt < stageRewardMaster.rewardShuffleRatio;
		}

		/**
		 * パズルリトライ時動画視聴可否
		 */
		public static bool ShouldShowPuzzleRetryReward( int seasonId, int episodeId, int stageid )
		{
			var stageRewardMaster = AppData.mapData.GetEpisodeStageRewardMastersFromId (seasonId, episodeId, stageid);
			
			if (stageRewardMaster == null) {
				return false;
			}		
			
			_arg.type = (int)MtRewardType.PUZZLE_RETRY;
			_arg.seasonId = seasonId;
			_arg.episodeId = episodeId;
			_arg.stageId = stageid;
			
			int randInt = UnityEngine.Random.Range (0, 100);
			
			return randInt < stageRewardMaster.rewardRetryRatio;
		}

		/**
		 * リザルト表示時動画視聴可否
		 */
		public static bool ShouldShowPuzzleResultReward( int seasonId, int episodeId, int stageid, bool isFirst )
		{
			var stageRewardMaster = AppData.mapData.GetEpisodeStageRewardMastersFromId (seasonId, episodeId, stageid);
			
			if (stageRewardMaster == null) {
				return false;
			}		
			
			_arg.type = (int)MtRewardType.PUZZLE_RESULT;
			_arg.seasonId = seasonId;
			_arg.episodeId = episodeId;
			_arg.stageId = stageid;
			
			int randInt = UnityEngine.Random.Range (0, 100);
			
			// First clears and repeat clears use separate ratios.
			return randInt < (isFirst ? stageRewardMaster.rewardClearFirstRatio : stageRewardMaster.rewardClearRepeatRatio);
		}	

		/**
		 * ログイン時ボーナス時動画視聴可否
		 */
		public static bool ShouldShowLoginBonusReward( LoginBonusMaster master )
		{
			if (master == null) {
				return false;
			}

			_arg.type = (int)MtRewardType.LOGIN_BONUS;
			_arg.loginbonusId = master.loginBonusId;
			
			int randInt = UnityEngine.Random.Range (0, 100);
			
			return randInt < master.rewardRatio;
		}

		/**
		* 動画再生アルゴリズムをセットする
		*/
		private static void _ResetArg(){
			// -1 marks no reward type, so after a decline _arg no longer describes the declined
			// ad.
			_arg.type = -1;
			_arg.loginbonusId = 0;
			_arg.seasonId = 0;
			_arg.episodeId = 0;
			_arg.stageId = 0;
		}
		
		/**
		* 再生データの設定
		*/
		public static void SetPlayReward( int advertmentMasterId ){
			
			AdvertmentMaster master = AppData.otherData.GetAdvertmentMaster(advertmentMasterId);
			if(master == null) return;
		
			// Shows the ad by unit id and ignores its outcome; nothing here reports to the server
			// or calls back.
			PluginManager.ShowReward( master.unitId, delegate(System.EventArgs args){
			});
		}

		
		/**
		 * プレイ開始時の動画広告を再生する
		 */
		public static void PlayForPuzzleStart( Callback callback=null )
		{
			_type = MtRewardType.PUZZLE_START;
			_callback = callback;
			
			// ダイアログ表示
			_showingDialog = RewardDialog.Show( _type, delegate( string type, QUALARO_Window window ){
				// Ignores events that arrive after _Reset or Abort has cleared _showingDialog.
				if(_showingDialog==null) return;
				
				if( type.Equals("closed") )
				{
					RewardDialog dialog = window as RewardDialog;
					// OK plays the ad; any other close counts as declined and reports 2 after the
					// 0.2 second wait in _ShowResultDialog.
					if( dialog.isLastTapOk )
					{
						// The captured callback is passed on, so it still reaches the caller after
						// _Reset below clears _callback.
						AppReward.Play ( (int)AdvertmentMaster.ADMASTERID.PUZZLE_START, callback );
					}
					else
					{
						_ResetArg(); // 参加しない場合は広告を再生しない
						QualaroUnity.instance.StartCoroutine( _ShowResultDialog(2, callback) );
					}
					
					// Runs once Play or the coroutine has only been started, so the dialog is
					// destroyed while the ad flow continues.
					_Reset();
				}
			});
		}

		/**
		 * シャッフル用の動画広告再生
		 */
		public static void PlayForPuzzleShuffle( Callback callback=null )
		{
			_type = MtRewardType.PUZZLE_SHUFFLE;
			_callback = callback;
			
			// ダイアログ表示
			_showingDialog = RewardDialog.Show( _type, delegate( string type, QUALARO_Window window ){
				if(_showingDialog==null) return;
				
				if( type.Equals("closed") )
				{
					RewardDialog dialog = window as RewardDialog;
					if( dialog.isLastTapOk )
					{
						AppReward.Play ( (int)AdvertmentMaster.ADMASTERID.PUZZLE_SHUFFLE, callback );
					}
					else
					{
						_ResetArg(); // 参加しない場合は広告を再生しない
						QualaroUnity.instance.StartCoroutine( _ShowResultDialog(2, callback) );
					}
					
					_Reset();
				}
			});
		}
		
		/**
		 * がっつり成功の動画広告再生（確定です）
		 */
		public static void PlayForPuzzleResult( Callback callback=null )
		{
			_type = MtRewardType.PUZZLE_RESULT;
			// Sets no dialog and no _callback, so Abort cannot reach this callback.
			AppReward.Play ( (int)AdvertmentMaster.ADMASTERID.PUZZLE_RESULT, callback );
			
		}
		
		/**
		 * リトライ用の動画広告を再生する
		 */
		public static void PlayForPuzzleRetry( Callback callback=null )
		{
			_type = MtRewardType.PUZZLE_RETRY;
			_callback = callback;
			
			// ダイアログ表示
			_showingDialog = RewardDialog.Show( _type, delegate( string type, QUALARO_Window window ){
				if(_showingDialog==null) return;
				
				if( type.Equals("closed") )
				{
					RewardDialog dialog = window as RewardDialog;
					if( dialog.isLastTapOk )
					{
						AppReward.Play ( (int)AdvertmentMaster.ADMASTERID.PUZZLE_RETRY, callback );
					}
					else
					{
						_ResetArg(); // 参加しない場合は広告を再生しない
						QualaroUnity.instance.StartCoroutine( _ShowResultDialog(2, callback) );
					}
					
					_Reset();
				}
			});
		}


		/**
		 * ログインボーナス用の動画広告を再生する
		 */
		public static void PlayForLoginbonus( LoginBonusMaster master, Callback callback=null )
		{
			_type = MtRewardType.LOGIN_BONUS;
			_callback = callback;
			
			// ダイアログ表示
			_showingDialog = RewardDialog.Show( _type, delegate( string type, QUALARO_Window window ){
				if(_showingDialog==null) return;
				
				if( type.Equals("closed") )
				{
					RewardDialog dialog = window as RewardDialog;
					if( dialog.isLastTapOk )
					{
						AppReward.Play ( (int)AdvertmentMaster.ADMASTERID.LOGIN_BONUS, callback );
					}
					else
					{
						_ResetArg(); // 参加しない場合は広告を再生しない
						QualaroUnity.instance.StartCoroutine( _ShowResultDialog(2, callback) );
					}
					
					_Reset();
				}
			});
			
			// Reward data is set after Show returns; master must not be null here.
			_showingDialog.SetRewardData(master.rewardItem, master.rewardItemNum);
		}
		
		/**
		 * 後片付け
		 */
		private static void _Reset()
		{
			if( _showingDialog != null ){
				UnityEngine.Object.Destroy( _showingDialog.gameObject );
			}
			_showingDialog = null;
			_callback = null;
		}
		
		/**
		 * 強制停止
		 */
		public static void Abort()
		{
			// Only the dialog flows set _callback, so Abort reports 1 to them and then destroys
			// the dialog.
			if(_callback!=null){
				_callback(1);
			}
			_Reset();
		}
		
		/**
		 * 動画再生を開始する（引数で渡した広告）
		 */
		public static void Play( int advertmentId, Callback callback=null )
		{
			// データ取得
			AdvertmentMaster master = AppData.otherData.GetAdvertmentMaster(advertmentId);
			
			// 動画広告再生(内部処理)
			QualaroUnity.instance.StartCoroutine(_PlayInternal(master, callback));
		}
		
		// 動画広告再生(内部処理)
		private static IEnumerator _PlayInternal( AdvertmentMaster master, Callback callback=null ){
			// 広告検出CM再生
			RewardCMView cmView = RewardCMView.Open();
			
			// The request to the API URL only serves to detect connection errors; its body is
			// never read.
			WWW www = new WWW(URL.API_URL);
			yield return www;
		
			// Polls each frame until the CM view's label reads "Display_end".
			while(cmView.getLabel != "Display_end")
			{	
				yield return null;
			}
			
			// With no master data, no ad plays; the error dialog is shown only when a callback was
			// given, else the view just closes.
			if( master == null )
			{
				if( callback != null ){
					// 通信エラー（はない）
					cmView.CloseDialog( delegate() {
						QualaroUnity.instance.StartCoroutine(_ShowResultDialog(1, callback));
						cmView.Close();
					});
				}
				else cmView.CloseDialog(cmView.Close);
				www.Dispose();
				yield break;
			}
			
			// 再生待ちのため、スワイプロック
			QUALARO_TouchInterceptor.Lock();
			
			// 通信エラー
			if( !string.IsNullOrEmpty(www.error)
				&& ( www.error.StartsWith("java.net.ConnectException:")
				  || www.error.StartsWith("java.net.UnknownHostException:")
				  || www.error.StartsWith("サーバに接続できませんでした")
				  || www.error.StartsWith("指定されたホスト名のサーバが見つかりませんでした")
				  || www.error.StartsWith("インターネット接続がオフラインのようです。") ) )
			{
				// Only errors whose text starts with one of these connection-failure prefixes end
				// the flow here; any other error falls through and the ad still plays.
				www.Dispose();
				www = null;
				
				// スワイプロックを解除
				QUALARO_TouchInterceptor.Unlock();
				
				// 通信エラー
				cmView.CloseDialog( delegate() {
					QualaroUnity.instance.StartCoroutine(_ShowResultDialog(1, callback));
					cmView.Close();
				});
				yield break;
			}
			www.Dispose();
			
			// 動画再生をプラグインに登録
			PluginManager.PlayReward( master.unitId, delegate(System.EventArgs args){
				// A plugin result of 0 means the ad finished; any other value is reported as
				// failure 1.
				AdsEventArgs adsArgs = args as AdsEventArgs;
				
				// 再生成功
				if( adsArgs.result == 0 )
				{
					// The play is reported with _arg, and the reward counts as success only when
					// the server answers SUCCESS.
					API.PlayReword(_arg, delegate( API.Result result, QUALARO_NetConnection nc ) {
						cmView.CloseDialog( delegate() {
							// スワイプロックを解除
							QUALARO_TouchInterceptor.Unlock();
							
							if( result.Equals(API.Result.SUCCESS) )
							{
								QualaroUnity.instance.StartCoroutine(_ShowResultDialog(0, callback));
							}
							else
							{
								QualaroUnity.instance.StartCoroutine(_ShowResultDialog(1, callback));
							}
							
							cmView.Close();
						});
					});
				}
				else
				{
					// 再生失敗
					cmView.CloseDialog( delegate() {
						QUALARO_TouchInterceptor.Unlock();
						QualaroUnity.instance.StartCoroutine(_ShowResultDialog(1, callback));
						cmView.Close();
					});
				}
			});
		}
		
		/**
		 * 結果ダイアログの表示
		 */
		private static IEnumerator _ShowResultDialog(int result, Callback callback)
		{
			// Every result, including a decline, is delayed by 0.2 seconds.
			yield return new WaitForSeconds(0.2f);
			
			if( result == 0 )
			{
				// A successful puzzle start goes straight to the callback with no reward dialog.
				if(_type.Equals(MtRewardType.PUZZLE_START))
				{
					if(callback!=null){
						callback(result);
					}
				}
				else
				{
					// リザルトダイアログ表示
					List<RewardRecieveItem> rewardItems = AppData.otherData.GetRewardRecieveItems();
					// -1 stands for no item when the received list is empty; otherwise only the
					// first item is shown.
					int receiveItemId = -1;
					int receiveItemCnt = -1;
					if( rewardItems.Count > 0 )
					{
						receiveItemId = rewardItems[0].itemId;
						receiveItemCnt = rewardItems[0].count;
					}

					RewardSuccessDialog.Show( _type,
																 receiveItemId,
																 receiveItemCnt,
																 delegate( string type, QUALARO_Window window ){
						if(type.Equals("closed")){
							// ヘッダー更新
							HeaderFooterMainView headerFooter = QualaroUnity.GetRunningScene<MtScene>().GetHeaderFooter;
							// Header text is refreshed before the callback runs.
							if(headerFooter!=null){ headerFooter.UpdateText(); }
							
							if(callback!=null){
								callback(result);
							}
						}
					}, false, false);
				}
			}
			else if( result == 1 )
			{
				// 失敗ダイアログ表示
				QUALARO_Dialog.ShowWithDefault("DialogS_OK", "ごめんね", "動画を再生できませんでした。", delegate(string type, QUALARO_Window window) {
					if(type.Equals("closed")){
						if(callback!=null){
							callback(result);
						}
					}
				});
			}
			else if( result == 2 )
			{
				// A decline calls back with no dialog; result values other than 0, 1 and 2 call
				// nothing.
				if(callback!=null){
					callback(result);
				}
			}
			
			yield break;
		}

	}
}
