using UnityEngine;
using System;
using App.Common.Display;
using App.Puzzle.Main;
using afm;
using Qualaro.Misc;
using Qualaro.Unity.Base;
using Qualaro.Unity.Event;
using App.Common.EasyAccess;
using App.Common.Util;
using App.Common.Data;
using App.Puzzle.Data;
using Qualaro.Unity.Interface;

namespace App.Puzzle.Main {
	/// <summary>
	/// 罠ハンドルのベースクラス
	/// </summary>
	public class PuzzleTrapHandlerBase : QUALARO_IUpdatable {

		protected PuzzleSquare _square;
		/// <summary> 罠のDurrabilityのようなもの </summary>
		protected int _trapValue;
		/// <summary> 罠の状態切り替えタイプの値 </summary>
		protected int _trapFactor;
		/// <summary> 罠のラッパークラス </summary>
		protected PuzzleTrapMCWrapper _trapMcWrapper;

		protected bool _stepNext;
		protected bool _willBreak;

		protected string _nextAnimationKey = string.Empty;

		public int trapValue { get { return _trapValue; } set { _trapValue = value; } }

		public PuzzleTrapMCWrapper trapWrapper { get { return _trapMcWrapper; } }

		/// <summary>
		/// 盤面に駒が存在することを許可するかどうか
		/// </summary>
		/// <value><c>true</c> if is allow object exist; otherwise, <c>false</c>.</value>
		public virtual bool isAllowObjectExist {
			get { return false; }
		}

		/// <summary>
		/// 駒が壊れる状態かどうか
		/// </summary>
		/// <value><c>true</c> if will break; otherwise, <c>false</c>.</value>
		public virtual bool willBreak {
			get { return _willBreak; }
		}

		/// <summary>
		/// 動かせない状態かどうか
		/// </summary>
		/// <value><c>true</c> if is fixed; otherwise, <c>false</c>.</value>
		public virtual bool isFixed {
			get { return true; }
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="square">Square.</param>
		/// <param name="value">Value.</param>
		/// <param name="factor">Factor.</param>
		public virtual void Init( PuzzleSquare square, int value, int factor = 0 ) {
			_square = square;
			// Starts with an empty wrapper; a subclass loads the real graphics in SetSwf.
			_trapMcWrapper = PuzzleTrapMCWrapper.Create( PuzzleTrapType.NONE );
			_trapValue = value;

			// The end callback is hooked up here, so the overrides of OnAnimationEnded receive the
			// wrapper's events.
			_trapMcWrapper.animationDelegate = OnAnimationEnded;
		}

		/// <summary>
		/// SWFを作成&セットする
		/// </summary>
		public virtual void SetSwf() {
		}

		/// <summary>
		/// 更新
		/// </summary>
		/// <param name="delta">Delta.</param>
		public virtual void OnUpdate( float delta ) {
			// A queued animation plays on the next update, not in the frame where the hit landed.
			if( !_nextAnimationKey.Equals( string.Empty ) ) {
				PlayAnimation( _nextAnimationKey );
				_nextAnimationKey = string.Empty;
			}

			_trapMcWrapper.OnUpdate( delta );
		}

		/// <summary>
		/// 固定間隔の更新
		/// </summary>
		/// <param name="delta">Delta.</param>
		public virtual void OnFixedUpdate( float delta ) {
		}

		/// <summary>
		/// アニメーションを再生.
		/// </summary>
		/// <param name="animation">Animation.</param>
		public virtual void PlayAnimation( string animation ) {
		}

		/// <summary>
		/// アニメーションの終了.
		/// </summary>
		/// <param name="wrapper">Wrapper.</param>
		/// <param name="label">Label.</param>
		public virtual void OnAnimationEnded( QUALARO_MovieClipWrapper wrapper, string label ) {
		}

		/// <summary>
		/// 連鎖したかを判定できるかどうか.
		/// </summary>
		/// <returns><c>true</c> if this instance can chain; otherwise, <c>false</c>.</returns>
		public virtual bool CanChain() {
			return false;
		}

		/// <summary>
		/// 破壊されたかを判定できるかどうか
		/// 破壊フラグが立っていたらそれを返す
		/// </summary>
		/// <returns><c>true</c> if this instance can break; otherwise, <c>false</c>.</returns>
		public virtual bool CanBreak( PuzzleDefine.BreakType breakType, PuzzlePiece piece = null ) {
			return false;
		}

		/// <summary>
		/// リセット
		/// </summary>
		public virtual void Reset() {
			if( _trapMcWrapper != null ) {
				// Leaves the wrapper null afterwards, so OnUpdate or Show after Reset would throw.
				_trapMcWrapper.Destroy();
			}
			_trapMcWrapper = null;
		}

		/// <summary>
		/// 破壊を設定する
		/// </summary>
		public virtual bool SetBreak( PuzzleDefine.BreakType breakType ) {
			// 破壊の命令を同フレームで同一駒に複数回来ないようにする
			if( _stepNext ) {
				return false;
			}

			if( breakType.Equals( PuzzleDefine.BreakType.CHAIN ) ) {
				return _SetBreakByChain();
			}
			else if( breakType.Equals( PuzzleDefine.BreakType.EFFECT ) ) {
				return _SetBreakByEffect();
			}
			else if( breakType.Equals( PuzzleDefine.BreakType.ADJACENT ) ) {
				return _SetBreakByAdjacent();
			}
			return false;
		}

		/// <summary>
		/// 破壊される際、連鎖からの要因かどうかを判定する
		/// </summary>
		/// <returns><c>true</c>, if break by chain was set, <c>false</c> otherwise.</returns>
		protected virtual bool _SetBreakByChain() {
			return false;
		}

		/// <summary>
		/// 破壊される際、アイテムによる演出からの要因かどうかを判定する
		/// </summary>
		/// <returns><c>true</c>, if break by effect was set, <c>false</c> otherwise.</returns>
		protected virtual bool _SetBreakByEffect() {
			return false;
		}

		/// <summary>
		/// 破壊される際、隣の駒が破壊されたかどうかを判定する
		/// </summary>
		/// <returns><c>true</c>, if break by adjacent was set, <c>false</c> otherwise.</returns>
		protected virtual bool _SetBreakByAdjacent() {
			return false;
		}

		/// <summary>
		/// 破壊状態として設定する
		/// </summary>
		protected virtual void _SetWillBreak() {
			// The broken_trap event is posted once at most, however many times this is called.
			if( _willBreak ) {
				return;
			}
			// The event is built from the wrapper's type, so the wrapper must still exist here.
			PuzzleEvent puzzleEvent = PuzzleEvent.Create( "broken_trap", _square, (int)_trapMcWrapper.type, string.Empty, null );
			QUALARO_EventManager.GetDefault().Post( puzzleEvent );
			_willBreak = true;
		}

		/// <summary>
		/// 罠を見せる.
		/// </summary>
		public virtual void Show() {
		}
	}
}
