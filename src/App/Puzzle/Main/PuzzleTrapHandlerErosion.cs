/*
 * Runs one erosion trap through its animation life. Show queues Create, which plays into a held
 * Idling frame. An effect or adjacent break goes through _SetWillBreak, which marks the trap
 * broken once, plays a sound and queues Out, setting _stepNext alongside _nextAnimationKey.
 * PlayAnimation turns each queued label into a wrapper call. When Out reaches Out_end,
 * OnAnimationEnded tells the square the trap is broken, breaks any piece standing on it, and asks
 * the achievement presenter to check for the end. Chain breaks are refused.
 */
using UnityEngine;
using App.Common.Data;

namespace App.Puzzle.Main
{
    /// <summary>侵食破壊物トラップ</summary>
    public class PuzzleTrapHandlerErosion : PuzzleTrapHandlerBase
    {
        // =========================================================================
        // ■                              const 変数定義
        // =========================================================================
        /// <summary>アニメラベル</summary>
        private const string LABEL_CREATE		= "Create";
        private const string LABEL_IDLING		= "Idling";
        private const string LABEL_OUT			= "Out";
        /// <summary>
        /// Out_end is passed as the end label when Out plays, so it is the label OnAnimationEnded
        /// receives when the Out animation finishes.
        /// </summary>
        private const string LABEL_OUT_END		= "Out_end";
        
        // =========================================================================
        // ■                          メンバ変数定義
        // =========================================================================
        /// <summary>破壊フラグ.</summary>
        private bool isBroken = false;

		
        // =========================================================================
        // ■                          コンストラクタ定義
        // =========================================================================
        public PuzzleTrapHandlerErosion(){}
        
        // =========================================================================
        // ■                              メソッド定義
        // =========================================================================
        /// <summary>オブジェクトが存在を許可するか.</summary>
        public override bool isAllowObjectExist
        {
            // Returning true lets the square keep its piece; PuzzleTrapManager.SetTrap resets the
            // piece and blocks the column row only when this is false.
            get{ return true; }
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
            // Loads the erosion clip data into the wrapper, which PlayAnimation then drives by
            // label.
            _trapMcWrapper.SetData(PuzzleTrapType.EROSION);
        }
		
        public override void OnUpdate(float delta)
        {
            base.OnUpdate(delta);
        }
        
        /// <summary>アニメの再生.</summary>
        /// <param name="animation">Animation.</param>
        public override void PlayAnimation(string animation)
        {
            // Create plays through to Idling, which holds on its frame. Out plays through to
            // Out_end, and the end callback for Out_end removes the trap.
            if (animation.Equals(LABEL_IDLING)){
            	_trapMcWrapper.GotoAndStop(animation);
            }else if (animation.Equals(LABEL_CREATE)){
            	_trapMcWrapper.GotoAndPlay(animation, LABEL_IDLING, false);
            }else if (animation.Equals(LABEL_OUT)){
            	_trapMcWrapper.GotoAndPlay(animation, LABEL_OUT_END, false);
                // Clears the step flag that _SetWillBreak raised, once Out has actually started.
                _stepNext = false;
          	}
        }
		
		/// <summary>アニメーション終了コールバック</summary>
		/// <param name="wrapper">QUALARO_MovieClipWrapper.</param>
		/// <param name="label">Label.</param>
		public override void OnAnimationEnded(Qualaro.Unity.Base.QUALARO_MovieClipWrapper wrapper, string label) {
			// The end of Create holds Idling; only the end of the Out animation finishes the break.
			if (label.Equals(LABEL_IDLING)) {
				// The end of Create arrives as Idling; re-entering PlayAnimation with it stops the
				// clip on that frame instead of letting it run on.
				PlayAnimation(LABEL_IDLING);
			}
			if (label.Equals(LABEL_OUT_END)) {
				if (_square!=null){
					// The piece is read before OnRecieveBrokenTrap is called, and that captured
					// piece is the one broken afterwards.
					var piece = _square.myPiece;
					_square.OnRecieveBrokenTrap();
					if(piece != null)
					{
						// Breaks the captured piece through the field presenter, then starts the
						// piece's timer with 1.2.
						_square.fieldPresenter.BreakPieceByErosion(piece);
						piece.InitTimer(1.2f);
					}
					// Each link of the chain is null-checked; if any is missing, the end check is
					// skipped and nothing else changes.
					if(_square.fieldPresenter!=null && _square.fieldPresenter.manager!=null && _square.fieldPresenter.manager.achivementPresenter!=null){
						_square.fieldPresenter.manager.achivementPresenter.CheckEnd();
					}
				}
			}
		}
        
        /// <summary>連鎖可能か.</summary>
        public override bool CanChain()
        {
            // Chain breaks never pass through an erosion trap.
            return false;
        }

		
        /// <summary>指定種別の破壊を受付可能か.</summary>
        public override bool CanBreak(PuzzleDefine.BreakType breakType, PuzzlePiece piece=null)
        {
        	// Once broken, any further break request is accepted. Before that, breakType is
        	// ignored, and only a normal piece flagged flash, rainbow or roulette that is
        	// currently running its breaking effect can break the trap.
        	if (isBroken){
        		return true;
        	}
        	if (piece!=null && piece.handler!=null && piece.handler is PuzzlePieceHandlerNormal){
        		if ((piece.handler as PuzzlePieceHandlerNormal).isSpecialFlash ||
        			(piece.handler as PuzzlePieceHandlerNormal).isSpecialRainbow || 
        			(piece.handler as PuzzlePieceHandlerNormal).isSpecialRoulette){
        			
	        		if (piece.isRunEffectBreaking){
	        			return true;
	        		}
        		}
        	}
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
			// A chain break leaves the trap in place.
			return false;
		}

		/// <summary>指定種別による破壊設定.</summary>
		protected override bool _SetBreakByEffect()
		{
			// One effect hit is enough; there is no counter, so the trap goes straight to the
			// will-break state.
			_SetWillBreak();
			return true;
		}

		/// <summary>指定種別による破壊設定.</summary>
		protected override bool _SetBreakByAdjacent()
		{
			_SetWillBreak();
			return true;
		}

        protected override void _SetWillBreak()
        {
    		// The base call runs on every call, even repeats; only the sound and the Out queue
    		// below are guarded by isBroken.
    		base._SetWillBreak();
            
    		if (isBroken){
            	return;
    		}
        	isBroken = true;
        	_stepNext = true;
            _nextAnimationKey = LABEL_OUT;

            // Because of the isBroken guard above, this sound plays at most once per trap.
            App.Common.Global.AppSound.PlaySE(App.Common.Global.AppSound.SEType.PzlUBreakErosion);
		}

		/// <summary>表示開始通知.</summary>
		public override void Show()
		{
        	// Queues Create rather than playing it at once, so the animation starts the next time
        	// the queued key is consumed.
        	_nextAnimationKey = LABEL_CREATE;
		}
    }
}
