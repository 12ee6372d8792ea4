/*
 * Plays a reward commercial movie clip as a dialog. Open instantiates the prefab, shows it and
 * starts the "DisPlay" label. CloseDialog plays "Out" and waits each frame until the clip reaches
 * "Idling" before calling the given action. Taps are ignored while the view is up.
 */
using System;
using UnityEngine;
using Qualaro.Unity.Base;
using pumpkin.display;
using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Utils;
using System.Collections;

namespace App.Common.Dialog
{
    public class RewardCMView : QUALARO_Dialog
    {
        [SerializeField]
        QUALARO_MovieClipBehaviour _rewardCm;

        System.Action _callBack;

        public RewardCMView()
        {

        }

        /// <summary>
        /// Left empty, so taps neither reach the base handling nor close the view.
        /// </summary>
        override public void OnTap(GameObject target)
        {
        }

        public void SetDialog()
        {
           _rewardCm.movieClip.gotoAndPlay("DisPlay");
        }

        /// <summary>
        /// Only one pending action is kept; a second call before the first animation ends replaces
        /// it.
        /// </summary>
        public void CloseDialog(System.Action callBack = null)
        {
            _callBack = callBack;
            StartCoroutine(CloseAnimation());
        }

        /// <summary>
        /// Polls once per frame; if the clip never reaches the "Idling" label, the loop never ends
        /// and the action is never called.
        /// </summary>
        public IEnumerator CloseAnimation()
        {
            _rewardCm.movieClip.gotoAndPlay("Out");
            
            
            while(_rewardCm.movieClip.currentLabel != "Idling"){
                yield return null;
            }
            // closeメソッドを割り当てる。
            if (_callBack != null)
            {
                _callBack.Invoke();
            }
        }

        /// <summary>
        /// Exposes the clip's current label so callers can poll the animation state.
        /// </summary>
        public string getLabel
        {
            get 
            { 
                return _rewardCm.movieClip.currentLabel;
            }
        }
        
        /// <summary>
        /// Uses Show rather than ShowDefault; the tm parameter is not used.
        /// </summary>
        public static RewardCMView Open(QUALARO_Window.WindowDelegate callback = null,
                                        Transform tm = null)
        {
            //ポップアップを生成する
            GameObject go = QUALARO_Resourcse.InstantiateObject("Prefabs/Dialog/RewardCMView", QUALARO_Window.windowParent);
            RewardCMView rewardCMView = go.GetComponent<RewardCMView>();

            rewardCMView.windowDelegate = callback;
            
            rewardCMView.Show();
            rewardCMView.SetDialog();
            
            return rewardCMView;
        }
    }
}
