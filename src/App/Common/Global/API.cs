/*
 * Sends player-state requests (item counts, puzzle start and end, scenario end, rewards, reviews,
 * character experience items) to one POST endpoint and copies the JSON reply into the shared
 * AppData stores. Each method builds a string dictionary holding the user id, a category and
 * command pair, the server version and an empty hash, then queues a connection whose callback acts
 * only on the FINISHED event. That callback unlocks touch input, closes any spinner, then checks
 * in order for maintenance, a required update, a changed server version (reload master data, then
 * resend the same call), an account take-over, and finally success "0", which stores data and
 * reports SUCCESS. Failures lead to error dialogs that can resend the request or report ERROR.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System;
using System.Security.Cryptography;
using System.IO;

using Qualaro.Unity.Utils;

namespace App.Common.Global
{
public partial class API {

	#region <パーソナルデータ関連記述>------------------------------

	/// <summary>
	/// Sends six item counts. It never locks touch input, yet its callback unlocks it. The spinner
	/// depends on the static ShowSpinner flag. On success the reply is not stored anywhere; the
	/// callback gets the raw connection. puzzleFlg picks the failure dialog: Error3, which only
	/// retries, or Error2, which retries or reports ERROR.
	/// </summary>
	public static void UpdateItemsLocalData( ResponseCallback callback, int item201, int item202, int item203, int item204, int item205, int item206, bool puzzleFlg = false )
	{
		// server_version uses _serverVersionForUpdate unless it is -1. For example, with -1 and
		// _serverVersion 12 it sends "12", while with 13 it sends "13". The hash entry is sent as
		// an empty string.
		Dictionary<string, string> parameters = new Dictionary<string, string>() {
			{ "user_id", _userId },
			{ "item201", item201.ToString() },
			{ "item202", item202.ToString() },
			{ "item203", item203.ToString() },
			{ "item204", item204.ToString() },
			{ "item205", item205.ToString() },
			{ "item206", item206.ToString() },
			{ "category", "item" },
			{ "command", "updateItemsLocal" },
			{"server_version", (_serverVersionForUpdate == -1 ? _serverVersion : _serverVersionForUpdate).ToString() },
			{"hash", ""}
		};

		// ローディング表示
		App.Common.Dialog.LoadingSpinner spinner = null;
		// When ShowSpinner is false the spinner stays null, which is why the callback checks it
		// before closing.
		if(ShowSpinner == true)
			spinner = App.Common.Dialog.LoadingSpinner.Open();

		// データ取得
		Qualaro.Unity.Net.QUALARO_NetConnection.Create(Qualaro.Unity.Net.QUALARO_NetConnection.RequestType.POST, URL.API_URL, parameters, delegate(Qualaro.Unity.Net.QUALARO_NetConnection.EventType type, Qualaro.Unity.Net.QUALARO_NetConnection target)
		{
			// Every event other than FINISHED is ignored, so the unlock, spinner close and
			// branching below run once per request.
			if(type != Qualaro.Unity.Net.QUALARO_NetConnection.EventType.FINISHED)
				return;

			// This unlocks touch input even though this method never calls Lock.
			QUALARO_TouchInterceptor.Unlock();

			// スピナーを閉じます
			if(spinner != null)
				spinner.CloseSpinner();

			// 正常時
			if(target.isSuccess == true)
			{
				// ▼ 通信のサーバーログ内容を保存
				QUALARO_Debug.WriteLogToFile(target.responseText, "");

				var jsonData = target.responseJsonObject;

				// If a maintenance dialog is shown, the handler stops here and the callback is
				// never invoked.
				if(_checkMaintenance(jsonData) && _showMaintenanceDialog(jsonData, false))
				{
					return;
				}

				// The same applies to the update dialog: once it is shown, no result reaches the
				// caller.
				if(_checkUpdate(jsonData) && _showUpdateDialog(jsonData) == true)
				{
					return;
				}

				// When the server reports a different version, master data is reloaded first. A
				// result of 0 resends this exact request with the same arguments. Any other result
				// ends the flow with no callback.
				if(_CheckServerVersion(jsonData))
				{
					_UpdateMasterData(0, delegate(int result) {
						if(result == 0)
							UpdateItemsLocalData( callback, item201, item202, item203, item204, item205, item206, puzzleFlg );
					});
					return;
				}

				// A success value other than "0" leaves this block and falls through to the error
				// dialogs below, just as an unreachable network does.
				if(jsonData["success"].ToString() == "0")
				{
					// ユーザーデータを取得
					if(callback != null)
						callback( API.Result.SUCCESS, target );

					return;
				}
			}
			// ネットエラー
			else if (target.isNotReachable == false)
			{
				// サーバーからのエラー返却
				if(callback != null)
					callback( API.Result.SERVER_ERROR, target );

				// メンテナンス、サーバーダウン表示
				_showServerDownErrorDialog();
				return;
			}

			// Reached for an unreachable network or for a reply whose success field is not "0".
			if (puzzleFlg)
			{
				// Error3 resends as soon as it is closed. It offers no cancel path, so the
				// callback is not called until a later attempt ends another way.
				App.Common.Dialog.ErrorDialog.Error3(delegate(string errorResult, Qualaro.Unity.Display.Window.QUALARO_Window window) {
					if(errorResult.Equals("closed") == false)
						return;

					UpdateItemsLocalData( callback, item201, item202, item203, item204, item205, item206, puzzleFlg );
				});
			}
			// サーバーからのエラー返却
			else
			{
				// Error2 lets the user either retry or give up. Giving up reports ERROR along with
				// the failed connection.
				App.Common.Dialog.ErrorDialog.Error2(delegate(string errorResult, Qualaro.Unity.Display.Window.QUALARO_Window window) {
					if(errorResult.Equals("closed") == false)
						return;

					// The window is cast with `as`, and isLastTapOk is read without a null check,
					// so this handler relies on Error2 passing its own ErrorDialog.
					var errorDialog = window as App.Common.Dialog.ErrorDialog;
					if(errorDialog.isLastTapOk == true)
					{
						// もう一度押下
						UpdateItemsLocalData( callback, item201, item202, item203, item204, item205, item206, puzzleFlg );
					}
					else
					{
						if(callback == null)
							return;

						callback( API.Result.ERROR, target );
					}
				});
			}
		}).AddRequestQueue();

		// This runs as soon as the request is queued, not when it finishes. A caller that cleared
		// ShowSpinner suppresses the spinner for this one request only, and retries issued from
		// the dialogs show it again.
		API.ShowSpinner = true;
	}
	#endregion


	/// <summary>
	/// Starts a stage, sending the stage ids and the boost counts chosen. Touch input is locked
	/// until the reply arrives. On success it refreshes the life and item stores before calling
	/// back.
	/// </summary>
	public static void StartPuzzle( ResponseCallback callback, int seasonId, int episodeId, int stageId, int emissionBlock, int solarBlock, int rainbowBlock, int coinUp, int addLimit)
	{
		QUALARO_TouchInterceptor.Lock();

		// user_seq comes from AppSettings.takeOverNum. It is sent with every call in this file
		// except UpdateItemsLocalData.
		Dictionary<string, string> parameters = new Dictionary<string, string>() {
			{ "user_id", _userId },
			{ "user_seq", AppSettings.takeOverNum.ToString() },
			{ "season_id", seasonId.ToString() },
			{ "episode_id", episodeId.ToString() },
			{ "stage_id", stageId.ToString() },
			{ "emission_block", emissionBlock.ToString() },
			{ "solar_block", solarBlock.ToString() },
			{ "rainbow_block", rainbowBlock.ToString() },
			{ "coin_up", coinUp.ToString() },
			{ "add_limit", addLimit.ToString() },
			{ "category", "main" },
			{ "command", "startPuzzle" },
			{"server_version", (_serverVersionForUpdate == -1 ? _serverVersion : _serverVersionForUpdate).ToString() },
			{"hash", ""}
		};

		// ローディング表示
		App.Common.Dialog.LoadingSpinner spinner = App.Common.Dialog.LoadingSpinner.Open();

		// データ取得
		Qualaro.Unity.Net.QUALARO_NetConnection.Create(Qualaro.Unity.Net.QUALARO_NetConnection.RequestType.POST, URL.API_URL, parameters, delegate(Qualaro.Unity.Net.QUALARO_NetConnection.EventType type, Qualaro.Unity.Net.QUALARO_NetConnection target)
		{
			if(type != Qualaro.Unity.Net.QUALARO_NetConnection.EventType.FINISHED)
				return;

			// This pairs with the Lock call at the top of the method. A request that never reaches
			// FINISHED leaves input locked.
			QUALARO_TouchInterceptor.Unlock();

			// スピナーを閉じます
			spinner.CloseSpinner();

			// 正常時
			if(target.isSuccess == true)
			{
				var jsonData = target.responseJsonObject;

				if(_checkMaintenance(jsonData) && _showMaintenanceDialog(jsonData, false))
				{
					return;
				}

				if(_checkUpdate(jsonData) && _showUpdateDialog(jsonData) == true)
				{
					return;
				}

				// マスターデータを更新
				if(_CheckServerVersion(jsonData))
				{
					_UpdateMasterData(0, delegate(int result) {
						if(result == 0)
							StartPuzzle( callback, seasonId, episodeId, stageId, emissionBlock, solarBlock, rainbowBlock, coinUp, addLimit );
					});
					return;
				}

				// The take-over dialog is shown only when the reason matches REASON_TAKEN_OVER,
				// and closing it reports ERROR. If _checkTakeOver is true but the reason differs,
				// flow continues to the success check.
				if(_checkTakeOver(jsonData) && jsonData["reason"].ToString() == REASON_TAKEN_OVER)
				{
					Qualaro.Unity.Display.Window.QUALARO_Dialog.ShowWithDefault("DialogMS_ONLY2", "引継ぎ処理済み", "この端末のゲームデータは\n新しい端末へ引継がれました。\n初期化して新しく\nゲームを始めます。\nアプリを再起動してください。", delegate(string type2, Qualaro.Unity.Display.Window.QUALARO_Window window2) {
						if(callback != null && type2.Equals("closed"))
							callback( API.Result.ERROR, target );
					});
					return;
				}

				// The optional blocks are applied only when their key exists and is non-null, so a
				// reply missing a key leaves that store as it was.
				if(jsonData["success"].ToString() == "0")
				{
					// ユーザーデータを取得
					if(jsonData.Keys.Contains("user_life_info") && jsonData["user_life_info"] != null)
						App.Common.Data.AppData.lifeData.SetMyLifeInfoFromJson(jsonData["user_life_info"][0]);

					if(jsonData.Keys.Contains("item_info") && jsonData["item_info"] != null)
						App.Common.Data.AppData.itemData.SetInfosFromJson(jsonData["item_info"]);

					if(callback != null)
						callback( API.Result.SUCCESS, target );

					return;
				}
			}
			// ネットエラー
			else if(target.isNotReachable == false)
			{
				// メンテナンス、サーバーダウン表示
				_showServerDownErrorDialog();

				return;
			}

			// サーバーからのエラー返却
			App.Common.Dialog.ErrorDialog.Error2(delegate(string errorResult, Qualaro.Unity.Display.Window.QUALARO_Window window) {
				if(errorResult.Equals("closed") == false)
					return;

				var errorDialog = window as App.Common.Dialog.ErrorDialog;
				// isLastTapOk tells a retry tap apart from a cancel.
				if(errorDialog.isLastTapOk == true)
				{
					// もう一度押下
					StartPuzzle( callback, seasonId, episodeId, stageId, emissionBlock, solarBlock, rainbowBlock, coinUp, addLimit );
				}
				else
				{
					if(callback != null)
						callback( API.Result.ERROR, target );
				}
			});
		}).AddRequestQueue();	

	}

	/// <summary>
	/// Reports a finished stage: its result, score, coin rate and optionally new tutorial bits. The
	/// local high score is set to 0 before sending, so it stays 0 until a successful reply fills it
	/// in. Any failure that is not a server error leads to Error3, which only retries.
	/// </summary>
	public static void EndPuzzle( ResponseCallback callback, int seasonId, int episodeId, int stageId, int clearFlg, int acheverment, int score, float coinRate, uint tutorialNum = 0 )
	{
		QUALARO_TouchInterceptor.Lock();

		// The stored tutorial flags are read here so that new bits can be merged into the request.
		var myInfo = Data.AppData.userData.GetMyInfo();

		// tutorial_num ORs the stored flags with the tutorialNum argument. For example, stored 5
		// (binary 101) with argument 2 (010) sends 7, while an argument of 0 sends the stored
		// value unchanged.
		Dictionary<string, string> parameters = new Dictionary<string, string>() {
			{ "user_id", _userId },
			{ "user_seq", AppSettings.takeOverNum.ToString() },
			{ "season_id", seasonId.ToString() },
			{ "episode_id", episodeId.ToString() },
			{ "stage_id", stageId.ToString() },
			{ "clear_flg", clearFlg.ToString() },
			{ "achievement", acheverment.ToString() },
			{ "score", score.ToString() },
			{ "coin_rate", coinRate.ToString() },
			{ "tutorial_num", (tutorialNum != 0 ? myInfo.tutorialNum | tutorialNum : myInfo.tutorialNum).ToString() },
			{ "category", "main" },
			{ "command", "endPuzzle" },
			{"server_version", (_serverVersionForUpdate == -1 ? _serverVersion : _serverVersionForUpdate).ToString() },
			{"hash", ""}
		};

		// ローディング表示
		App.Common.Dialog.LoadingSpinner spinner = App.Common.Dialog.LoadingSpinner.Open();

		// ハイスコアのクリア.パズルゲームのシーン遷移時にクリアしたくないので
		App.Common.Data.AppData.puzzleLocalData.highScore = 0;

		// データ取得
		Qualaro.Unity.Net.QUALARO_NetConnection.Create(Qualaro.Unity.Net.QUALARO_NetConnection.RequestType.POST, URL.API_URL, parameters, delegate(Qualaro.Unity.Net.QUALARO_NetConnection.EventType type, Qualaro.Unity.Net.QUALARO_NetConnection target)
		{
			if(type != Qualaro.Unity.Net.QUALARO_NetConnection.EventType.FINISHED)
				return;

			// This balances the Lock taken at the start of EndPuzzle.
			QUALARO_TouchInterceptor.Unlock();

			// スピナーを閉じます
			spinner.CloseSpinner();

			// 正常時
			if(target.isSuccess == true)
			{
				var jsonData = target.responseJsonObject;

				// This is the only method that passes true to the maintenance dialog; every other
				// call passes false.
				if(_checkMaintenance(jsonData) && _showMaintenanceDialog(jsonData, true))
				{
					return;
				}

				if(_checkUpdate(jsonData) && _showUpdateDialog(jsonData) == true)
				{
					return;
				}

				// After master data reloads, the whole report is resent, including the same
				// tutorialNum.
				if(_CheckServerVersion(jsonData))
				{
					_UpdateMasterData(0, delegate(int result) {
						if(result == 0)
							EndPuzzle( callback, seasonId, episodeId, stageId, clearFlg, acheverment, score, coinRate, tutorialNum );
					});
					return;
				}

				if(_checkTakeOver(jsonData) && jsonData["reason"].ToString() == REASON_TAKEN_OVER)
				{
					Qualaro.Unity.Display.Window.QUALARO_Dialog.ShowWithDefault("DialogMS_ONLY2", "引継ぎ処理済み", "この端末のゲームデータは\n新しい端末へ引継がれました。\n初期化して新しく\nゲームを始めます。\nアプリを再起動してください。", delegate(string type2, Qualaro.Unity.Display.Window.QUALARO_Window window2) {
						if(callback != null && type2.Equals("closed"))
							callback( API.Result.ERROR, target );
					});
					return;
				}

				// highscore may arrive as a JSON string or as a number. Both are converted to int,
				// so "1200" and 1200 each store 1200.
				if(jsonData["success"].ToString() == "0")
				{
					//最高ハイスコア
					if(jsonData.Keys.Contains("highscore"))
						App.Common.Data.AppData.puzzleLocalData.highScore = jsonData["highscore"].IsString ? int.Parse((string)jsonData["highscore"]) : (int)jsonData["highscore"];
					//エピソードデータ
					if(jsonData.Keys.Contains("episode_info") && jsonData["episode_info"] != null)
						App.Common.Data.AppData.mapData.SetEpisodeInfosFromJson(jsonData["episode_info"]);
					//ステージ獲得データ
					if(jsonData.Keys.Contains("stage_info_change") && jsonData["stage_info_change"] != null)
						App.Common.Data.AppData.mapData.SetStageInfoChangesFromJson(jsonData["stage_info_change"]);
					//アイテム情報
					if(jsonData.Keys.Contains("item_info") && jsonData["item_info"] != null)
						App.Common.Data.AppData.itemData.SetInfosFromJson(jsonData["item_info"]);
					//ユーザーデータ
					if(jsonData.Keys.Contains("user_life_info") && jsonData["user_life_info"] != null)
						App.Common.Data.AppData.lifeData.SetMyLifeInfoFromJson(jsonData["user_life_info"][0]);
					//ユーザーデータ
					if(jsonData.Keys.Contains("user_info") && jsonData["user_info"] != null)
						App.Common.Data.AppData.userData.SetMyUserInfoFromJson(jsonData["user_info"]);
					//獲得スター
					if(jsonData.Keys.Contains("star") && jsonData["star"] != null)
						App.Common.Data.AppData.itemData.SetStarGetItem(jsonData["star"]);
					//初クリア
					if(jsonData.Keys.Contains("first_clear") && jsonData["first_clear"] != null)
					{
						// The first-clear reward data is handed to the item store before the flag
						// below is set.
						App.Common.Data.AppData.itemData.SetFirstClear(jsonData["first_clear"]);
						// firstClearFlag is true only when the first_clear array has entries. An
						// empty array sets it false, and a missing key leaves it as it was.
						App.Common.Data.AppData.puzzleLocalData.firstClearFlag = jsonData["first_clear"].Count > 0;
					}
					
					if(callback != null)
						callback( API.Result.SUCCESS, target );

					return;
				}
			}
			// ネットエラー
			else if(target.isNotReachable == false)
			{
				// メンテナンス、サーバーダウン表示
				_showServerDownErrorDialog();

				return;
			}

			// Closing Error3 always resends the report. The user cannot abandon it, and the
			// callback waits for a later outcome.
			App.Common.Dialog.ErrorDialog.Error3(delegate(string errorResult, Qualaro.Unity.Display.Window.QUALARO_Window window) {
				if(errorResult.Equals("closed") == false)
					return;

				EndPuzzle( callback, seasonId, episodeId, stageId, clearFlg, acheverment, score, coinRate, tutorialNum );
			});

		}).AddRequestQueue();	
	}

	/// <summary>
	/// Marks a scenario as read. It sends the scenario id under the "account" category and, on
	/// success, refreshes the scenario and item stores.
	/// </summary>
	public static void EndScenario( ResponseCallback callback, int scenarioId )
	{
		QUALARO_TouchInterceptor.Lock();

		Dictionary<string, string> parameters = new Dictionary<string, string>() {
			{ "user_id", _userId },
			{ "user_seq", AppSettings.takeOverNum.ToString() },
			{ "scenario_id", scenarioId.ToString() },
			{ "category", "account" },
			{ "command", "endScenario" },
			{"server_version", (_serverVersionForUpdate == -1 ? _serverVersion : _serverVersionForUpdate).ToString() },
			{"hash", ""}
		};

		// ローディング表示
		App.Common.Dialog.LoadingSpinner spinner = App.Common.Dialog.LoadingSpinner.Open();

		// データ取得
		Qualaro.Unity.Net.QUALARO_NetConnection.Create(Qualaro.Unity.Net.QUALARO_NetConnection.RequestType.POST, URL.API_URL, parameters, delegate(Qualaro.Unity.Net.QUALARO_NetConnection.EventType type, Qualaro.Unity.Net.QUALARO_NetConnection target)
		{
			if(type != Qualaro.Unity.Net.QUALARO_NetConnection.EventType.FINISHED)
				return;

			// This unlock pairs with the Lock at the start of EndScenario.
			QUALARO_TouchInterceptor.Unlock();

			// スピナーを閉じます
			spinner.CloseSpinner();

			// 正常時
			if(target.isSuccess == true)
			{
				var jsonData = target.responseJsonObject;

				if(_checkMaintenance(jsonData) && _showMaintenanceDialog(jsonData, false))
				{
					return;
				}

				if(_checkUpdate(jsonData) && _showUpdateDialog(jsonData) == true)
				{
					return;
				}

				if(_CheckServerVersion(jsonData))
				{
					_UpdateMasterData(0, delegate(int result) {
						if(result == 0)
							EndScenario( callback, scenarioId );
					});
					return;
				}

				// The take-over check uses the same message and flow as the puzzle calls.
				if(_checkTakeOver(jsonData) && jsonData["reason"].ToString() == REASON_TAKEN_OVER)
				{
					Qualaro.Unity.Display.Window.QUALARO_Dialog.ShowWithDefault("DialogMS_ONLY2", "引継ぎ処理済み", "この端末のゲームデータは\n新しい端末へ引継がれました。\n初期化して新しく\nゲームを始めます。\nアプリを再起動してください。", delegate(string type2, Qualaro.Unity.Display.Window.QUALARO_Window window2) {
						if(callback != null && type2.Equals("closed"))
							callback( API.Result.ERROR, target );
					});
					return;
				}

				if(jsonData["success"].ToString() == "0")
				{
					// シナリオを読んだ
					if(jsonData.Keys.Contains("scenario_info") && jsonData["scenario_info"] != null)
						App.Common.Data.AppData.scenarioData.SetInfosFromJson(jsonData["scenario_info"]);
					// The reply may also carry item_info, which is stored alongside scenario_info
					// when present.
					if(jsonData.Keys.Contains("item_info") && jsonData["item_info"] != null)
						App.Common.Data.AppData.itemData.SetInfosFromJson(jsonData["item_info"]);
					
					if(callback != null)
						callback( API.Result.SUCCESS, target );

					return;
				}
			}
			// ネットエラー
			else if(target.isNotReachable == false)
			{
				// メンテナンス、サーバーダウン表示
				_showServerDownErrorDialog();

				return;
			}

			// サーバーからのエラー返却
			App.Common.Dialog.ErrorDialog.Error2(delegate(string errorResult, Qualaro.Unity.Display.Window.QUALARO_Window window) {
				if(errorResult.Equals("closed") == false)
					return;

				var errorDialog = window as App.Common.Dialog.ErrorDialog;
				// A retry resends the same scenario id. A cancel reports ERROR with the failed
				// connection.
				if(errorDialog.isLastTapOk == true)
				{
					// もう一度押下
					EndScenario( callback, scenarioId );
				}
				else
				{
					if(callback != null)
						callback( API.Result.ERROR, target );
				}
			});

		}).AddRequestQueue();	
	}

	/// <summary>
	/// Requests a reward described by the RewardAPIArg: its type, login-bonus id and stage ids all
	/// go into the request. No spinner is opened, but touch input is still locked until the reply.
	/// </summary>
	public static void PlayReword( RewardAPIArg arg, ResponseCallback callback )
	{
		QUALARO_TouchInterceptor.Lock();

		Dictionary<string, string> parameters = new Dictionary<string, string>() {
			{ "user_id", _userId },
			{ "user_seq", AppSettings.takeOverNum.ToString() },
			{ "category", "account" },
			{ "command", "playReward" },
			{ "type", arg.type.ToString() },
			{ "loginbonus_id", arg.loginbonusId.ToString() },
			{ "season_id", arg.seasonId.ToString() },
			{ "episode_id", arg.episodeId.ToString() },
			{ "stage_id", arg.stageId.ToString() },
			{"server_version", (_serverVersionForUpdate == -1 ? _serverVersion : _serverVersionForUpdate).ToString() },
			{"hash", ""}
		};

		// データ取得
		Qualaro.Unity.Net.QUALARO_NetConnection.Create(Qualaro.Unity.Net.QUALARO_NetConnection.RequestType.POST, URL.API_URL, parameters, delegate(Qualaro.Unity.Net.QUALARO_NetConnection.EventType type, Qualaro.Unity.Net.QUALARO_NetConnection target)
		{
			if(type != Qualaro.Unity.Net.QUALARO_NetConnection.EventType.FINISHED)
				return;

			// No spinner is opened in this method, so only the touch lock is released here.
			QUALARO_TouchInterceptor.Unlock();

			// 正常時
			if(target.isSuccess == true)
			{
				var jsonData = target.responseJsonObject;

				if(_checkMaintenance(jsonData) && _showMaintenanceDialog(jsonData, false))
				{
					return;
				}

				if(_checkUpdate(jsonData) && _showUpdateDialog(jsonData) == true)
				{
					return;
				}

				if(_CheckServerVersion(jsonData))
				{
					// Once master data reloads with result 0, the same arg object is sent again.
					_UpdateMasterData(0, delegate(int result) {
						if(result == 0)
							PlayReword( arg, callback );
					});
					return;
				}

				if(_checkTakeOver(jsonData) && jsonData["reason"].ToString() == REASON_TAKEN_OVER)
				{
					Qualaro.Unity.Display.Window.QUALARO_Dialog.ShowWithDefault("DialogMS_ONLY2", "引継ぎ処理済み", "この端末のゲームデータは\n新しい端末へ引継がれました。\n初期化して新しく\nゲームを始めます。\nアプリを再起動してください。", delegate(string type2, Qualaro.Unity.Display.Window.QUALARO_Window window2) {
						if(callback != null && type2.Equals("closed"))
							callback( API.Result.ERROR, target );
					});
					return;
				}

				// On success the item and life stores are refreshed. update_items is passed to
				// otherData when present, separate from item_info.
				if(jsonData["success"].ToString() == "0")
				{
					if(jsonData.Keys.Contains("item_info") && jsonData["item_info"] != null)
						App.Common.Data.AppData.itemData.SetInfosFromJson(jsonData["item_info"]);

					// ユーザーデータ
					if(jsonData.Keys.Contains("user_life_info") && jsonData["user_life_info"] != null)
						App.Common.Data.AppData.lifeData.SetMyLifeInfoFromJson(jsonData["user_life_info"][0]);

					// アイテム類把握用
					if(jsonData.Keys.Contains("update_items") && jsonData["update_items"] != null)
						App.Common.Data.AppData.otherData.SetRewardItemsFromJson(jsonData["update_items"]);

					if(callback != null)
						callback( API.Result.SUCCESS, target );

					return;
				}
			}
			// ネットエラー
			else if(target.isNotReachable == false)
			{
				// メンテナンス、サーバーダウン表示
				_showServerDownErrorDialog();

				return;
			}

			// サーバーからのエラー返却
			App.Common.Dialog.ErrorDialog.Error2(delegate(string errorResult, Qualaro.Unity.Display.Window.QUALARO_Window window) {
				if(errorResult.Equals("closed") == false)
					return;

				var errorDialog = window as App.Common.Dialog.ErrorDialog;
				// Retry calls PlayReword with the same arg and callback.
				if(errorDialog.isLastTapOk == true)
				{
					// もう一度押下
					PlayReword( arg, callback );
				}
				else
				{
					if(callback != null)
						callback( API.Result.ERROR, target );
				}
			});
		}).AddRequestQueue();	
	}

	/// <summary>
	/// Records a review action of the given type. On success it stores the returned user info and
	/// the review master data.
	/// </summary>
	public static void WriteReview( int revieType, ResponseCallback callback )
	{
		QUALARO_TouchInterceptor.Lock();

		// No spinner is opened here; only touch input is locked during the request.
		Dictionary<string, string> parameters = new Dictionary<string, string>() {
			{ "user_id", _userId },
			{ "user_seq", AppSettings.takeOverNum.ToString() },
			{ "type", revieType.ToString() },
			{ "category", "account" },
			{ "command", "writeReview" },
			{"server_version", (_serverVersionForUpdate == -1 ? _serverVersion : _serverVersionForUpdate).ToString() },
			{"hash", ""}
		};

		// データ取得
		Qualaro.Unity.Net.QUALARO_NetConnection.Create(Qualaro.Unity.Net.QUALARO_NetConnection.RequestType.POST, URL.API_URL, parameters, delegate(Qualaro.Unity.Net.QUALARO_NetConnection.EventType type, Qualaro.Unity.Net.QUALARO_NetConnection target)
		{
			if(type != Qualaro.Unity.Net.QUALARO_NetConnection.EventType.FINISHED)
				return;

			QUALARO_TouchInterceptor.Unlock();

			// 正常時
			if(target.isSuccess == true)
			{
				var jsonData = target.responseJsonObject;

				if(_checkMaintenance(jsonData) && _showMaintenanceDialog(jsonData, false))
				{
					return;
				}

				if(_checkUpdate(jsonData) && _showUpdateDialog(jsonData) == true)
				{
					return;
				}

				if(_CheckServerVersion(jsonData))
				{
					_UpdateMasterData(0, delegate(int result) {
						if(result == 0)
							WriteReview( revieType, callback );
					});
					return;
				}

				if(_checkTakeOver(jsonData) && jsonData["reason"].ToString() == REASON_TAKEN_OVER)
				{
					Qualaro.Unity.Display.Window.QUALARO_Dialog.ShowWithDefault("DialogMS_ONLY2", "引継ぎ処理済み", "この端末のゲームデータは\n新しい端末へ引継がれました。\n初期化して新しく\nゲームを始めます。\nアプリを再起動してください。", delegate(string type2, Qualaro.Unity.Display.Window.QUALARO_Window window2) {
						if(callback != null && type2.Equals("closed"))
							callback( API.Result.ERROR, target );
					});
					return;
				}

				if(jsonData["success"].ToString() == "0")
				{
					// ユーザーデータ
					if(jsonData.Keys.Contains("user_info") && jsonData["user_info"] != null)
						App.Common.Data.AppData.userData.SetMyUserInfoFromJson(jsonData["user_info"]);

					// review_mst is stored only when present and non-null.
					if(jsonData.Keys.Contains("review_mst") && jsonData["review_mst"] != null)
						App.Common.Data.AppData.otherData.SetReviewMaterFromJson(jsonData["review_mst"]);

					if(callback != null)
						callback( API.Result.SUCCESS, target );

					return;
				}
			}
			// ネットエラー
			else if(target.isNotReachable == false)
			{
				// メンテナンス、サーバーダウン表示
				_showServerDownErrorDialog();

				return;
			}

			// サーバーからのエラー返却
			App.Common.Dialog.ErrorDialog.Error2(delegate(string errorResult, Qualaro.Unity.Display.Window.QUALARO_Window window) {
				if(errorResult.Equals("closed") == false)
					return;

				var errorDialog = window as App.Common.Dialog.ErrorDialog;
				// A retry resends the same review type.
				if(errorDialog.isLastTapOk == true)
				{
					// もう一度押下
					WriteReview( revieType, callback );
				}
				else
				{
					if(callback != null)
						callback( API.Result.ERROR, target );
				}
			});
		}).AddRequestQueue();	
	}

	/// <summary>
	/// Spends experience items on one character and, on success, stores the returned character and
	/// item data. Unlike the other methods, a network failure of any kind shows Error5 and reports
	/// ERROR with a null connection, so callers must handle a null target.
	/// </summary>
	public static void UseItemsExp( ResponseCallback callback, int characterId, int count )
	{
		QUALARO_TouchInterceptor.Lock();

		Dictionary<string, string> parameters = new Dictionary<string, string>() {
			{ "user_id", _userId },
			{ "user_seq", AppSettings.takeOverNum.ToString() },
			{ "character_id", characterId.ToString() },
			{ "count", count.ToString() },
			{ "category", "character" },
			{ "command", "useItemsExp" },
			{"server_version", (_serverVersionForUpdate == -1 ? _serverVersion : _serverVersionForUpdate).ToString() },
			{"hash", ""}
		};

		// ローディング表示
		App.Common.Dialog.LoadingSpinner spinner = App.Common.Dialog.LoadingSpinner.Open();

		// データ取得
		Qualaro.Unity.Net.QUALARO_NetConnection.Create(Qualaro.Unity.Net.QUALARO_NetConnection.RequestType.POST, URL.API_URL, parameters, delegate(Qualaro.Unity.Net.QUALARO_NetConnection.EventType type, Qualaro.Unity.Net.QUALARO_NetConnection target)
		{
			if(type != Qualaro.Unity.Net.QUALARO_NetConnection.EventType.FINISHED)
				return;

			QUALARO_TouchInterceptor.Unlock();

			// スピナーを閉じます
			spinner.CloseSpinner();

			// 正常時
			if(target.isSuccess == true)
			{
				var jsonData = target.responseJsonObject;

				if(_checkMaintenance(jsonData) && _showMaintenanceDialog(jsonData, false))
				{
					return;
				}

				if(_checkUpdate(jsonData) && _showUpdateDialog(jsonData) == true)
				{
					return;
				}

				if(_CheckServerVersion(jsonData))
				{
					_UpdateMasterData(0, delegate(int result) {
						if(result == 0)
							UseItemsExp( callback, characterId, count );
					});
					return;
				}

				if(_checkTakeOver(jsonData) && jsonData["reason"].ToString() == REASON_TAKEN_OVER)
				{
					// The take-over notice uses ShowWithDefaultForHeavyDisplay here rather than
					// ShowWithDefault, with the same text and close handling.
					Qualaro.Unity.Display.Window.QUALARO_Dialog.ShowWithDefaultForHeavyDisplay("DialogMS_ONLY2", "引継ぎ処理済み", "この端末のゲームデータは\n新しい端末へ引継がれました。\n初期化して新しく\nゲームを始めます。\nアプリを再起動してください。", delegate(string type2, Qualaro.Unity.Display.Window.QUALARO_Window window2) {
						if(callback != null && type2.Equals("closed"))
							callback( API.Result.ERROR, target );
					});
					return;
				}

				// character_info goes through InsertInfos, not a Set method like the other stores.
				if(jsonData["success"].ToString() == "0")
				{
					//キャラクターのデータを入れる
					if(jsonData.Keys.Contains("character_info") && jsonData["character_info"] != null)
						App.Common.Data.AppData.characterData.InsertInfos(jsonData["character_info"]);
					//アイテムのデータを入れる
					if(jsonData.Keys.Contains("item_info") && jsonData["item_info"] != null)
						App.Common.Data.AppData.itemData.SetInfosFromJson(jsonData["item_info"]);

					if(callback != null)
						callback( API.Result.SUCCESS, target );
					return;
				}
			}
			// ネットエラー
			else
			{
				// Error5 covers both unreachable and server-error failures. Once it is closed, the
				// callback gets ERROR and null instead of the connection.
				App.Common.Dialog.ErrorDialog.Error5(delegate(string errorResult, Qualaro.Unity.Display.Window.QUALARO_Window window) {
					if(errorResult.Equals("closed") == false)
						return;
					if(callback != null)
						callback( API.Result.ERROR, null);
				});
				return;
			}

			// Reached only when the reply arrived but its success field was not "0".
			App.Common.Dialog.ErrorDialog.Error2(delegate(string errorResult, Qualaro.Unity.Display.Window.QUALARO_Window window) {
				if(errorResult.Equals("closed") == false)
					return;

				var errorDialog = window as App.Common.Dialog.ErrorDialog;
				if(errorDialog.isLastTapOk == true)
				{
					// もう一度押下
					UseItemsExp( callback, characterId, count );
				}
				else
				{
					if(callback != null)
						callback( API.Result.ERROR, target );
				}
			});
		}).AddRequestQueue();
	}

}

}
