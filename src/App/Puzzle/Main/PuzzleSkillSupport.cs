using UnityEngine;
using Qualaro.Unity.Utils;

namespace App.Puzzle.Main {
	/// <summary>The "+N" shown when an item adds turns or seconds (on the object "SkillSupport").</summary>
	public class PuzzleSkillSupport : MonoBehaviour {
		[SerializeField] private GameObject _limitPlus;
		[SerializeField] private UILabel _lblValue;

		public void ShowLimitPlus(int value, bool useAnimation, object arg, int itemId) {
			_lblValue.text = "+" + value;
			_limitPlus.SetActive(true);
			QUALARO_Action.CallWaitForSeconds(1.5f, () => _limitPlus.SetActive(false));
		}
	}
}
