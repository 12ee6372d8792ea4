using System;
using System.Collections.Generic;
using UnityEngine;
using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Utils;
using App.Common.Data;
using App.Common.Dialog;
using App.Common.Display.Character;
using App.Common.Global;
using App.Common.Tutorial;

namespace App.Map.Main {
	/// <summary>
	/// The stage dialog of the map: the stage, its limit and star scores and the boosters in stock (101..105), which
	/// a tap chooses; a stage whose stage tutorial will run offers none. BtnStart starts the stage on the server (a life
	/// and the chosen boosters are used) and opens the Puzzle scene with it, first offering the retry ad when the dialog
	/// is a failed stage's retry; BtnClose closes.
	/// </summary>
	public class MapSelectedStageDialog : QUALARO_Dialog {
		private static readonly int[] BOOSTERS = { 101, 102, 103, 104, 105 };
		[SerializeField] private int _seasonId = 1;
		[SerializeField] private int _episodeId = 1;
		[SerializeField] private int _stageId = 1;
		[SerializeField] private UILabel _lblStage;
		[SerializeField] private UILabel _lblLimit;
		[SerializeField] private UILabel _lblScore;
		[SerializeField] private CharacterDetail _charaMain;
		[SerializeField] private CharacterDetail _charaSub;
		[SerializeField] private CharacterList _charaList;
		private LoadingSpinner _spinner;
		private List<int> _selected = new List<int>();
		private bool _tutorialStage;

		/// <summary>The retry of a failed stage is the one an ad pays for.</summary>
		public bool isRewardRetry { get; set; }

		public static MapSelectedStageDialog Create(Transform parent, int seasonId, int episodeId, int stageId, WindowDelegate callback, bool useAnimation) {
			MapSelectedStageDialog dialog = QUALARO_Resourcse.InstantiateObject("Prefabs/Map/MapSelectedStageDialog", parent != null ? parent : windowParent).GetComponent<MapSelectedStageDialog>();
			dialog.gameObject.SetActive(false);
			dialog.CreatePuzzle(seasonId, episodeId, stageId, callback, useAnimation);
			return dialog;
		}

		public void CreatePuzzle(int seasonId, int episodeId, int stageId, WindowDelegate callback, bool useAnimation) {
			_seasonId = seasonId;
			_episodeId = episodeId;
			_stageId = stageId;
			windowDelegate = callback;
			PuzzleLocalData data = CreateLocalData(seasonId, episodeId, stageId);
			_lblStage.text = "ステージ " + stageId;
			_lblLimit.text = data.isPuzzleTypeTime ? data.limit + "秒" : data.limit + "手";
			_lblScore.text = data.score1 + " / " + data.score2 + " / " + data.score3;
			_selected.Clear();
			_tutorialStage = _RunsStageTutorial(stageId);
			_UpdateBoosters();
			UserInfo me = AppData.userData.GetMyInfo();
			_ShowCharacter(_charaMain, me.characterId, true);
			_ShowCharacter(_charaSub, me.characterIdSub, false);
		}

		/// <summary>The player's character on its card; a player who has not chosen characters yet (id 0) gets none.</summary>
		private void _ShowCharacter(CharacterDetail card, int id, bool main) {
			card.gameObject.SetActive(id != 0);
			if (id != 0) {
				card.Init(null, this);
				card.SetData(id, main);
			}
		}

		/// <summary>A character card's tap: the character's detail, behind the dialog's spinner.</summary>
		public void OpenDetailDilog(int characterId) {
			if (_spinner == null) {
				_spinner = LoadingSpinner.Open();
			}
			_spinner.ShowSpinner();
			_charaList.OpenDetailDialog(characterId, null, _spinner);
		}

		public override void OnTap(GameObject target) {
			base.OnTap(target);
			if (target.name.Equals("BtnStart")) {
				int[] itemIds = _selected.ToArray();
				// the retry ad's reward is a life; watched or not, the start follows
				if (isRewardRetry && AppReward.ShouldShowPuzzleRetryReward(_seasonId, _episodeId, _stageId)) {
					AppReward.PlayForPuzzleRetry(result => StartPuzzle(_seasonId, _episodeId, _stageId, itemIds, null));
				}
				else {
					StartPuzzle(_seasonId, _episodeId, _stageId, itemIds, null);
				}
			}
			else if (target.name.StartsWith("Booster")) {
				int id = int.Parse(target.name.Substring(7));
				ItemInfo info = AppData.itemData.GetInfoById(id);
				if (!_selected.Remove(id) && info != null && info.num > 0) {
					_selected.Add(id);
				}
				_UpdateBoosters();
			}
		}

		private void _UpdateBoosters() {
			foreach (int id in BOOSTERS) {
				Transform booster = _contentRoot.transform.Find("Booster" + id);
				booster.gameObject.SetActive(!_tutorialStage);
				ItemInfo info = AppData.itemData.GetInfoById(id);
				booster.Find("LblNum").GetComponent<UILabel>().text = (info == null ? 0 : info.num).ToString();
				booster.Find("Check").gameObject.SetActive(_selected.Contains(id));
			}
		}

		/// <summary>
		/// startPuzzle on the server, then the Puzzle scene with the stage; onError when the server refuses, or after
		/// the notice that there is no life to start with.
		/// </summary>
		public static void StartPuzzle(int seasonId, int episodeId, int stageId, int[] itemIds, Action onError) {
			AppLife life = QUALARO_SingletonMonoBehaviour<AppLife>.instance;
			if (life.currentLife < 1) {
				ShowWithDefault(PREFAB_S_OK, "ライフがありません", "次のライフまで " + life.secondToNextString, (type, window) => {
					if (type.Equals("closed") && onError != null) {
						onError();
					}
				});
				return;
			}
			API.StartPuzzle((result, connection) => {
				if (result != API.Result.SUCCESS) {
					if (onError != null) {
						onError();
					}
					return;
				}
				PuzzleLocalData data = CreateLocalData(seasonId, episodeId, stageId);
				data.useItemIds = itemIds;
				AppData.SetPuzzleLocalData(data);
				QualaroUnity.sceneManager.Replace("Puzzle", false);
			}, seasonId, episodeId, stageId, _Uses(itemIds, 101), _Uses(itemIds, 102), _Uses(itemIds, 103), _Uses(itemIds, 104), _Uses(itemIds, 105));
		}

		/// <summary>The stage's master values (type, limit, star scores) for a play; a tutorial play while the player has tutorials to see.</summary>
		public static PuzzleLocalData CreateLocalData(int seasonId, int episodeId, int stageId) {
			StageMaster master = AppData.mapData.GetStageMasterById(seasonId, episodeId, stageId);
			return new PuzzleLocalData { seasonId = seasonId, episodeId = episodeId, stageId = stageId, puzzleType = master.puzzleType,
				limit = master.limitValue, score1 = master.score1, score2 = master.score2, score3 = master.score3,
				isTutorial = TutorialManager.NeedsBegin(TutorialManager.Sequence.ALL) };
		}

		/// <summary>The stage's own tutorial will run on it: PuzzleManager begins the first of STAGE01..03 not done on the stage of that number.</summary>
		private static bool _RunsStageTutorial(int stageId) {
			for (int i = 0; i < 3; i++) {
				if (TutorialManager.NeedsBegin((TutorialManager.Sequence)(1u << i))) {
					return stageId == i + 1;
				}
			}
			return false;
		}

		private static int _Uses(int[] itemIds, int id) {
			return Array.IndexOf(itemIds, id) >= 0 ? 1 : 0;
		}
	}
}
