using UnityEngine;
using Qualaro.Unity.Base;
using Qualaro.Unity.Utils;
using App.Common.Data;
using App.Common.Tutorial;

namespace App.Map.Main {
	/// <summary>
	/// The map: the episode's title with the stars gathered in it, and one button per stage of the episode
	/// (Prefabs/Map/StageButton, named "Stage" + id) showing the player's stars for it. A stage takes taps once the
	/// player's progress has it open; a tap opens its MapSelectedStageDialog, whose close leaves the list shown.
	/// </summary>
	public class MapMainView : QUALARO_SceneView {
		[SerializeField] private int _seasonId = 1;
		[SerializeField] private int _episodeId = 1;
		[SerializeField] private UILabel _lblEpisode;
		[SerializeField] private Transform _stages;

		private void Start() {
			// The gacha's tutorial step waits for the footer's gacha button; the stages wait until it is done.
			bool tutorial = TutorialManager.NeedsBeginGacha();
			if (tutorial) {
				TutorialManager.Begin(TutorialManager.Sequence.GACHA, null, 8);
				TutorialManager.ShowHint(TutorialHintType.CIRCLE_L, GameObject.Find("HeaderFooterMainView/Footer/BtnGacha").transform.position, 0, 1f);
			}
			MapData map = AppData.mapData;
			EpisodeInfo episode = map.GetEpisodeInfoById(_seasonId, _episodeId);
			_lblEpisode.text = map.GetEpisodeMasterById(_seasonId, _episodeId).title + " ★" + map.GetTotalStarCountForEpisode(_seasonId, _episodeId);
			foreach (StageMaster master in map.GetStageMastersFromEpisode(_seasonId, _episodeId)) {
				int stageId = master.stageId;
				StageInfo info = map.GetStageInfoById(_seasonId, _episodeId, stageId);
				int achievement = info == null ? 0 : info.achievement;
				int stars = achievement == 111 ? 3 : achievement == 11 ? 2 : achievement == 1 ? 1 : 0;
				GameObject stage = QUALARO_Resourcse.InstantiateObject("Prefabs/Map/StageButton", _stages);
				stage.name = "Stage" + stageId;
				stage.GetComponentInChildren<UILabel>().text = "ステージ " + stageId + " " + new string('★', stars) + new string('☆', 3 - stars);
				UIButton button = stage.GetComponent<UIButton>();
				button.isEnabled = !tutorial && episode != null && episode.open == 1 && info != null && info.open == 1;
				EventDelegate.Set(button.onClick, () => MapSelectedStageDialog.Create(null, _seasonId, _episodeId, stageId, null, false).ShowDefault());
			}
		}
	}
}
