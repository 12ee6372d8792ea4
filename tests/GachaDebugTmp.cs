using System.IO;
using App.Common.Data;
using App.Common.Global;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
public class GachaDebugTmp : GameTest {
	[Fact]
	public void Dbg () {
		StartServer ();
		SceneManager.LoadNow ("Title");
		Do ("wait 6");
		Do ("tap TitleMainView/Panel/BtnStart");
		Do ("type WindowParent/RegNewDialog/ContentRoot/InputNickname ミナト");
		UICamera.Tap (GameObject.Find ("WindowParent/RegNewDialog/ContentRoot/BtnOK"));
		string s = ""; int last = -1; var lastData = AppData.itemData;
		for (int i = 0; i < 600; i++) { EngineLoop.Frame (); if (AppData.itemData.coin != last || AppData.itemData != lastData) { last = AppData.itemData.coin; lastData = AppData.itemData; s += i + " " + SceneManager.GetActiveScene ().name + " coin=" + last + "\n"; } }
		s += "map coin=" + AppData.itemData.coin + " 1002=" + AppData.itemData.matsuFree + "\n";
		Do ("load Gacha");
		s += "gacha coin=" + AppData.itemData.coin + "\n";
		API.GetMainData ((r, t) => { s += "main " + r + " coin=" + AppData.itemData.coin + "\n"; });
		EngineLoop.RunUntilIdle ();
		File.WriteAllText ("/tmp/gdbg.txt", s + Output);
	}
}
