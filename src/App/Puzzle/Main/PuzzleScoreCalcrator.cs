namespace App.Puzzle.Main {
	/// <summary>Score and combo: each piece taken off is worth 50 points times the combo (the move's first wave is combo 1).</summary>
	public class PuzzleScoreCalcrator {
		private const int PIECE_SCORE = 50;
		private int _rate;

		public int nowCombo;

		public PuzzleScoreCalcrator(int rate) {
			_rate = rate;
		}

		public int GetScore(int pieceCount) {
			return pieceCount * PIECE_SCORE * (nowCombo < 1 ? 1 : nowCombo) * _rate;
		}
	}
}
