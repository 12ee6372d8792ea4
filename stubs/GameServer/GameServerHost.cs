// Game server stand-in: builds and starts the web app (POST /api, GET /cdn/...), also in-process for tests.
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Data.Sqlite;

public static class GameServerHost
{
	public const string MASTER_FILE = "master.sqlite", USER_FILE = "user.sqlite";

	public static WebApplication Start(string url, string dataDir = null)
	{
		dataDir = Path.GetFullPath(dataDir ?? Path.Combine(AppContext.BaseDirectory, "data"));
		string built = Path.Combine(Path.GetTempPath(), "gameserver-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(built);
		var files = new Dictionary<string, string> {
			["assets/" + MASTER_FILE] = Build(built, MASTER_FILE, Path.Combine(dataDir, "master.sql")),
			["assets/" + USER_FILE] = Build(built, USER_FILE, Path.Combine(dataDir, "user.sql")),
		};
		var game = new Game(dataDir, files["assets/" + MASTER_FILE]);
		string cdn = Path.Combine(dataDir, "cdn") + Path.DirectorySeparatorChar;
		var types = new FileExtensionContentTypeProvider();

		var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { Args = new[] { "--hostBuilder:reloadConfigOnChange=false" } });
		builder.Logging.ClearProviders();
		builder.WebHost.UseUrls(url);
		var app = builder.Build();
		app.MapPost("/api", async ctx => {
			string reply = game.Handle(await ctx.Request.ReadFormAsync());
			ctx.Response.ContentType = "application/json; charset=utf-8";
			await ctx.Response.WriteAsync(reply);
		});
		app.MapGet("/cdn/{**path}", (string path) => {
			if (files.TryGetValue(path, out var file))
				return Results.File(file, "application/octet-stream");
			string full = Path.GetFullPath(Path.Combine(cdn, path));
			if (!full.StartsWith(cdn) || !File.Exists(full))
				return Results.NotFound();
			return Results.File(full, types.TryGetContentType(full, out var type) ? type : "application/octet-stream");
		});
		app.Lifetime.ApplicationStopped.Register(() => Directory.Delete(built, true));
		app.StartAsync().GetAwaiter().GetResult();
		return app;
	}

	static string Build(string dir, string name, string sqlFile)
	{
		string path = Path.Combine(dir, name);
		using var con = new SqliteConnection("Data Source=" + path + ";Pooling=False");
		con.Open();
		using var cmd = con.CreateCommand();
		cmd.CommandText = File.ReadAllText(sqlFile);
		cmd.ExecuteNonQuery();
		return path;
	}
}
