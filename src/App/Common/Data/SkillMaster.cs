using LitJson;

namespace App.Common.Data
{
	/// <summary>A skill (skill_mst): gage is the points needed to fire it, effect1 what it does (SkillEffectMaster).</summary>
	public class SkillMaster
	{
		public int skillId, gage, effect1;
		public string name, description;

		public void SetData(JsonData data)
		{
			skillId = AppData.Int(data, "skill_id");
			name = AppData.Str(data, "name");
			description = AppData.Str(data, "description");
			gage = AppData.Int(data, "gage");
			effect1 = AppData.Int(data, "effect1");
		}
	}
}
