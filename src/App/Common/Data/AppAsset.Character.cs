using UnityEngine;
using App.Common.Utils;

namespace App.Common.Data
{
	/// <summary>Where a character's animation (a downloaded asset bundle) and thumbnail atlas are.</summary>
	public static partial class AppAsset
	{
		/// <summary>The bundle under the data folder, e.g. assets/ab/00/chara11001.</summary>
		public static string GetCharacterAnimationBundlePath(int characterId)
		{
			return "assets/ab/00/chara" + characterId;
		}

		public static string GetCharacterAnimationSwfPath(int characterId)
		{
			return "Swfs/Character/chara" + characterId + ".swf";
		}

		public static string GetCharacterAnimationSymbolName(int characterId)
		{
			return "Character";
		}

		/// <summary>The atlas of the character's range (range 0 holds the closed images), a Resources prefab.</summary>
		public static UIAtlas GetCharacterThumbnailUIAtlas(int characterId)
		{
			GameObject go = Resources.Load("Atlases/CharacterThumbnail" + AppUtil.GetCharacterRangeFromId(characterId)) as GameObject;
			return go == null ? null : go.GetComponent<UIAtlas>();
		}
	}
}
