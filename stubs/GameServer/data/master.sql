-- Game server stand-in: master data (schema and rows), built into the master SQLite file at server start.
CREATE TABLE season_mst (season_id INTEGER, kind INTEGER, name TEXT);
INSERT INTO season_mst VALUES (1, 1, 'シーズン1');

CREATE TABLE episode_mst (season_id INTEGER, episode_id INTEGER, title TEXT);
INSERT INTO episode_mst VALUES (1, 1, 'はじまりの街');

-- score: stars gathered in the episode that earn the item group
CREATE TABLE episode_remutation_mst (season_id INTEGER, episode_id INTEGER, score INTEGER, item_group_id INTEGER);
INSERT INTO episode_remutation_mst VALUES (1, 1, 3, 1), (1, 1, 9, 4);

-- puzzle_type 1 turns, 2 seconds; limit_value turns or seconds; score1..3 scores for 1..3 stars; star_coin coins per star
CREATE TABLE episode_stage_mst (season_id INTEGER, episode_id INTEGER, stage_id INTEGER, episode_flg INTEGER, puzzle_type INTEGER, limit_value INTEGER, score1 INTEGER, score2 INTEGER, score3 INTEGER, star_coin INTEGER);
INSERT INTO episode_stage_mst VALUES
 (1, 1, 1, 0, 1, 20, 9000, 13000, 17000, 30),
 (1, 1, 2, 0, 1, 20, 10000, 13000, 16000, 30),
 (1, 1, 3, 1, 2, 60, 23000, 30000, 35000, 50),
 (1, 1, 4, 0, 1, 20, 10000, 13000, 16000, 50);

CREATE TABLE episode_stage_reward_mst (season_id INTEGER, episode_id INTEGER, stage_id INTEGER,
 reward_start_ratio INTEGER, reward_shuffle_ratio INTEGER, reward_retry_ratio INTEGER, reward_clear_first_ratio INTEGER, reward_clear_repeat_ratio INTEGER,
 start_item1 INTEGER, start_item2 INTEGER, start_item3 INTEGER, result_item INTEGER, result_item_num INTEGER);
INSERT INTO episode_stage_reward_mst VALUES
 (1, 1, 1, 50, 50, 50, 100, 30, 101, 102, 103, 1005, 50),
 (1, 1, 2, 50, 50, 50, 100, 30, 101, 104, 105, 1005, 50),
 (1, 1, 3, 50, 50, 50, 100, 30, 102, 103, 105, 1004, 1),
 (1, 1, 4, 50, 50, 50, 100, 30, 101, 103, 104, 1005, 50);

-- kind: the trap type whose first appearance the stage shows
CREATE TABLE episode_stage_open_mst (season_id INTEGER, episode_id INTEGER, stage_id INTEGER, num INTEGER, kind INTEGER);
INSERT INTO episode_stage_open_mst VALUES (1, 1, 2, 1, 1);

-- num 0: first clear item group; num 1..3: clear item group for that many stars
CREATE TABLE episode_stage_remuneration_mst (season_id INTEGER, episode_id INTEGER, stage_id INTEGER, num INTEGER, item_group_id INTEGER);
INSERT INTO episode_stage_remuneration_mst VALUES
 (1, 1, 1, 0, 2), (1, 1, 1, 1, 1), (1, 1, 1, 2, 1), (1, 1, 1, 3, 1),
 (1, 1, 2, 0, 3), (1, 1, 2, 1, 1), (1, 1, 2, 2, 1), (1, 1, 2, 3, 1),
 (1, 1, 3, 0, 4), (1, 1, 3, 1, 1), (1, 1, 3, 2, 1), (1, 1, 3, 3, 1),
 (1, 1, 4, 0, 3), (1, 1, 4, 1, 1), (1, 1, 4, 2, 1), (1, 1, 4, 3, 1);

-- kind_id is an item id
CREATE TABLE item_group_mst (item_group_id INTEGER, num INTEGER, kind_id INTEGER, count INTEGER);
INSERT INTO item_group_mst VALUES
 (1, 1, 1005, 100),
 (2, 1, 1005, 200), (2, 2, 201, 1),
 (3, 1, 1005, 300), (3, 2, 204, 1),
 (4, 1, 1002, 5), (4, 2, 301, 1),
 (10, 1, 1002, 5);

-- kind 1 booster, 2 puzzle item, 3 continue, 4 character, 5 currency; effect/effect2: turns/seconds added, or the coin rate in percent
CREATE TABLE item_mst (item_id INTEGER, name TEXT, kind INTEGER, effect INTEGER, effect2 INTEGER);
INSERT INTO item_mst VALUES
 (101, 'エミッションブロック', 1, 0, 0), (102, 'ソーラーブロック', 1, 0, 0), (103, 'レインボーブロック', 1, 0, 0),
 (104, 'コインアップ', 1, 150, 0), (105, '手数プラス', 1, 5, 10),
 (201, 'ボム', 2, 0, 0), (202, 'ヨコけし', 2, 0, 0), (203, 'タテけし', 2, 0, 0), (204, 'ハンマー', 2, 0, 0),
 (205, 'シャッフル', 2, 0, 0), (206, 'プラス5', 2, 5, 10), (301, 'コンティニュー', 3, 5, 15),
 (401, '経験値アップ', 4, 10, 0), (501, '進化の石', 4, 0, 0),
 (1001, 'ジュエル(有償)', 5, 0, 0), (1002, 'ジュエル(無償)', 5, 0, 0), (1004, 'チェリー', 5, 0, 0),
 (1005, 'コイン', 5, 0, 0), (1006, 'チケット', 5, 0, 0);

-- shop_kind 1 coins for jewels, 2 puzzle items, 3 lives (num 1 refill, 2 sixty minutes of infinite lives) and the continue item, 4 jewels for money (price in yen)
CREATE TABLE shop_mst (shop_kind INTEGER, num INTEGER, item_id INTEGER, item_count INTEGER, price_item_id INTEGER, price INTEGER, product_id TEXT);
INSERT INTO shop_mst VALUES
 (1, 1, 1005, 1000, 1002, 5, ''),
 (2, 1, 201, 1, 1002, 3, ''), (2, 2, 202, 1, 1002, 3, ''), (2, 3, 203, 1, 1002, 3, ''),
 (2, 4, 204, 1, 1002, 3, ''), (2, 5, 205, 1, 1002, 3, ''), (2, 6, 206, 1, 1002, 3, ''),
 (3, 1, 0, 5, 1002, 5, ''), (3, 2, 0, 60, 1002, 10, ''), (3, 3, 301, 1, 1002, 2, ''),
 (4, 1, 1001, 10, 0, 120, 'jewel_010'), (4, 2, 1001, 60, 0, 600, 'jewel_060');

-- range 1..6 (character colour), rare 1..3
CREATE TABLE character_mst (character_id INTEGER, name TEXT, kind INTEGER, range INTEGER, rare INTEGER);
INSERT INTO character_mst VALUES
 (11001, 'レッド', 1, 1, 1), (21001, 'ブルー', 2, 2, 1), (31001, 'グリーン', 3, 3, 1),
 (41001, 'イエロー', 4, 4, 1), (51001, 'パープル', 5, 5, 1), (61001, 'ピンク', 6, 6, 1),
 (11002, 'レッド(正装)', 1, 1, 2), (21002, 'ブルー(正装)', 2, 2, 3);

-- need_item_id/need_item_num: items used to reach this evolution (exp 100 needed as well)
CREATE TABLE character_evolution_mst (character_id INTEGER, evolution INTEGER, name TEXT, star INTEGER, skill_id INTEGER, need_item_id INTEGER, need_item_num INTEGER);
INSERT INTO character_evolution_mst VALUES
 (11001, 1, 'レッド', 1, 1, 0, 0), (11001, 2, 'レッド+', 2, 1, 501, 1),
 (21001, 1, 'ブルー', 1, 2, 0, 0), (21001, 2, 'ブルー+', 2, 2, 501, 1),
 (31001, 1, 'グリーン', 1, 3, 0, 0), (41001, 1, 'イエロー', 1, 4, 0, 0),
 (51001, 1, 'パープル', 1, 5, 0, 0), (61001, 1, 'ピンク', 1, 6, 0, 0),
 (11002, 1, 'レッド(正装)', 3, 1, 0, 0), (21002, 1, 'ブルー(正装)', 4, 2, 0, 0);

CREATE TABLE character_bonus_mst (rare INTEGER, bonus INTEGER);
INSERT INTO character_bonus_mst VALUES (1, 10), (2, 20), (3, 30);

-- gage: points to fill; effect1: the skill's effect (skill_effect_mst)
CREATE TABLE skill_mst (skill_id INTEGER, name TEXT, description TEXT, gage INTEGER, effect1 INTEGER);
INSERT INTO skill_mst VALUES
 (1, 'ヨコ一列', 'ヨコ一列を消す', 20, 1), (2, 'タテ一列', 'タテ一列を消す', 20, 2), (3, 'まわり', 'まわりのピースを消す', 25, 3),
 (4, 'ななめ', 'ななめに消す', 25, 4), (5, 'ランダム', 'ランダムに消す', 30, 5), (6, 'いろ', '同じ色を消す', 30, 6);

-- kind: what each of num targets takes (1 its row, 2 its column, 3 the 3x3 around, 4 its diagonals, 5 the piece, 6 its colour);
-- select_flg 1: the player selects the targets, 0: drawn at random
CREATE TABLE skill_effect_mst (effect_id INTEGER, name TEXT, kind INTEGER, num INTEGER, select_flg INTEGER);
INSERT INTO skill_effect_mst VALUES
 (1, 'ヨコ一列を消す', 1, 1, 0), (2, 'タテ一列を消す', 2, 1, 1), (3, 'まわりのピースを消す', 3, 1, 1),
 (4, 'ななめに消す', 4, 1, 1), (5, 'ランダムに消す', 5, 10, 0), (6, '同じ色を消す', 6, 1, 1);

-- kind 1 normal (coins), 2 premium (jewels 1001, free ones spent first; use99 = the daily draw, paid jewels only), 3 ticket (cherries), 4 tutorial
CREATE TABLE gacha_mst (gacha_id INTEGER, kind INTEGER, item_id INTEGER, use1 INTEGER, use10 INTEGER, use99 INTEGER, name TEXT);
INSERT INTO gacha_mst VALUES
 (1, 1, 1005, 100, 900, 0, 'ノーマルガチャ'),
 (2, 2, 1001, 5, 45, 1, 'プレミアムガチャ'),
 (3, 3, 1004, 1, 10, 0, 'チェリーガチャ'),
 (4, 4, 1002, 0, 0, 0, 'チュートリアルガチャ');

CREATE TABLE gacha_lineup_mst (gacha_id INTEGER, character_id INTEGER, weight INTEGER);
INSERT INTO gacha_lineup_mst VALUES
 (1, 11001, 10), (1, 21001, 10), (1, 31001, 10), (1, 41001, 10), (1, 51001, 10), (1, 61001, 10),
 (2, 11002, 1), (2, 21002, 1), (2, 31001, 5), (2, 41001, 5),
 (3, 31001, 10), (3, 41001, 10), (3, 51001, 10), (3, 61001, 10),
 (4, 31001, 1), (4, 41001, 1);

CREATE TABLE login_bonus_mst (login_bonus_id INTEGER, day INTEGER, reward_item INTEGER, reward_item_num INTEGER, reward_ratio INTEGER);
INSERT INTO login_bonus_mst VALUES
 (1, 1, 1005, 100, 50), (1, 2, 1004, 1, 50), (1, 3, 1005, 200, 50), (1, 4, 201, 1, 50),
 (1, 5, 1005, 300, 50), (1, 6, 1002, 1, 50), (1, 7, 1002, 3, 50);

CREATE TABLE review_mst (review_id INTEGER, title TEXT, item_group_id INTEGER);
INSERT INTO review_mst VALUES (1, 'ジュエル5個', 10);

CREATE TABLE scenario_mst (scenario_id INTEGER, reward_item_id INTEGER, reward_item_num INTEGER);
INSERT INTO scenario_mst VALUES (10001, 1002, 1);

-- advertment_id: 0 common, 1 puzzle start, 2 shuffle, 3 retry, 4 result, 5 login bonus
CREATE TABLE advertment_mst (advertment_id INTEGER, unit_id TEXT);
INSERT INTO advertment_mst VALUES (0, 'reward-common'), (1, 'reward-start'), (2, 'reward-shuffle'), (3, 'reward-retry'), (4, 'reward-result'), (5, 'reward-loginbonus');

-- type 1 push, 2 puzzle result, 3 episode clear, 4 gacha, 5 lottery, 6 profile
CREATE TABLE fixed_phrase_mst (type INTEGER, num INTEGER, message TEXT);
INSERT INTO fixed_phrase_mst VALUES
 (1, 1, '通知を許可すると、ライフの回復をお知らせします。'),
 (2, 1, 'ステージ$stageNumを$achivementでクリア！スコア$score'),
 (3, 1, 'エピソード$episodeNum「$episodeName」をクリア！'),
 (4, 1, 'ガチャで$rarityの$characterNameが出た！'), (4, 10, 'ガチャ10連で$rarityの$characterNameが出た！'),
 (5, 1, 'くじで$rarityの$characterNameが当たった！'),
 (6, 0, 'プロフィールを見てね！');
