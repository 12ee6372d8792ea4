using UnityEngine;
using Qualaro.Unity.Utils;

namespace Qualaro.Unity.Display.Window {
	/// <summary>
	/// A window with a title, a body and OK/cancel buttons. A tap on _btnSelect or _btnCancel
	/// records it (isLastTapOk is true for _btnSelect) and closes the dialog. The generic dialogs
	/// are the view files under Prefabs/Dialog opened by name with ShowWithDefault.
	/// </summary>
	public class QUALARO_Dialog : QUALARO_Window {
		public const string PREFAB_S_OK = "DialogS_OK";
		public const string PREFAB_NOBUTTON = "DialogS_NOBUTTON";

		[SerializeField] protected GameObject _contentRoot;
		[SerializeField] protected GameObject _btnSelect;
		[SerializeField] protected GameObject _btnCancel;
		[SerializeField] protected UILabel _lblTitle;
		[SerializeField] protected UILabel _lblBody;

		public bool isLastTapOk { get; private set; }
		public GameObject lastTapObject { get; private set; }

		public static QUALARO_Dialog ShowWithDefault(string prefabName, string title, string body, WindowDelegate callback, Transform parent = null) {
			GameObject go = QUALARO_Resourcse.InstantiateObject("Prefabs/Dialog/" + prefabName, parent != null ? parent : windowParent);
			QUALARO_Dialog dialog = go.GetComponent<QUALARO_Dialog>();
			dialog.SetTitleText(title);
			dialog.SetBodyText(body);
			dialog.windowDelegate = callback;
			dialog.ShowDefault();
			return dialog;
		}

		public static QUALARO_Dialog ShowWithDefaultForHeavyDisplay(string prefabName, string title, string body, WindowDelegate callback) {
			return ShowWithDefault(prefabName, title, body, callback);
		}

		public void SetTitleText(string text) {
			if (_lblTitle != null) {
				_lblTitle.text = text;
			}
		}

		public void SetBodyText(string text) {
			if (_lblBody != null) {
				_lblBody.text = text;
			}
		}

		public override void OnTap(GameObject target) {
			lastTapObject = target;
			if (target == _btnSelect || target == _btnCancel) {
				isLastTapOk = target == _btnSelect;
				Close();
			}
		}
	}
}
