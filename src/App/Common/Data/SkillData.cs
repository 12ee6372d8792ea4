/*
 * Holds the skill masters and the skill-effect masters from server JSON. Each setter empties its
 * list first, and each lookup returns the first row with the id, or null.
 */
using System.Collections.Generic;
using LitJson;

namespace App.Common.Data
{
	/// <summary>The skill masters and their effects' masters.</summary>
	public class SkillData
	{
		private List<SkillMaster> _masters = new List<SkillMaster>();
		private List<SkillEffectMaster> _effectMasters = new List<SkillEffectMaster>();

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
			// Runs a linear search; if two rows share an id, the earlier one is returned.
			return _masters.Find(master => master.skillId == skillId);
		}

		public void SetEffectMastersFromJson(JsonData data)
		{
			_effectMasters.Clear();
			for (int i = 0; i < data.Count; i++)
			{
				SkillEffectMaster master = new SkillEffectMaster();
				master.SetData(data[i]);
				_effectMasters.Add(master);
			}
		}

		public SkillEffectMaster GetSkillEffectMasterById(int effectId)
		{
			// A skill's effect1 is the id to pass here.
			return _effectMasters.Find(master => master.effectId == effectId);
		}
	}
}
