using Qualaro.Unity.Display;
using Qualaro.Unity.Display.Window;
using App.Common.Data;
using App.Common.Dialog;
using App.Common.Utils;

namespace App.Common.Display.Character
{
	/// <summary>The character list; its cards open a character's detail.</summary>
	public class CharacterList : QUALARO_View
	{
		/// <summary>Shows the character's name and skill in a dialog, marks it as shown in detail and closes the spinner.</summary>
		public void OpenDetailDialog(int characterId, QUALARO_Window.WindowDelegate callback, LoadingSpinner spinner)
		{
			CharacterInfo info = AppData.characterData.GetInfoById(characterId);
			SkillMaster skill = info.evoMaster.skillMaster;
			QUALARO_Dialog.ShowWithDefault(QUALARO_Dialog.PREFAB_S_OK, info.evoMaster.name, skill.name + "\n" + skill.description, callback);
			CharacterShownInDetailHistory.AddIsAlreadyShownInDetail(characterId);
			if (spinner != null)
				spinner.CloseSpinner();
		}
	}
}
