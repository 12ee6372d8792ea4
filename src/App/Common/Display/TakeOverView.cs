/*
 * Reads a numeric user id and a password, then calls ExecTakeover twice. Mode 0 runs first. Only
 * after it succeeds and the player confirms the nickname shown does mode 1 run, and the view
 * closes after that second success.
 */
using UnityEngine;
using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Utils;
using App.Common.Global;

namespace App.Common.Display
{
	/// <summary>
	/// Takes over the account of another device (view file Prefabs/Common/TakeOverView): its user id and
	/// take-over password are checked, the nickname is confirmed, then the account is moved here.
	/// </summary>
	public class TakeOverView : QUALARO_Dialog
	{
		[SerializeField] private UIInput _inputUserId;
		[SerializeField] private UIInput _inputPassword;

		public static void Open()
		{
			QUALARO_Resourcse.InstantiateObject("Prefabs/Common/TakeOverView", windowParent).GetComponent<TakeOverView>().ShowDefault();
		}

		public override void OnTap(GameObject target)
		{
			if (target == _btnCancel)
			{
				CloseDefault();
				return;
			}
			if (target != _btnSelect)
				return;
			int userId;
			string password = _inputPassword.value;
			// A non-numeric id or an empty password shows a notice and sends nothing; the password
			// is not trimmed.
			if (!int.TryParse(_inputUserId.value, out userId) || password.Length == 0)
			{
				ShowWithDefault(PREFAB_S_OK, "データ引継ぎ", "ユーザーIDとパスワードを\n入力してください。", null);
				return;
			}
			API.ExecTakeover(delegate(API.Result result, Qualaro.Unity.Net.QUALARO_NetConnection connection) {
				// A failure simply stops here and the view stays open.
				if (result != API.Result.SUCCESS)
					return;
				ShowWithDefault("DialogS_OKC", "データ引継ぎ", "「" + AppSettings.takeOverNickName + "」の\nデータを引き継ぎますか？", delegate(string type, QUALARO_Window window) {
					// Only the close event after an OK tap goes on; cancel leaves the view open.
					if (type != EVT_CLOSED || !((QUALARO_Dialog)window).isLastTapOk)
						return;
					API.ExecTakeover(delegate(API.Result result2, Qualaro.Unity.Net.QUALARO_NetConnection connection2) {
						if (result2 != API.Result.SUCCESS)
							return;
						// Closes this view before the completion notice opens.
						CloseDefault();
						ShowWithDefault(PREFAB_S_OK, "データ引継ぎ", "データの引継ぎが完了しました。", null);
					}, userId, password, 1);
				});
			}, userId, password, 0);
		}
	}
}
