using System.Collections.Generic;
using LitJson;

namespace App.Common.Data
{
	/// <summary>The player's characters, as the server's character_info rows by character id.</summary>
	public class CharacterData
	{
		private Dictionary<int, JsonData> _infos = new Dictionary<int, JsonData>();

		/// <summary>Adds the rows given, replacing those of the same character.</summary>
		public void InsertInfos(JsonData data)
		{
			for (int i = 0; i < data.Count; i++)
				_infos[AppData.Int(data[i], "character_id")] = data[i];
		}
	}
}
