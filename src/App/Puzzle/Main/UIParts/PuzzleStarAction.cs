/*
 * Plays the star-earned effect by cloning a template movie clip, so several stars can fly at the
 * same time. Start parks the template on "Idling". Setup clones the template under the same parent
 * and starts a coroutine. The coroutine plays "Display", waits for the "Move" label, tweens the
 * clone to an offset target, and then waits for "Landing". It then hands the clone to the callback
 * and destroys it. A sound effect plays on display and another after the tween.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Qualaro.Unity.Base;
using Qualaro.Unity;

namespace App.Puzzle.Main.UIParts
{
	/// <summary>
	/// 星獲得アクション.
	/// </summary>
	public class PuzzleStarAction : QUALARO_MonoBehaviour
	{
		//------------------------------------------------
		// 変数宣言
		//------------------------------------------------
		[SerializeField]
		private QUALARO_MovieClipBehaviour _movieCilp;
		

		/// <summary>
		/// 初期化.
		/// </summary>
		void Start()
		{
			// The template itself never animates; only clones made in Setup do.
			_movieCilp.movieClip.gotoAndStop("Idling");
		}


		/// <summary>
		/// セットアップ.
		/// </summary>
		public void Setup(Vector2 pos, System.Action<GameObject> callback = null, int starNum = 1)
		{
			//クローンを作る
			GameObject clone = GameObject.Instantiate(_movieCilp.gameObject);
			// The clone shares the template's parent, so the tween target is read in that same
			// local space, starting from the origin.
			clone.transform.parent = _movieCilp.transform.parent;
			clone.transform.localScale = new Vector3(1f, 1f, 1f);
			clone.transform.localPosition = new Vector2(0, 0);
			QUALARO_MovieClipBehaviour clip = clone.GetComponent<QUALARO_MovieClipBehaviour>();

			StartCoroutine( _PlayAnim(clip, pos, callback, starNum) );
		}



		private IEnumerator _PlayAnim(QUALARO_MovieClipBehaviour clip, Vector2 pos, System.Action<GameObject> callback = null, int starNum = 1)
		{
			//SWF上で出現→移動のステートに入るまで待つ
			clip.movieClip.gotoAndPlay("Display");
			App.Common.Global.AppSound.PlaySE(App.Common.Global.AppSound.SEType.PzlStar1);
			while(clip.movieClip.currentLabel != "Move")
			{
				yield return null;
			}

			//移動を開始
			bool finishFlg = false;
			// Fixed offsets move the target; for example pos (100, 0) becomes (12, 233.5).
			pos.x -= 88f;
			pos.y += 233.5f;
			TweenPosition tw = clip.GetComponent<TweenPosition>();
			tw.from = new Vector2(0, 0);
			tw.to = pos;
			// Set replaces any earlier onFinished delegates on this tween, so only this
			// coroutine's flag is raised.
			EventDelegate.Set(tw.onFinished, delegate 
			{
				finishFlg = true;
			});
			// Resetting before enabling makes the tween start from the new from value rather than
			// where it last stopped.
			tw.ResetToBeginning();
			tw.enabled = true;
			tw.Play(true);

			while(!finishFlg)
			{
				yield return null;
			}

			//SWF上で着弾→削除のステートに入るまで待つ
			App.Common.Global.AppSound.PlaySE(App.Common.Global.AppSound.SEType.PzlStar2);
			while(clip.movieClip.currentLabel != "Landing")
			{
				yield return null;
			}

			// The callback receives the clone while it still exists.
			if(callback != null)
			{
				callback(clip.gameObject);
			}
			clip.movieClip.gotoAndStop("Idling");

			//消去
			GameObject.Destroy(clip.gameObject);

			yield return null;
		}
	} 
} 
