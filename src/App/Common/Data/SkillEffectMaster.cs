using LitJson;

namespace App.Common.Data
{
	/// <summary>
	/// What a skill does (skill_effect_mst, named by SkillMaster effect1): each of its num targets takes an area by kind
	/// (1 its row, 2 its column, 3 the 3x3 around it, 4 its diagonals, 5 the piece itself, 6 every piece of its colour).
	/// The player selects the targets when select is set; else the skill draws them at random and asks for none.
	/// </summary>
	public class SkillEffectMaster
	{
		public int effectId, kind, num;
		public bool select;
		public string name;

		public void SetData(JsonData data)
		{
			effectId = AppData.Int(data, "effect_id");
			name = AppData.Str(data, "name");
			kind = AppData.Int(data, "kind");
			num = AppData.Int(data, "num");
			select = AppData.Int(data, "select_flg") == 1;
		}
	}
}
