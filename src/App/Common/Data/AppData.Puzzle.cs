namespace App.Common.Data
{
	public partial class AppData
	{
		/// <summary>The stage about to be played.</summary>
		public static void SetPuzzleLocalData(PuzzleLocalData data)
		{
			puzzleLocalData = data;
		}
	}
}
