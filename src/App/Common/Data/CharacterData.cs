/*
 * Holds the player's held characters, keyed by id, and the three character master tables.
 * AppData.SetMastersFromJson passes the whole initialize reply here, so this class picks out its
 * own tables by name. The lookups search their lists in order and give the first match or null,
 * except GetInfoById, which gives a blank info instead.
 */
using System.Collections.Generic;
using LitJson;

namespace App.Common.Data
{
	/// <summary>The player's characters (server character_info) and the character masters.</summary>
	public class CharacterData
	{
		private Dictionary<int, CharacterInfo> _infos = new Dictionary<int, CharacterInfo>();
		/// <summary>
		/// Stays null until SetMastersFromJson runs; GetMasterById checks for that, while
		/// GetMasters hands the null back.
		/// </summary>
		private List<CharacterMaster> _masters;
		private List<CharacterEvolutionMaster> _evolutionMasters = new List<CharacterEvolutionMaster>();
		private List<CharacterBonusMaster> _bonusMasters = new List<CharacterBonusMaster>();

		/// <summary>Adds the rows given, replacing those of the same character.</summary>
		public void InsertInfos(JsonData data)
		{
			for (int i = 0; i < data.Count; i++)
			{
				CharacterInfo info = new CharacterInfo();
				info.SetData(data[i]);
				// Assigning through the indexer rather than Add means a repeated id overwrites the
				// earlier row instead of throwing.
				_infos[info.characterId] = info;
			}
		}

		/// <summary>The held character, or an info whose characterId is -1.</summary>
		public CharacterInfo GetInfoById(int characterId)
		{
			CharacterInfo info;
			// The fallback is a new object that is not added to _infos; its characterId -1 is how
			// callers tell the character is not held.
			return _infos.TryGetValue(characterId, out info) ? info : new CharacterInfo();
		}

		/// <summary>character_mst, character_evolution_mst and character_bonus_mst of the initialize reply.</summary>
		public void SetMastersFromJson(JsonData data)
		{
			// This list may still be null, so it is replaced, while the other two lists are
			// cleared.
			_masters = new List<CharacterMaster>();
			_evolutionMasters.Clear();
			_bonusMasters.Clear();
			JsonData rows = data["character_mst"];
			for (int i = 0; i < rows.Count; i++)
			{
				CharacterMaster master = new CharacterMaster();
				master.SetData(rows[i]);
				_masters.Add(master);
			}
			rows = data["character_evolution_mst"];
			for (int i = 0; i < rows.Count; i++)
			{
				CharacterEvolutionMaster master = new CharacterEvolutionMaster();
				master.SetData(rows[i]);
				_evolutionMasters.Add(master);
			}
			rows = data["character_bonus_mst"];
			for (int i = 0; i < rows.Count; i++)
			{
				CharacterBonusMaster master = new CharacterBonusMaster();
				master.SetData(rows[i]);
				_bonusMasters.Add(master);
			}
		}

		/// <summary>Null until the masters are set.</summary>
		public IList<CharacterMaster> GetMasters()
		{
			return _masters;
		}

		public CharacterMaster GetMasterById(int characterId)
		{
			return _masters == null ? null : _masters.Find(master => master.characterId == characterId);
		}

		public CharacterEvolutionMaster GetEvolutionMasterByIdAndEvo(int characterId, int evolution)
		{
			// Both the id and the evolution must match. When no row matches, the result is null,
			// and CharacterEvolutionMaster.GetStar2 then falls back to its own star.
			return _evolutionMasters.Find(master => master.characterId == characterId && master.evolution == evolution);
		}

		public CharacterBonusMaster GetBonusMasterFromRare(int grade)
		{
			// The grade is compared with each row's rare field; the result is null when no bonus
			// row exists for that grade.
			return _bonusMasters.Find(master => master.rare == grade);
		}
	}
}
