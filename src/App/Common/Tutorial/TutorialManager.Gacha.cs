namespace App.Common.Tutorial {
	public static partial class TutorialManager {
		/// <summary>While set, the tutorial's own steps wait; the gacha page clears it before its tutorial draw.</summary>
		public static bool stepLock { get; set; }
	}
}
