using LitJson;

namespace App.Common.Data
{
	/// <summary>A character at one evolution (character_evolution_mst): its name, rarity stars and skill.</summary>
	public class CharacterEvolutionMaster
	{
		public int characterId;
		public int evolution;
		public string name;
		public int star;
		public int skillId;

		public SkillMaster skillMaster { get { return AppData.skillData.GetSkillMasterAtId(skillId); } }

		/// <summary>The stars of this character as that friend holds it.</summary>
		public int GetStarForFriend(int friendUserId)
		{
			return GetStar2(AppData.userData.GetFriendCharacterInfoFromId(friendUserId, characterId));
		}

		/// <summary>The stars of the evolution the info holds (these when it holds none).</summary>
		public int GetStar2(CharacterInfo info)
		{
			CharacterEvolutionMaster master = info == null ? null : info.evoMaster;
			return master == null ? star : master.star;
		}

		public void SetData(JsonData data)
		{
			characterId = AppData.Int(data, "character_id");
			evolution = AppData.Int(data, "evolution");
			name = AppData.Str(data, "name");
			star = AppData.Int(data, "star");
			skillId = AppData.Int(data, "skill_id");
		}
	}
}
