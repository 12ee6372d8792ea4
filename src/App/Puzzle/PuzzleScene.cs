using UnityEngine;
using App.Common.Base;
using App.Common.Data;
using App.Common.Global;
using App.Map.Main;
using App.Puzzle.Main;
using App.PuzzleResult.Main;
using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Utils;

namespace App.Puzzle {
	/// <summary>
	/// The puzzle scene: joins the presenters to the PuzzleManager (the board, the goal and limit, the effects, the
	/// characters), sets the board up for AppData.puzzleLocalData, starts it once set up and drives it each frame.
	/// </summary>
	public class PuzzleScene : MtScene {
		[SerializeField] private PuzzleManager _manager;
		[SerializeField] private PuzzleContainerField _fieldContainer;
		[SerializeField] private PuzzleContainerUI _uiContainer;

		/// <summary>Set while the failed stage's retry goes through the stage dialog: no pause menu then.</summary>
		public bool noPause { get; set; }

		public override bool Init() {
			base.Init();
			PuzzleLocalData data = AppData.puzzleLocalData;
			_manager.RegisterPresenter<PuzzleFieldPresenter>().view = _fieldContainer;
			PuzzlePresenter presenter = data.isTutorial ? _manager.RegisterPresenter<PuzzleTutorialAchivementPresenter>() : _manager.RegisterPresenter<PuzzleAchivementPresenter>();
			presenter.view = _uiContainer;
			presenter = data.isTutorial ? _manager.RegisterPresenter<PuzzleTutorialEffectPresenter>() : _manager.RegisterPresenter<PuzzleEffectPresenter>();
			presenter.view = _uiContainer;
			_manager.RegisterPresenter<PuzzleAnimationPresenter>().view = _uiContainer;
			_manager.callback = _OnPuzzle;
			_manager.Setup(_manager.fieldArea.width, _manager.fieldArea.height, data.rowCount, data.columnCount);
			AppSound.PlayBGM(data.isPuzzleTypeTime ? AppSound.BGMType.PuzzleTimeStage10 : AppSound.BGMType.Puzzle);
			updateEnabled = true;
			return true;
		}

		public override void OnUpdate(float delta) {
			_manager.OnUpdate(delta);
		}

		private void _OnPuzzle(string type, PuzzleManager manager) {
			if (type.Equals("setuped")) {
				manager.Begin();
			}
			else {
				Debug.Log("puzzle " + type);
				if (type.Equals("ended_success") || type.Equals("ended_faild")) {
					_EndPuzzle(type.Equals("ended_success"));
				}
			}
		}

		/// <summary>Reports the play to the server (endPuzzle), then opens the result over the board.</summary>
		private void _EndPuzzle(bool clear) {
			PuzzleLocalData data = AppData.puzzleLocalData;
			data.puzzleClearFlg = clear;
			API.EndPuzzle((result, connection) => {
				if (result != API.Result.SUCCESS) {
					return;
				}
				data.stars = AppData.itemData.GetStarItemData();
				PuzzleResultMainDialog dialog = QUALARO_Resourcse.InstantiateObject("Prefabs/Puzzle/PuzzleResultMainDialog", QUALARO_Window.windowParent).GetComponent<PuzzleResultMainDialog>();
				dialog.Init();
				dialog.Show();
				dialog.StartAnimation();
			}, data.seasonId, data.episodeId, data.stageId, clear ? 1 : 0, data.achievement, data.score, data.coinRate, data.updateTutorialNum);
		}

		/// <summary>Plays the stage again: startPuzzle uses a life, then the scene loads anew (back to the map when refused).</summary>
		public void Retry() {
			PuzzleLocalData data = AppData.puzzleLocalData;
			MapSelectedStageDialog.StartPuzzle(data.seasonId, data.episodeId, data.stageId, new int[0], ReturnMap);
		}

		public void ReturnMap() {
			QualaroUnity.sceneManager.Replace(SN_MAP, false);
		}
	}
}
