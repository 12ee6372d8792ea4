using Qualaro.Unity.Base;

namespace App.Common.Base {
	/// <summary>Base of the game's scenes.</summary>
	public class MtScene : QUALARO_Scene {
		public const string SN_MAP = "Map";

		/// <summary>False while a result screen holds the scene.</summary>
		public bool IsEnter { get; set; } = true;
	}
}
