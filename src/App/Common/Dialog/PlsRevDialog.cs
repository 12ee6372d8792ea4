using UnityEngine;
using App.Common.Global;
using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Utils;

namespace App.Common.Dialog
{
	/// <summary>Asks a player who gave three stars or fewer to review in the store; OK opens the store.</summary>
	public class PlsRevDialog : QUALARO_Dialog
	{
		public static PlsRevDialog Show(QUALARO_Window.WindowDelegate callback)
		{
			GameObject go = QUALARO_Resourcse.InstantiateObject("Prefabs/Dialog/PlsRevDialog", QUALARO_Window.windowParent);
			PlsRevDialog dialog = go.GetComponent<PlsRevDialog>();
			dialog.windowDelegate = callback;
			dialog.ShowDefault();
			return dialog;
		}

		public override void OnTap(GameObject target)
		{
			base.OnTap(target);
			if (target == _btnSelect) Application.OpenURL(URL.StoreUrl);
		}
	}
}
