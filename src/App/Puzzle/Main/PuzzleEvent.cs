using Qualaro.Unity.Event;

namespace App.Puzzle.Main {
	/// <summary>A puzzle event: "broken_trap" (square, trap type), "tap_character" (gauge or character name), "use_item" (item id, "support"/"break").</summary>
	public class PuzzleEvent : QUALARO_Event {
		public PuzzleSquare square;
		public int value;
		public string text;
		public object sender;

		public static PuzzleEvent Create(string key, PuzzleSquare square, int value, string text, object sender) {
			return new PuzzleEvent { key = key, square = square, value = value, text = text, sender = sender };
		}
	}
}
