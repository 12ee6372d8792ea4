// The Qualaro framework: actions, fonts, dialogs and the touch lock, driven frame by frame.
using System.Collections.Generic;
using System.IO;
using App.Common.Display.Controls;
using App.Common.Global;
using pumpkin.display;
using pumpkin.src;
using Qualaro.Unity.Base;
using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Native;
using Qualaro.Unity.Native.Module;
using Qualaro.Unity.Utils;
using UnityEngine;
using Xunit;

/// <summary>
/// No constructor starts the game here. Each test builds only the objects it drives.
/// </summary>
public class FrameworkTests : GameTest {
	[Fact]
	public void ActionMovesFadesAndScalesOverFramesAndCallsBackOnce () {
		var go = new GameObject ("Widget");
		UIWidget widget = go.AddComponent<UIWidget> ();
		var calls = new List<string> ();
		// Three 0.5 s actions run at once. At 0.25 s each is partway and none has called back. A
		// second later each holds its end value and has called back once, in the order started.
		QUALARO_Action.MoveTo (go, new QUALARO_ActionParameter { duration = 0.5f, to = new Vector3 (100f, 0f, 0f), callback = t => calls.Add ("move") });
		QUALARO_Action.FadeTo (go, 0.5f, 0f, 1f, 0f, t => calls.Add ("fade"));
		QUALARO_Action.ScaleTo (go, 0.5f, Vector3.one, new Vector3 (2f, 2f, 2f), 0f, t => calls.Add ("scale"));
		EngineLoop.Run (0.25f);
		Assert.InRange (go.transform.localPosition.x, 1f, 99f);
		Assert.InRange (widget.alpha, 0.01f, 0.99f);
		Assert.Empty (calls);
		EngineLoop.Run (1f);
		Assert.Equal (100f, go.transform.localPosition.x, 3);
		Assert.Equal (0f, widget.alpha, 3);
		Assert.Equal (2f, go.transform.localScale.x, 3);
		Assert.Equal (new[] { "move", "fade", "scale" }, calls);
	}

	[Fact]
	public void BMFontReaderReadsTheFontXmlIntoTheFontTable () {
		// Char 49 is '1', and its xadvance 9 becomes charWidth. cursorMinY is the smallest
		// yoffset, 4, and cursorMaxY the largest yoffset plus height: 4+20 for '0' and 6+18 for
		// '1', both 24.
		var def = new BMFontDefinition {
			fontName = "Digits", size = 24, textures = new Texture[] { new Texture2D (64, 64) },
			fontAsset = new TextAsset ("<font><pages><page id=\"0\" file=\"digits.png\"/></pages><chars>"
				+ "<char id=\"48\" x=\"0\" y=\"0\" width=\"10\" height=\"20\" xoffset=\"1\" yoffset=\"4\" xadvance=\"12\" page=\"0\"/>"
				+ "<char id=\"49\" x=\"10\" y=\"0\" width=\"8\" height=\"18\" xoffset=\"0\" yoffset=\"6\" xadvance=\"9\" page=\"0\"/></chars></font>")
		};
		var font = new BMFontReader ().readFontAsset (def);
		Assert.Equal ("Digits", font.name);
		Assert.Equal (2, font.characters.Count);
		Assert.Equal (9f, font.characters['1'].charWidth);
		Assert.Equal (4f, font.cursorMinY);
		Assert.Equal (24f, font.cursorMaxY);
	}

	[Fact]
	public void MovieClipWrapperPlaysALabelAndReportsItsEnd () {
		var ends = new List<string> ();
		var wrapper = new QUALARO_MovieClipWrapper ();
		wrapper.InitWithResources ("Swfs/Common/uniCommonButton.swf", "Btn_ok");
		wrapper.animationDelegate = (w, label) => ends.Add (label);
		QualaroUnity.updateManager.AddUpdater (wrapper);
		// Plays from Over with Out as the label to report. After a second the delegate has got
		// Out, then animation_stop, and the clip rests on Out.
		wrapper.GotoAndPlay ("Over", "Out");
		Assert.Equal ("Over", wrapper.selfObject.currentLabel);
		Do ("wait 1");
		Assert.Equal (new[] { "Out", "animation_stop" }, ends);
		Assert.Equal ("Out", wrapper.selfObject.currentLabel);
		// played with no label tracked, its stop is reported too
		wrapper.GotoAndPlay ("Over");
		Do ("wait 1");
		Assert.Equal (new[] { "Out", "animation_stop", "animation_stop" }, ends);
	}

	[Fact]
	public void MovieClipBehaviourDropsEveryTrackedLabelOfAStoppedClip () {
		var events = new List<QUALARO_MovieClipBehaviour.MCBBEvent> ();
		var clip = new GameObject ("Clip").AddComponent<QUALARO_MovieClipBehaviour> ();
		var mc = new MovieClip ("Swfs/Common/uniCommonButton.swf", "Btn_ok");
		QualaroUnity.updateManager.AddUpdater (clip);
		clip.GotoAndStop ("Idling", mc);
		// A listener and a target label are registered. Stop with true drops them, so the later
		// GotoAndPlay reports nothing.
		clip.Play (mc, "Over", (e, t) => events.Add (e));
		clip.SetTargetLabel (mc, "Out");
		clip.Stop (mc, true);
		clip.GotoAndPlay ("Over", mc);
		Do ("wait 1");
		Assert.Empty (events);
	}

	[Fact]
	public void AnExternalClipLoadedAgainBeforeItCameIsFreedWithItsLastUser () {
		QUALARO_MovieClipBehaviour.DestroySwfs ();
		string a = "file://" + dataDir + "/a.swf", b = "file://" + dataDir + "/b.swf";
		// Both tables are written with 3 frames. SetExternalSwf is called twice before the engine
		// runs, so b replaces a before either has loaded.
		foreach (string f in new[] { "/a", "/b" }) File.WriteAllText (dataDir + f + ".swf.json", "{ \"S\": { \"frames\": 3 } }");
		var clip = new GameObject ("External").AddComponent<QUALARO_MovieClipBehaviour> ();
		clip.SetExternalSwf (a, "S");
		clip.SetExternalSwf (b, "S");
		EngineLoop.RunUntilIdle ();
		// Reading 3 frames shows b's table was loaded from the file written above.
		Assert.Equal (3, new MovieClip (b, "S").totalFrames);
		GameObject.Destroy (clip.gameObject);
		EngineLoop.Frame ();
		Assert.Equal (1, new MovieClip (b, "S").totalFrames); // b's table is unloaded
		QUALARO_MovieClipBehaviour.DestroySwfs ();
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void APermissionAskedFromAPermissionsAnswerIsAnsweredToo () {
		QUALARO_NativeLink.Init ();
		var system = QUALARO_NativeLink.GetModule<QUALARO_SystemModule> ();
		var grants = new List<int> ();
		system.RequestPermission (NativePermission.READ_EXTERNAL_STORAGE, (p, r) => {
			grants.Add (r);
			// Asked from inside the first answer. Both answers must arrive, each with 0.
			if (grants.Count == 1) system.RequestPermission (NativePermission.READ_EXTERNAL_STORAGE, (p2, r2) => grants.Add (r2));
		});
		EngineLoop.RunUntilIdle ();
		Assert.Equal (new[] { 0, 0 }, grants);
	}

	[Fact]
	public void CheckFilesWithNoFolderDownloadsEveryAsset () {
		QUALARO_NativeLink.Init ();
		StartServer ();
		var events = new List<QUALARO_AssetManager.Type> ();
		QUALARO_AssetManager.serverOrigin = URL.CDN_ORIGIN;
		// With a null folder every asset in the info file is fetched, and COMPLETE is the last
		// event reported.
		QUALARO_AssetManager.CheckFiles (t => events.Add (t), null, URL.CDN_ORIGIN + "assets/assets_info_puzz2.json");
		EngineLoop.RunUntilIdle ();
		Assert.Equal (QUALARO_AssetManager.Type.COMPLETE, events[^1]);
		Assert.True (File.Exists (Path.Combine (dataDir, "assets/ab/00/chara11001")));
	}

	[Fact]
	public void UniSwfButtonPlaysOverAndOutAndItsTapReachesTheDialogUnlessLocked () {
		var events = new List<string> ();
		QUALARO_Dialog dialog = QUALARO_Dialog.ShowWithDefault ("DialogS_OKC", "", "", (type, window) => events.Add (type));
		Do ("wait 1");
		const string path = "WindowParent/DialogS_OKC(Clone)/ContentRoot/BtnCancel";
		GameObject go = GameObject.Find (path);
		var button = go.GetComponent<UniSwfButton> ();
		var trigger = go.GetComponent<UIEventTrigger> ();
		var labels = new List<string> ();
		EventDelegate.Add (trigger.onPress, () => labels.Add (button.movieClip.currentLabel));
		EventDelegate.Add (trigger.onRelease, () => labels.Add (button.movieClip.currentLabel));
		Assert.Contains ("BtnCancel <Idling>", Screen ("WindowParent"));
		// the lock counts: two locks and one unlock keep it
		QUALARO_TouchInterceptor.Lock ();
		QUALARO_TouchInterceptor.Lock ();
		QUALARO_TouchInterceptor.Unlock ();
		// The lock is still held, so the tap is refused with "not touchable now". No press or
		// release reaches the button, and the dialog has reported only "opened".
		Do ("tap " + path);
		Assert.Contains ("not touchable now", Output);
		Assert.Empty (labels);
		Assert.Equal (new[] { "opened" }, events);
		QUALARO_TouchInterceptor.Unlock ();
		// Unlocked, the press shows Over and the release Out. A second later the dialog has
		// closed, and since cancel was tapped, isLastTapOk is false.
		Do ("tap " + path);
		Assert.Equal (new[] { "Over", "Out" }, labels);
		Do ("wait 1");
		Assert.Equal (new[] { "opened", "closed" }, events);
		Assert.False (dialog.isLastTapOk);
	}
}
