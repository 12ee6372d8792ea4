/*
 * Fills a character detail panel from the app's user and character data: the skill texts, an
 * experience value shown as a label and as digit sprites, a thumbnail, a name sprite and a frame.
 * Create picks a prefab, stores the owning list or map dialog through Init, then calls SetData,
 * which reads the stored dialog, so Init must run first. SetDataDivide does the same work as
 * SetData but spreads it over several frames. A tap opens a detail dialog through whichever owner
 * was stored, and the list takes priority when both are set.
 */
namespace App.Common.Display.Character
{
	using System.Collections;
	using System.Runtime.CompilerServices;
	using Qualaro.Unity.Display;
	using Qualaro.Unity.Utils;
	using App.Common.Data;
	using App.Common.Dialog;
	using App.Common.Global;
	using App.Map.Main;
	using UnityEngine;

	public class CharacterDetail : QUALARO_View
	{
		[SerializeField]
		private CharacterThumbnail _thumbnail;

		[SerializeField]
		private UISprite _frame;

		[SerializeField]
		private UISprite _sprName;

		[SerializeField]
		private UILabel _lblDear;

		[SerializeField]
		private UILabel _lblSkillGage;

		[SerializeField]
		private UILabel _lblSkill;

		[SerializeField]
		private UILabel _lblSkillName;

		[SerializeField]
		private GameObject _expMaxGameObject;

		[SerializeField]
		private GameObject _expXXGameObject;

		[SerializeField]
		private GameObject _expXXXGameObject;

		[SerializeField]
		private GameObject _exp0GameObject;

		private UserInfo _userInfo;

		/// <summary>
		/// Set by SetData or SetDataDivideInternal, and later read by OnTap and _SetExpImage, so a
		/// panel must be filled before it is tapped.
		/// </summary>
		private CharacterInfo _characterInfo;

		private SkillMaster _skillMasterData;

		private CharacterList _charaList;

		private MapSelectedStageDialog _mapSelectDialog;

		private UILabel _lblName;

		/// <summary>
		/// Created on the first list tap and reused on later taps.
		/// </summary>
		private LoadingSpinner _spinner;

		public static CharacterDetail Create(int characterId, CharacterList charaList = null, MapSelectedStageDialog mapSelectDialog = null, Transform parent = null)
		{
			CharacterDetail component;
			// A map dialog selects the second prefab, which SetData then handles by hiding the
			// name sprite and all experience digits.
			if (mapSelectDialog != null)
			{
				component = QUALARO_Resourcse.InstantiateObject("Prefabs/Character/CharacterDetail2", parent).GetComponent<CharacterDetail>();
			}
			else
			{
				component = QUALARO_Resourcse.InstantiateObject("Prefabs/Character/CharacterDetail", parent).GetComponent<CharacterDetail>();
			}
			component.Init(charaList, mapSelectDialog);
			component.SetData(characterId);
			return component;
		}

		/// <summary>
		/// Null arguments leave any earlier stored value in place, so this can add an owner but
		/// never clear one.
		/// </summary>
		public void Init(CharacterList charaList = null, MapSelectedStageDialog mapSelectDialog = null)
		{
			if (charaList != null)
			{
				_charaList = charaList;
			}
			if (mapSelectDialog != null)
			{
				_mapSelectDialog = mapSelectDialog;
			}
		}

		public void SetData(int characterId, bool main = true)
		{
			_userInfo = AppData.userData.GetMyInfo();
			_characterInfo = AppData.characterData.GetInfoById(characterId);
			_skillMasterData = _characterInfo.evoMaster.skillMaster;
			_lblDear.text = _characterInfo.exp.ToString();
			_lblSkillGage.text = _characterInfo.evoMaster.skillMaster.gage.ToString();
			_lblSkillName.text = _skillMasterData.name;
			_lblSkill.text = _skillMasterData.description;
			_thumbnail.Init();
			// The user's main and sub characters both show their selected image level, and every
			// other character shows the evolution of its evolution master.
			if (_userInfo.characterId == _characterInfo.characterId)
			{
				_thumbnail.SetOpenImage(_characterInfo.characterId, _characterInfo.selectImageLevel);
			}
			else if (_userInfo.characterIdSub == _characterInfo.characterId)
			{
				_thumbnail.SetOpenImage(_characterInfo.characterId, _characterInfo.selectImageLevel);
			}
			else
			{
				_thumbnail.SetOpenImage(_characterInfo.characterId, _characterInfo.evoMaster.evolution);
			}
			if (_mapSelectDialog == null)
			{
				_sprName.gameObject.SetActive(true);
				// The sprite name gets the master's range as a suffix, so range 2 gives
				// "40_chara_name2".
				_sprName.spriteName = "40_chara_name" + _characterInfo.master.range;
			}
			else
			{
				_sprName.gameObject.SetActive(false);
				_thumbnail.isRare(true);
			}
			SetFrame(main);
			_SetExpImage();
			// Runs after _SetExpImage, so in the map dialog case it overrides whatever that method
			// turned on.
			if (_mapSelectDialog != null)
			{
				_exp0GameObject.SetActive(false);
				_expXXGameObject.SetActive(false);
				_expMaxGameObject.SetActive(false);
				_expXXXGameObject.SetActive(false);
			}
		}

		public void SetDataDivide(int characterId, bool main = true)
		{
			StartCoroutine(SetDataDivideInternal(characterId, main));
		}

		/// <summary>
		/// Each yield return null resumes on the next frame, so the panel fills in four steps
		/// instead of all at once.
		/// </summary>
		public IEnumerator SetDataDivideInternal(int characterId, bool main = true)
		{
			_userInfo = AppData.userData.GetMyInfo();
			_characterInfo = AppData.characterData.GetInfoById(characterId);
			_skillMasterData = _characterInfo.evoMaster.skillMaster;
			_lblDear.text = _characterInfo.exp.ToString();
			_lblSkillGage.text = _characterInfo.evoMaster.skillMaster.gage.ToString();
			_lblSkillName.text = _skillMasterData.name;
			_lblSkill.text = _skillMasterData.description;
			_thumbnail.Init();
			if (_userInfo.characterId == _characterInfo.characterId)
			{
				_thumbnail.SetOpenImage(_characterInfo.characterId, _characterInfo.selectImageLevel);
			}
			else if (_userInfo.characterIdSub == _characterInfo.characterId)
			{
				_thumbnail.SetOpenImage(_characterInfo.characterId, _characterInfo.selectImageLevel);
			}
			else
			{
				_thumbnail.SetOpenImage(_characterInfo.characterId, _characterInfo.evoMaster.evolution);
			}
			yield return null;
			if (_mapSelectDialog == null)
			{
				_sprName.gameObject.SetActive(true);
				_sprName.spriteName = "40_chara_name" + _characterInfo.master.range;
			}
			else
			{
				_sprName.gameObject.SetActive(false);
				_thumbnail.isRare(true);
			}
			yield return null;
			SetFrame(main);
			yield return null;
			_SetExpImage();
			yield return null;
			if (_mapSelectDialog != null)
			{
				_exp0GameObject.SetActive(false);
				_expXXGameObject.SetActive(false);
				_expMaxGameObject.SetActive(false);
				_expXXXGameObject.SetActive(false);
			}
		}

		public void UpdateStatus()
		{
		}

		public void SetFrame(bool main)
		{
			_frame.spriteName = (main ? "40_flame_main" : "40_flame_sub");
		}

		public override void OnTap(GameObject target)
		{
			// Blocks further touches for half a second, which keeps a quick double tap from
			// opening two dialogs.
			AppTouch.instance.DisabledTouch(0.5f);
			base.OnTap(target);
			if (_charaList != null)
			{
				AppSound.PlaySE(AppSound.SEType.BtnPress);
				if (_spinner == null)
				{
					_spinner = LoadingSpinner.Open();
				}
				// The spinner is shown before the coroutine starts, and the spinner is passed on
				// so the list's detail dialog receives it.
				_spinner.ShowSpinner();
				StartCoroutine(OpenDetailDialogCo());
			}
			else if (_mapSelectDialog != null)
			{
				_mapSelectDialog.OpenDetailDilog(_characterInfo.characterId);
			}
		}

		private IEnumerator OpenDetailDialogCo()
		{
			// Waiting one frame lets the spinner appear before the dialog is opened.
			yield return null;
			_charaList.OpenDetailDialog(_characterInfo.characterId, null, _spinner);
		}

		private void _SetExpImage()
		{
			// All four indicators are cleared first, so each path below leaves exactly one
			// visible.
			_expMaxGameObject.SetActive(false);
			_expXXGameObject.SetActive(false);
			_exp0GameObject.SetActive(false);
			_expXXXGameObject.SetActive(false);
			// At 100 the max indicator shows only when evolution is 3, and the other 100 indicator
			// shows for any other evolution.
			if (_characterInfo.exp == 100)
			{
				if (_characterInfo.evolution == 3)
				{
					_expMaxGameObject.SetActive(true);
				}
				else
				{
					_expXXXGameObject.SetActive(true);
				}
				return;
			}
			if (_characterInfo.exp == 0)
			{
				_exp0GameObject.SetActive(true);
				return;
			}
			_expXXGameObject.SetActive(true);
			// Integer division and remainder split the value into two digit sprites, so 47 gives
			// "40_thumbnail_4" and "40_thumbnail_7" on the ExpXX10 and ExpXX1 children.
			int tens = _characterInfo.exp / 10;
			_expXXGameObject.transform.Find("ExpXX10").GetComponent<UISprite>().spriteName = "40_thumbnail_" + tens;
			int ones = _characterInfo.exp % 10;
			_expXXGameObject.transform.Find("ExpXX1").GetComponent<UISprite>().spriteName = "40_thumbnail_" + ones;
		}
	}
}
