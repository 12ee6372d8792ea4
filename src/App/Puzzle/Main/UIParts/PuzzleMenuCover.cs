/*
 * A pause-menu cover that is shown and hidden by moving it between two fixed positions rather than
 * toggling it active. It also sets its description text and shows or hides its close button. Init
 * stores the parent UI container.
 */
using UnityEngine;
using Qualaro.Unity.Display;
using Qualaro.Unity.Event;
using App.Common.Global;
using App.Common.Display.Controls;

namespace App.Puzzle.Main.UIParts
{
    /// <summary>ポーズメニュー用のメニュービュー.</summary>
	public class PuzzleMenuCover : QUALARO_View
	{
		[SerializeField] UILabel _lblDescription;
		[SerializeField] UniSwfButton _btnClose;

		private PuzzleContainerUI _parentContainer;


		public PuzzleMenuCover(){}
		
		
		public void Init(PuzzleContainerUI parent)
		{
			_parentContainer = parent;
		}
		
		public void SetDisplay(bool value)
		{
			// 裏画面はUIと一緒にアニメさせるため、SetActiveを操作せず座標位置だけで隠す
			if (value){
				transform.localPosition = new Vector2(0,  -20);
			}else{
				transform.localPosition = new Vector2(0,  -200);
			}
		}
		
		public void SetText(string text)
		{
			_lblDescription.text = text;
			// Resizes the label to fit the new text.
			_lblDescription.MakePixelPerfect();
		}
		
        /// <summary>閉じるボタンの表示判定.</summary>
        public void SetBtnDisplay(bool value)
        {
        	// Only the close button's GameObject is toggled; the cover itself stays where
        	// SetDisplay put it.
        	_btnClose.gameObject.SetActive(value);
        }
	}
}
