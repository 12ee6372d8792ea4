/*
 * Shows the combo counter as three digit clips inside "ComboMC" and cycles it through Start, a
 * hold and Out. Awake starts a coroutine that waits for movieClip, caches the digit clips and
 * idles. Show sets the digits and position by digit count and plays "Start". Its "Start_end" event
 * triggers _Out, which waits 2.5 s and plays "Out". "Out_end" returns the clip to Idling and
 * clears showing. Show needs the digit clips cached first.
 */
using UnityEngine;
using System.Collections;
using Qualaro.Unity.Base;
using pumpkin.display;
using App.Puzzle.Main;

namespace App.Puzzle.Views
{
	#region(component){1}
	public class PuzzleComboView : QUALARO_MovieClipBehaviour
	{
		#region{field}

		private MovieClip	_comboMc	= null;
		private MovieClip[]	_numberMcs	= null;

		private bool		_isShowing	= false;
		private int			_lastCombo	= 0;
		private bool		_isPlay		= false;

		private int			_nowCombo	= 1;
		
		

		#endregion

		#region{property}
		
		public bool					showing					{ get { return _isShowing;} }

		#endregion

		#region{Event}

		#region(Awake){1}

		public override void Awake ()
		{
			base.Awake ();
			
			StartCoroutine(_InitObjects());
		}
		
		public override void OnDestroy ()
		{
		}
		
		private IEnumerator _InitObjects()
		{
			//まずはpuzzle_comboの準備が終わるのを待つ
			while(movieClip == null)
			{
				yield return null;
			}
			
			_comboMc		= movieClip.getChildByName<MovieClip>("ComboMC");
			// The order is hundreds, tens, ones, so index 0 is the leftmost digit.
			_numberMcs		= new MovieClip[]{
				_comboMc.getChildByName<MovieClip>("Num100"),
				_comboMc.getChildByName<MovieClip>("Num10"),
				_comboMc.getChildByName<MovieClip>("Num1"),
			};
			
			_Idling();
		}

		#endregion

		public override void OnUpdate(float delta)
		{
			base.OnUpdate(delta);
		}

		protected override void _OnAnimationEnded(MovieClip mc, string label)
		{
			base._OnAnimationEnded(mc, label);
			
			if(label.Equals("Start_end"))
			{
				StartCoroutine(_Out());
			}else
				if(label.Equals("Out_end"))
			{
				_Idling();
			}
		}

		public void Show(int combo)
		{
			_nowCombo = combo;
			_Start();
		}
		#endregion
		
		#region{Private}
		private void _Idling()
		{
			_isShowing = false;
			GotoAndStop("Idling");
		}
		
		private void _Start()
		{
			//桁数が変わるとコンボ表示位置が変わるので位置調整
			if(_nowCombo < 10)
			{
				this.transform.localPosition = new Vector3(-83, 208, 0);
				_numberMcs[0].gotoAndStop("Empty");
				_numberMcs[1].gotoAndStop("Empty");
				_numberMcs[2].gotoAndStop(_nowCombo.ToString());
			}else
			if(_nowCombo < 100)
			{
				this.transform.localPosition = new Vector3(-65, 212, 0);
				string combo = _nowCombo.ToString();
				_numberMcs[0].gotoAndStop("Empty");
				_numberMcs[1].gotoAndStop(combo[0].ToString());
				_numberMcs[2].gotoAndStop(combo[1].ToString());
			}else
			{
				this.transform.localPosition = new Vector3(-48, 216, 0);
				string combo = _nowCombo.ToString();
				_numberMcs[0].gotoAndStop(combo[0].ToString());
				_numberMcs[1].gotoAndStop(combo[1].ToString());
				_numberMcs[2].gotoAndStop(combo[2].ToString());
			}

			_isShowing = true;
			GotoAndPlay("Start", movieClip, "Start_end");
		}

		private IEnumerator _Out()
		{
			//コンボ処理が来てもフラグ処理
			if(_isPlay) yield break;
			_isPlay = true;

			yield return new WaitForSeconds(2.5f);

			_isPlay = false;
			GotoAndPlay("Out", movieClip, "Out_end");
		}
		#endregion
	}
	#endregion(component)
}
