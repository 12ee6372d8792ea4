namespace App.Puzzle.Main {
	/// <summary>Constants of the board: break kinds, special effect clips, item kinds and the chain search axes.</summary>
	public static class PuzzleDefine {
		public const int PIECE_SEARCH_TYPE_HORIZON = 1;
		public const int PIECE_SEARCH_TYPE_VERTICAL = 2;

		public enum BreakType { NONE, CHAIN, EFFECT, ADJACENT }

		public enum SpecialEffectType { EMISSION, SUN, EMISSION2, EMISSION_SUN, SUN2, ROULETTE, RAINBOW, H_BREAK, V_BREAK }

		public enum ItemType { BREAK, SUPPORT, CONTINUE }
	}
}
