/*
 * Wraps one character movie clip and drives its "JumpMC" child as a small state machine. The clip
 * is loaded from an asset bundle (normal mode, _characterKind -1) or from a shared map swf (map
 * mode, kind from the character master). Action methods start a jump segment and store the label
 * that ends it. OnUpdate watches for that label each frame and chooses the next segment: F1 and F3
 * lead to a random N loop, F2 leads to the skill cut-in, and F4 repeats. A callback given to
 * SkillBefore runs once, when the cut-in starts.
 */
using App.Common.Utils;
using App.Common.Data;
using Qualaro.Unity.Base;
using Pandora.Easing;
using pumpkin.display;
using System;

using pumpkin.swf;
using Qualaro.Unity.Utils;
using App.Common.Puzzle;
using UnityEngine;

namespace App.Common.Display.Character
{
    public class CharacterAnimationMCWrapper : QUALARO_MovieClipWrapper
    {
		int _characterId;
        private int _evolution;
        /// <summary>
        /// -1 selects normal mode: evolution labels on the "OshimatsuMC" child and the S1 rest
        /// frame. Any other value is the map character kind.
        /// </summary>
        private int _characterKind = -1;
		private MovieClip _jumpMc = null;

        /// <summary>
        /// Label whose arrival on the jump clip makes OnUpdate start the next segment; null
        /// disables the check.
        /// </summary>
        string _jumpMcTargetLabel = string.Empty;
		private int _direction;
        private Action _jumpEndCallback;

        public CharacterAnimationMCWrapper()
        {

        }

        public int characterId
        {
            get
            {
                return _characterId;
            }
        }

        public int evolution
        {
            get
            {
                return _evolution;
            }
        }

        public int direction
        {
            get
            {
                return _direction;
            }
            set
            {
                _direction = value;
            }
        }

        /// <summary>
        /// Runs Init before loading, so the jump clip reference and target label start empty; isMap
        /// picks the bundle asset or the shared map swf.
        /// </summary>
        public static CharacterAnimationMCWrapper Create(int characterId, int evolution, bool isMap = false)
        {
            CharacterAnimationMCWrapper characterAnimationMC = new CharacterAnimationMCWrapper();
            characterAnimationMC.Init();
            
            if (!isMap)
            {
                characterAnimationMC.SetData(characterId, evolution);//通常
            }
            else
            {
                characterAnimationMC.SetDataMap(characterId, evolution);//マップ用
            }
            
            return characterAnimationMC;
        }

        override public void Init()
        {
            base.Init();
            
            _jumpMc = null;
            _jumpMcTargetLabel = string.Empty;
        }

        /// <summary>
        /// 通常用
        /// </summary>
        /// <param name="characterId"></param>
        /// <param name="evolution"></param>
        /// <param name="mustResetId"></param>
        public void SetData(int characterId, int evolution, bool mustResetId = false)
        {
            _evolution = evolution;
            _characterKind = -1;
            // Reloads only when the id differs from the stored one, which is 0 on a new wrapper,
            // or when mustResetId is set. Otherwise only the evolution's stop frame changes.
            if (characterId != _characterId || mustResetId)
            {
                _characterId = characterId;
                // Parent, position and scale are saved before the reload and restored afterwards,
                // so the reloaded clip is put back where the old one was.
                DisplayObjectContainer tmpParent = _selfObject == null ? null : _selfObject.parent;
                float tmpX = x;
                float tmpY = y;
                float tmpScaleX = scaleX;
                float tmpScaleY = scaleY;
    
                InitWithAssetBundle(
                    AppAsset.GetCharacterAnimationBundlePath(_characterId),
                    AppAsset.GetCharacterAnimationSwfPath(_characterId),
                    AppAsset.GetCharacterAnimationSymbolName(_characterId)
                );
                _InitJumpMc();
                if (tmpParent != null)
                {
                    AddChildTo(tmpParent, tmpX, tmpY);
                    scaleX = tmpScaleX;
                    scaleY = tmpScaleY;
                }
            }
            // Runs whether or not a reload happened, e.g. evolution 2 stops the main clip at
            // "Stop2".
            SetStop(_evolution);
        }

        public void SetDataMap(int characterId, int evolution)
        {
            _evolution = evolution;
            // The character must exist in the character data, since its master kind is read
            // without a check; the kind is refreshed on every call even when the id is unchanged.
            CharacterInfo characterInfo = AppData.characterData.GetInfoById(characterId);
            _characterKind = characterInfo.master.kind;
            if (characterId != _characterId)
            {
                _characterId = characterId;
                DisplayObjectContainer tmpParent = _selfObject == null ? null : _selfObject.parent;
                float tmpX = x;
                float tmpY = y;
                float tmpScaleX = scaleX;
                float tmpScaleY = scaleY;

                // Every map character uses the same swf and symbol; the kind, applied through the
                // jump clip's frame in _SetOsomatsuMc, tells them apart.
                InitWithResources("Swfs/ChapterCharacter/uniMapCharacter.swf", "MapCharacter");
                _InitJumpMc();
                
                if (tmpParent != null)
                {
                    AddChildTo(tmpParent, tmpX, tmpY);
                    scaleX = tmpScaleX;
                    scaleY = tmpScaleY;
                }
            }
        }

        /// <summary>
        /// Looks up "JumpMC" only while no jump clip is held, then applies the mode's frame and, in
        /// normal mode, parks the jump clip at S1.
        /// </summary>
        protected void _InitJumpMc()
        {
            if (_jumpMc == null)
            {
                _jumpMc = _selfObject.getChildByName<MovieClip>("JumpMC");
            }
            _SetOsomatsuMc();
            _PlayJumpS1();
        }

        protected void _SetOsomatsuMc()
        {
            if (_characterKind == -1)
            {
                MovieClip osomatsuMC = _jumpMc.getChildByName<MovieClip>("OshimatsuMC");
                // Evolution 1 gives "Before", 2 gives "After", and any other value gives "After2".
                string label =  _evolution == 1? "Before" : _evolution == 2? "After" : "After2";
                osomatsuMC.gotoAndStop(label);
            }else{
                // Map mode shows the kind as a two-character label, e.g. kind 3 becomes "03".
                _jumpMc.gotoAndStop("0" + _characterKind);
            }
        }

        override public void OnUpdate(float delta)
        {
            base.OnUpdate(delta);

            // Checks once per frame whether the jump clip has reached the awaited end label; a
            // null target never matches because currentLabel.Equals(null) is false.
            if (_jumpMc != null && _jumpMc.currentLabel != null && _jumpMc.currentLabel.Equals(_jumpMcTargetLabel))
            {
                if(_jumpMcTargetLabel.Equals("F1_end")){
                    _PlayJumpN();
                }
                else if(_jumpMcTargetLabel.Equals("F2_end")){
                    _PlaySkillCutin();
                    // Set after _PlaySkillCutin, whose _PlayJumpS1 call cleared the target, so the
                    // next wait is for the cut-in label; reaching it falls to the final branch and
                    // starts an N loop.
                    _jumpMcTargetLabel = _direction == 0 ? "Skill_Left_in" : "Skill_Right_in";
                }
                else if(_jumpMcTargetLabel.Equals("F3_end")){
                    _PlayJumpN();
                }
                else if(_jumpMcTargetLabel.Equals("F4_end")){
                    // F4 restarts itself, so after Clear the jump clip keeps repeating F4 until
                    // another action is called.
                    _PlayJumpF4();
                }
                else{ 
                    // Covers every N end label as well as the cut-in labels, so N segments follow
                    // one another at random.
                    _PlayJumpN();
                }
            }
        }

        public void SetStop(int num)
        {
            GotoAndStop("Stop" + num);
        }

        /// <summary>
        /// Idling resets the jump clip to its rest frame after restarting the main clip.
        /// </summary>
        public void Idling()
        {
            Stop();
            GotoAndPlay("Idling");
            _InitJumpMc();
        }

        public void NormalAction()
        {
            GotoAndPlay("NormalAction", "NormalAction_end", true);
            _InitJumpMc();
            // Starts a random N segment straight after _InitJumpMc parked the jump clip at S1.
            _PlayJumpN();
        }

        public void BreakPiece()
        {
            _PlayJumpF1();
        }

        /// <summary>
        /// The callback is stored after F2 starts and runs once _PlaySkillCutin is reached at the
        /// F2 end label.
        /// </summary>
        public void SkillBefore(Action jumpEndCallback = null)
        {
            _PlayJumpF2();
            _jumpEndCallback = jumpEndCallback;
        }

        public void SkillCutinAfter()
        {
            _PlayJumpF3();
        }

        public void Clear()
        {
            _PlayJumpF4();
        }

        /// <summary>
        /// Random.Range with int bounds excludes the upper one, so num is 1 to 4; a roll of 2 plays
        /// "N3" and waits for "N3_end".
        /// </summary>
        protected void _PlayJumpN()
        {
            int num = UnityEngine.Random.Range(0, 4) + 1;
            _jumpMc.gotoAndPlay("N" + num);
            _jumpMcTargetLabel = "N" + num + "_end";
        }

        protected void _PlayJumpF1()
        {
            _jumpMc.gotoAndPlay("F1");
            _jumpMcTargetLabel = "F1_end";
        }

        protected void _PlayJumpF2()
        {
            _jumpMc.gotoAndPlay("F2");
            _jumpMcTargetLabel = "F2_end";
        }

        protected void _PlayJumpF3()
        {
            _jumpMc.gotoAndPlay("F3");
            _jumpMcTargetLabel = "F3_end";
        }

        protected void _PlayJumpF4()
        {
            _jumpMc.gotoAndPlay("F4");
            _jumpMcTargetLabel = "F4_end";
        }

        /// <summary>
        /// Only in normal mode: it stops the jump clip at "S1" and clears the target so OnUpdate
        /// waits for nothing. In map mode the clip and target are left unchanged.
        /// </summary>
        protected void _PlayJumpS1()
        {
            if (_characterKind == -1)
            {
                _jumpMc.gotoAndStop("S1");
                _jumpMcTargetLabel = null;
            }
        }

        protected void _PlaySkillCutin()
        {
            // The main clip is sent to the cut-in label and stopped there, so the cut-in only runs
            // once the delayed action restarts it.
            GotoAndPlay(_direction == 0 ? "Skill_Left_in" : "Skill_Right_in");
            _PlayJumpS1();
			GotoAndStop(_direction == 0 ? "Skill_Left_in" : "Skill_Right_in");
            // The jump clip is hidden, then after 250 ms the main thread shows it again and
            // restarts the cut-in.
            _jumpMc.alpha = 0;
            
            QUALARO_Action.CallWaitForSeconds(0.25f, () =>
            {
                _jumpMc.alpha = 1;
                GotoAndPlay(_direction == 0 ? "Skill_Left_in" : "Skill_Right_in");
                _PlayJumpS1();
            });

            // The callback runs immediately, before the 0.25 second delay ends, and is cleared so
            // it fires at most once per SkillBefore.
            if (_jumpEndCallback != null)
            {
                _jumpEndCallback();
            }
            _jumpEndCallback = null;
        }

        protected override void _OnAnimationEnded(string label)
        {
            base._OnAnimationEnded(label);
        }
    }
}
