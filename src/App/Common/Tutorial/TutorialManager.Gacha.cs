namespace App.Common.Tutorial {
	public static partial class TutorialManager {
		/// <summary>While set, the tutorial's own steps wait; the gacha page clears it before its tutorial draw.</summary>
		public static bool stepLock { get; set; }

		/// <summary>
		/// After the stage tutorials the gacha's sequence leads from the Map (step 8: the footer's gacha button) to the
		/// Gacha scene's premium page (step 9: its one draw, from the tutorial lottery); that draw's end saves it.
		/// </summary>
		public static bool NeedsBeginGacha() {
			return !NeedsBegin(Sequence.STAGE01 | Sequence.STAGE02 | Sequence.STAGE03) && NeedsBegin(Sequence.GACHA);
		}
	}
}
