using UnityEngine;
using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Utils;

namespace App.Common.Dialog
{
	/// <summary>The loading spinner over the windows. CloseSpinner hides it; its opener may show it again.</summary>
	public class LoadingSpinner : MonoBehaviour
	{
		[SerializeField]
		private UISprite _sprite;

		/// <summary>A new spinner, shown, under parent (default the window parent), from the view file
		/// at prefabPath (default Prefabs/Common/LoadingSpinner), its sprite at depth.</summary>
		public static LoadingSpinner Open(Transform parent = null, string prefabPath = null, int depth = 0)
		{
			GameObject go = QUALARO_Resourcse.InstantiateObject(prefabPath ?? "Prefabs/Common/LoadingSpinner", parent != null ? parent : QUALARO_Window.windowParent);
			LoadingSpinner spinner = go.GetComponent<LoadingSpinner>();
			spinner._sprite.depth = depth;
			return spinner;
		}

		public void ShowSpinner()
		{
			gameObject.SetActive(true);
		}

		public void CloseSpinner()
		{
			gameObject.SetActive(false);
		}
	}
}
