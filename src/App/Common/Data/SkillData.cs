using System.Collections.Generic;
using LitJson;

namespace App.Common.Data
{
	/// <summary>The skill masters.</summary>
	public class SkillData
	{
		private List<SkillMaster> _masters = new List<SkillMaster>();

		public void SetMastersFromJson(JsonData data)
		{
			_masters.Clear();
			for (int i = 0; i < data.Count; i++)
			{
				SkillMaster master = new SkillMaster();
				master.SetData(data[i]);
				_masters.Add(master);
			}
		}

		public SkillMaster GetSkillMasterAtId(int skillId)
		{
			return _masters.Find(master => master.skillId == skillId);
		}

		/// <summary>Null: there are no skill effect masters (see SkillEffectMaster).</summary>
		public SkillEffectMaster GetSkillEffectMasterById(int effectId)
		{
			return null;
		}
	}
}
