using UnityEngine;
using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Net;
using App.Common.Global;

namespace App.Common.Dialog
{
	/// <summary>
	/// The new player's registration: OK with a nickname creates the account, then the dialog closes
	/// ("closed"); an empty nickname is refused.
	/// </summary>
	public class RegNewDialog : QUALARO_Dialog
	{
		[SerializeField] private UIInput _inputNickname;

		private LoadingSpinner _spinner;

		public void SetSpinner(LoadingSpinner spinner)
		{
			_spinner = spinner;
		}

		public override void OnTap(GameObject target)
		{
			if (target != _btnSelect)
				return;
			string nickname = _inputNickname.value.Trim();
			if (nickname.Length == 0)
			{
				ShowWithDefault(PREFAB_S_OK, "ユーザー登録", "ニックネームを入力してください。", null);
				return;
			}
			_spinner.ShowSpinner();
			API.CreateAccount(delegate(API.Result result, QUALARO_NetConnection connection) {
				_spinner.CloseSpinner();
				if (result == API.Result.SUCCESS)
					CloseDefault();
			}, string.Empty, nickname, string.Empty);
		}
	}
}
