/*
 * Shows an item's cut-in: the prefab is created under the parent and its sprite set to item_ plus
 * the id. After one second it is destroyed and onEnd runs.
 */
using System;
using UnityEngine;
using Qualaro.Unity.Utils;

namespace App.Puzzle.Views {
	/// <summary>The item's cut-in over the board before it takes effect.</summary>
	public class PuzzleItemCutin : MonoBehaviour {
		public UISprite sprItem;

		public static void Show(int itemId, Transform parent, Action onEnd) {
			PuzzleItemCutin cutin = QUALARO_Resourcse.InstantiateObject("Prefabs/Puzzle/PuzzleItemCutin", parent).GetComponent<PuzzleItemCutin>();
			cutin.sprItem.spriteName = "item_" + itemId;
			QUALARO_Action.CallWaitForSeconds(1f, () => {
				Destroy(cutin.gameObject);
				onEnd();
			});
		}
	}
}
