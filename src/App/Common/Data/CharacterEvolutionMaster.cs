namespace App.Common.Data
{
	/// <summary>A character at one evolution (character_evolution_mst).</summary>
	public class CharacterEvolutionMaster
	{
		public int characterId;
		public string name;
	}
}
