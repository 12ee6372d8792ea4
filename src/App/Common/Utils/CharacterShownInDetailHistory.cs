/*
 * Records which character IDs have had their detail card shown, caching them in a static list
 * saved to PlayerPrefs as one comma-separated string. Each public accessor loads the cache lazily
 * when it is null, and each change rewrites the whole string. RegistInitCharacter seeds the list
 * once per install with the characters already opened.
 */
using System;
using System.Collections.Generic;
using App.Common.Data;
using UnityEngine;
namespace App.Common.Utils
{
	public class CharacterShownInDetailHistory
	{
		/// <summary>
		/// Null means not yet loaded; each load replaces it with a fresh list built from the stored
		/// string, so after Clear the next access starts empty.
		/// </summary>
		private static List<int> _shownCharacterList = null;

		/// <summary>
		/// アプリ初回起動時のみ、所持キャラクターは表示済みとして登録する
		/// </summary>
		public static void RegistInitCharacter()
		{
			int isAlreadyInitialized = PlayerPrefs.GetInt ("__Character_History_IsAlready_Initialized__", 0);
			// The flag is written before the list is built, so this runs only once even when the
			// master list is null; in that case nothing is saved and the cache is left as an empty
			// list.
			if (isAlreadyInitialized == 0) {
				PlayerPrefs.SetInt ("__Character_History_IsAlready_Initialized__", 1);
				_shownCharacterList = new List<int>();

				var characters = AppData.characterData.GetMasters ();
				if (characters != null) {
					var count = characters.Count;
					for (int i = 0; i < count; ++i) {
						var masterCharacter = characters [i];
						var info = AppData.characterData.GetInfoById (masterCharacter.characterId);
						if (info.characterId != -1 && info.opened) {
							// 所持しているキャラクターを初期化時点で表示済みとみなす
							_shownCharacterList.Add(info.characterId);
						}
					}
					SaveCharacterIdList ();
				}
			}
		}

		/// <summary>
		/// （主に新キャラ）のキャラカード詳細で表示済みかどうかを取得する
		/// </summary>
		public static bool IsAlreadyShownInDetail(int characterId)
		{
			if (_shownCharacterList == null) {
				LoadCharacterIdList ();
			}
			return _shownCharacterList.Exists ( n => n == characterId );
		}

		/// <summary>
		/// （主に新キャラ）のキャラカード詳細を表示したことを登録する
		/// </summary>
		public static void AddIsAlreadyShownInDetail(int characterId)
		{
			if (_shownCharacterList == null) {
				LoadCharacterIdList ();
			}
			// This check keeps the IDs unique, so showing the same character twice stores it once
			// and skips a redundant save.
			if (IsAlreadyShownInDetail (characterId) == false) {
				_shownCharacterList.Add (characterId);
				SaveCharacterIdList ();
			}
		}

		/// <summary>
		/// デバッグ時に使用する
		/// </summary>
		public static void Clear()
		{
			_shownCharacterList = null;
			PlayerPrefs.SetString ("__Character_IsAlready_Shown_in_Detail__", string.Empty);
		}

		/// （主に新キャラ）のキャラカード詳細で表示済みのリストを保存する
		public static void SaveCharacterIdList()
		{
			if (_shownCharacterList == null) {
				LoadCharacterIdList ();
			}

			string savedList = string.Empty;
			foreach( var id in _shownCharacterList )
			{
				try
				{
					// The comma goes before every ID except the first, so IDs 3, 7 and 12 become
					// "3,7,12".
					if( savedList.Length != 0 ){
						savedList += ",";
					}
					savedList += string.Empty + id;
				}
				catch{}
			}

			PlayerPrefs.SetString ("__Character_IsAlready_Shown_in_Detail__", savedList );
		}

		/// （主に新キャラ）のキャラカード詳細で表示済みのリストを読み込む
		public static void LoadCharacterIdList()
		{
			_shownCharacterList = new List<int>();
			string idString = PlayerPrefs.GetString ("__Character_IsAlready_Shown_in_Detail__", string.Empty );
			// An empty string splits into one empty item whose int.Parse throws and is swallowed,
			// giving an empty list; "3,7" gives 3 and 7.
			string[] idArray = idString.Split (new char[] { ',' });
			foreach( var id in idArray )
			{
				try{
					int intId = int.Parse( id );
					_shownCharacterList.Add( intId );
				}
				catch{}
			}
		}
	}
}
