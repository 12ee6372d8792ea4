/*
 * Shows a character thumbnail on an NGUI sprite, either opened, with a sprite named by id and
 * evolution, or closed, with a sprite named by rarity. DrawOnMovieClip draws the same image into a
 * MovieClip texture. Atlases are loaded per character range and kept in one static cache, shared
 * by every instance and by DrawOnMovieClip, until ClearLoadedAtlases destroys them. Create
 * instantiates the prefab, calls Init to fetch the UISprite, then sets the open or closed image;
 * _SetAtlas swaps the atlas only when the range or the opened state changes. The isRare variants
 * toggle up to six star objects, each taking the star from a different data source.
 */
using UnityEngine;
using System;
using Qualaro.Unity.Display;
using Qualaro.Unity.Utils;
using Qualaro.Unity.Base;
using pumpkin.display;
using System.Collections.Generic;
using App.Common.Global;
using App.Common.Utils;
using App.Common.Data;
using pumpkin.text;
using App.Common.Display;
using Qualaro.Unity.Graphic;

namespace App.Common.Display.Character
{
	/// <summary>
	/// キャラクターのサムネイル(NGUI)
	/// </summary>
	[RequireComponent(typeof(UISprite))]
	public class CharacterThumbnail : QUALARO_View
	{
		/// <summary>
		/// Fixed at 120 by 120 whatever size the sprite really has; SetSize does not change it.
		/// </summary>
		public UnityEngine.Vector2 size { get { return new UnityEngine.Vector2(120, 120); } }
		private int _evolution = 0; // 進化段階
		private bool _opened = false;    // 満開状態

		private UISprite _sprite;
		[SerializeField] private GameObject _rare1;
		[SerializeField] private GameObject _rare2;
		[SerializeField] private GameObject _rare3;
		[SerializeField] private GameObject _rare4;
		[SerializeField] private GameObject _rare5;
		[SerializeField] private GameObject _rare6;

		/// <summary>
		/// Keyed by character range rather than id, so every id in one range shares an atlas; a key
		/// may map to null, which the loader treats as not loaded.
		/// </summary>
		private static Dictionary<int, UIAtlas> _cacheAtlas = new Dictionary<int, UIAtlas>();

		/// <summary>
		/// キャラクターIDからローカルファイルかキャッシュから対象画像アトラスを取得
		/// </summary>
		/// <returns>対象の画像アトラス</returns>
		/// <param name="characterId">キャラクターID</param>
		public static UIAtlas LoadAtlasFromCacheOrLocalFile(int characterId)
		{
			// Example: two ids in the same range hit the same entry, so only the first call loads
			// from AppAsset and the second returns the cached atlas.
			int range = AppUtil.GetCharacterRangeFromId(characterId);
			if (_cacheAtlas.ContainsKey(range) == false)
			{
				_cacheAtlas.Add(range, AppAsset.GetCharacterThumbnailUIAtlas(characterId));
			}
			//キャッシュされた時にローカルファイルから読み込みを行うと、キャッシュ文が消えなくなるので、
			//要素が無い場合だけ読み込みを入れる
			else if (_cacheAtlas[range] == null)
			{
				_cacheAtlas[range] = AppAsset.GetCharacterThumbnailUIAtlas(characterId);
			}

			return _cacheAtlas[range];
		}

		/// <summary>
		/// キャッシュされているアトラスを手動で廃棄
		/// </summary>
		public static void ClearLoadedAtlases()
		{
			// The keys are copied first because assigning through the indexer while enumerating
			// Keys would invalidate the enumerator.
			foreach (int range in new List<int>(_cacheAtlas.Keys))
			{
				if (_cacheAtlas[range] != null)
				{
					UnityEngine.GameObject.Destroy(_cacheAtlas[range]);
				}
				_cacheAtlas[range] = null;
			}
			// With every key removed, the next load adds a fresh entry from AppAsset.
			_cacheAtlas.Clear();
		}

		/// <summary>
		/// 生成メソッド
		/// </summary>
		/// <param name="opened">オープンしているかどうか</param>
		/// <param name="characterId">キャラクターID</param>
		/// <param name="evolution">進化段階</param>
		public static CharacterThumbnail Create(int characterId, int evolution, bool opened = false, UnityEngine.Transform parent = null)
		{
			GameObject go = QUALARO_Resourcse.InstantiateObject("Prefabs/Character/CharacterThumbnail", parent);
			CharacterThumbnail characterThumbnail = go.GetComponent<CharacterThumbnail>();

			//初期化
			characterThumbnail.Init();

			// Init has already cached the UISprite, which both image setters need before they
			// touch _sprite.
			if (opened)
			{
				characterThumbnail.SetOpenImage(characterId, evolution);
			}
			else
			{
				characterThumbnail.SetCloseImage();
			}

			return characterThumbnail;
		}

		/// <summary>
		/// _SetAtlas compares the range of this id with the next id on the first image set; isRare
		/// also reads character data by this id.
		/// </summary>
		int _characterId = 99999999;
		bool _isRare = true;

		/// <summary>
		/// Shows at most one star object for the rarity. When show is false, star stays -1 and every
		/// star is hidden. A nonzero friendUserId reads the star from that friend's data.
		/// </summary>
		public void isRare(bool show, int friendUserId = 0)
		{
			_isRare = show;
			int star = -1;
			if (_isRare)
			{
				// Reads data by _characterId, so call this only after an image has been set; when
				// show is false no data is read.
				CharacterInfo characterInfo = (friendUserId != 0 ? AppData.userData.GetFriendCharacterInfoFromId(friendUserId, _characterId) : AppData.characterData.GetInfoById(_characterId));
				// A missing evoMaster falls back to one star; a friend id asks the master for that
				// friend's star instead of the plain star.
				star = (characterInfo.evoMaster != null) ? ((friendUserId != 0) ? characterInfo.evoMaster.GetStarForFriend(friendUserId) : characterInfo.evoMaster.star) : 1;
			}

			try
			{
				// All six are hidden first, so a star outside 1 to 6 leaves none shown; an
				// exception here, such as from an unassigned star object, is caught and ignored.
				_rare1.SetActive(false);
				_rare2.SetActive(false);
				_rare3.SetActive(false);
				_rare4.SetActive(false);
				_rare5.SetActive(false);
				_rare6.SetActive(false);

				if (star == 1) { _rare1.SetActive(true); }
				if (star == 2) { _rare2.SetActive(true); }
				if (star == 3) { _rare3.SetActive(true); }
				if (star == 4) { _rare4.SetActive(true); }
				if (star == 5) { _rare5.SetActive(true); }
				if (star == 6) { _rare6.SetActive(true); }

			}
			catch (Exception e)
			{
			}
		}

		public void isRare2(bool show, CharacterInfo friendCharacterInfo)
		{
			_isRare = show;
			int star = -1;
			if (_isRare)
			{
				// Takes the star from the passed info through GetStar2 and never reads
				// _characterId; a missing evoMaster again gives one star.
				star = (friendCharacterInfo.evoMaster != null) ? friendCharacterInfo.evoMaster.GetStar2(friendCharacterInfo) : 1;
			}

			try
			{
				_rare1.SetActive(false);
				_rare2.SetActive(false);
				_rare3.SetActive(false);
				_rare4.SetActive(false);
				_rare5.SetActive(false);
				_rare6.SetActive(false);

				if (star == 1) { _rare1.SetActive(true); }
				if (star == 2) { _rare2.SetActive(true); }
				if (star == 3) { _rare3.SetActive(true); }
				if (star == 4) { _rare4.SetActive(true); }
				if (star == 5) { _rare5.SetActive(true); }
				if (star == 6) { _rare6.SetActive(true); }

			}
			catch (Exception e)
			{
			}
		}

		public void isRare3(int characterId, int evolution = 1)
		{
			_isRare = true;
			// Builds a default info for the given id and overwrites its evolution, so this shows
			// the star for any id and evolution without using the thumbnail's own id.
			CharacterInfo characterInfo = CharacterInfo.CreateDefault(characterId);
			characterInfo.evolution = evolution;
			int star = -1;
			if (_isRare)
			{
				star = characterInfo.evoMaster.star;
			}

			try
			{
				_rare1.SetActive(false);
				_rare2.SetActive(false);
				_rare3.SetActive(false);
				_rare4.SetActive(false);
				_rare5.SetActive(false);
				_rare6.SetActive(false);

				if (star == 1) { _rare1.SetActive(true); }
				if (star == 2) { _rare2.SetActive(true); }
				if (star == 3) { _rare3.SetActive(true); }
				if (star == 4) { _rare4.SetActive(true); }
				if (star == 5) { _rare5.SetActive(true); }
				if (star == 6) { _rare6.SetActive(true); }

			}
			catch (Exception e)
			{
			}
		}

		/// <summary>
		/// MovieClipにキャラクターサムネイルを描き込みする
		/// </summary>
		/// <param name="mc">MovieClip</param>
		/// <param name="characterId">キャラクターID</param>
		/// <param name="evolution">進化段階</param>
		/// <param name="opened">満開状態かどうか</param>
		/// <param name="offsetX">X方向のオフセット</param>
		/// <param name="offsetY">Y方向のオフセット</param>
		public static void DrawOnMovieClip(MovieClip mc, int characterId, int evolution, bool opened, float offsetX = 0.5f, float offsetY = 0.5f)
		{
			string spriteName = string.Empty;

			// 未開花
			if (!opened)
			{
				// characterId is zeroed first, so closed images come from the atlas for id 0 and
				// the rarity name is also computed for id 0.
				characterId = 0;
				spriteName = AppUtil.GetCharacterRarity(characterId, evolution).ToString();
			}
			else
			{
				// Example: id 1001 at evolution 2 looks up sprite "1001-2" in the atlas for that
				// id's range.
				spriteName = characterId + "-" + evolution;
			}

			UIAtlas atlas = LoadAtlasFromCacheOrLocalFile(characterId);
			Texture2D texture = QUALARO_Texture.CreateSpriteTexture2DFromUIAtlas(atlas, spriteName, false);
			QUALARO_MovieClipWrapper.DrawTexture(mc, texture, offsetX, offsetY);
		}

		/// <summary>
		/// インスタンスの初期化
		/// </summary>
		public void Init()
		{
			_sprite = GetComponent<UISprite>();
		}

		/// <summary>
		/// atlasの設置を行う
		/// 異なるアトラスから参照を行わなければ、アトラスの指定だけ行う
		/// </summary>
		/// <param name="characterId">キャラクターId</param>
		/// <param name="evolution">進化段階</param>
		/// <param name="opened">覚醒状態</param>
		protected void _SetAtlas(int characterId, int evolution, bool opened)
		{
			int currentRange = AppUtil.GetCharacterRangeFromId(_characterId);
			int newRange = AppUtil.GetCharacterRangeFromId(characterId);

			// A reload is needed only when the range differs or the image switches between opened
			// and closed; otherwise the current atlas already holds the sprite, and only id and
			// evolution change.
			if ((newRange != currentRange) || (opened != this._opened))
			{
				_sprite.atlas = LoadAtlasFromCacheOrLocalFile(characterId);

				_characterId = characterId;
				_evolution = evolution;
				_opened = opened;
			}
			else
			{
				_characterId = characterId;
				_evolution = evolution;
			}
		}

		/// <summary>
		/// サムネイル表示を開花状態にする
		/// </summary>
		/// <param name="characterId">キャラクターId</param>
		/// <param name="evolution">進化段階</param>
		public void SetOpenImage(int characterId, int evolution)
		{
			_SetAtlas(characterId, evolution, true);

			// Same id-evolution naming as DrawOnMovieClip, built from the fields _SetAtlas just
			// stored.
			_sprite.spriteName = _characterId + "-" + _evolution;
			_sprite.MakePixelPerfect();

			try
			{
				// Serialized star references take priority; only when the first is unassigned are
				// all six looked up under the Rares child, and a missing child throws and is
				// ignored.
				if (_rare1 == null)
				{
					_rare1 = transform.Find("Rares").Find("rare01").gameObject;
					_rare2 = transform.Find("Rares").Find("rare02").gameObject;
					_rare3 = transform.Find("Rares").Find("rare03").gameObject;
					_rare4 = transform.Find("Rares").Find("rare04").gameObject;
					_rare5 = transform.Find("Rares").Find("rare05").gameObject;
					_rare6 = transform.Find("Rares").Find("rare06").gameObject;
				}
			}
			catch (Exception e)
			{
			}
			// Every star starts hidden; a later isRare call shows one.
			isRare(false);
		}

		/// <summary>
		/// サムネイル表示を未開花状態にする
		/// </summary>
		public void SetCloseImage()
		{
			// Closed images always use id 0 and evolution 0, so the sprite name is the rarity of
			// id 0 at evolution 0.
			_SetAtlas(0, 0, false);

			_sprite.spriteName = AppUtil.GetCharacterRarity(_characterId, _evolution).ToString();
			_sprite.MakePixelPerfect();
		}

		/// <summary>
		/// UISpriteのサイズを変更する
		/// </summary>
		/// <param name="width">横幅をドット単位で指定</param>
		/// <param name="height">高さをドット単位で指定</param>
		public void SetSize(int width, int height)
		{
			// NGUI's MakePixelPerfect resizes a simple sprite to its native pixels, so it runs
			// before the width and height are set.
			_sprite.MakePixelPerfect();
			_sprite.width = width;
			_sprite.height = height;
		}
	}
}
