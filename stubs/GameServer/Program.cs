// Game server stand-in: command-line start, `dotnet run --project stubs/GameServer -- --urls http://127.0.0.1:5080`.
int i = Array.IndexOf(args, "--urls");
string url = i >= 0 && i + 1 < args.Length ? args[i + 1] : "http://127.0.0.1:5080";
var app = GameServerHost.Start(url);
Console.WriteLine("game server stand-in listening on " + url);
app.WaitForShutdown();
