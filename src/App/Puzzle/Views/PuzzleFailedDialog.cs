using Qualaro.Unity.Utils;

namespace App.Puzzle.Views {
	/// <summary>The stage is lost: OK (BtnSelect) plays it again, cancel gives up.</summary>
	public class PuzzleFailedDialog : PuzzleDialogBase {
		public static PuzzleFailedDialog Show(WindowDelegate callback) {
			PuzzleFailedDialog dialog = QUALARO_Resourcse.InstantiateObject("Prefabs/Puzzle/PuzzleFailedDialog", windowParent).GetComponent<PuzzleFailedDialog>();
			dialog.windowDelegate = callback;
			dialog.Show();
			return dialog;
		}
	}
}
