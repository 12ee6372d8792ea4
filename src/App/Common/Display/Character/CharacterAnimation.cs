/*
 * Unity behaviour that shows a character by owning a CharacterAnimationMCWrapper and adding its
 * display object to this behaviour's movie clip once that clip exists. Per-frame updates are
 * forwarded to the wrapper, and the action calls map onto its jump animations. A skill flag, set
 * by SkillBefore and cleared only by SkillCutinAfter, blocks the other actions while a skill runs.
 * SetData or SetDataInGacha must be called before the action methods, which use the wrapper
 * without a null check.
 */
using App.Common.Utils;
using App.Common.Data;
using Pandora.Easing;
using pumpkin.display;
using UnityEngine;
using Qualaro.Unity.Base;
using Qualaro.Unity.Sound;
using Qualaro.Unity.Utils;
using System;
using System.Collections;

namespace App.Common.Display.Character
{
    public class CharacterAnimation : QUALARO_MovieClipBehaviour
    {
        private CharacterAnimationMCWrapper _characterMc;

        /// <summary>
        /// True from SkillBefore until SkillCutinAfter; while set, NormalAction, BreakPiece, Clear
        /// and further SkillBefore calls return without effect.
        /// </summary>
        private bool _skillPlaying = false;

        public CharacterAnimation()
        {

        }

        /// <summary>
        /// -1 means no wrapper has been created yet, or Cleanup has run since.
        /// </summary>
        public int characterId
        {
            get
            {
                return _characterMc == null ? -1 : _characterMc.characterId;
            }
        }

        /// <summary>
        /// Direction 0 selects the left skill cut-in in the wrapper and any other value the right;
        /// the setter is ignored until a wrapper exists.
        /// </summary>
        public int direction
        {
            get
            {
                return _characterMc == null ? 0 : _characterMc.direction;
            }
            set
            {
                if (_characterMc != null)
                {
                    _characterMc.direction = value;
                }
            }
        }

        override public void Awake()
        {
            base.Awake();
        }

        public static CharacterAnimation Create(int characterId, int evolution, Transform parent = null)
        {
            //キャラアニメを生成
            GameObject go = QUALARO_Resourcse.InstantiateObject("Prefabs/Character/CharacterAnimation", parent);
            CharacterAnimation characterAnimation = go.GetComponent<CharacterAnimation>();
            characterAnimation.SetData(characterId, evolution);
            return characterAnimation;
        }

        /// <summary>
        /// After this, the next SetData creates and attaches a fresh wrapper.
        /// </summary>
        public void Cleanup()
        {
            if (_characterMc != null)
            {
                _characterMc.Destroy();
                _characterMc = null;
            }
        }

        /// <summary>
        /// The first call creates the wrapper, which already loads the id, and then SetData runs
        /// again with the same id, so only the stop frame for the evolution is set. Later calls
        /// reload the asset only when the id changes.
        /// </summary>
        public void SetData(int id, int evolution)
        {
            if (_characterMc == null)
            {
                _characterMc = CharacterAnimationMCWrapper.Create(id, evolution);
                StartCoroutine(_AddCharacterMc());
            }

            _characterMc.SetData(id, evolution);
        }
        
        /// <summary>
        /// Passes mustResetId, so the asset reloads even when the id is unchanged; on the first
        /// call it is therefore loaded twice.
        /// </summary>
        public void SetDataInGacha(int id, int evolution)
        {
            if (_characterMc == null)
            {
                _characterMc = CharacterAnimationMCWrapper.Create(id, evolution);
                StartCoroutine(_AddCharacterMc());
            }

            _characterMc.SetData(id, evolution, true);
        }

        /// <summary>
        /// Waits frame by frame for the base behaviour's movieClip, then attaches the wrapper's
        /// object only if it has no parent yet, so an object the wrapper already re-parented itself
        /// is not added twice.
        /// </summary>
        protected IEnumerator _AddCharacterMc()
        {
            while (movieClip == null)
            {
                yield return null;
            }

            if (_characterMc != null && _characterMc.selfObject != null && _characterMc.selfObject.parent == null)
            {
                movieClip.addChild(_characterMc.selfObject);
            }
        }

        override public void OnUpdate(float delta)
        {
            base.OnUpdate(delta);
            if (_characterMc != null)
            {
                _characterMc.OnUpdate(delta);
            }
        }

        /// <summary>
        /// Jumps to the wrapper's "Stop" label for num, e.g. 2 gives "Stop2".
        /// </summary>
        public void SetStop(int num)
        {
            _characterMc.SetStop(num);
        }

        public void NormalAction()
        {
            if (_skillPlaying) return;
            _characterMc.NormalAction();
        }

        public void BreakPiece()
        {
            if (_skillPlaying) return;

            _characterMc.BreakPiece();
        }

        public void SkillBefore(Action jumpEndCallback = null)
        {
            if (_skillPlaying) return;
            _skillPlaying = true;
            _characterMc.SkillBefore(jumpEndCallback);
        }

        /// <summary>
        /// Clears the skill flag unconditionally, even if no skill was started.
        /// </summary>
        public void SkillCutinAfter()
        {
            _skillPlaying = false;
            _characterMc.SkillCutinAfter();
        }

        public void Clear()
        {
            if (_skillPlaying) return;
            _characterMc.Clear();
        }
        
        /// <summary>
        /// Returns Vector2.zero when no wrapper exists.
        /// </summary>
        public Vector2 GetImageSize()
        {
            if (_characterMc != null)
            {
                return new Vector2(_characterMc.selfObject.width, _characterMc.selfObject.height);
            }else{
                return Vector2.zero;
            }
        }
        
        public void SetImageAlpha(float alpha)
        {
            if (_characterMc != null)
            {
                _characterMc.selfObject.alpha = alpha;
            }
        }
    }
}
