using LitJson;

namespace App.Common.Data
{
	/// <summary>What one star of the last cleared stage gave (server endPuzzle star row).</summary>
	public class StarGetItem
	{
		public int num;

		public void SetData(JsonData data)
		{
			num = AppData.Int(data, "num");
		}
	}
}
