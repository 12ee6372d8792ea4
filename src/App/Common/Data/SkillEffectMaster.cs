namespace App.Common.Data
{
	/// <summary>A skill effect's master; this server's skills carry their effect in skill_mst, so none is held.</summary>
	public class SkillEffectMaster
	{
	}
}
