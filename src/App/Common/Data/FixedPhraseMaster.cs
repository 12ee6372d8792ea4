using LitJson;

namespace App.Common.Data
{
	/// <summary>A fixed text (fixed_phrase_mst) by type and number; share texts hold $-placeholders.</summary>
	public class FixedPhraseMaster
	{
		public enum Type
		{
			PUSH = 1,
			PUZZLE_RESULT,
			EPISODE_CLEAR,
			GACHA,
			LOTTERY,
			PROFILE,
		}

		public enum TYPE_PUSH
		{
			NOT_AUTHORIZED = 1,
		}

		public int type;
		public int num;
		public string message;

		public void SetData(JsonData data)
		{
			type = AppData.Int(data, "type");
			num = AppData.Int(data, "num");
			message = AppData.Str(data, "message");
		}
	}
}
