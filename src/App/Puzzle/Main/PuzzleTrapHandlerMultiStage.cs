/*
 * Counts a multi-stage trap down one level per effect or adjacent break, with _trapValue as the
 * level left. Each counted hit queues "Level_{old}_Break". PlayAnimation plays break labels
 * through, sending the last one on to Out, and holds plain Level_ labels with GotoAndStop. When
 * Out ends, the tap trigger is destroyed, the square is told the trap broke, and the achievement
 * check runs. SetSwf also builds a UI-layer object with a collider, event trigger and UIButton, so
 * taps over the trap reach the square.
 */
using UnityEngine;
using App.Common.Data;
using App.Common.Global;

namespace App.Puzzle.Main
{
	/// <summary>段階破壊物トラップ</summary>
	public class PuzzleTrapHandlerMultiStage : PuzzleTrapHandlerBase
	{
		// =========================================================================
		// ■                          const 変数定義
		// =========================================================================
		/// <summary>アニメラベル</summary>
		private const string LABEL_LEVEL		= "Level_{0}";
		/// <summary>
		/// Filled with the level before the hit, so a hit taken at level 3 queues "Level_3_Break".
		/// </summary>
		private const string LABEL_LEVEL_BREAK	= "Level_{0}_Break";
		private const string LABEL_OUT			= "Out";

		
		// =========================================================================
		// ■                          メンバ変数定義
		// =========================================================================
		/// <summary>タップ検知用のゲームオブジェクト.</summary>
        private GameObject _trapObject;
		
		/// <summary>タップ検知用の.</summary>
        private PuzzlePieceEventTrigger _eventTrigger;

		
		// =========================================================================
		// ■                           メソッド定義
		// =========================================================================
        /// <summary>オブジェクトが存在を許可するか.</summary>
        public override bool isAllowObjectExist
        {
            // False makes PuzzleTrapManager.SetTrap reset the square's piece and mark that row as
            // a trap in its column info.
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
            _trapMcWrapper.SetData(PuzzleTrapType.MULTISTAGE);
            
        	_trapObject = new GameObject("MultiStage");
		    _trapObject.layer = LayerMask.NameToLayer("UI");
		    // The tap object is parented under the field manager's transform, so
		    // _square.fieldPresenter.manager must exist before SetSwf runs.
		    _trapObject.transform.parent = _square.fieldPresenter.manager.transform;
		    _trapObject.transform.localScale = new Vector3(1f, 1f, 1f);
		    // The y offset is 45 - 175 = -130, so a square at (100, 300) puts the tap object at
		    // (100, 170).
		    _trapObject.transform.localPosition = new Vector2(_square.x, _square.y  + 45 - 175);
		    var collider = _trapObject.AddComponent<BoxCollider2D>();
		    // The tap area is a 74 by 78 box.
		    collider.size = new Vector2(74f, 78f);
		    _eventTrigger = _trapObject.AddComponent<PuzzlePieceEventTrigger>();
		    _eventTrigger.Init(_square);
		    var button = _trapObject.AddComponent<UIButton>();
		    // Clicks reach the event trigger through a delegate that calls its OnClick method by
		    // name.
		    button.onClick = _CreateEventDelegate(_eventTrigger);
		}
		
	    /// <summary>
	    /// Builds a one-element delegate list that calls OnClick by name on the target, which must
	    /// therefore define a method named OnClick.
	    /// </summary>
	    private System.Collections.Generic.List<EventDelegate> _CreateEventDelegate(MonoBehaviour target)
	    {
	        var eventDelegateList = new System.Collections.Generic.List<EventDelegate>();
	        var eventDelegate = new EventDelegate();
	        eventDelegate.target = target;
	        eventDelegate.methodName = "OnClick";
	        eventDelegateList.Add (eventDelegate);
	            
	        return eventDelegateList;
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
        		// A break label containing "1" ends on Out, so "Level_1_Break", the last level,
        		// leads to OnAnimationEnded, while "Level_2_Break" gets an empty end label.
        		var endLabel = animation.IndexOf("1") != -1 ? LABEL_OUT : string.Empty;
            	_trapMcWrapper.GotoAndPlay(animation, endLabel, false);
                _stepNext = false;
        	}else if (animation.IndexOf("Level_")!=-1){
			    // Plain level labels such as "Level_2" are held still.
			    _trapMcWrapper.GotoAndStop(animation);
        	}
        }
		
		/// <summary>アニメーション終了コールバック</summary>
		/// <param name="wrapper">QUALARO_MovieClipWrapper.</param>
		/// <param name="label">ラベル.</param>
		public override void OnAnimationEnded(Qualaro.Unity.Base.QUALARO_MovieClipWrapper wrapper, string label) {
			if (label.Equals(LABEL_OUT)) {
				// The tap trigger is removed before the square is notified, so taps stop reaching
				// the square once the trap is gone.
				_eventTrigger.Destory();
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
            // No break request passes through this trap, whatever the type or piece.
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
			// Each effect hit lowers the level by one through the shared countdown.
			_UpdateBreakState();
			return true;
		}

		/// <summary>指定種別による破壊設定.</summary>
		protected override bool _SetBreakByAdjacent()
		{
			_UpdateBreakState();
			return true;
		}

        protected void _UpdateBreakState()
		{
        	// The step flag is raised even when the level is already 0 and nothing new is queued.
        	_stepNext = true;
			
			var oldValue = _trapValue;
			
	        _trapValue--;
	        // A hit at level 0 leaves the value at 0 and returns without queueing an animation or
	        // playing a sound.
	        if (_trapValue<0){
	            _trapValue = 0;
	            return;
	        }

			// Trace from 2: the hit keeps oldValue 2, lowers the level to 1, queues
			// "Level_2_Break" and plays the shock sound. The next hit goes from 1 to 0, queues
			// "Level_1_Break", calls _SetWillBreak and plays the break sound.
			_nextAnimationKey = string.Format(LABEL_LEVEL_BREAK, oldValue);
	        
	        if (_trapValue==0){
	        	_SetWillBreak();
				AppSound.PlaySE(AppSound.SEType.PzlUBreakFence);
	        }else{
				AppSound.PlaySE(AppSound.SEType.PzlUShockFence);
	        }
	    }

        protected override void _SetWillBreak()
        {
    		base._SetWillBreak();
		}

		/// <summary>表示開始通知.</summary>
		public override void Show()
		{
			// A negative level shows nothing; otherwise the frame for the current level, such as
			// "Level_3", is held.
			if (_trapValue<0){
				return;
			}
			_trapMcWrapper.GotoAndStop(string.Format(LABEL_LEVEL, _trapValue));
		}
	}
}
