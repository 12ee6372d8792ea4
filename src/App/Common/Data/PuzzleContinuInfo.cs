namespace App.Common.Data
{
	/// <summary>A stage played to its end whose result has not reached the server (coinRate in thousandths).</summary>
	public class PuzzleContinuInfo
	{
		public bool needsCallApiFlag;
		public int seasonId;
		public int episodeId;
		public int stageId;
		public int achivement;
		public int score;
		public int coinRate;
		public uint updateTutorialNum;
	}
}
