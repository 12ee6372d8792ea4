/*
 * Wraps a trap's clip. Create initialises a wrapper and, unless the type is NONE, loads the symbol
 * named after the type from the trap SWF. SetData can load or change it later.
 */
using Qualaro.Unity.Base;
using App.Common.Data;

namespace App.Puzzle.Main {
	/// <summary>A trap's clip: the symbol named after the trap type in Swfs/Puzzle/Trap/uniTrap.swf.</summary>
	public class PuzzleTrapMCWrapper : QUALARO_MovieClipWrapper {
		public PuzzleTrapType type { get; private set; }

		public static PuzzleTrapMCWrapper Create(PuzzleTrapType type) {
			PuzzleTrapMCWrapper wrapper = new PuzzleTrapMCWrapper();
			wrapper.Init();
			if (type != PuzzleTrapType.NONE) {
				wrapper.SetData(type);
			}
			return wrapper;
		}

		public void SetData(PuzzleTrapType type, object arg = null) {
			this.type = type;
			InitWithResources("Swfs/Puzzle/Trap/uniTrap.swf", type.ToString());
		}
	}
}
