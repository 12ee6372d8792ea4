using System.Collections.Generic;
using App.Common.Data;

namespace App.Puzzle.Main {
	/// <summary>A skill being run: its effect, the squares it may take and how many pieces are still to be selected.</summary>
	public class PuzzleSkillActionData {
		public int target;
		public SkillEffectMaster effectMaster;
		public int needsSlectCount;
		public List<PuzzleSquare> targetSquares = new List<PuzzleSquare>();
	}
}
