using System.Collections.Generic;
using LitJson;

namespace App.Common.Data
{
	/// <summary>The scenarios the player has read (server scenario_info).</summary>
	public class ScenarioData
	{
		private List<int> _readIds = new List<int>();

		public void SetInfosFromJson(JsonData data)
		{
			_readIds.Clear();
			for (int i = 0; i < data.Count; i++)
				_readIds.Add(AppData.Int(data[i], "scenario_id"));
		}
	}
}
