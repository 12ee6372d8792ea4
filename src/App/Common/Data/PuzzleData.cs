namespace App.Common.Data
{
	public class PuzzleData
	{
		private const string CONTINUE_KEY = "__Puzzle_Continue_Info__";

		/// <summary>Kept across restarts until set to null.</summary>
		public PuzzleContinuInfo continueData {
			get { return AppData.Load<PuzzleContinuInfo>(CONTINUE_KEY); }
			set { AppData.Save(CONTINUE_KEY, value); }
		}
	}
}
