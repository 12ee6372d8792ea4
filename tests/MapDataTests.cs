// MapData over the master and user SQLite files that the game downloads from the server stand-in's CDN.
using App.Common.Data;
using LitJson;
using Xunit;

/// <summary>
/// StartGame downloads both the master and the user SQLite file.
/// </summary>
public class MapDataTests : GameTest {
	public MapDataTests () { StartGame (); }

	[Fact]
	public void MasterQueriesGiveTheSeededRows () {
		MapData map = AppData.mapData;
		Assert.Equal (new[] { 1, 2, 3, 4 }, map.GetStageMastersFromEpisode (1, 1).ConvertAll (s => s.stageId));
		Assert.Equal ("はじまりの街", map.GetEpisodeMasterById (1, 1).title);
		StageRewardMaster reward = map.GetEpisodeStageRewardMastersFromId (1, 1, 2);
		Assert.Equal (new[] { 101, 104, 105, 1005, 50 }, new[] { reward.startItem1, reward.startItem2, reward.startItem3, reward.resultItem, reward.resultItemNum });
		Assert.Equal (3, map.GetEpisodeStageRemutationFromIdAndNum (1, 1, 2, 0).itemGroupId);
		Assert.Equal (3, map.GetEpisodeStageMasterByEpisodeFlg (1, 1).stageId);
		// A stage or episode that is missing gives null, and a missing episode's rewards give an
		// empty list.
		Assert.Null (map.GetStageMasterById (1, 1, 9));
		Assert.Null (map.GetStageMastersFromEpisode (1, 9));
		Assert.Empty (map.GetEpisodeRemunerationMasterFromId (1, 9));

		// TitleScene's login step
		LoadItemGroups ();
		Assert.Equal (201, AppData.itemData.GetGroupMasterByIdAndNum (2, 2).kindId);
	}

	[Fact]
	public void StarsAreCountedFromTheAchievements () {
		// Episode 1-1's three rows hold achievements 1, 11 and 111, counted as 1 + 2 + 3 = 6
		// stars; the row of episode 1-2 is not counted.
		AppData.mapData.SetStageInfosFromJson (JsonMapper.ToObject (@"[
			{""season_id"":""1"",""episode_id"":""1"",""stage_id"":""1"",""open"":""1"",""clear"":""1"",""achievement"":""1""},
			{""season_id"":""1"",""episode_id"":""1"",""stage_id"":""2"",""open"":""1"",""clear"":""1"",""achievement"":""11""},
			{""season_id"":""1"",""episode_id"":""1"",""stage_id"":""3"",""open"":""1"",""clear"":""1"",""achievement"":""111""},
			{""season_id"":""1"",""episode_id"":""2"",""stage_id"":""1"",""open"":""1"",""clear"":""1"",""achievement"":""111""}]"));
		Assert.Equal (6, AppData.mapData.GetTotalStarCountForEpisode (1, 1));
		// An episode with no rows counts 0 stars.
		Assert.Equal (0, AppData.mapData.GetTotalStarCountForEpisode (1, 3));
	}
}
