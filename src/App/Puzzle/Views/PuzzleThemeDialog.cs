using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Utils;
using App.Common.Data;

namespace App.Puzzle.Views {
	/// <summary>The stage's theme shown before play: stage number, limit and the score to clear; it closes by itself.</summary>
	public class PuzzleThemeDialog : QUALARO_Window {
		public UILabel lblStage;
		public UILabel lblGoal;

		public bool notAutoErase {
			set { autoDestroy = !value; }
		}

		public void Show(PuzzleLocalData data, WindowDelegate callback) {
			lblStage.text = "ステージ " + data.stageId;
			lblGoal.text = (data.isPuzzleTypeTime ? data.limit + "秒" : data.limit + "手") + "で" + data.score1 + "点をめざせ！";
			windowDelegate = callback;
			Show();
		}

		protected override void _OnOpened() {
			base._OnOpened();
			QUALARO_Action.CallWaitForSeconds(1.5f, Close);
		}
	}
}
