// Game server stand-in: the API commands; each reads the request fields and the user's state, changes the state and fills the reply.
using System.Globalization;
using System.Text.Json.Nodes;

public partial class Game
{
	static readonly string[] MASTERS = { "item_mst", "shop_mst", "character_mst", "character_evolution_mst", "character_bonus_mst", "skill_mst", "skill_effect_mst",
		"login_bonus_mst", "review_mst", "scenario_mst", "advertment_mst", "fixed_phrase_mst" };
	static readonly (string field, int item)[] BOOSTERS = { ("emission_block", 101), ("solar_block", 102), ("rainbow_block", 103), ("coin_up", 104), ("add_limit", 105) };
	const int EXP_ITEM = 401, PRESENT_PAGE = 20;

	// key: category/command; needsUser: the user_id must name an account
	Dictionary<string, (bool, Action<Req>)> Commands() => new Dictionary<string, (bool, Action<Req>)> {
		["main/getInitializeDate"] = (false, q => { foreach (string table in MASTERS) q.reply[table] = Rows("select * from " + table); }),
		["main/getServerTime"] = (false, q => { }),
		["account/checkTakeover"] = (false, q => { }),
		["account/createAccount"] = (false, CreateAccount),
		["account/execLogin"] = (true, MainData),
		["main/getMainData"] = (true, MainData),
		["account/changeUserData"] = (true, ChangeUserData),
		["account/selectInitCharacter"] = (true, SelectInitCharacter),
		["account/setTakeover"] = (true, SetTakeover),
		["account/execTakeover"] = (false, ExecTakeover),
		["account/endScenario"] = (true, EndScenario),
		["account/playReward"] = (true, PlayReward),
		["account/writeReview"] = (true, WriteReview),
		["main/getLoginBonusData"] = (true, q => LoginBonus(q, I(Q1("select min(login_bonus_id) as id from login_bonus_mst"), "id"))),
		["main/execLoginBonus"] = (true, ExecLoginBonus),
		["main/healLife"] = (true, HealLife),
		["main/startPuzzle"] = (true, StartPuzzle),
		["main/endPuzzle"] = (true, EndPuzzle),
		["item/updateItemsLocal"] = (true, q => SetItems(q, 201, 202, 203, 204, 205, 206)),
		["item/updateItems"] = (true, q => { SetItems(q, 101, 102, 103, 104); Put(q, "item_info"); }),
		["item/useItems"] = (true, UseItems),
		["item/purchaseItem"] = (true, PurchaseItem),
		["item/purchaseMatsu"] = (true, PurchaseMatsu),
		["present/getPresentList"] = (true, q => PresentPage(q, q.I("page"))),
		["present/getPresent"] = (true, GetPresent),
		["character/useItemsExp"] = (true, UseItemsExp),
		["character/useItemsEvolution"] = (true, UseItemsEvolution),
		["gacha/getGachaData"] = (true, q => { q.reply["gacha_mst"] = GachaMasters(q.user); Put(q, "gacha_discount_info", "item_info"); }),
		["gacha/execGacha"] = (true, ExecGacha),
		["friend/getFriendList"] = (true, q => FriendList(q, q.I("kind"))),
		["friend/searchFriend"] = (true, SearchFriend),
		["friend/execFriendCommand"] = (true, ExecFriendCommand),
	};

	// ---- account

	static string Nickname(Req q)
	{
		string name = q.S("nickname")?.Trim();
		return string.IsNullOrEmpty(name) || name.Length > 10 ? throw new Fail() : name;
	}

	void CreateAccount(Req q)
	{
		string name = Nickname(q);
		int id = _users.Keys.Max() + 1;
		var info = _newUser["user_info"].DeepClone().AsObject();
		info["user_id"] = id.ToString();
		info["nickname"] = name;
		info["introduction"] = q.S("introduction") ?? "";
		info["friend_code"] = "U" + id.ToString("D7");
		var user = _users[id] = NewUser(new JsonObject { ["user_info"] = info });
		user["account"]["birthday"] = q.S("birthday") ?? "";
		q.user = user;
		MainData(q);
		q.reply["user_seq"] = S(user["account"], "take_over_num");
	}

	void MainData(Req q)
	{
		Put(q, "user_info", "item_info", "user_life_info", "character_info", "scenario_info", "season_info", "episode_info", "stage_info");
		q.reply["present_count"] = q.user["present_info"].AsArray().Count.ToString();
	}

	// type 1 profile (nickname, introduction), 1000 device token; character ids -1 and tutorial_num 0 leave those unchanged
	void ChangeUserData(Req q)
	{
		var info = q.user["user_info"];
		int type = q.I("type"), main = q.I("character_id"), sub = q.I("character_id_sub");
		uint tutorial = uint.Parse(q.S("tutorial_num") ?? "0", CultureInfo.InvariantCulture);
		if (main != -1 && Character(q.user, main) == null || sub != -1 && Character(q.user, sub) == null)
			throw new Fail();
		if (type == 1000)
			q.user["account"]["device_token"] = q.S("device_token") ?? throw new Fail();
		else if (type == 1) {
			info["nickname"] = Nickname(q);
			info["introduction"] = q.S("introduction") ?? "";
		}
		else
			throw new Fail();
		if (main != -1)
			info["character_id"] = main.ToString();
		if (sub != -1)
			info["character_id_sub"] = sub.ToString();
		AddTutorials(q.user, tutorial);
		Put(q, "user_info");
	}

	void SelectInitCharacter(Req q)
	{
		var info = q.user["user_info"];
		int main = q.I("character_id"), sub = q.I("character_id_sub");
		var known = Q("select character_id from character_mst where character_id in ($p0, $p1)", main, sub);
		if (S(info, "character_id") != "0" || main == sub || known.Count != 2)
			throw new Fail();
		AddCharacter(q.user, main);
		AddCharacter(q.user, sub);
		info["character_id"] = main.ToString();
		info["character_id_sub"] = sub.ToString();
		Put(q, "user_info", "character_info");
	}

	void SetTakeover(Req q)
	{
		string password = q.S("password") ?? "";
		if (password.Length < 4 || password.Length > 16)
			throw new Fail();
		q.user["account"]["password"] = password;
		Put(q, "user_info");
	}

	// take_over_user_id and password of the account to move here; exec 0 only checks them, 1 moves the account
	void ExecTakeover(Req q)
	{
		var user = _users.GetValueOrDefault(q.I("take_over_user_id"));
		var account = user?["account"];
		if (account == null || S(account, "password") == "" || S(account, "password") != q.S("password"))
			throw new Fail("3");
		if (q.I("exec") == 1) {
			account["take_over_num"] = (I(account, "take_over_num") + 1).ToString();
			account["password"] = "";
			q.reply["user_seq"] = S(account, "take_over_num");
		}
		q.reply["user_info"] = user["user_info"].DeepClone();
	}

	void EndScenario(Req q)
	{
		int id = q.I("scenario_id");
		var master = Q1("select * from scenario_mst where scenario_id = $p0", id) ?? throw new Fail("3");
		var read = q.user["scenario_info"].AsArray();
		if (Row(read, r => I(r, "scenario_id") == id) == null) {
			read.Add(new JsonObject { ["scenario_id"] = id.ToString(), ["status"] = "1" });
			Give(q.user, I(master, "reward_item_id"), I(master, "reward_item_num"));
		}
		Put(q, "scenario_info", "item_info");
	}

	// type 1 puzzle start (one of the stage's three start items), 2 shuffle, 3 retry (a life), 4 result item, 5 login bonus again
	void PlayReward(Req q)
	{
		int type = q.I("type");
		var got = new JsonArray();
		if (type == 5) {
			var account = q.user["account"];
			var day = Q1("select * from login_bonus_mst where login_bonus_id = $p0 and day = $p1", q.I("loginbonus_id"), I(account, "login_bonus_day"));
			if (day == null || !Today(account, "login_bonus_date"))
				throw new Fail();
			got.Add(Reward(q.user, I(day, "reward_item"), I(day, "reward_item_num")));
		}
		else if (type >= 1 && type <= 4) {
			OpenStage(q);
			var reward = Q1("select * from episode_stage_reward_mst where season_id = $p0 and episode_id = $p1 and stage_id = $p2",
				q.I("season_id"), q.I("episode_id"), q.I("stage_id")) ?? throw new Fail("3");
			if (type == 1)
				got.Add(Reward(q.user, I(reward, "start_item" + _random.Next(1, 4)), 1));
			else if (type == 3) {
				var l = Life(q.user);
				SetLife(l, Math.Min(MAX_LIFE, I(l, "life") + 1));
			}
			else if (type == 4)
				got.Add(Reward(q.user, I(reward, "result_item"), I(reward, "result_item_num")));
		}
		else
			throw new Fail();
		q.reply["update_items"] = got;
		Put(q, "item_info", "user_life_info");
	}

	static JsonObject Reward(JsonObject u, int id, int count)
	{
		Give(u, id, count);
		return new JsonObject { ["item_id"] = id.ToString(), ["count"] = count.ToString() };
	}

	// type 0 reviewed (the review reward goes to the present box), 1 never ask again; review_status 0 unanswered, 1 reviewed, 2 never
	void WriteReview(Req q)
	{
		var info = q.user["user_info"];
		int type = q.I("type");
		if (S(info, "review_status") != "0" || type != 0 && type != 1)
			throw new Fail();
		var review = Q1("select * from review_mst");
		if (type == 0)
			foreach (var g in Q("select kind_id, count from item_group_mst where item_group_id = $p0", I(review, "item_group_id")))
				AddPresent(q.user, I(g, "kind_id"), I(g, "count"), S(review, "title"));
		info["review_status"] = type == 0 ? "1" : "2";
		q.reply["review_mst"] = new JsonArray(review);
		Put(q, "user_info");
	}

	// ---- login bonus: one a day, days in turn

	void LoginBonus(Req q, int id)
	{
		var account = q.user["account"];
		q.reply["login_bonus_mst"] = Rows("select * from login_bonus_mst where login_bonus_id = $p0 order by day", id);
		q.reply["login_bonus_info"] = new JsonObject { ["login_bonus_id"] = id.ToString(), ["day"] = S(account, "login_bonus_day"),
			["receive_flg"] = Today(account, "login_bonus_date") ? "0" : "1" };
	}

	void ExecLoginBonus(Req q)
	{
		int id = q.I("login_bonus_id");
		var account = q.user["account"];
		var days = Q("select * from login_bonus_mst where login_bonus_id = $p0 order by day", id);
		if (days.Count == 0 || Today(account, "login_bonus_date"))
			throw new Fail();
		int day = I(account, "login_bonus_day") % days.Count + 1;
		account["login_bonus_day"] = day.ToString();
		account["login_bonus_date"] = Time(DateTime.Now);
		q.reply["login_bonus_reward"] = new JsonArray(Reward(q.user, I(days[day - 1], "reward_item"), I(days[day - 1], "reward_item_num")));
		LoginBonus(q, id);
		Put(q, "item_info");
	}

	// ---- lives, puzzle

	// type = shop_mst num of shop_kind 3: 1 refill, 2 sixty minutes of infinite lives
	void HealLife(Req q)
	{
		int type = q.I("type");
		var shop = Shop(3, type) ?? throw new Fail();
		var l = Life(q.user);
		if (type == 1 && I(l, "life") >= MAX_LIFE)
			throw new Fail();
		Pay(q.user, I(shop, "price_item_id"), I(shop, "price"));
		if (type == 1)
			SetLife(l, Math.Min(MAX_LIFE, I(l, "life") + I(shop, "item_count")));
		else
			l["life_infinity_time"] = Time(DateTime.Now);
		Put(q, "user_life_info", "item_info");
	}

	void StartPuzzle(Req q)
	{
		OpenStage(q);
		var used = BOOSTERS.Where(b => q.I(b.field) != 0).Select(b => b.item).ToList();
		if (used.Any(id => !Has(q.user, id, 1)))
			throw new Fail("2");
		UseLife(q.user);
		foreach (int id in used)
			Pay(q.user, id, 1);
		// the boosters only: the items used in play are counted on the device until it sends them (updateItemsLocal)
		Put(q, "user_life_info");
		q.reply["item_info"] = new JsonArray(q.user["item_info"].AsArray().Where(i => BOOSTERS.Any(b => b.item == I(i, "item_id"))).Select(i => i.DeepClone()).ToArray());
	}

	// clear_flg 1 = cleared: coins per star (star_coin x coin_rate), best achievement, first clear items, the next stage opened
	void EndPuzzle(Req q)
	{
		var (master, info) = OpenStage(q);
		int s = I(info, "season_id"), e = I(info, "episode_id"), t = I(info, "stage_id");
		int clear = q.I("clear_flg"), achievement = clear == 1 ? q.I("achievement") : 0, score = q.I("score");
		float rate = float.Parse(q.S("coin_rate") ?? throw new Fail(), CultureInfo.InvariantCulture);
		uint tutorial = uint.Parse(q.S("tutorial_num") ?? "0", CultureInfo.InvariantCulture);
		if (clear == 1 && Stars(achievement) == 0 || score < 0 || rate < 0)
			throw new Fail();
		var changes = new JsonArray();
		var stars = new JsonArray();
		var first = new JsonArray();
		bool record = score > I(info, "high_score");
		if (record)
			info["high_score"] = score.ToString();
		if (clear == 1) {
			int coin = (int)(I(master, "star_coin") * rate);
			for (int n = 1; n <= Stars(achievement); n++) {
				Give(q.user, 1005, coin);
				stars.Add(new JsonObject { ["star"] = n.ToString(), ["item_id"] = "1005", ["num"] = coin.ToString() });
			}
			if (S(info, "clear") != "1") {
				info["clear"] = "1";
				var group = Q1("select item_group_id from episode_stage_remuneration_mst where season_id = $p0 and episode_id = $p1 and stage_id = $p2 and num = 0", s, e, t);
				if (group != null)
					first = GiveGroup(q.user, I(group, "item_group_id"));
				OpenNext(q.user, s, e, t, changes);
			}
			info["achievement"] = Math.Max(I(info, "achievement"), achievement).ToString();
		}
		changes.Insert(0, info.DeepClone());
		var episode = Row(q.user["episode_info"], r => I(r, "season_id") == s && I(r, "episode_id") == e);
		episode["achievement"] = q.user["stage_info"].AsArray().Where(r => I(r, "season_id") == s && I(r, "episode_id") == e).Sum(r => Stars(I(r, "achievement"))).ToString();
		AddTutorials(q.user, tutorial);
		q.reply["highscore"] = record ? "1" : "0";
		q.reply["stage_info_change"] = changes;
		q.reply["star"] = stars;
		q.reply["first_clear"] = first;
		Put(q, "episode_info", "item_info", "user_life_info", "user_info");
	}

	// opens the next stage; after an episode's last stage, the episode is cleared and the next episode's first stage opens
	void OpenNext(JsonObject u, int s, int e, int t, JsonArray changes)
	{
		var next = StageMaster(s, e, t + 1);
		if (next == null) {
			Row(u["episode_info"], r => I(r, "season_id") == s && I(r, "episode_id") == e)["clear"] = "1";
			next = Q1("select * from episode_stage_mst where season_id = $p0 and episode_id = $p1 order by stage_id", s, e + 1);
			if (next == null)
				return;
			u["episode_info"].AsArray().Add(new JsonObject { ["season_id"] = s.ToString(), ["episode_id"] = (e + 1).ToString(), ["open"] = "1", ["clear"] = "0", ["achievement"] = "0" });
		}
		var row = new JsonObject { ["season_id"] = S(next, "season_id"), ["episode_id"] = S(next, "episode_id"), ["stage_id"] = S(next, "stage_id"),
			["open"] = "1", ["clear"] = "0", ["achievement"] = "0", ["high_score"] = "0" };
		u["stage_info"].AsArray().Add(row);
		changes.Add(row.DeepClone());
	}

	// ---- items, shop, presents

	void SetItems(Req q, params int[] ids)
	{
		int[] nums = ids.Select(id => q.I("item" + id)).ToArray();
		if (nums.Any(n => n < 0))
			throw new Fail();
		for (int i = 0; i < ids.Length; i++)
			Item(q.user, ids[i])["num"] = nums[i].ToString();
	}

	// item_ids and item_nums: comma-separated lists of the same length
	void UseItems(Req q)
	{
		string[] ids = (q.S("item_ids") ?? "").Split(','), nums = (q.S("item_nums") ?? "").Split(',');
		if (ids.Length != nums.Length)
			throw new Fail();
		var use = ids.Select((id, i) => (id: int.Parse(id), n: int.Parse(nums[i]))).ToList();
		if (use.Any(x => x.n < 1 || !Has(q.user, x.id, x.n)))
			throw new Fail("2");
		foreach (var x in use)
			Pay(q.user, x.id, x.n);
		Put(q, "item_info");
	}

	JsonObject Shop(int kind, int num) => Q1("select * from shop_mst where shop_kind = $p0 and num = $p1", kind, num);

	// shop_kind 1 to 3 (not lives, which healLife sells), num, count; item201..item206 when sent are the local counts, stored first
	void PurchaseItem(Req q)
	{
		var shop = Shop(q.I("shop_kind"), q.I("num"));
		int count = q.I("count");
		if (shop == null || I(shop, "shop_kind") > 3 || I(shop, "item_id") == 0 || count < 1)
			throw new Fail();
		if (q.S("item201") != null)
			SetItems(q, 201, 202, 203, 204, 205, 206);
		Pay(q.user, I(shop, "price_item_id"), I(shop, "price") * count);
		Give(q.user, I(shop, "item_id"), I(shop, "item_count") * count);
		Put(q, "item_info");
	}

	/// <summary>The store's receipt check: it can't be reached here, so every receipt is refused unless a test's own in-process call sets this.</summary>
	public static bool AcceptReceipts;

	// num: shop_kind 4 product; receipt: the store's purchase JSON (productId, purchaseState 0, a purchaseToken used once)
	void PurchaseMatsu(Req q)
	{
		var shop = Shop(4, q.I("num")) ?? throw new Fail("3");
		if (!AcceptReceipts)
			throw new Fail();
		var receipt = JsonNode.Parse(q.S("receipt") ?? throw new Fail());
		string token = S(receipt, "purchaseToken");
		if (S(receipt, "productId") != S(shop, "product_id") || S(receipt, "purchaseState") != "0" || string.IsNullOrEmpty(token) || !_receipts.Add(token))
			throw new Fail();
		Give(q.user, I(shop, "item_id"), I(shop, "item_count"));
		Put(q, "item_info");
	}

	// newest first, PRESENT_PAGE a page
	static void PresentPage(Req q, int page)
	{
		var all = q.user["present_info"].AsArray();
		q.reply["present_info"] = new JsonArray(all.Reverse().Skip(page * PRESENT_PAGE).Take(PRESENT_PAGE).Select(p => p.DeepClone()).ToArray());
		q.reply["present_count"] = all.Count.ToString();
	}

	// present_id, all_flg (1 = every present), page (of the list answered after)
	void GetPresent(Req q)
	{
		var all = q.user["present_info"].AsArray();
		int id = q.I("present_id"), page = q.I("page");
		var take = all.Where(p => q.I("all_flg") == 1 || I(p, "present_id") == id).ToList();
		if (take.Count == 0)
			throw new Fail("3");
		var got = new JsonArray();
		foreach (var p in take) {
			got.Add(Reward(q.user, I(p, "item_id"), I(p, "num")));
			all.Remove(p);
		}
		q.reply["receive_items"] = got;
		PresentPage(q, page);
		Put(q, "item_info");
	}

	// ---- characters

	void UseItemsExp(Req q)
	{
		var c = Character(q.user, q.I("character_id")) ?? throw new Fail("3");
		int count = q.I("count");
		if (count < 1 || I(c, "exp") >= 100)
			throw new Fail();
		int gain = I(Q1("select effect from item_mst where item_id = $p0", EXP_ITEM), "effect");
		Pay(q.user, EXP_ITEM, count);
		c["exp"] = Math.Min(100, I(c, "exp") + gain * count).ToString();
		Put(q, "character_info", "item_info");
	}

	// needs exp 100 and the next evolution's items; exp starts again at 0
	void UseItemsEvolution(Req q)
	{
		int id = q.I("character_id");
		var c = Character(q.user, id) ?? throw new Fail("3");
		var next = Q1("select * from character_evolution_mst where character_id = $p0 and evolution = $p1", id, I(c, "evolution") + 1);
		if (next == null || I(c, "exp") < 100)
			throw new Fail();
		Pay(q.user, I(next, "need_item_id"), I(next, "need_item_num"));
		c["evolution"] = S(next, "evolution");
		c["exp"] = "0";
		Put(q, "character_info", "item_info");
	}

	// ---- gacha: kind 1 normal, 2 premium, 3 ticket, 4 tutorial; gacha_type 1, 10 or 99 (premium's daily draw, paid jewels, once a day)

	static bool OnlyNew(JsonObject gacha) => I(gacha, "kind") != 1;
	const uint GACHA_TUTORIAL = 1 << 12;
	static uint Tutorials(JsonObject u) => uint.Parse(S(u["user_info"], "tutorial_num"));
	static void AddTutorials(JsonObject u, uint done) => u["user_info"]["tutorial_num"] = (Tutorials(u) | done).ToString();

	// what a draw can give, nothing once the whole lineup is owned; all but the normal draw give only characters not owned yet.
	// The tutorial lottery is the gacha tutorial's one draw: while tutorial_num lacks it, a character not owned, or any of its lineup once all are
	List<JsonObject> Pool(JsonObject u, JsonObject gacha)
	{
		var pool = Q("select * from gacha_lineup_mst where gacha_id = $p0", I(gacha, "gacha_id"));
		var lacking = pool.Where(c => Character(u, I(c, "character_id")) == null).ToList();
		if (I(gacha, "kind") == 4)
			return (Tutorials(u) & GACHA_TUTORIAL) != 0 ? new List<JsonObject>() : lacking.Count > 0 ? lacking : pool;
		return OnlyNew(gacha) || lacking.Count == 0 ? lacking : pool;
	}

	JsonArray GachaMasters(JsonObject u)
	{
		var list = Q("select * from gacha_mst order by gacha_id");
		foreach (var g in list)
			g["can_exec"] = Pool(u, g).Count > 0 ? "1" : "0";
		return new JsonArray(list.ToArray());
	}

	void ExecGacha(Req q)
	{
		var gacha = Q1("select * from gacha_mst where gacha_id = $p0", q.I("gacha_id")) ?? throw new Fail("3");
		int type = q.I("gacha_type"), kind = I(gacha, "kind");
		var daily = Row(q.user["gacha_discount_info"], d => I(d, "kind") == kind);
		if (type != 1 && type != 10 && (type != 99 || daily == null || Today(daily, "last_exec_date")))
			throw new Fail();
		var pool = Pool(q.user, gacha);
		if (pool.Count == 0)
			throw new Fail();
		int item = I(gacha, "item_id");
		Pay(q.user, type == 99 ? 1001 : item == 1001 ? 1002 : item, I(gacha, "use" + type));
		var result = new JsonArray();
		for (int n = 0; n < (type == 10 ? 10 : 1) && pool.Count > 0; n++) {
			int roll = _random.Next(pool.Sum(c => I(c, "weight")));
			var pick = pool.First(c => (roll -= I(c, "weight")) < 0);
			result.Add(new JsonObject { ["character_id"] = S(pick, "character_id"), ["new_flg"] = AddCharacter(q.user, I(pick, "character_id")) ? "1" : "0" });
			if (OnlyNew(gacha))
				pool.Remove(pick);
		}
		if (type == 99)
			daily["last_exec_date"] = Time(DateTime.Now);
		if (kind == 4)
			AddTutorials(q.user, GACHA_TUTORIAL);
		q.reply["gacha_result"] = result;
		q.reply["gacha_mst"] = GachaMasters(q.user);
		Put(q, "character_info", "item_info", "gacha_discount_info", "user_info");
	}

	// ---- friends: rows {user_id (who asked), friend_user_id, status 1 asked / 2 friends, send_life1 / send_life2 (last heart from each side)}

	static JsonObject FriendRow(string from, string to, string status) => new JsonObject { ["user_id"] = from, ["friend_user_id"] = to, ["status"] = status,
		["send_life1"] = "2000-01-01 00:00:00", ["send_life2"] = "2000-01-01 00:00:00" };
	// kind of a row seen from user me: 1 friends, 2 request sent, 3 request received
	static int Kind(JsonNode f, int me) => S(f, "status") == "2" ? 1 : I(f, "user_id") == me ? 2 : 3;
	static int Other(JsonNode f, int me) => I(f, "user_id") == me ? I(f, "friend_user_id") : I(f, "user_id");
	IEnumerable<JsonNode> Friends(int me) => _friends.Where(f => I(f, "user_id") == me || I(f, "friend_user_id") == me);

	// the user's rows of that kind (0 = all) with their kind, the other players' user_info and character_info (with user_id)
	void FriendList(Req q, int kind)
	{
		int me = I(q.user["user_info"], "user_id");
		var rows = Friends(me).Where(f => kind == 0 || Kind(f, me) == kind).ToList();
		var others = rows.Select(f => _users[Other(f, me)]).ToList();
		q.reply["friend_info"] = new JsonArray(rows.Select(f => { var r = f.DeepClone(); r["kind"] = Kind(f, me).ToString(); return r; }).ToArray());
		q.reply["friend_user_info"] = new JsonArray(others.Select(u => u["user_info"].DeepClone()).ToArray());
		q.reply["friend_character_info"] = new JsonArray(others.SelectMany(u => u["character_info"].AsArray()
			.Select(c => { var r = c.DeepClone(); r["user_id"] = S(u["user_info"], "user_id"); return r; })).ToArray());
	}

	void SearchFriend(Req q)
	{
		string code = q.S("friend_code");
		var found = _users.Values.FirstOrDefault(u => u != q.user && S(u["user_info"], "friend_code") == code) ?? throw new Fail("3");
		q.reply["search_user_info"] = new JsonArray(found["user_info"].DeepClone());
	}

	// friend_command 1 send a request, 2 send a heart (once a day), 3 approve, 4 refuse a received request, 5 cancel or unfriend
	void ExecFriendCommand(Req q)
	{
		int me = I(q.user["user_info"], "user_id"), other = q.I("friend_user_id"), command = q.I("friend_command");
		if (other == me || !_users.ContainsKey(other))
			throw new Fail("3");
		var row = Friends(me).FirstOrDefault(f => Other(f, me) == other);
		int kind = row == null ? 0 : Kind(row, me);
		string heart = I(row, "user_id") == me ? "send_life1" : "send_life2";
		if (command == 1 ? row != null : command == 2 ? kind != 1 || Today(row, heart) : command == 3 || command == 4 ? kind != 3 : command != 5 || row == null)
			throw new Fail();
		if (command == 1)
			_friends.Add(FriendRow(me.ToString(), other.ToString(), "1"));
		else if (command == 2)
			row[heart] = Time(DateTime.Now);
		else if (command == 3)
			row["status"] = "2";
		else
			_friends.Remove(row);
		FriendList(q, 0);
	}
}
