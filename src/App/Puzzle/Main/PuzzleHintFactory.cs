/*
 * Keeps one shared pool of hint clips. Spawn reuses a pooled clip or loads a new one, attaches it
 * to the piece, centres it and plays Idling. Despawn hides the clip and returns it to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using Qualaro.Unity.Base;
using Qualaro.Unity.Utils;

namespace App.Puzzle.Main {
	/// <summary>The hint glow put on a piece, taken from a pool (Prefabs/Puzzle/PuzzleHint).</summary>
	public static class PuzzleHintFactory {
		private static readonly Stack<QUALARO_MovieClipBehaviour> _pool = new Stack<QUALARO_MovieClipBehaviour>();

		public static QUALARO_MovieClipBehaviour Spawn(PuzzlePiece piece) {
			QUALARO_MovieClipBehaviour hint = null;
			// Null entries are popped and dropped until a usable clip is found or the stack is
			// empty.
			while (hint == null && _pool.Count > 0) {
				hint = _pool.Pop();
			}
			if (hint == null) {
				hint = QUALARO_Resourcse.InstantiateObject("Prefabs/Puzzle/PuzzleHint", piece.transform).GetComponent<QUALARO_MovieClipBehaviour>();
			}
			hint.transform.SetParent(piece.transform, false);
			hint.transform.localPosition = Vector3.zero;
			hint.gameObject.SetActive(true);
			hint.GotoAndPlay("Idling");
			return hint;
		}

		public static void Despawn(QUALARO_MovieClipBehaviour hint) {
			if (hint == null) {
				return;
			}
			hint.gameObject.SetActive(false);
			_pool.Push(hint);
		}
	}
}
