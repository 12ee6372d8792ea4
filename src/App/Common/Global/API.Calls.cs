using System;
using System.Collections.Generic;
using System.IO;
using LitJson;

using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Net;
using Qualaro.Unity.Utils;
using Qualaro.Utils;
using App.Common.Data;
using App.Common.Dialog;

namespace App.Common.Global
{
/// <summary>
/// The game server calls: each POSTs category, command and its fields to URL.API_URL through the
/// request queue; the reply's "success" is "0" on success, and an error reply has a "reason".
/// </summary>
public partial class API {

	public enum Result
	{
		SUCCESS = (int)QUALARO_NetConnection.NetworkError.SUCCESS,
		ERROR,
		SERVER_ERROR,
	}

	public delegate void ResponseCallback( Result result, QUALARO_NetConnection target );

	/// <summary>
	/// A reward claim for PlayReword: type is the MtRewardType number (-1 when none) with the ids
	/// that kind needs.
	/// </summary>
	public class RewardAPIArg
	{
		public int type = -1;
		public int loginbonusId;
		public int seasonId;
		public int episodeId;
		public int stageId;
	}

	// server error reasons
	private const string REASON_MAINTENANCE = "90";
	private const string REASON_TAKEN_OVER = "92";
	private const string REASON_UNKNOWN_ACCOUNT = "100";

	public static bool ShowSpinner = true;

	// the master data version the client has; -1 before the first initialize reply
	private static int _serverVersion = -1;
	// the version being downloaded while the master data is refreshed, else -1
	private static int _serverVersionForUpdate = -1;
	private static string _deviceToken = string.Empty;
	private static bool _isLogin = false;

	private static string _userId {
		get { return AppSettings.userId.ToString(); }
	}

	#region <共通処理>------------------------------

	/// <summary>
	/// Sends one request and handles its reply in the order of the calls in API.cs: maintenance,
	/// forced update, master data version (refreshed, then the request is resent by resend),
	/// account taken over, then success "0" (merge, then SUCCESS). A server that does not answer
	/// gets the server-down dialog; a failed reply or a lost network the retry dialog: Error2
	/// (resend, or ERROR) or with retryOnly Error3 (resend).
	/// </summary>
	private static void _Send( string category, string command, Dictionary<string, string> parameters, ResponseCallback callback, Action<JsonData> merge, Action resend, bool spinner = true, bool retryOnly = false )
	{
		QUALARO_TouchInterceptor.Lock();

		parameters["user_id"] = _userId;
		parameters["user_seq"] = AppSettings.takeOverNum.ToString();
		parameters["category"] = category;
		parameters["command"] = command;
		parameters["server_version"] = (_serverVersionForUpdate == -1 ? _serverVersion : _serverVersionForUpdate).ToString();
		parameters["hash"] = "";

		// ローディング表示
		LoadingSpinner loading = spinner ? LoadingSpinner.Open() : null;

		// データ取得
		QUALARO_NetConnection.Create(QUALARO_NetConnection.RequestType.POST, URL.API_URL, parameters, delegate(QUALARO_NetConnection.EventType type, QUALARO_NetConnection target)
		{
			if(type != QUALARO_NetConnection.EventType.FINISHED)
				return;

			QUALARO_TouchInterceptor.Unlock();

			// スピナーを閉じます
			if(loading != null)
				loading.CloseSpinner();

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
							resend();
					});
					return;
				}

				if(_checkTakeOver(jsonData) && jsonData["reason"].ToString() == REASON_TAKEN_OVER)
				{
					QUALARO_Dialog.ShowWithDefault("DialogMS_ONLY2", "引継ぎ処理済み", "この端末のゲームデータは\n新しい端末へ引継がれました。\n初期化して新しく\nゲームを始めます。\nアプリを再起動してください。", delegate(string type2, QUALARO_Window window2) {
						// once, when the notice closes
						if(type2.Equals("closed") == false)
							return;

						if(callback != null)
							callback( Result.ERROR, target );
					});
					return;
				}

				if(jsonData["success"].ToString() == "0")
				{
					if(merge != null)
						merge(jsonData);

					if(callback != null)
						callback( Result.SUCCESS, target );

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
			if(retryOnly)
			{
				ErrorDialog.Error3(delegate(string errorResult, QUALARO_Window window) {
					if(errorResult.Equals("closed") == false)
						return;

					resend();
				});
				return;
			}
			ErrorDialog.Error2(delegate(string errorResult, QUALARO_Window window) {
				if(errorResult.Equals("closed") == false)
					return;

				var errorDialog = window as ErrorDialog;
				if(errorDialog.isLastTapOk == true)
				{
					// もう一度押下
					resend();
				}
				else
				{
					if(callback != null)
						callback( Result.ERROR, target );
				}
			});
		}).AddRequestQueue();
	}

	private static bool _checkMaintenance( JsonData jsonData )
	{
		return AppData.Str(jsonData, "reason") == REASON_MAINTENANCE;
	}

	/// <summary>Shows the server's maintenance message; the request ends there.</summary>
	private static bool _showMaintenanceDialog( JsonData jsonData, bool isPuzzle )
	{
		QUALARO_Dialog.ShowWithDefault("DialogM_OK", "メンテナンス", AppData.Str(jsonData, "message"), null);
		return true;
	}

	/// <summary>True when this app is older than the server's app_version.</summary>
	private static bool _checkUpdate( JsonData jsonData )
	{
		string version = AppData.Str(jsonData, "app_version");
		return version != null && QUALARO_StringUtil.CompareVersion(AppSettings.bundleVersionCode, version) < 0;
	}

	private static bool _showUpdateDialog( JsonData jsonData )
	{
		UpdateDialog.Open();
		return true;
	}

	/// <summary>
	/// True when the server's master data version is not the one this client holds; that version is
	/// then the one _UpdateMasterData fetches.
	/// </summary>
	private static bool _CheckServerVersion( JsonData jsonData )
	{
		if(_serverVersion == -1 || AppData.Has(jsonData, "server_version") == false)
			return false;
		int version = AppData.Int(jsonData, "server_version");
		if(version == _serverVersion)
			return false;
		_serverVersionForUpdate = version;
		return true;
	}

	/// <summary>
	/// Downloads the master SQLite file of that version (retry counts the failed tries, three at
	/// most), then calls back 0, or 1 when it could not.
	/// </summary>
	private static void _UpdateMasterData( int retry, Action<int> callback )
	{
		QUALARO_NetConnection.Create(QUALARO_NetConnection.RequestType.GET, URL.CDN_ORIGIN + "assets/" + URL.SQLITE_FILE_NAME, null, delegate(QUALARO_NetConnection.EventType type, QUALARO_NetConnection target)
		{
			if(type != QUALARO_NetConnection.EventType.FINISHED)
				return;
			if(target.isSuccess == false)
			{
				if(retry < 2)
				{
					_UpdateMasterData(retry + 1, callback);
					return;
				}
				_serverVersionForUpdate = -1;
				callback(1);
				return;
			}
			string dir = QUALARO_AssetManager.dataPath + "assets/";
			Directory.CreateDirectory(dir);
			File.WriteAllBytes(dir + URL.SQLITE_FILE_NAME, target.www.bytes);
			AppSettings.severVersion = _serverVersion = _serverVersionForUpdate;
			QUALARO_Singleton<AppData>.instance.severVersion = true;
			_serverVersionForUpdate = -1;
			callback(0);
		}).Request();
	}

	/// <summary>True for an error reply, which names its reason.</summary>
	private static bool _checkTakeOver( JsonData jsonData )
	{
		return AppData.Has(jsonData, "reason");
	}

	private static void _showServerDownErrorDialog()
	{
		QUALARO_Dialog.ShowWithDefault("DialogM_OK", "サーバーエラー", "サーバーに接続できませんでした。\n時間をおいてお試しください。", null);
	}

	/// <summary>The player's profile, items, lives (AppLife counts them from then on), characters, scenarios and stage progress.</summary>
	private static void _SetMainData( JsonData jsonData )
	{
		AppData.userData.SetMyUserInfoFromJson(jsonData["user_info"]);
		AppData.itemData.SetInfosFromJson(jsonData["item_info"]);
		AppData.lifeData.SetMyLifeInfoFromJson(jsonData["user_life_info"][0]);
		if(QUALARO_SingletonMonoBehaviour<AppLife>.instance.lifeManager == null)
			AppLife.Setup();
		AppData.characterData.InsertInfos(jsonData["character_info"]);
		AppData.scenarioData.SetInfosFromJson(jsonData["scenario_info"]);
		AppData.mapData.SetSeasonInfosFromJson(jsonData["season_info"]);
		AppData.mapData.SetEpisodeInfosFromJson(jsonData["episode_info"]);
		AppData.mapData.SetStageInfosFromJson(jsonData["stage_info"]);
	}

	#endregion

	#region <アカウント>------------------------------

	/// <summary>Empties AppData and takes the master data version saved on the device.</summary>
	public static void InitData()
	{
		AppData.Init();
		_serverVersion = AppSettings.severVersion;
		_serverVersionForUpdate = -1;
		_isLogin = false;
	}

	/// <summary>
	/// Gets the master data and the server's master data version. A version other than the saved one
	/// is saved and sets AppData's severVersion, so the SQLite files are downloaded again.
	/// </summary>
	public static void GetInitializeDate( ResponseCallback callback )
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();

		_Send("main", "getInitializeDate", parameters, callback, delegate(JsonData jsonData) {
			AppData.SetMastersFromJson(jsonData);
			int version = AppData.Int(jsonData, "server_version");
			if(version != AppSettings.severVersion)
			{
				QUALARO_Singleton<AppData>.instance.severVersion = true;
				AppSettings.severVersion = version;
			}
			_serverVersion = version;
		}, () => GetInitializeDate(callback));
	}

	/// <summary>
	/// Asks whether this device's account was moved to another device; if so the take-over notice opens,
	/// and once it closes the account is forgotten on the device, so the next start registers a new one.
	/// </summary>
	public static void CheckTakeover()
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();

		_Send("account", "checkTakeover", parameters, delegate(Result result, QUALARO_NetConnection target) {
			if(result == Result.ERROR && AppData.Str(target.responseJsonObject, "reason") == REASON_TAKEN_OVER)
				AppSettings.userId = -1;
		}, null, CheckTakeover, false);
	}

	/// <summary>The reply's time sets QualaroUnity.nowTime.</summary>
	public static void GetServerTime( ResponseCallback callback )
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();

		_Send("main", "getServerTime", parameters, callback, null, () => GetServerTime(callback));
	}

	/// <summary>Creates the account (birthday as MMdd) and saves its user id on the device.</summary>
	public static void CreateAccount( ResponseCallback callback, string birthday, string nickname, string introduction )
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>() {
			{ "birthday", birthday },
			{ "nickname", nickname },
			{ "introduction", introduction }
		};

		_Send("account", "createAccount", parameters, callback, delegate(JsonData jsonData) {
			_SetMainData(jsonData);
			AppSettings.userId = AppData.userData.GetMyInfo().userId;
			AppSettings.takeOverNum = AppData.Int(jsonData, "user_seq");
		}, () => CreateAccount(callback, birthday, nickname, introduction));
	}

	/// <summary>
	/// Logs in and takes the player's data. An account the server does not know (reason "100") is
	/// forgotten on the device, so the next login registers a new one.
	/// </summary>
	public static void ExecLogin( ResponseCallback callback )
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();

		_Send("account", "execLogin", parameters, delegate(Result result, QUALARO_NetConnection target) {
			if(result == Result.ERROR && AppData.Str(target.responseJsonObject, "reason") == REASON_UNKNOWN_ACCOUNT)
				AppSettings.userId = -1;
			if(callback != null)
				callback(result, target);
		}, delegate(JsonData jsonData) {
			_SetMainData(jsonData);
			_isLogin = true;
		}, () => ExecLogin(callback));
	}

	public static bool isAlreadyLogin()
	{
		return _isLogin;
	}

	public static void GetMainData( ResponseCallback callback )
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();

		_Send("main", "getMainData", parameters, callback, _SetMainData, () => GetMainData(callback));
	}

	/// <summary>The two characters of a new player.</summary>
	public static void SelectInitCharacter( ResponseCallback callback, int characterId, int characterIdSub )
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>() {
			{ "character_id", characterId.ToString() },
			{ "character_id_sub", characterIdSub.ToString() }
		};

		_Send("account", "selectInitCharacter", parameters, callback, delegate(JsonData jsonData) {
			AppData.userData.SetMyUserInfoFromJson(jsonData["user_info"]);
			AppData.characterData.InsertInfos(jsonData["character_info"]);
		}, () => SelectInitCharacter(callback, characterId, characterIdSub));
	}

	/// <summary>Keeps the push token that ChangeUserData type 1000 sends.</summary>
	public static void SetDeviceToken( string deviceToken )
	{
		_deviceToken = deviceToken;
	}

	/// <summary>
	/// type 1 sends info's nickname and introduction, 1000 the push token. characterId and
	/// characterIdSub (-1 = unchanged) change the two characters, tutorialNum adds tutorial bits;
	/// hideSpinner for a call made while the loading view shows.
	/// </summary>
	public static void ChangeUserData( ResponseCallback callback, int type, UserInfo info, int characterId = -1, int characterIdSub = -1, uint tutorialNum = 0, bool hideSpinner = false )
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>() {
			{ "type", type.ToString() },
			{ "nickname", info.nickname },
			{ "introduction", info.introduction },
			{ "character_id", characterId.ToString() },
			{ "character_id_sub", characterIdSub.ToString() },
			{ "tutorial_num", tutorialNum.ToString() },
			{ "device_token", _deviceToken }
		};

		_Send("account", "changeUserData", parameters, callback, delegate(JsonData jsonData) {
			AppData.userData.SetMyUserInfoFromJson(jsonData["user_info"]);
		}, () => ChangeUserData(callback, type, info, characterId, characterIdSub, tutorialNum, hideSpinner), !hideSpinner);
	}

	#endregion

	#region <ログインボーナス・ライフ>------------------------------

	/// <summary>The reply holds login_bonus_mst (the days' rewards) and login_bonus_info (day, receive_flg).</summary>
	public static void GetLoginBonusData( ResponseCallback callback )
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();

		_Send("main", "getLoginBonusData", parameters, callback, null, () => GetLoginBonusData(callback));
	}

	/// <summary>Receives today's login bonus; the reply's login_bonus_reward lists what was given.</summary>
	public static void ExecLoginBonus( ResponseCallback callback, int loginBonusId )
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>() {
			{ "login_bonus_id", loginBonusId.ToString() }
		};

		_Send("main", "execLoginBonus", parameters, callback, delegate(JsonData jsonData) {
			AppData.itemData.SetInfosFromJson(jsonData["item_info"]);
		}, () => ExecLoginBonus(callback, loginBonusId));
	}

	/// <summary>type 1 refills the lives, 2 starts 60 minutes of infinite lives; paid with jewels.</summary>
	public static void HealLife( ResponseCallback callback, int type )
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>() {
			{ "type", type.ToString() }
		};

		_Send("main", "healLife", parameters, callback, delegate(JsonData jsonData) {
			AppData.lifeData.SetMyLifeInfoFromJson(jsonData["user_life_info"][0]);
			AppData.itemData.SetInfosFromJson(jsonData["item_info"]);
		}, () => HealLife(callback, type));
	}

	#endregion

	#region <アイテム>------------------------------

	/// <summary>Uses items (item id to count). With puzzleFlg the retry dialog only offers to resend.</summary>
	public static void UseItems( ResponseCallback callback, Dictionary<int, int> items, bool puzzleFlg )
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>() {
			{ "item_ids", string.Join(",", items.Keys) },
			{ "item_nums", string.Join(",", items.Values) }
		};

		_Send("item", "useItems", parameters, callback, delegate(JsonData jsonData) {
			AppData.itemData.SetInfosFromJson(jsonData["item_info"]);
		}, () => UseItems(callback, items, puzzleFlg), true, puzzleFlg);
	}

	/// <summary>Sends the counts of the boosters 101 to 104 held on the device.</summary>
	public static void UpdateItems( ResponseCallback callback, int item101, int item102, int item103, int item104 )
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>() {
			{ "item101", item101.ToString() },
			{ "item102", item102.ToString() },
			{ "item103", item103.ToString() },
			{ "item104", item104.ToString() }
		};

		_Send("item", "updateItems", parameters, callback, delegate(JsonData jsonData) {
			AppData.itemData.SetInfosFromJson(jsonData["item_info"]);
		}, () => UpdateItems(callback, item101, item102, item103, item104));
	}

	/// <summary>
	/// Buys count times the shop entry (shopKind, num) with jewels; info, when given, is the
	/// puzzle items' counts held on the device, stored first.
	/// </summary>
	public static void PurchaseItem( ResponseCallback callback, int shopKind, int num, int count, ItemContinueInfo info = null )
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>() {
			{ "shop_kind", shopKind.ToString() },
			{ "num", num.ToString() },
			{ "count", count.ToString() }
		};
		if(info != null)
		{
			parameters["item201"] = info.item201Num.ToString();
			parameters["item202"] = info.item202Num.ToString();
			parameters["item203"] = info.item203Num.ToString();
			parameters["item204"] = info.item204Num.ToString();
			parameters["item205"] = info.item205Num.ToString();
			parameters["item206"] = info.item206Num.ToString();
		}

		_Send("item", "purchaseItem", parameters, callback, delegate(JsonData jsonData) {
			AppData.itemData.SetInfosFromJson(jsonData["item_info"]);
		}, () => PurchaseItem(callback, shopKind, num, count, info));
	}

	/// <summary>Hands the store's receipt of the jewel product num (shop kind 4) to the server, which gives the jewels.</summary>
	public static void PurchaseMatsu( ResponseCallback callback, int num, string receipt )
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>() {
			{ "num", num.ToString() },
			{ "receipt", receipt }
		};

		_Send("item", "purchaseMatsu", parameters, callback, delegate(JsonData jsonData) {
			AppData.itemData.SetInfosFromJson(jsonData["item_info"]);
		}, () => PurchaseMatsu(callback, num, receipt));
	}

	/// <summary>Evolves the character (exp 100 and the evolution's items needed).</summary>
	public static void UseItemsEvolution( ResponseCallback callback, int characterId )
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>() {
			{ "character_id", characterId.ToString() }
		};

		_Send("character", "useItemsEvolution", parameters, callback, delegate(JsonData jsonData) {
			AppData.characterData.InsertInfos(jsonData["character_info"]);
			AppData.itemData.SetInfosFromJson(jsonData["item_info"]);
		}, () => UseItemsEvolution(callback, characterId));
	}

	#endregion

	#region <プレゼント>------------------------------

	/// <summary>The reply holds present_info (page of 20, newest first) and present_count.</summary>
	public static void GetPresentList( int page, ResponseCallback callback )
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>() {
			{ "page", page.ToString() }
		};

		_Send("present", "getPresentList", parameters, callback, null, () => GetPresentList(page, callback));
	}

	/// <summary>Receives the present presentId, or every present when allFlg is 1; the reply lists page.</summary>
	public static void GetPresent( ResponseCallback callback, int presentId, int allFlg, int page )
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>() {
			{ "present_id", presentId.ToString() },
			{ "all_flg", allFlg.ToString() },
			{ "page", page.ToString() }
		};

		_Send("present", "getPresent", parameters, callback, delegate(JsonData jsonData) {
			AppData.itemData.SetInfosFromJson(jsonData["item_info"]);
		}, () => GetPresent(callback, presentId, allFlg, page));
	}

	#endregion
}

}
