using System.Collections.Generic;
using LitJson;

using App.Common.Data;

namespace App.Common.Global
{
public partial class API {

	#region <ガチャ>------------------------------

	/// <summary>The lotteries (gacha_mst with can_exec), the daily draw's last use (gacha_discount_info) and the balances (item_info).</summary>
	public static void GetGachaData( ResponseCallback callback )
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();

		_Send("gacha", "getGachaData", parameters, callback, delegate(JsonData jsonData) {
			AppData.gachaData.SetFromJson(jsonData);
			AppData.itemData.SetInfosFromJson(jsonData["item_info"]);
		}, () => GetGachaData(callback));
	}

	/// <summary>gachaType 1 or 10 draws, 99 the daily draw; the reply's gacha_result lists the characters drawn; its user_info has the gacha tutorial once the tutorial lottery was drawn.</summary>
	public static void ExecGacha( ResponseCallback callback, int gachaId, int gachaType )
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>() {
			{ "gacha_id", gachaId.ToString() },
			{ "gacha_type", gachaType.ToString() }
		};

		_Send("gacha", "execGacha", parameters, callback, delegate(JsonData jsonData) {
			AppData.gachaData.SetFromJson(jsonData);
			AppData.gachaData.SetResultsFromJson(jsonData["gacha_result"]);
			AppData.characterData.InsertInfos(jsonData["character_info"]);
			AppData.itemData.SetInfosFromJson(jsonData["item_info"]);
			AppData.userData.SetMyUserInfoFromJson(jsonData["user_info"]);
		}, () => ExecGacha(callback, gachaId, gachaType));
	}

	#endregion
}

}
