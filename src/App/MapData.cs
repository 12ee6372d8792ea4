/*
 * Keeps map master data (seasons, episodes, stage data, rewards and presentation entries) and the
 * user's map progress, and reads both back on request. Master data arriving as JSON is merged into
 * private in-memory lists by matching id keys, while the query methods read the same kinds of
 * records from the SQLite master file and turn each result row into an object through the matching
 * FromSql mapper. Season progress lives only in memory, but episode and stage progress is written
 * to a separate user SQLite file and every progress query reads it from there. Each method that
 * touches SQLite first takes the shared SqliteDatabase singleton and selects its file, because the
 * progress methods switch that same instance between the master file and the user file.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using App.Common.Global;

namespace App
{
    namespace Common
    {
        namespace Data
        {
            /// <summary>
            /// GetTotalStarCountForEpisode goes through AppData.mapData rather than through this
            /// instance, so star totals come from whatever object that property holds. The private
            /// lists are reached only through the JSON merge methods and the season progress
            /// getters.
            /// </summary>
            public class MapData
            {
                /// <summary>
                /// The seven master lists are filled only by their FromJson methods. Each method
                /// updates an entry in place when its id key is already present. None of the query
                /// methods read these lists, because they go to the SQLite master file instead.
                /// </summary>
                private List<SeasonMaster> _seasonMasters = new List<SeasonMaster>(); // シーズンマスタ
                private List<EpisodeMaster> _episodeMasters = new List<EpisodeMaster>(); // エピソードマスタ
                private List<EpisodeRemuneration> _remunerationMasters = new List<EpisodeRemuneration>(); // エピソードの報酬演出マスタ
                private List<StageMaster> _stageMasters = new List<StageMaster>(); // ステージマスタ
                private List<StageRewardMaster> _stageRewardMasters = new List<StageRewardMaster>(); // ステージのクリア報酬情報マスタ
                private List<EpisodeStageOpen> _episodeStageOpens = new List<EpisodeStageOpen>(); // モード初回開放ギミック演出マスタ
                private List<EpisodeStageRemuneration> _remunerationStageMasters = new List<EpisodeStageRemuneration>(); // ステージの報酬演出マスタ

                /// <summary>
                /// Season progress is the only user progress kept in memory. SetSeasonInfosFromJson
                /// fills it and the season getters below read it.
                /// </summary>
                private List<SeasonInfo> _seasonInfos = new List<SeasonInfo>();
                private List<EpisodeInfo> _episodeInfos = new List<EpisodeInfo>();
                private List<StageInfo> _stageInfos = new List<StageInfo>();

                public MapData()
                {

                }

                // マスタ系================================================
                public void SetSeasonMastersFromJson(JsonData data)
                {
                    // data must be a JSON array. Each element's season_id must be a JSON string
                    // that holds an integer, because it is cast to string and then parsed. A
                    // numeric JSON value or text that is not digits throws, which stops the merge
                    // partway and keeps the elements already applied.
                    int count = data.Count;
                    for (int i = 0; i < count; i++)
                    {
                        int seasonId = int.Parse((string)data[i]["season_id"]);

                        // A linear search looks for an entry with the same season_id. A match is
                        // overwritten in place; otherwise a new entry is appended. Two elements
                        // with the same id in one batch end up as one entry that holds the later
                        // element's data.
                        bool isAdd = false;
                        for (int j = 0; j < _seasonMasters.Count; j++)
                        {
                            if (seasonId == _seasonMasters[j].seasonId)
                            {
                                _seasonMasters[j].SetData(data[i]);
                                isAdd = true;
                                break;
                            }
                        }
                        if (!isAdd)
                        {
                            SeasonMaster info = new SeasonMaster();
                            info.SetData(data[i]);
                            _seasonMasters.Add(info);
                        }
                    }
                }

                /// <summary>
                /// Turns each row into a new SeasonMaster through SetData2, one object per row, and
                /// keeps row order. It neither reads nor writes any field, and an empty table gives
                /// an empty list. The season getters use it as their row mapper.
                /// </summary>
                public List<SeasonMaster> SetSeasonMastersFromSql(DataTable data)
                {
                    List<SeasonMaster> list = new List<SeasonMaster>();
                    foreach (DataRow sqlData in data.Rows)
                    {
                        SeasonMaster seasonMaster = new SeasonMaster();
                        seasonMaster.SetData2(sqlData);
                        list.Add(seasonMaster);
                    }
                    return list;
                }


                /// <summary>
                /// Uses the same upsert as the season merge, keyed on the pair season_id and
                /// episode_id. Episode 3 of season 1 and episode 3 of season 2 are therefore
                /// separate entries.
                /// </summary>
                public void SetEpisodeMastersFromJson(JsonData data)
                {
                    int count = data.Count;
                    for (int i = 0; i < count; i++)
                    {
                        int seasonId = int.Parse((string)data[i]["season_id"]);
                        int episodeId = int.Parse((string)data[i]["episode_id"]);

                        bool isAdd = false;
                        for (int j = 0; j < _episodeMasters.Count; j++)
                        {
                            if (seasonId == _episodeMasters[j].seasonId && episodeId == _episodeMasters[j].episodeId)
                            {
                                _episodeMasters[j].SetData(data[i]);
                                isAdd = true;
                                break;
                            }
                        }
                        if (!isAdd)
                        {
                            EpisodeMaster info = new EpisodeMaster();
                            info.SetData(data[i]);
                            _episodeMasters.Add(info);
                        }
                    }
                }

                /// <summary>
                /// Row mapper for episode_mst results, used by the episode getters. It leaves
                /// _episodeMasters untouched.
                /// </summary>
                public List<EpisodeMaster> SetEpisodeMastersFromSql(DataTable data)
                {
                    List<EpisodeMaster> list = new List<EpisodeMaster>();
                    foreach (DataRow sqlData in data.Rows)
                    {
                        EpisodeMaster episodeMaster = new EpisodeMaster();
                        episodeMaster.SetData2(sqlData);
                        list.Add(episodeMaster);
                    }
                    return list;
                }

                /// <summary>
                /// Keyed on season, episode and score together. One episode can therefore hold
                /// several entries that differ only in score, and an element whose score matches an
                /// existing entry for that episode replaces that entry.
                /// </summary>
                public void SetEpisodeRemunerationFromJson(JsonData data)
                {
                    int count = data.Count;
                    for (int i = 0; i < count; i++)
                    {
                        int seasonId = int.Parse((string)data[i]["season_id"]);
                        int episodeId = int.Parse((string)data[i]["episode_id"]);
                        // score is part of the key, so it must parse as an integer just like the
                        // ids.
                        int score = int.Parse((string)data[i]["score"]);
                        
                        bool isAdd = false;
                        for (int j = 0; j < _remunerationMasters.Count; j++)
                        {
                            if (seasonId == _remunerationMasters[j].seasonId && episodeId == _remunerationMasters[j].episodeId && score == _remunerationMasters[j].score)
                            {
                                _remunerationMasters[j].SetData(data[i]);
                                isAdd = true;
                                break;
                            }
                        }
                        if (!isAdd)
                        {
                            EpisodeRemuneration info = new EpisodeRemuneration();
                            info.SetData(data[i]);
                            _remunerationMasters.Add(info);
                        }
                    }
                }


                /// <summary>
                /// Row mapper for episode_remutation_mst results. One object is created per row and
                /// row order is kept.
                /// </summary>
                public List<EpisodeRemuneration> SetEpisodeRemunerationFromSql(DataTable data)
                {
                    List<EpisodeRemuneration> list = new List<EpisodeRemuneration>();
                    foreach (DataRow sqlData in data.Rows)
                    {
                        EpisodeRemuneration episodeRemunerationMaster = new EpisodeRemuneration();
                        episodeRemunerationMaster.SetData2(sqlData);
                        list.Add(episodeRemunerationMaster);
                    }
                    return list;
                }

                /// <summary>
                /// Keyed on the season, episode and stage ids. The match depends on SetData storing
                /// those same three values on the object; if it stored different ones, later merges
                /// would append a second entry for the same stage.
                /// </summary>
                public void SetStageMasterFromJson(JsonData data)
                {
                    int count = data.Count;

                    for (int i = 0; i < count; i++)
                    {
                        int seasonId = int.Parse((string)data[i]["season_id"]);
                        int episodeId = int.Parse((string)data[i]["episode_id"]);
                        int stageId = int.Parse((string)data[i]["stage_id"]);

                        bool isAdd = false;
                        for (int j = 0; j < _stageMasters.Count; j++)
                        {
                            if (seasonId == _stageMasters[j].seasonId && episodeId == _stageMasters[j].episodeId
                                && stageId == _stageMasters[j].stageId)
                            {
                                _stageMasters[j].SetData(data[i]);
                                isAdd = true;
                                break;
                            }
                        }
                        if (!isAdd)
                        {
                            StageMaster info = new StageMaster();
                            info.SetData(data[i]);
                            _stageMasters.Add(info);
                        }
                    }
                }

                /// <summary>
                /// Row mapper shared by every stage getter that reads episode_stage_mst.
                /// </summary>
                public List<StageMaster> SetStageMasterFromSql(DataTable data)
                {
                    List<StageMaster> list = new List<StageMaster>();
                    foreach (DataRow sqlData in data.Rows)
                    {
                        StageMaster info = new StageMaster();
                        info.SetData2(sqlData);
                        list.Add(info);
                    }
                    return list;
                }


                /// <summary>
                /// Uses the same three-id key as the stage merge, so this path leaves at most one
                /// reward entry per stage.
                /// </summary>
                public void SetStageRewardMasterFromJson(JsonData data)
                {
                    int count = data.Count;
                    for (int i = 0; i < count; i++)
                    {
                        int seasonId = int.Parse((string)data[i]["season_id"]);
                        int episodeId = int.Parse((string)data[i]["episode_id"]);
                        int stageId = int.Parse((string)data[i]["stage_id"]);

                        bool isAdd = false;
                        for (int j = 0; j < _stageRewardMasters.Count; j++)
                        {
                            if (seasonId == _stageRewardMasters[j].seasonId && episodeId == _stageRewardMasters[j].episodeId
                                && stageId == _stageRewardMasters[j].stageId)
                            {
                                _stageRewardMasters[j].SetData(data[i]);
                                isAdd = true;
                                break;
                            }
                        }
                        if (!isAdd)
                        {
                            StageRewardMaster info = new StageRewardMaster();
                            info.SetData(data[i]);
                            _stageRewardMasters.Add(info);
                        }
                    }
                }

                /// <summary>
                /// Row mapper for episode_stage_reward_mst results.
                /// </summary>
                public List<StageRewardMaster> SetStageRewardMasterFromSql(DataTable data)
                {
                    List<StageRewardMaster> list = new List<StageRewardMaster>();
                    foreach (DataRow sqlData in data.Rows)
                    {
                        StageRewardMaster info = new StageRewardMaster();
                        info.SetData2(sqlData);
                        list.Add(info);
                    }
                    return list;
                }


                /// <summary>
                /// Keyed on the three ids plus num, so one stage can carry several numbered
                /// entries. For example, num 1 and num 2 for season 1, episode 1, stage 1 are kept
                /// as two entries.
                /// </summary>
                public void SetEpisodeStageOpenFromJson(JsonData data)
                {
                    int count = data.Count;
                    for (int i = 0; i < count; i++)
                    {
                        int seasonId = int.Parse((string)data[i]["season_id"]);
                        int episodeId = int.Parse((string)data[i]["episode_id"]);
                        int stageId = int.Parse((string)data[i]["stage_id"]);
                        int num = int.Parse((string)data[i]["num"]);

                        bool isAdd = false;
                        for (int j = 0; j < _episodeStageOpens.Count; j++)
                        {
                            if (seasonId == _episodeStageOpens[j].seasonId && episodeId == _episodeStageOpens[j].episodeId
                                && stageId == _episodeStageOpens[j].stageId && num == _episodeStageOpens[j].num)
                            {
                                _episodeStageOpens[j].SetData(data[i]);
                                isAdd = true;
                                break;
                            }
                        }
                        if (!isAdd)
                        {
                            EpisodeStageOpen info = new EpisodeStageOpen();
                            info.SetData(data[i]);
                            _episodeStageOpens.Add(info);
                        }
                    }
                }
                /// <summary>
                /// Row mapper for episode_stage_open_mst results.
                /// </summary>
                public List<EpisodeStageOpen> SetEpisodeStageOpenFromSql(DataTable data)
                {
                    List<EpisodeStageOpen> list = new List<EpisodeStageOpen>();
                    foreach (DataRow sqlData in data.Rows)
                    {
                        EpisodeStageOpen info = new EpisodeStageOpen();
                        info.SetData2(sqlData);
                        list.Add(info);
                    }
                    return list;
                }

                /// <summary>
                /// Uses the same four-part key as the open entries, applied to the stage reward
                /// presentation list.
                /// </summary>
                public void SetEpisodeStageRemutationFromJson(JsonData data)
                {
                    int count = data.Count;
                    for (int i = 0; i < count; i++)
                    {
                        int seasonId = int.Parse((string)data[i]["season_id"]);
                        int episodeId = int.Parse((string)data[i]["episode_id"]);
                        int stageId = int.Parse((string)data[i]["stage_id"]);
                        int num = int.Parse((string)data[i]["num"]);

                        bool isAdd = false;
                        for (int j = 0; j < _remunerationStageMasters.Count; j++)
                        {
                            if (seasonId == _remunerationStageMasters[j].seasonId && episodeId == _remunerationStageMasters[j].episodeId
                                && stageId == _remunerationStageMasters[j].stageId && num == _remunerationStageMasters[j].num)
                            {
                                _remunerationStageMasters[j].SetData(data[i]);
                                isAdd = true;
                                break;
                            }
                        }
                        if (!isAdd)
                        {
                            EpisodeStageRemuneration info = new EpisodeStageRemuneration();
                            info.SetData(data[i]);
                            _remunerationStageMasters.Add(info);
                        }
                    }
                }

                /// <summary>
                /// Row mapper for episode_stage_remuneration_mst results.
                /// </summary>
                public List<EpisodeStageRemuneration> SetEpisodeStageRemutationFromSql(DataTable data)
                {
                    List<EpisodeStageRemuneration> list = new List<EpisodeStageRemuneration>();
                    foreach (DataRow sqlData in data.Rows)
                    {
                        EpisodeStageRemuneration info = new EpisodeStageRemuneration();
                        info.SetData2(sqlData);
                        list.Add(info);
                    }
                    return list;
                }

                public List<SeasonMaster> GetSeasonMasters()
                {
                    // Every SQLite getter runs this sequence: take the shared instance, select the
                    // file, run one query, then map the rows. The file must be selected each time
                    // because the progress methods point the same instance at the user file.
                    SqliteDatabase _DataBase = QUALARO_SingletonMonoBehaviour<SqliteDatabase>.instance;
                    _DataBase.SetSqliteDatabase(URL.SQLITE_FILE_NAME);

                    string query;
                    query = "select * from season_mst";
                    DataTable dt = _DataBase.ExecuteQuery(query);
                    _DataBase = null;
                    Object.Destroy(_DataBase);
                    // Returns an empty list, not null, when the table has no rows. Some getters
                    // below return null in that case, so callers must check which convention each
                    // one follows.
                    return SetSeasonMastersFromSql(dt);
                }

                public List<EpisodeMaster> GetEpisodeMasters()
                {
                    SqliteDatabase _DataBase = QUALARO_SingletonMonoBehaviour<SqliteDatabase>.instance;
                    _DataBase.SetSqliteDatabase(URL.SQLITE_FILE_NAME);

                    string query;
                    query = "select * from episode_mst";
                    DataTable dt = _DataBase.ExecuteQuery(query);
                    _DataBase = null;
                    Object.Destroy(_DataBase);
                    return SetEpisodeMastersFromSql(dt);
                }

                public List<EpisodeRemuneration> GetEpisodeRemunerationMasters()
                {
                    SqliteDatabase _DataBase = QUALARO_SingletonMonoBehaviour<SqliteDatabase>.instance;
                    _DataBase.SetSqliteDatabase(URL.SQLITE_FILE_NAME);

                    string query;
                    query = "select * from episode_remutation_mst";
                    DataTable dt = _DataBase.ExecuteQuery(query);
                    _DataBase = null;
                    Object.Destroy(_DataBase);
                    return SetEpisodeRemunerationFromSql(dt);
                }

                /// <summary>
                /// Filters on season and episode only, so every score row for that episode comes
                /// back. The int arguments are concatenated as digits: seasonId 1 and episodeId 4
                /// end the query with "where season_id = 1 and episode_id = 4". No match gives an
                /// empty list.
                /// </summary>
                public List<EpisodeRemuneration> GetEpisodeRemunerationMasterFromId(int seasonId, int episodeId)
                {
                    SqliteDatabase _DataBase = QUALARO_SingletonMonoBehaviour<SqliteDatabase>.instance;
                    _DataBase.SetSqliteDatabase(URL.SQLITE_FILE_NAME);

                    string query;
                    query = "select * from episode_remutation_mst where season_id = " +
                        seasonId + " and episode_id = " + episodeId;
                    DataTable dt = _DataBase.ExecuteQuery(query);
                    _DataBase = null;
                    Object.Destroy(_DataBase);
                    return SetEpisodeRemunerationFromSql(dt);
                }

                /// <summary>
                /// Reads every row of episode_stage_mst across all seasons and episodes. An empty
                /// table gives an empty list.
                /// </summary>
                public List<StageMaster> GetEpisodeStageMasters()
                {
                    SqliteDatabase _DataBase = QUALARO_SingletonMonoBehaviour<SqliteDatabase>.instance;
                    _DataBase.SetSqliteDatabase(URL.SQLITE_FILE_NAME);

                    string query;
                    query = "select * from episode_stage_mst";
                    DataTable dt = _DataBase.ExecuteQuery(query);
                    _DataBase = null;
                    Object.Destroy(_DataBase);
                    return SetStageMasterFromSql(dt);
                }

                /// <summary>
                /// The table is mapped twice, once to test for rows and once to take the first.
                /// Null means no stage has that id triple. There is no ORDER BY, so if several rows
                /// matched, the first row SQLite returns is used.
                /// </summary>
                public StageMaster GetEpisodeStageMastersFromId(int seasonId, int episodeId, int stageId)
                {
                    SqliteDatabase _DataBase = QUALARO_SingletonMonoBehaviour<SqliteDatabase>.instance;
                    _DataBase.SetSqliteDatabase(URL.SQLITE_FILE_NAME);

                    string query;
                    query = "select * from episode_stage_mst where season_id = " +
                        seasonId + " and episode_id = " + episodeId + " and stage_id = " + stageId;
                    DataTable dt = _DataBase.ExecuteQuery(query);
                    _DataBase = null;
                    Object.Destroy(_DataBase);
                    return SetStageMasterFromSql(dt).Count != 0 ? SetStageMasterFromSql(dt)[0] : null;
                }

                /// <summary>
                /// Same lookup shape, applied to the reward row of one stage. It returns null when
                /// the stage has no reward row.
                /// </summary>
                public StageRewardMaster GetEpisodeStageRewardMastersFromId(int seasonId, int episodeId, int stageId)
                {
                    SqliteDatabase _DataBase = QUALARO_SingletonMonoBehaviour<SqliteDatabase>.instance;
                    _DataBase.SetSqliteDatabase(URL.SQLITE_FILE_NAME);

                    string query = "select * from episode_stage_reward_mst where season_id = " +
                        seasonId + " and episode_id = " + episodeId + " and stage_id = " + stageId;
                    DataTable dt = _DataBase.ExecuteQuery(query);
                    _DataBase = null;
                    Object.Destroy(_DataBase);
                    return SetStageRewardMasterFromSql(dt).Count != 0 ? SetStageRewardMasterFromSql(dt)[0] : null;
                }

                /// <summary>
                /// Returns null instead of an empty list when episode_stage_open_mst has no rows.
                /// </summary>
                public List<EpisodeStageOpen> GetEpisodeStageOpenMasters()
                {
                    SqliteDatabase _DataBase = QUALARO_SingletonMonoBehaviour<SqliteDatabase>.instance;
                    _DataBase.SetSqliteDatabase(URL.SQLITE_FILE_NAME);

                    string query;
                    query = "select * from episode_stage_open_mst";
                    DataTable dt = _DataBase.ExecuteQuery(query);
                    _DataBase = null;
                    Object.Destroy(_DataBase);
                    return SetEpisodeStageOpenFromSql(dt).Count != 0 ? SetEpisodeStageOpenFromSql(dt) : null;
                }
                /// <summary>
                /// The filter covers season, episode and stage but not num. When a stage has
                /// several num rows, only the first row returned comes back; null means the stage
                /// has none.
                /// </summary>
                public EpisodeStageOpen GetEpisodeStageOpenMasterById(int seasonId, int episodeId, int stageId)
                {
                    SqliteDatabase _DataBase = QUALARO_SingletonMonoBehaviour<SqliteDatabase>.instance;
                    _DataBase.SetSqliteDatabase(URL.SQLITE_FILE_NAME);

                    string query;
                    query = "select * from episode_stage_open_mst where season_id =" + seasonId + " and episode_id = " + episodeId
                        + " and stage_id = " + stageId;
                    DataTable dt = _DataBase.ExecuteQuery(query);
                    _DataBase = null;
                    Object.Destroy(_DataBase);
                    return SetEpisodeStageOpenFromSql(dt).Count != 0 ? SetEpisodeStageOpenFromSql(dt)[0] : null;
                }

                /// <summary>
                /// Returns every stage reward presentation row, or null when the table is empty.
                /// </summary>
                public List<EpisodeStageRemuneration> GetEpisodeStageRemutations()
                {
                    SqliteDatabase _DataBase = QUALARO_SingletonMonoBehaviour<SqliteDatabase>.instance;
                    _DataBase.SetSqliteDatabase(URL.SQLITE_FILE_NAME);

                    string query;
                    query = "select * from episode_stage_remuneration_mst";
                    DataTable dt = _DataBase.ExecuteQuery(query);
                    _DataBase = null;
                    Object.Destroy(_DataBase);
                    return SetEpisodeStageRemutationFromSql(dt).Count != 0 ? SetEpisodeStageRemutationFromSql(dt) : null;
                }

                /// <summary>
                /// Matches all four key parts, the same key the JSON merge uses for this list, so
                /// at most one row is expected. It returns null when none matches.
                /// </summary>
                public EpisodeStageRemuneration GetEpisodeStageRemutationFromIdAndNum(int seasonId, int episodeId, int stageId, int num)
                {
                    SqliteDatabase _DataBase = QUALARO_SingletonMonoBehaviour<SqliteDatabase>.instance;
                    _DataBase.SetSqliteDatabase(URL.SQLITE_FILE_NAME);

                    string query;
                    query = "select * from episode_stage_remuneration_mst where season_id = " +
                        seasonId + " and episode_id = " + episodeId + " and stage_id = " + stageId
                        + " and num = " + num;
                    DataTable dt = _DataBase.ExecuteQuery(query);
                    _DataBase = null;
                    Object.Destroy(_DataBase);
                    return SetEpisodeStageRemutationFromSql(dt).Count != 0 ? SetEpisodeStageRemutationFromSql(dt)[0] : null;
                }

                /// <summary>
                /// Returns null when no season row has that id.
                /// </summary>
                public SeasonMaster GetSeasonMasterById(int id)
                {
                    SqliteDatabase _DataBase = QUALARO_SingletonMonoBehaviour<SqliteDatabase>.instance;
                    _DataBase.SetSqliteDatabase(URL.SQLITE_FILE_NAME);

                    string query;
                    query = "select * from season_mst where season_id = " + id;
                    DataTable dt = _DataBase.ExecuteQuery(query);
                    _DataBase = null;
                    Object.Destroy(_DataBase);
                    return SetSeasonMastersFromSql(dt).Count != 0 ? SetSeasonMastersFromSql(dt)[0] : null;
                }

                /// <summary>
                /// Returns all episodes of one season, or null rather than an empty list when the
                /// season has none.
                /// </summary>
                public List<EpisodeMaster> GetEpisodeMasterBySeason(int seasonId)
                {
                    SqliteDatabase _DataBase = QUALARO_SingletonMonoBehaviour<SqliteDatabase>.instance;
                    _DataBase.SetSqliteDatabase(URL.SQLITE_FILE_NAME);

                    string query;
                    query = "select * from episode_mst where season_id = " + seasonId;
                    DataTable dt = _DataBase.ExecuteQuery(query);
                    _DataBase = null;
                    Object.Destroy(_DataBase);
                    return SetEpisodeMastersFromSql(dt).Count != 0 ? SetEpisodeMastersFromSql(dt) : null;
                }

                /// <summary>
                /// Returns the single episode row for the id pair, or null.
                /// </summary>
                public EpisodeMaster GetEpisodeMasterById(int seasonId, int episodeId)
                {
                    SqliteDatabase _DataBase = QUALARO_SingletonMonoBehaviour<SqliteDatabase>.instance;
                    _DataBase.SetSqliteDatabase(URL.SQLITE_FILE_NAME);

                    string query;
                    query = "select * from episode_mst where season_id = " + seasonId + " and episode_id = " + episodeId;
                    DataTable dt = _DataBase.ExecuteQuery(query);
                    _DataBase = null;
                    Object.Destroy(_DataBase);
                    return SetEpisodeMastersFromSql(dt).Count != 0 ? SetEpisodeMastersFromSql(dt)[0] : null;
                }

                /// <summary>
                /// kind is compared as a number in SQL. The method returns null when no season has
                /// that kind. GetSeasonInfosByType is the in-memory counterpart, filtering progress
                /// entries by their master's kind.
                /// </summary>
                public List<SeasonMaster> GetSeasonMastersByType(int kind)
                {
                    SqliteDatabase _DataBase = QUALARO_SingletonMonoBehaviour<SqliteDatabase>.instance;
                    _DataBase.SetSqliteDatabase(URL.SQLITE_FILE_NAME);

                    string query;
                    query = "select * from season_mst where kind = " + kind;
                    DataTable dt = _DataBase.ExecuteQuery(query);
                    _DataBase = null;
                    Object.Destroy(_DataBase);
                    return SetSeasonMastersFromSql(dt).Count != 0 ? SetSeasonMastersFromSql(dt) : null;
                }

                /// <summary>
                /// Builds the same query as GetEpisodeStageMastersFromId and returns the first
                /// matching row, or null.
                /// </summary>
                public StageMaster GetStageMasterById(int seasonId, int episodeId, int stageId)
                {
                    SqliteDatabase _DataBase = QUALARO_SingletonMonoBehaviour<SqliteDatabase>.instance;
                    _DataBase.SetSqliteDatabase(URL.SQLITE_FILE_NAME);

                    string query;
                    query = "select * from episode_stage_mst where season_id = " + seasonId + " and episode_id = "
                        + episodeId + " and stage_id = " + stageId;
                    DataTable dt = _DataBase.ExecuteQuery(query);
                    _DataBase = null;
                    Object.Destroy(_DataBase);
                    return SetStageMasterFromSql(dt).Count != 0 ? SetStageMasterFromSql(dt)[0] : null;
                }

                /// <summary>
                /// Picks a stage within a season by its episode_flg column rather than episode_id.
                /// With several matching rows and no ORDER BY, the first row the query returns
                /// wins; null means no row matched.
                /// </summary>
                public StageMaster GetEpisodeStageMasterByEpisodeFlg(int seasonId, int episodeFlg)
                {
                    SqliteDatabase _DataBase = QUALARO_SingletonMonoBehaviour<SqliteDatabase>.instance;
                    _DataBase.SetSqliteDatabase(URL.SQLITE_FILE_NAME);

                    string query;
                    query = "select * from episode_stage_mst where season_id = " + seasonId + " and episode_flg = "
                        + episodeFlg;
                    DataTable dt = _DataBase.ExecuteQuery(query);
                    _DataBase = null;
                    Object.Destroy(_DataBase);
                    return SetStageMasterFromSql(dt).Count != 0 ? SetStageMasterFromSql(dt)[0] : null;
                }

                /// <summary>
                /// Returns null rather than an empty list when the episode has no stages, so loops
                /// over the result need a null check.
                /// </summary>
                public List<StageMaster> GetStageMastersFromEpisode(int seasonId, int episodeId)
                {
                    SqliteDatabase _DataBase = QUALARO_SingletonMonoBehaviour<SqliteDatabase>.instance;
                    _DataBase.SetSqliteDatabase(URL.SQLITE_FILE_NAME);

                    string query;
                    query = "select * from episode_stage_mst where season_id = " + seasonId + " and episode_id = " + episodeId;
                    DataTable dt = _DataBase.ExecuteQuery(query);
                    _DataBase = null;
                    Object.Destroy(_DataBase);
                    return SetStageMasterFromSql(dt).Count != 0 ? SetStageMasterFromSql(dt) : null;
                }

                // ユーザ進行系============================================================
                //シーズン
                public void SetSeasonInfosFromJson(JsonData data)
                {
                    // Season progress upsert keyed on season_id alone and done only in memory.
                    // Nothing is written to the user SQLite file, and seasons missing from the
                    // data are not removed.
                    int count = data.Count;
                    for (int i = 0; i < count; i++)
                    {
                        int seasonId = int.Parse((string)data[i]["season_id"]);
                        bool isAdd = false;
                        for (int j = 0; j < _seasonInfos.Count; j++)
                        {
                            if (seasonId == _seasonInfos[j].seasonId)
                            {
                                _seasonInfos[j].SetData(data[i]);
                                isAdd = true;
                                break;
                            }
                        }
                        if (!isAdd)
                        {
                            SeasonInfo info = new SeasonInfo();
                            info.SetData(data[i]);
                            _seasonInfos.Add(info);
                        }
                    }
                }

                public List<SeasonInfo> GetSeasonInfos()
                {
                    // Copies the references into a new list. Callers can add or remove items
                    // without changing _seasonInfos, but edits made to an item are shared with the
                    // stored entry.
                    List<SeasonInfo> list = new List<SeasonInfo>();
                    for (int count = _seasonInfos.Count, j = 0; j < count; j++)
                    {
                        list.Add(_seasonInfos[j]);
                    }
                    return list;
                }

                public int GetSeasonIdMax()
                {
                    // Starts at -1, which is returned when no season progress is loaded. For
                    // example, ids 3, 1 and 5 give 5. It reads the progress list, not the master
                    // data.
                    int seasonIdMax = -1;
                    for (int i = 0; i < _seasonInfos.Count; i++)
                    {
                        if (seasonIdMax < _seasonInfos[i].seasonId)
                        {
                            seasonIdMax = _seasonInfos[i].seasonId;
                        }
                    }
                  return seasonIdMax;
                }

                public SeasonInfo GetSeasonInfoById(int seasonId)
                {
                    // Returns the first stored entry with that id, or null. SetSeasonInfosFromJson
                    // keeps ids unique, so the first entry is the only one.
                    for (int count = _seasonInfos.Count, j = 0; j < count; j++)
                    {
                        if (_seasonInfos[j].seasonId == seasonId && _seasonInfos[j].seasonId == seasonId)
                        {
                            return _seasonInfos[j];
                        }
                    }
                    return null;
                }

                public List<SeasonInfo> GetSeasonInfosByType(int kind)
                {
                    List<SeasonInfo> list = new List<SeasonInfo>();
                    for (int count = _seasonInfos.Count, j = 0; j < count; j++)
                    {
                        // Dereferences master on every entry, so each stored SeasonInfo must have
                        // its master set before this call or the loop throws.
                        if (_seasonInfos[j].master.kind == kind)
                        {
                            list.Add(_seasonInfos[j]);
                        }
                    }
                    return list;
                }

                //エピソード

                public void SetEpisodeInfosFromJson(JsonData data)
                {
                    // Replaces the whole episode_info table in the user file. All rows are deleted
                    // first, then one row is inserted per JSON element, so an empty array leaves
                    // the table empty. Parsing happens after the delete, so if SetData throws on a
                    // bad element, the table stays cleared.
                    SqliteDatabase _DataBase = QUALARO_SingletonMonoBehaviour<SqliteDatabase>.instance;
                    _DataBase.SetSqliteDatabase(URL.SQLITE_USER_FILE_NAME);

                    string query;
                    query = "DELETE FROM episode_info";
                    _DataBase.ExecuteNonQuery(query);
    
                    int count = data.Count;
                    List<string> value = new List<string>();
                    // One EpisodeInfo is reused for every element. This works because each
                    // element's values are copied into a tuple string before the next SetData
                    // overwrites them. Each tuple starts with AppSettings.userId, followed by
                    // season, episode, open, clear and achievement in the column order of the
                    // INSERT.
                    EpisodeInfo episodeInfo = new EpisodeInfo();
                    for (int i = 0; i < count; i++)
                    {
                        episodeInfo.SetData(data[i]);
                        value.Add("( " + AppSettings.userId + ", " + episodeInfo.seasonId + ", "
                            + episodeInfo.episodeId + ", " + episodeInfo.open + ", "
                            + episodeInfo.clear + ", " + episodeInfo.achievement + ")");
                    }
                    // Each tuple goes into its own INSERT statement, in JSON order, after all
                    // tuples have been built.
                    for (int j = 0; j < value.Count; j++)
                    {
                        query = "INSERT INTO episode_info(user_id, season_id, episode_id, open, clear, achievement) VALUES " + value[j];
                        _DataBase.ExecuteNonQuery(query);
                    }
                    _DataBase = null;
                    Object.Destroy(_DataBase);
                }

                /// <summary>
                /// Row mapper for episode_info rows read from the user file.
                /// </summary>
                public List<EpisodeInfo> SetEpisodeInfosFromSql(DataTable data)
                {
                    List<EpisodeInfo> list = new List<EpisodeInfo>();
                    foreach (DataRow sqlData in data.Rows)
                    {
                        EpisodeInfo episodeInfo = new EpisodeInfo();
                        episodeInfo.SetData2(sqlData);
                        list.Add(episodeInfo);
                    }
                    return list;
                }

                /// <summary>
                /// Returns null when the user file holds no episode rows. It reads what the last
                /// SetEpisodeInfosFromJson wrote.
                /// </summary>
                public List<EpisodeInfo> GetEpisodeInfos()
                {
                    SqliteDatabase _DataBase = QUALARO_SingletonMonoBehaviour<SqliteDatabase>.instance;
                    _DataBase.SetSqliteDatabase(URL.SQLITE_USER_FILE_NAME);

                    string query;
                    query = "select * from episode_info ";
                    DataTable dt = _DataBase.ExecuteQuery(query);
                    _DataBase = null;
                    Object.Destroy(_DataBase);
                    return SetEpisodeInfosFromSql(dt).Count != 0 ? SetEpisodeInfosFromSql(dt) : null;
                }

                /// <summary>
                /// Returns the progress rows of one season, or null when there are none.
                /// </summary>
                public List<EpisodeInfo> GetEpisodeInfoBySeason(int seasonId)
                {
                    SqliteDatabase _DataBase = QUALARO_SingletonMonoBehaviour<SqliteDatabase>.instance;
                    _DataBase.SetSqliteDatabase(URL.SQLITE_USER_FILE_NAME);

                    string query;
                    query = "select * from episode_info where season_id = " + seasonId;
                    DataTable dt = _DataBase.ExecuteQuery(query);
                    _DataBase = null;
                    Object.Destroy(_DataBase);
                    return SetEpisodeInfosFromSql(dt).Count != 0 ? SetEpisodeInfosFromSql(dt) : null;
                }

                /// <summary>
                /// Returns the progress row for one episode, or null when that episode has no row.
                /// </summary>
                public EpisodeInfo GetEpisodeInfoById(int seasonId, int episodeId)
                {
                    SqliteDatabase _DataBase = QUALARO_SingletonMonoBehaviour<SqliteDatabase>.instance;
                    _DataBase.SetSqliteDatabase(URL.SQLITE_USER_FILE_NAME);

                    string query;
                    query = "select * from episode_info where season_id = " + seasonId + " and episode_id = " + episodeId;
                    DataTable dt = _DataBase.ExecuteQuery(query);
                    _DataBase = null;
                    Object.Destroy(_DataBase);
                    return SetEpisodeInfosFromSql(dt).Count != 0 ? SetEpisodeInfosFromSql(dt)[0] : null;
                }

                //ステージ

                public void SetStageInfosFromJson(JsonData data)
                {
                    // Fully replaces stage_info, following the same delete-then-insert pattern as
                    // the episode method with stage_id added to each tuple. As there, the table is
                    // cleared before any element is parsed.
                    SqliteDatabase _DataBase = QUALARO_SingletonMonoBehaviour<SqliteDatabase>.instance;
                    _DataBase.SetSqliteDatabase(URL.SQLITE_USER_FILE_NAME);

                    string query;
                    query = "DELETE FROM stage_info";
                    _DataBase.ExecuteNonQuery(query);
               
                    int count = data.Count;
                    List<string> value = new List<string>();
                    // A single StageInfo is reused across elements, which is safe because each
                    // tuple string is finished before the next SetData call.
                    StageInfo stageInfo = new StageInfo();
                    for (int i = 0; i < count; i++)
                    {
                        stageInfo.SetData(data[i]);
                        value.Add("( " + AppSettings.userId + ", " + stageInfo.seasonId + ", "
                            + stageInfo.episodeId + ", " + stageInfo.stageId + ", " + stageInfo.open + ", "
                            + stageInfo.clear + ", " + stageInfo.achievement + ")");
                    }
                    for (int j = 0; j < value.Count; j++)
                    {
                        query = "INSERT INTO stage_info(user_id, season_id, episode_id, stage_id, open, clear, achievement) VALUES " + value[j];
                        _DataBase.ExecuteNonQuery(query);
                    }

                    query = "SELECT * FROM stage_info";        /////////////確認用
                    DataTable dt = _DataBase.ExecuteQuery(query);

                    _DataBase = null;
                    Object.Destroy(_DataBase);

                    foreach (DataRow sqlData in dt.Rows)
                    {
                        StageInfo storedInfo = new StageInfo();
                        storedInfo.SetData2(sqlData);
                    }
                }

                /// <summary>
                /// Partial update: for each element, that stage's existing rows are deleted and a
                /// fresh row is inserted, while stages not in the data stay as they were. Tuples
                /// and conditions are all built first and then applied in JSON order. If one stage
                /// appears twice, the later element's row is the one left.
                /// </summary>
                public void SetStageInfoChangesFromJson(JsonData data)
                {
                    SqliteDatabase _DataBase = QUALARO_SingletonMonoBehaviour<SqliteDatabase>.instance;
                    _DataBase.SetSqliteDatabase(URL.SQLITE_USER_FILE_NAME);

                    int count = data.Count;
                    List<string> value = new List<string>();
                    List<string> condition = new List<string>();
                    StageInfo stageInfo = new StageInfo();
                    for (int i = 0; i < count; i++)
                    {
                        stageInfo.SetData(data[i]);
                        value.Add("( " + AppSettings.userId + ", " + stageInfo.seasonId + ", "
                            + stageInfo.episodeId + ", " + stageInfo.stageId + ", " + stageInfo.open + ", "
                            + stageInfo.clear + ", " + stageInfo.achievement + ")");
                        // The condition matches on the three ids only, not on user_id, so it
                        // removes every row for that stage in the file.
                        condition.Add(" season_id = " + stageInfo.seasonId + " and episode_id = " + stageInfo.episodeId + " and stage_id = " + stageInfo.stageId);
                    }

                    string query;
                    for (int j = 0; j < value.Count; j++)
                    {
                        // The delete must run before its insert; reversing the order would remove
                        // the row just written.
                        query = "DELETE FROM stage_info WHERE " + condition[j];
                        _DataBase.ExecuteNonQuery(query);
                        query = "INSERT INTO stage_info(user_id, season_id, episode_id, stage_id, open, clear, achievement) VALUES " + value[j];
                        _DataBase.ExecuteNonQuery(query);
                    }
                    
                    query = "SELECT * FROM stage_info";        /////////////確認用
                    DataTable dt = _DataBase.ExecuteQuery(query);

                    _DataBase = null;
                    Object.Destroy(_DataBase);

                    foreach (DataRow sqlData in dt.Rows)
                    {
                        StageInfo storedInfo = new StageInfo();
                        storedInfo.SetData2(sqlData);
                    }
                }
                /// <summary>
                /// Row mapper for stage_info rows. The progress getters and the JSON write methods
                /// both decode rows through SetData2.
                /// </summary>
                public List<StageInfo> SetStageInfosFromSql(DataTable data)
                {
                    List<StageInfo> list = new List<StageInfo>();
                    foreach (DataRow sqlData in data.Rows)
                    {
                        StageInfo stageInfo = new StageInfo();
                        stageInfo.SetData2(sqlData);
                        list.Add(stageInfo);
                    }
                    return list;
                }

                /// <summary>
                /// Returns every stage progress row, or null when stage_info is empty.
                /// </summary>
                public List<StageInfo> GetStageInfos()
                {
                    SqliteDatabase _DataBase = QUALARO_SingletonMonoBehaviour<SqliteDatabase>.instance;
                    _DataBase.SetSqliteDatabase(URL.SQLITE_USER_FILE_NAME);

                    string query;

                    query = "SELECT * FROM stage_info";
                    DataTable dt = _DataBase.ExecuteQuery(query);

                    _DataBase = null;
                    Object.Destroy(_DataBase);
                    return SetStageInfosFromSql(dt).Count != 0 ? SetStageInfosFromSql(dt) : null;
                }

                /// <summary>
                /// Returns null when the stage has no progress row in the user file.
                /// </summary>
                public StageInfo GetStageInfoById(int seasonId, int episodeId, int stageId)
                {
                    SqliteDatabase _DataBase = QUALARO_SingletonMonoBehaviour<SqliteDatabase>.instance;
                    _DataBase.SetSqliteDatabase(URL.SQLITE_USER_FILE_NAME);

                    string query;
                    query = "SELECT * FROM stage_info WHERE season_id = " + seasonId + " AND episode_id = " + episodeId
                        + " AND stage_id = " + stageId;
                    DataTable dt = _DataBase.ExecuteQuery(query);
                    _DataBase = null;
                    Object.Destroy(_DataBase);
                    return SetStageInfosFromSql(dt).Count != 0 ? SetStageInfosFromSql(dt)[0] : null;
                }

                /// <summary>
                /// Returns an empty list rather than null when nothing matches.
                /// GetTotalStarCountForEpisode depends on this to loop over the result without a
                /// check.
                /// </summary>
                public List<StageInfo> GetStageInfosFromEpisode(int seasonId, int episodeId)
                {
                    SqliteDatabase _DataBase = QUALARO_SingletonMonoBehaviour<SqliteDatabase>.instance;
                    _DataBase.SetSqliteDatabase(URL.SQLITE_USER_FILE_NAME);

                    string query;
                    query = "SELECT * FROM stage_info WHERE season_id = " + seasonId + " AND episode_id = " + episodeId;
                    DataTable dt = _DataBase.ExecuteQuery(query);
                    List<StageInfo> defaultList = new List<StageInfo>();
                    if (SetStageInfosFromSql(dt).Count != 0)
                    {
                        defaultList = SetStageInfosFromSql(dt);
                    }
                    _DataBase = null;
                    Object.Destroy(_DataBase);
                    return defaultList;
                }

                //スター系

                //エピソードの獲得済みトータル数を取得
                public int GetTotalStarCountForEpisode(int seasonId, int episodeId)
                {

                    // Stars are counted from each stage's achievement value: 1, 11 and 111 count
                    // as 1, 2 and 3 stars, and any other value, including 0, adds nothing. For
                    // example, stages with 1, 111 and 0 give a total of 4.
                    List<StageInfo> stageInfos = AppData.mapData.GetStageInfosFromEpisode(seasonId, episodeId);
                    int totalStarCount = 0;
                    for (int i = 0; i < stageInfos.Count; i++)
                    {
                        if (stageInfos[i].achievement == 1)
                        {
                            totalStarCount += 1;
                        }
                        else if (stageInfos[i].achievement == 11)
                        {
                            totalStarCount += 2;
                        }
                        else if (stageInfos[i].achievement == 111)
                        {
                            totalStarCount += 3;
                        }
                    }
                    return totalStarCount;
                }

            }
        }
    }
}
