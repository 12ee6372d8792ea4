namespace App.Common.Data
{
	/// <summary>The puzzle items' counts held on the device while a stage is played, sent by API.UpdateItemsLocalData.</summary>
	public class ItemContinueInfo
	{
		public int item201Num { get; set; }
		public int item202Num { get; set; }
		public int item203Num { get; set; }
		public int item204Num { get; set; }
		public int item205Num { get; set; }
		public int item206Num { get; set; }
	}
}
