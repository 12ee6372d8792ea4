-- Game server stand-in: the user progress file's schema, built into the user SQLite file at server start (rows come with login and endPuzzle replies).
CREATE TABLE episode_info (user_id INTEGER, season_id INTEGER, episode_id INTEGER, open INTEGER, clear INTEGER, achievement INTEGER);
CREATE TABLE stage_info (user_id INTEGER, season_id INTEGER, episode_id INTEGER, stage_id INTEGER, open INTEGER, clear INTEGER, achievement INTEGER);
