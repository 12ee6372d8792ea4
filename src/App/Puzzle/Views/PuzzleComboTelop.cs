/*
 * Plays a combo telop whose animation label and sound effect depend on the combo count, then hides
 * itself. Awake waits for the clip's movieClip to exist, then deactivates and centres the object.
 * Show reactivates it and runs a coroutine that plays the chosen label. The coroutine then waits
 * until the clip is back on "Idling", waits 0.3 s more, invokes the callback and deactivates.
 * Counts below 3 skip the animation, but the callback still runs one frame later.
 */
using UnityEngine;
using System.Collections;
using Qualaro.Unity.Base;
using Qualaro.Unity.Display;
using Qualaro.Unity.Event;
using App.Common.Global;
using App.Puzzle.Main;

namespace App.Puzzle.Views
{
	#region(window){1}
	public class PuzzleComboTelop : QUALARO_View
	{
		#region{field}
		
		[SerializeField]
		private QUALARO_MovieClipBehaviour	_comboTelopAnimation = null;
		
		private string	_prevLabel = string.Empty;

		#endregion
		
		#region{Unityevent}
		#region[Awake]
		
		protected override void Awake()
		{
			base.Awake();
			StartCoroutine(_AwakeInternal());
		}
		
		private IEnumerator _AwakeInternal()
		{
			// A do-while yields at least one frame even when movieClip is already set.
			do
			{
				yield return null;
			} while(_comboTelopAnimation.movieClip == null);

			this.gameObject.SetActive(false);
			this.transform.localPosition = new Vector2(0, 0);
		}

		#endregion

		#endregion

		/// <summary>
		/// コンボ数によってテロップアニメーション再生.
		/// </summary>
		public void Show(int combo, System.Action callback = null)
		{
			this.gameObject.SetActive(true);
			StartCoroutine(_ShowInternal(combo, callback));
		}

		private IEnumerator _ShowInternal(int combo, System.Action callback)
		{
			string label = "Telop";
			AppSound.SEType seType = AppSound.SEType.PzlUCombAnime01;
			// Tiers are three wide: 3–5 → Telop1, 6–8 → Telop2, 9–11 → Telop3, 12–14 → Telop4, 15+
			// → Telop5; for example, combo 7 plays Telop2 with PzlUCombAnime02.
			if(3 <= combo && combo <= 5)
			{
				label = "Telop1";
				seType = AppSound.SEType.PzlUCombAnime01;
			}else
			if(6 <= combo && combo <= 8)
			{
				label = "Telop2";
				seType = AppSound.SEType.PzlUCombAnime02;
			}else
			if(9 <= combo && combo <= 11)
			{
				label = "Telop3";
				seType = AppSound.SEType.PzlUCombAnime03;
			}else
			if(12 <= combo && combo <= 14)
			{
				label = "Telop4";
				seType = AppSound.SEType.PzlUCombAnime04;
			}else
			if(15 <= combo)
			{
				label = "Telop5";
				seType = AppSound.SEType.PzlUCombAnime05;
			}else
				//何もなしならreturn
			{
				// The one-frame yield means the callback never runs synchronously inside Show.
				yield return null;
				if(callback != null)
				{
					callback();
				}
				this.gameObject.SetActive(false);
				yield break;
			}

			_comboTelopAnimation.GotoAndPlay(label, null, string.Empty);
			AppSound.PlaySE(seType);
			// The telop is done once its timeline returns to "Idling".
			while(_comboTelopAnimation.movieClip.currentLabel.Equals("Idling") == false)
			{
				yield return null;
			}
			yield return new WaitForSeconds(0.3f);

			if(callback != null)
			{
				callback();
			}

			this.gameObject.SetActive(false);
		}
	}
	#endregion(window)
}
