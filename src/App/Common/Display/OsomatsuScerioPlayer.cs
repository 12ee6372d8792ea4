using System;
using UnityEngine;
using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Utils;

namespace App.Common.Display
{
	/// <summary>Plays a scenario text over the screen (view file Prefabs/Common/ScenarioPlayer): a line per tap, then calls back.</summary>
	public class OsomatsuScerioPlayer : MonoBehaviour
	{
		[SerializeField] private UILabel _lblText;

		private string[] _lines;
		private int _index;
		private Action _onEnd;

		public static void Create(string text, Action onEnd)
		{
			OsomatsuScerioPlayer player = QUALARO_Resourcse.InstantiateObject("Prefabs/Common/ScenarioPlayer", QUALARO_Window.windowParent).GetComponent<OsomatsuScerioPlayer>();
			player._lines = text.Replace("\r", "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
			player._onEnd = onEnd;
			player.OnClick();
		}

		/// <summary>A tap: the next line, or the end after the last.</summary>
		private void OnClick()
		{
			if (_index < _lines.Length)
			{
				_lblText.text = _lines[_index++];
				return;
			}
			Destroy(gameObject);
			if (_onEnd != null)
				_onEnd();
		}
	}
}
