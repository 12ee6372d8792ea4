// The start: the player loads a scene, answers tree and quit.
using System.IO;
using Xunit;

public class PlayerTests : GameTest {
	[Fact]
	public void StartsTheNamedSceneAndAnswersTreeAndQuit () {
		string script = Path.Combine (dataDir, "script.txt");
		File.WriteAllText (script, "tree\nquit\ntree\n");
		Assert.Equal (0, Player.Main (new[] { "NoSuchScene", "--script", script }));
		Assert.Contains ("scene NoSuchScene: no view file", Output);
		Assert.Equal (1, Output.Split ("> tree").Length - 1);
		Assert.Contains ("> quit", Output);
	}
}
