/*
 * Shows a pop-up with a bonus logo animation and a bonus score. Show builds it from a prefab under
 * the shared window parent and stores the callback without opening it. The owner then sets the
 * score with Setup and opens the pop-up. On opening, the logo clip plays from its Play label
 * together with a sound effect.
 */
namespace App.PuzzleResult.Main
{
    using UnityEngine;
    using System.Collections;
    using System.Collections.Generic;
    using Qualaro;
    using Qualaro.Unity.Base;
    using Qualaro.Unity.Display;
    using Qualaro.Unity.Display.Window;
    using Qualaro.Unity.Utils;
    using App.Common.Display;
    using App.Common.Factory;
    using App.Common.Global;
    using App.Common.Master;
    using App.Common.Data;
    using App.Common.Utils;

    public class PuzzleResultBonus : QUALARO_Dialog
    {
        /// <summary>ボーナスロゴ.</summary>
        [SerializeField]
        private QUALARO_MovieClipBehaviour _bonusSwf = null;
        /// <summary>ボーナススコア.</summary>
        [SerializeField]
        private QUALARO_TextureLabel _texLabel = null;
		
        #region MonoBehaviourSelfProcess

        /// <summary>
        /// インスタンス生成.
        /// </summary>
		/// <param name="callback">コールバック</param>
        public static PuzzleResultBonus Show(QUALARO_Window.WindowDelegate callback = null)
        {
            // The view is only created here, not opened, so the caller decides when and how it
            // appears.
            GameObject obj = QUALARO_Resourcse.InstantiateObject("Prefabs/Puzzle/PuzzleResultBonusView", QUALARO_Window.windowParent);
            PuzzleResultBonus view = obj.GetComponent<PuzzleResultBonus>();
            
            view.windowDelegate = callback;
			view.isFade = false;
            return view;
        }
		
        #endregion // MonoBehaviourSelfProcess

        #region Publics

        /// <summary>
        /// セットアップ.
        /// </summary>
		/// <param name="score">ボーナススコア</param>
        public IEnumerator Setup(int score)
        {
            // The score is written with thousands separators, so 12345 shows as 12,345. The
            // coroutine then yields one frame before it ends.
            _texLabel.text = string.Format("{0:#,0}", score);
			
            yield return null;
        }
        #endregion // Publics

        #region MovieClip
        protected override void _OnOpened()
        {
            // The logo and sound start before the base open handling runs.
            _bonusSwf.movieClip.gotoAndPlay ("Play");
            AppSound.PlaySE (AppSound.SEType.PzlResultOmbonusLogo);
            base._OnOpened ();
        }
        #endregion
    }
}
