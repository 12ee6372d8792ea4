/*
 * Shows score progress as a bar with star markers. Init places each "StarN" child along the bar at
 * its ratio and hides stars beyond the ratio list. SetScoreGame fills the bar and, the first time
 * a star threshold is met, plays the star action and switches that star's sprite on. The
 * thresholds are score1, score2 and maxScore.
 */
using UnityEngine;
using System.Collections.Generic;

using Qualaro.Unity.Display;
using Qualaro.Unity.Event;
using Qualaro.Unity.Utils;

using App.Common.Display;

namespace App.Puzzle.Main.UIParts
{
	/// <summary>スコアゲージ.</summary>
	public class PuzzleScoreGage : QUALARO_View {
		[SerializeField] private PuzzleStarAction _starAction;

		private UIProgressBar _progress;
		private List<UISprite> _sprStars;
		private int _score1;
		private int _score2;
		private int _maxScore;
		private float[] _starRatios;
		private List<bool> _starFlg;

		public PuzzleScoreGage(){}
		
		public void Init (float[] starRatios, int score1, int score2, int maxStarScore) {
			_score1 = score1;
			_score2 = score2;
			_maxScore = maxStarScore;
			_starRatios = starRatios;
			_progress = GetComponent<UIProgressBar> ();
			var width = _progress.foregroundWidget.width;
			_sprStars = new List<UISprite> ();
			_starFlg = new List<bool>();
			var index = 0;

			Transform starTransform = null;
			while (true) {

				// Stops at the first missing "StarN" child, so star children must be numbered
				// without gaps from Star1.
				starTransform = transform.Find ("Star" + (index + 1));
				if (starTransform == null) {
					break;
				}

				if (index < starRatios.Length) {
					var sprite = starTransform.GetComponent<UISprite> ();
					// x = width × ratio − width / 2, so with width 200 and ratio 0.5 the star sits
					// at 0, the centre of the bar.
					QUALARO_GOUtil.SetPosition (sprite.gameObject, width * starRatios [index] - width / 2f, starTransform.localPosition.y);
					_sprStars.Add(sprite);
					_starFlg.Add(false);
				} else {
					starTransform.gameObject.SetActive(false);
				}
				index++;
			}
		}
		
		public void SetScoreGame (int score) {
			// The fill is clamped to 1; a score of 1500 against a maximum of 1000 shows a full
			// bar.
			var gageValue = score / (float)_maxScore;
			if(gageValue > 1f)
			{
				gageValue = 1f;
			}
			_progress.value = gageValue;
			var len = _starRatios.Length;
			for (var i = 0; i < len; i++) {
				var reached = false;
				// Only indexes 0 to 2 have thresholds, and the flag check means each star fires
				// once; ratio entries beyond three are placed but never lit.
				if(i == 0 && _starFlg[i] == false)
				{
					if (_score1 <= score) {
						reached = true;
					}
				}
				else if (i == 1 && _starFlg[i] == false)
				{
					if (_score2 <= score) {
						reached = true;
					}
				}
				else if (i == 2 && _starFlg[i] == false)
				{
					if (_maxScore <= score) {
						reached = true;
					}
				}

				if(reached == true)
				{
					_starFlg[i] = true;
					var sp = _sprStars[i];
					// The sprite switches to the lit star only when the star action calls back,
					// not at once.
					_starAction.Setup(sp.transform.localPosition, (obj)=>{
						sp.spriteName = "20_star_on";
					}, i+1);

					var sprite = transform.Find("Star" + (i+1)).gameObject.GetComponent<UISprite>();
					sprite.depth = i + 3 * 35 + 1;

				}
			}
		}
	}
}
