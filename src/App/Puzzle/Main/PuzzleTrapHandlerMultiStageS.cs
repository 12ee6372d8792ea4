/*
 * Counts a stage trap down like the multi-stage trap, one level and one queued "Level_{old}_Break"
 * per counted hit, ending in Out and the square's broken-trap notice. Effect hits always count.
 * Adjacent hits count only after the effect hits have reached _trapFactor, which sets
 * _effectBreakFlag. There is no tap object, and it plays its own shock and break sounds.
 */
using UnityEngine;
using App.Common.Data;
using App.Common.Global;

namespace App.Puzzle.Main
{
	/// <summary>段階破壊物トラップ</summary>
	public class PuzzleTrapHandlerMultiStageS : PuzzleTrapHandlerBase
	{
		// =========================================================================
		// ■                          const 変数定義
		// =========================================================================
		/// <summary>アニメラベル</summary>
		private const string LABEL_LEVEL		= "Level_{0}";
		private const string LABEL_LEVEL_BREAK	= "Level_{0}_Break";
		private const string LABEL_OUT			= "Out";

		
		// =========================================================================
		// ■                          メンバ変数定義
		// =========================================================================
		/// <summary>効果破壊時のトリガーフラグ.</summary>
		private bool _effectBreakFlag = false;
		
		/// <summary>効果破壊時のカウント.</summary>
		private int  _effectBreakCount = 0;

		
		// =========================================================================
		// ■                           メソッド定義
		// =========================================================================
        /// <summary>オブジェクトが存在を許可するか.</summary>
        public override bool isAllowObjectExist
        {
            get{ return false; }
        }
		
        /// <summary>固定不可能か(時限トラップはfalse).</summary>
        public override bool isFixed
        {
            get{ return true; }
        }
		
		/// <summary>初期化.</summary>
		/// <param name="square">トラップを所有するパネルマスデータ.</param>
		/// <param name="value">トラップの数値.</param>
		/// <param name="factor">トラップの追加数値.</param>
		public override void Init(PuzzleSquare square, int value, int factor=0)
        {
        	base.Init(square, value, factor);
		}
		
        /// <summary>ステータスがWillBreakになった時に呼ばれる.</summary>
        public override void SetSwf()
        {
            // Loads the MULTISTAGE_S clip data; unlike the multi-stage trap, no tap object is
            // created here.
            _trapMcWrapper.SetData(PuzzleTrapType.MULTISTAGE_S);
        }
		
        public override void OnUpdate(float delta)
        {
            base.OnUpdate(delta);
        }
        
        /// <summary>アニメの再生.</summary>
        /// <param name="animation">Animation.</param>
        public override void PlayAnimation(string animation)
        {
        	if (animation.IndexOf("_Break")!=-1){
        		// As in the multi-stage trap, only a break label containing "1", such as
        		// "Level_1_Break", is sent on to Out.
        		var endLabel = animation.IndexOf("1") != -1 ? LABEL_OUT : string.Empty;
            	_trapMcWrapper.GotoAndPlay(animation, endLabel, false);
                _stepNext = false;
        	}else if (animation.IndexOf("Level_")!=-1){
			    _trapMcWrapper.GotoAndStop(animation);
        	}
        }
		
		/// <summary>アニメーション終了コールバック</summary>
		/// <param name="wrapper">QUALARO_MovieClipWrapper.</param>
		/// <param name="label">ラベル.</param>
		public override void OnAnimationEnded(Qualaro.Unity.Base.QUALARO_MovieClipWrapper wrapper, string label) {
			if (label.Equals(LABEL_OUT)) {
				_square.OnRecieveBrokenTrap();
				if(_square.fieldPresenter!=null && _square.fieldPresenter.manager!=null && _square.fieldPresenter.manager.achivementPresenter!=null){
					_square.fieldPresenter.manager.achivementPresenter.CheckEnd();
				}
			}
		}
        
        /// <summary>連鎖可能か.</summary>
        public override bool CanChain()
        {
            return false;
        }

		
        /// <summary>指定種別の破壊を受付可能か.</summary>
        public override bool CanBreak(PuzzleDefine.BreakType breakType, PuzzlePiece piece=null)
        {
            return false;
        }

		
		/// <summary>リセット.</summary>
		public override void Reset() {
			base.Reset();
		}


        /// <summary>指定種別の破壊設定.
        /// <param name="breakType">破壊種別.</param></summary>
		public override bool SetBreak(PuzzleDefine.BreakType breakType)
        {
            return base.SetBreak(breakType);
        }

        
		/// <summary>指定種別による破壊設定.</summary>
		protected override bool _SetBreakByChain()
		{
			return false;
		}

		/// <summary>指定種別による破壊設定.</summary>
		protected override bool _SetBreakByEffect()
		{
			// With _trapFactor 2 and level 3: the first effect hit gives count 1 and level 2. The
			// second gives count 2, raises the flag and level 1. From then on, adjacent hits also
			// count. With a factor of 0, the first effect hit raises the flag.
			_effectBreakCount++;
			if (_effectBreakCount>=_trapFactor){
				_effectBreakFlag = true;
			}

			_UpdateBreakState();
			return true;
		}

		/// <summary>指定種別による破壊設定.</summary>
		protected override bool _SetBreakByAdjacent()
		{
			// Until the flag is raised, adjacent breaks return false and leave the level
			// unchanged; nothing in this class clears the flag once it is set.
			if (_effectBreakFlag){

				_UpdateBreakState();
				return true;
				
			}
			return false;
		}

        protected void _UpdateBreakState()
		{
        	_stepNext = true;
			
			var oldValue = _trapValue;
			
	        _trapValue--;
	        // At level 0, a further hit keeps the value at 0 and queues nothing.
	        if (_trapValue<0){
	            _trapValue = 0;
	            return;
	        }

			// From level 1 this queues "Level_1_Break", which PlayAnimation sends on to Out.
			_nextAnimationKey = string.Format(LABEL_LEVEL_BREAK, oldValue);
	        
	        if (_trapValue==0){
	        	_SetWillBreak();
				AppSound.PlaySE(AppSound.SEType.PzlUBreakConc);
	        }else{
				AppSound.PlaySE(AppSound.SEType.PzlUShockConc);
			}
	    }

        protected override void _SetWillBreak()
        {
    		base._SetWillBreak();
		}

		/// <summary>表示開始通知.</summary>
		public override void Show()
		{
			// Holds the frame for the current level; unlike the multi-stage trap, there is no
			// guard for a negative value here.
			_trapMcWrapper.GotoAndStop(string.Format(LABEL_LEVEL, _trapValue));
		}
	}
}
