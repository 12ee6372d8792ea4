using UnityEngine;
using Qualaro.Unity.Utils;
using App.Puzzle.Main;

namespace App.Puzzle.Views {
	/// <summary>The pause menu: any of its buttons (BtnClose, BtnResume, BtnRetry, BtnToMap) closes it as lastTapObject.</summary>
	public class PuzzleMenuDialog : PuzzleDialogBase {
		public static PuzzleMenuDialog Show(bool useAnimation, WindowDelegate callback, PuzzleManager manager) {
			PuzzleMenuDialog dialog = QUALARO_Resourcse.InstantiateObject("Prefabs/Puzzle/PuzzleMenuDialog", windowParent).GetComponent<PuzzleMenuDialog>();
			dialog.windowDelegate = callback;
			dialog.Show();
			return dialog;
		}

		public override void OnTap(GameObject target) {
			base.OnTap(target);
			Close();
		}
	}
}
