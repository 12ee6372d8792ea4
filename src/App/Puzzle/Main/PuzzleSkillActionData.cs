using System.Collections.Generic;
using App.Common.Data;

namespace App.Puzzle.Main {
	/// <summary>A skill being run: its master, the squares it may take and how many pieces are still to be selected.</summary>
	public class PuzzleSkillActionData {
		public int target;
		/// <summary>The skill's master, for the cover's text.</summary>
		public SkillMaster effectMaster;
		public int needsSlectCount;
		public List<PuzzleSquare> targetSquares = new List<PuzzleSquare>();
	}
}
