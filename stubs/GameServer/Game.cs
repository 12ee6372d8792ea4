// Game server stand-in: per-user state in memory, dispatch by category/command, JSON replies and shared helpers.
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Data.Sqlite;

/// <summary>An error reply: success "1" and this reason (1 bad request or state, 2 not enough items or lives,
/// 3 not found, 90 maintenance, 92 account taken over by another device, 100 unknown account).</summary>
public class Fail : Exception
{
	public readonly string reason;
	public Fail(string reason = "1") { this.reason = reason; }
}

public partial class Game
{
	class Req
	{
		public IFormCollection form;
		public JsonObject user, reply = new JsonObject { ["success"] = "0" };
		public string S(string key) => form.TryGetValue(key, out var v) ? v.ToString() : null;
		public int I(string key) => int.Parse(S(key) ?? throw new Fail(), CultureInfo.InvariantCulture);
	}

	const int MAX_LIFE = 5, LIFE_SECONDS = 1800;
	static readonly JsonSerializerOptions JSON = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
	readonly string _master;
	readonly JsonObject _settings, _newUser;
	readonly Dictionary<int, JsonObject> _users = new Dictionary<int, JsonObject>();
	readonly JsonArray _friends = new JsonArray();
	readonly HashSet<string> _receipts = new HashSet<string>();
	readonly Random _random;
	readonly Dictionary<string, (bool needsUser, Action<Req> run)> _commands;

	public Game(string dataDir, string masterFile)
	{
		_master = masterFile;
		var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "seed.json")), null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
		_settings = seed["settings"].AsObject();
		_newUser = seed["new_user"].AsObject();
		string randomSeed = Environment.GetEnvironmentVariable("APP_RANDOM_SEED");
		_random = randomSeed == null ? new Random() : new Random(int.Parse(randomSeed));
		foreach (var (id, node) in seed["users"].AsObject()) {
			var user = node.DeepClone().AsObject();
			_users[int.Parse(id)] = user.ContainsKey("account") ? NewUser(user) : user;
		}
		_commands = Commands();
	}

	/// <summary>Runs one API request and returns the JSON reply; every reply carries success, time and the versions.</summary>
	public string Handle(IFormCollection form)
	{
		var q = new Req { form = form };
		lock (this) {
			try {
				if (S(_settings, "maintenance") == "1")
					throw new Fail("90");
				if (!_commands.TryGetValue(q.S("category") + "/" + q.S("command"), out var command))
					throw new Fail();
				q.user = _users.GetValueOrDefault(int.TryParse(q.S("user_id"), out int id) ? id : -1);
				if (q.user?["account"] == null) {
					if (command.needsUser)
						throw new Fail("100");
					q.user = null;
				}
				else if ((command.needsUser || q.S("command") == "checkTakeover") && q.S("user_seq") is string seq && seq != S(q.user["account"], "take_over_num"))
					throw new Fail("92");
				command.run(q);
			}
			catch (Exception e) {
				if (e is not Fail)
					Console.WriteLine("game server stand-in: " + e.Message);
				q.reply = new JsonObject { ["success"] = "1", ["reason"] = (e as Fail)?.reason ?? "1" };
				if (S(q.reply, "reason") == "90")
					q.reply["message"] = S(_settings, "maintenance_message");
			}
			q.reply["time"] = Time(DateTime.Now);
			q.reply["server_version"] = S(_settings, "server_version");
			q.reply["app_version"] = S(_settings, "app_version");
			return q.reply.ToJsonString(JSON);
		}
	}

	/// <summary>A new account from the template with the given parts replaced; the template's friends and friend
	/// requests are made with the seeded players.</summary>
	JsonObject NewUser(JsonObject parts)
	{
		var user = _newUser.DeepClone().AsObject();
		foreach (var (key, value) in parts)
			user[key] = value.DeepClone();
		string id = S(user["user_info"], "user_id");
		foreach (var other in user["friends_with"].AsArray())
			_friends.Add(FriendRow(other.ToString(), id, "2"));
		foreach (var other in user["friend_requests_from"].AsArray())
			_friends.Add(FriendRow(other.ToString(), id, "1"));
		user.Remove("friends_with");
		user.Remove("friend_requests_from");
		if (S(user["user_life_info"][0], "life_update_time") == "")
			user["user_life_info"][0]["life_update_time"] = Time(DateTime.Now);
		foreach (var present in user["present_info"].AsArray())
			present["create_date"] = Time(DateTime.Now);
		return user;
	}

	// ---- values: every stored value is a string, as the client reads them

	static string S(JsonNode node, string key) => node?[key]?.ToString();
	static int I(JsonNode node, string key) => int.TryParse(S(node, key), out int v) ? v : 0;
	static string Time(DateTime t) => t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
	static DateTime Date(string s) => DateTime.TryParseExact(s, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var t) ? t : DateTime.MinValue;
	static bool Today(JsonNode node, string key) => Date(S(node, key)).Date == DateTime.Now.Date;
	static JsonObject Row(JsonNode rows, Func<JsonNode, bool> match) => rows.AsArray().FirstOrDefault(match)?.AsObject();

	/// <summary>Copies parts of the user's state into the reply (lives brought up to date first).</summary>
	static void Put(Req q, params string[] keys)
	{
		foreach (string key in keys) {
			if (key == "user_life_info")
				Life(q.user);
			q.reply[key] = q.user[key].DeepClone();
		}
	}

	// ---- master data (the built master SQLite file; values passed as parameters)

	List<JsonObject> Q(string sql, params object[] args)
	{
		using var con = new SqliteConnection("Data Source=" + _master + ";Mode=ReadOnly");
		con.Open();
		using var cmd = con.CreateCommand();
		cmd.CommandText = sql;
		for (int i = 0; i < args.Length; i++)
			cmd.Parameters.AddWithValue("$p" + i, args[i]);
		using var reader = cmd.ExecuteReader();
		var rows = new List<JsonObject>();
		while (reader.Read()) {
			var row = new JsonObject();
			for (int i = 0; i < reader.FieldCount; i++)
				row[reader.GetName(i)] = reader.IsDBNull(i) ? null : Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture);
			rows.Add(row);
		}
		return rows;
	}

	JsonObject Q1(string sql, params object[] args) => Q(sql, args).FirstOrDefault();
	JsonArray Rows(string sql, params object[] args) => new JsonArray(Q(sql, args).ToArray());

	// ---- items (currencies are items: 1001 paid jewels, 1002 free jewels, 1004 cherries, 1005 coins)

	static JsonObject Item(JsonObject u, int id)
	{
		var row = Row(u["item_info"], r => I(r, "item_id") == id);
		if (row == null)
			u["item_info"].AsArray().Add(row = new JsonObject { ["item_id"] = id.ToString(), ["num"] = "0" });
		return row;
	}

	static int Num(JsonObject u, int id) => I(Row(u["item_info"], r => I(r, "item_id") == id), "num");
	static void Give(JsonObject u, int id, int n) => Item(u, id)["num"] = (Num(u, id) + n).ToString();
	// a price in free jewels (1002) takes paid jewels (1001) for what the free ones lack
	static bool Has(JsonObject u, int id, int n) => n >= 0 && Num(u, id) + (id == 1002 ? Num(u, 1001) : 0) >= n;

	static void Pay(JsonObject u, int id, int n)
	{
		if (!Has(u, id, n))
			throw new Fail("2");
		int own = Math.Min(Num(u, id), n);
		Give(u, id, -own);
		if (n > own)
			Give(u, 1001, own - n);
	}

	JsonArray GiveGroup(JsonObject u, int groupId)
	{
		var got = new JsonArray();
		foreach (var g in Q("select kind_id, count from item_group_mst where item_group_id = $p0 order by num", groupId)) {
			Give(u, I(g, "kind_id"), I(g, "count"));
			got.Add(new JsonObject { ["item_id"] = S(g, "kind_id"), ["num"] = S(g, "count") });
		}
		return got;
	}

	static void AddPresent(JsonObject u, int itemId, int num, string message)
	{
		var presents = u["present_info"].AsArray();
		int id = presents.Select(p => I(p, "present_id")).DefaultIfEmpty(0).Max() + 1;
		presents.Add(new JsonObject { ["present_id"] = id.ToString(), ["item_id"] = itemId.ToString(), ["num"] = num.ToString(), ["message"] = message, ["create_date"] = Time(DateTime.Now) });
	}

	// ---- lives: 5 at most, one back every 30 minutes counted from life_update_time; an infinity time lasts 60 minutes
	// (life_infinity_time keeps the last one's start, the epoch when none: the client counts lives only through it)

	static JsonObject Life(JsonObject u)
	{
		var l = u["user_life_info"][0].AsObject();
		int life = I(l, "life");
		var from = Date(S(l, "life_update_time"));
		int steps = life < MAX_LIFE ? (int)Math.Min(MAX_LIFE, (DateTime.Now - from).TotalSeconds / LIFE_SECONDS) : 0;
		if (steps > 0) {
			SetLife(l, Math.Min(MAX_LIFE, life + steps));
			l["life_update_time"] = Time(from.AddSeconds(steps * LIFE_SECONDS));
		}
		return l;
	}

	static void SetLife(JsonObject l, int life)
	{
		l["life"] = life.ToString();
		l["life_back"] = life.ToString();
	}

	static void UseLife(JsonObject u)
	{
		var l = Life(u);
		if (Date(S(l, "life_infinity_time")).AddMinutes(60) > DateTime.Now)
			return;
		int life = I(l, "life");
		if (life < 1)
			throw new Fail("2");
		if (life == MAX_LIFE)
			l["life_update_time"] = Time(DateTime.Now);
		SetLife(l, life - 1);
	}

	// ---- stages and characters

	JsonObject StageMaster(int s, int e, int t) => Q1("select * from episode_stage_mst where season_id = $p0 and episode_id = $p1 and stage_id = $p2", s, e, t);
	static JsonObject Stage(JsonObject u, int s, int e, int t) => Row(u["stage_info"], r => I(r, "season_id") == s && I(r, "episode_id") == e && I(r, "stage_id") == t);
	static int Stars(int achievement) => achievement == 111 ? 3 : achievement == 11 ? 2 : achievement == 1 ? 1 : 0;

	/// <summary>The stage the request names (season_id, episode_id, stage_id), which must be open for the user.</summary>
	(JsonObject master, JsonObject info) OpenStage(Req q)
	{
		int s = q.I("season_id"), e = q.I("episode_id"), t = q.I("stage_id");
		var info = Stage(q.user, s, e, t);
		if (S(info, "open") != "1")
			throw new Fail();
		return (StageMaster(s, e, t) ?? throw new Fail("3"), info);
	}

	static JsonObject Character(JsonObject u, int id) => Row(u["character_info"], r => I(r, "character_id") == id);

	// a new character joins at evolution 1; one already owned gives cherries (1004) instead, as many as the settings say
	bool AddCharacter(JsonObject u, int id)
	{
		if (Character(u, id) != null) {
			Give(u, 1004, I(_settings, "duplicate_cherry"));
			return false;
		}
		u["character_info"].AsArray().Add(new JsonObject { ["character_id"] = id.ToString(), ["exp"] = "0", ["evolution"] = "1" });
		return true;
	}
}
