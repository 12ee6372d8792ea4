/*
 * Builds Twitter share messages from fixed-phrase masters and posts them together with a
 * screenshot. Each public method looks up a phrase by type and number, fills its $-placeholders
 * and passes the text to _ShareTwitter. That method asks for external storage permission, then
 * _ShareTwitterInternal captures the screen, waits for the file and hands both to the native
 * social module. Touch is locked during the permission request, and again from the capture until
 * the share ends or fails. The callback gets 0 on success and 1 on failure; a missing phrase
 * master still shares, with an empty message.
 */
using UnityEngine;
using System;
using System.Collections;
using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Display.Scene;
using Qualaro.Unity.Net;
using Qualaro.Unity.Native;
using Qualaro.Unity.Native.Module;
using Qualaro.Unity.Native.Object;
using Qualaro.Unity.Utils;
using App.Common.Dialog;
using App.Common.Data;
using App.Common.Utils;
using App.Common.Base;
using Facebook.MiniJSON;
using Qualaro.Unity.Display.HTML;
using LibUniSWF;

namespace App.Common.Global
{
	public class AppSocial
	{
		// スクリーンショットの一時保存パスとファイル名
		private const string SS_FILENAME = "/puzzmatsu2_share_ss.png";
		
		public delegate void Callback( int result );

		public static void ShareTwitterPuzzle( int stageNum, int achivement, int score, Callback callback=null)
		{
			// メッセージ取得
			FixedPhraseMaster master = AppData.otherData.GetFixedPhraseMaster(FixedPhraseMaster.Type.PUZZLE_RESULT, 1);
			string message = string.Empty;
			if(master != null){

				// メッセージと置き換えるデータを取得
				message = master.message;
				// CLEAR gives one star, COMPLETE two, and any other value three.
				string strAchive = achivement == (int)AchivementType.CLEAR ? "★" : achivement == (int)AchivementType.COMPLETE ? "★★" : "★★★";
				
				// メッセージ置き換え
				message = message.Replace( "$stageNum", stageNum.ToString() );
				message = message.Replace( "$achivement", strAchive );
				// "#,0" adds group separators and no decimals, so 1234567 becomes 1,234,567 where
				// the culture uses commas.
				message = message.Replace( "$score", string.Format ("{0:#,0}",score) );
			}

			_ShareTwitter(message, callback);
		}
		
		public static void ShareTwitterEpisodeClear( EpisodeMaster episodeMaster, Callback callback=null )
		{
			// メッセージ取得
			FixedPhraseMaster master = AppData.otherData.GetFixedPhraseMaster(FixedPhraseMaster.Type.EPISODE_CLEAR, 1);
			string message = string.Empty;
			if(master != null){	
				
				// メッセージと置き換えるデータを取得
				message = master.message;
				// Placeholder values stand in when episodeMaster is null, so the phrase still gets
				// filled.
				string episodeNum = "0";
				string episodeName = "チャプター名";
				if(episodeMaster != null)
				{
					episodeNum = episodeMaster.episodeId.ToString();
					episodeName = episodeMaster.title;
				}
				
				// メッセージ置き換え
				message = message.Replace( "$episodeNum", episodeNum );
				message = message.Replace( "$episodeName", episodeName );
			}
			
			_ShareTwitter(message, callback);
		}
		
		public static void ShareTwitterGacha( int num, CharacterEvolutionMaster charaMaster, Callback callback=null )
		{
			// メッセージ取得
			FixedPhraseMaster master = AppData.otherData.GetFixedPhraseMaster(FixedPhraseMaster.Type.GACHA, num);
			string message = string.Empty;
			if(master != null){		

				// メッセージと置き換えるデータを取得
				message = master.message;
				string rarity = "レア";
				string characterName = "おそ松";
				if(charaMaster != null)
				{
					// The rarity text comes from the grade derived from the character id.
					rarity = AppUtil.GetCharacterGradeName( AppUtil.GetCharacterGradeFromId(charaMaster.characterId) );
					characterName = charaMaster.name;
				}
				
				// メッセージ置き換え
				message = message.Replace( "$rarity", rarity );
				message = message.Replace( "$characterName", characterName );
			}
			
			_ShareTwitter(message, callback);
		}
		
		public static void ShareTwitterLottery( int num, CharacterEvolutionMaster charaMaster, Callback callback=null )
		{	
			FixedPhraseMaster master = AppData.otherData.GetFixedPhraseMaster(FixedPhraseMaster.Type.LOTTERY, num);
			string message = string.Empty;
			if(master != null){
				
				message = master.message;
				string rarity = "レア";
				string characterName = "おそ松";
				if(charaMaster != null)
				{
					rarity = AppUtil.GetCharacterGradeName( AppUtil.GetCharacterGradeFromId(charaMaster.characterId) );
					characterName = charaMaster.name;
				}
				
				// メッセージ置き換え
				message = message.Replace( "$rarity", rarity );
				message = message.Replace( "$characterName", characterName );
			}
			
			_ShareTwitter(message, callback);
		}
		
		public static void ShareTwitterProfile( Callback callback=null )
		{
			// Uses profile phrase number 0, shared without substitution.
			FixedPhraseMaster master = AppData.otherData.GetFixedPhraseMaster(FixedPhraseMaster.Type.PROFILE, 0);
			string message = string.Empty;
			if(master != null){
				
				// メッセージ置き換え
				message = master.message;
			}
			
			_ShareTwitter(message, callback);
		}
		
		/**
		 * Twitter共有出す内部処理
		 * （①外部ストレージの許可得る ②Twitterに共有）
		 */
		private static void _ShareTwitter( string message, Callback callback=null )
		{
			QUALARO_TouchInterceptor.Lock();
			
			// Touch is locked until this callback; a result other than 0 or -1 still attempts the
			// share, only without the wait.
			QUALARO_NativeLink.GetModule<QUALARO_SystemModule>().RequestPermission(NativePermission.READ_EXTERNAL_STORAGE, delegate(int permission, int result) {
				
				QUALARO_TouchInterceptor.Unlock();
				
				// 許可を得られた --> ツイート可能なはず
				if( result == 0 )
				{
					// On grant the capture starts after a 1 second wait.
					QualaroUnity.instance.StartCoroutine(_ShareTwitterInternal(message, callback, 1f));
				}
				// 永続的に拒否された --> 何もできないので延々と拒否してくるORアプリ削除
				else if (result == -1) {
					QUALARO_Dialog.ShowWithDefault ("DialogM_OK", 
					                            "確認", 
					                            "写真へのアクセスが\nOFFになりました。\nTwitter投稿をおこなうには\nアプリを再起動し、\n写真、メディア、ファイルへの\nアクセスを許可してください。",
					                            	delegate(string type, QUALARO_Window window){
							if(!type.Equals("closed")){ return; }
							// Permanent denial only shows the notice, and reports failure once it
							// closes.
							_ShowResultDialog(1, callback);
						});
				} else {
					// その他（細かい条件をわかっていないので、その他で処理）
					QualaroUnity.instance.StartCoroutine(_ShareTwitterInternal(message, callback));
				}
				
			});
		}
		
		/**
		 * Twitter共有処理(内部)
		 */
		private static IEnumerator _ShareTwitterInternal( string message, Callback callback=null, float wait=0f )
		{
			QUALARO_TouchInterceptor.Lock();
			
			// 先に待機している場合は指定した分だけ待機
			if(wait != 0f){
				yield return new WaitForSeconds(wait);
			}
			
			// スクリーンショット
			string screenShotPath = Application.persistentDataPath + SS_FILENAME;
			// The old capture is deleted first, so the size check below sees only the new file.
			if( System.IO.File.Exists(screenShotPath) )
			{
				System.IO.File.Delete(screenShotPath);
			}


			// Only the file name is passed; the wait below looks for it under persistentDataPath.
			UnityEngine.Application.CaptureScreenshot(SS_FILENAME);
	
			
			// Polls every 0.2 seconds until the file appears and its size holds between two polls,
			// so a capture still being written is not shared; with none after 5 seconds the share
			// fails and touch is unlocked.
			long size = -1, lastSize;
			float waited = 0f;
			do{
				yield return new WaitForSeconds(0.2f);
				waited += 0.2f;
				lastSize = size;
				size = System.IO.File.Exists(screenShotPath) ? new System.IO.FileInfo(screenShotPath).Length : -1;
			}while((size <= 0 || size != lastSize) && waited < 5f);
			
			if( size <= 0 || size != lastSize )
			{
				QUALARO_TouchInterceptor.Unlock();
				_ShowResultDialog(1, callback);
				yield break;
			}
			
			
			// Twitterに共有
			QUALARO_NativeLink.GetModule<QUALARO_SocialModule>().ShareTo(QUALARO_SocialModule.Service.TWITTER, message, null, screenShotPath, delegate( QUALARO_LinkObject param ) {
				// Touch is released before the result is reported, whatever the outcome.
				QUALARO_TouchInterceptor.Unlock();
				
				if( param.isSuccess )
				{
					_ShowResultDialog(0, callback);
				}
				else
				{
					_ShowResultDialog(1, callback);
				}
			});
			
			yield return null;
		}
		
		/**
		 * 結果ダイアログの表示
		 */
		private static void _ShowResultDialog(int result, Callback callback)
		{
			// No dialog is shown; the result only reaches the callback, if one was given.
			if( callback != null ){
				callback(result);
			}
		}
	}
}
