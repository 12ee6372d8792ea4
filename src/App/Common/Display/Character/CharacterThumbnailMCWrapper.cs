/*
 * Wraps a MovieClip thumbnail and exposes its character id and evolution as read-only properties.
 * Size is the wrapped object's width and height, or zero when there is no wrapped object. Create
 * constructs the wrapper, calls Init, then SetData with the given values, so Init always runs
 * before any data is set.
 */
using UnityEngine;
using Qualaro.Unity.Base;
using Qualaro.Unity.Utils;
using Qualaro.Unity.Graphic;
using Qualaro.Unity.Display;
using pumpkin.swf;
using pumpkin.display;
using pumpkin.events;
using App.Common.Global;
using App.Common.Utils;
using App.Common.Data;

namespace App.Common.Display.Character
{
	/// <summary>
	/// character内のCharacterThumbnail.swfをラップしたクラス
	/// </summary>
	public class CharacterThumbnailMCWrapper : QUALARO_MovieClipWrapper
	{
		public int characterId { get { return _characterId; } }
		public int evolution { get { return _evolution; } }
		public Vector2 size { get { return (_selfObject == null) ? Vector2.zero : new Vector2(_selfObject.width, _selfObject.height); } }

		bool _isOpened = false;
		int _characterId = 9999999;
		int _evolution = 1;

		/// <summary>
		/// 生成メソッド
		/// </summary>
		/// <param name="opened">開花状態かどうか</param>
		/// <param name="characterId">キャラクターId</param>
		/// <param name="evolution">進化状態</param>
		public static CharacterThumbnailMCWrapper Create(int characterId, int evolution, bool opened = false)
		{
			CharacterThumbnailMCWrapper thumbnail = new CharacterThumbnailMCWrapper();
			thumbnail.Init();
			thumbnail.SetData(characterId, evolution, opened);

			return thumbnail;
		}

		/// <summary>
		/// データセットする
		/// </summary>
		/// <param name="characterId">キャラクターId</param>
		/// <param name="evolution">キャラクター進化状態</param>
		/// <param name="opened">満開状態</param>
		public void SetData(int characterId, int evolution, bool opened)
		{
		}
	}
}
