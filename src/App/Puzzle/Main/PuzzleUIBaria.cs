using UnityEngine;

namespace App.Puzzle.Main {
	/// <summary>The touch barriers over the puzzle screen: the pause cover, the whole screen, the UI, the bottom bar.</summary>
	public class PuzzleUIBaria : MonoBehaviour {
		[SerializeField] private GameObject _pauseCover;
		[SerializeField] private GameObject _all;
		[SerializeField] private GameObject _ui;
		[SerializeField] private GameObject _bottom;

		public void SetPauseCover(bool value) {
			_pauseCover.SetActive(value);
		}

		public void SetAll(bool value) {
			_all.SetActive(value);
		}

		public void SetUI(bool value) {
			_ui.SetActive(value);
		}

		public void SetBottom(bool value) {
			_bottom.SetActive(value);
		}

		/// <summary>Blocks the whole screen for the short moment until EndAllLittle.</summary>
		public void StartAllLittle() {
			SetAll(true);
		}

		public void EndAllLittle() {
			SetAll(false);
		}
	}
}
