using UnityEngine;
using System;
using afm;
using Qualaro.Misc;
using Qualaro.Unity.Base;
using Qualaro.Unity.Event;
using App.Common.Display;
using App.Common.EasyAccess;
using App.Common.Global;
using App.Common.Util;
using App.Puzzle.Data;
using App.Puzzle.Main;
using App.Common.Data;
using Qualaro.Unity.Interface;

namespace App.Puzzle.Main {
	/// <summary>
	/// 罠ハンドルCOVERクラス
	/// </summary>
	public class PuzzleTrapHandlerCover : PuzzleTrapHandlerBase {

		/// <summary>
		/// Frame labels filled in with the trap level, for example Level_2 and Level_2_Break.
		/// </summary>
		private const string LABEL_LEVEL = "Level_{0}";
		private const string LABEL_LEVEL_BREAK = "Level_{0}_Break";
		private const string LABEL_OUT = "Out";

		public PuzzleTrapHandlerCover() {
		}

		/// <summary>
		/// 盤面に駒が存在することを許可するかどうか
		/// </summary>
		/// <value><c>true</c> if is allow object exist; otherwise, <c>false</c>.</value>
		public override bool isAllowObjectExist {
			get { return true; }
		}

		/// <summary>
		/// 動かせない状態かどうか
		/// </summary>
		/// <value><c>true</c> if is fixed; otherwise, <c>false</c>.</value>
		public override bool isFixed {
			get { return false; }
		}

		public override void Init(PuzzleSquare square, int value, int factor = 0) {
			base.Init(square, value, factor);
		}

		/// <summary>
		/// SWFを作成&セットする
		/// </summary>
		public override void SetSwf() {
			_trapMcWrapper.SetData( PuzzleTrapType.COVER, null );
		}

		public override void OnUpdate(float delta) {
			base.OnUpdate(delta);
		}

		/// <summary>
		/// アニメーションを再生
		/// </summary>
		public override void PlayAnimation( string animation ) {
			if( animation.IndexOf( "_Break" ) != -1 ) {
				// Only the break from level 1 is followed by Out, which removes the trap; the
				// check looks for the character "1" anywhere in the label.
				string nextLabel = animation.IndexOf( "1" ) != -1 ? LABEL_OUT : string.Empty;
				_trapMcWrapper.GotoAndPlay( animation, nextLabel, false );
				// Clearing this lets the next hit through once its break animation has started.
				_stepNext = false;
			}
			else if( animation.IndexOf( "Level_" ) != -1 ) {
				_trapMcWrapper.GotoAndStop( animation );
			}
		}

		/// <summary>
		/// 特定のアニメーション終了時
		/// </summary>
		public override void OnAnimationEnded( QUALARO_MovieClipWrapper wrapper, string label ) {
			if( label.Equals( LABEL_OUT ) ) {
				// Out ends the trap: the square is told, then the achievements are checked again.
				_square.OnRecieveBrokenTrap();
				// 罠が終了したら成果判定をかける
				if( _square.fieldPresenter != null ) {
					if( _square.fieldPresenter.manager != null ) {
						if( _square.fieldPresenter.manager.achivementPresenter != null ) {
							_square.fieldPresenter.manager.achivementPresenter.CheckEnd();
						}
					}
				}
			}
		}

		/// <summary>
		/// 連鎖したかを判定できるかどうか.
		/// </summary>
		/// <returns><c>true</c> if this instance can chain; otherwise, <c>false</c>.</returns>
		public override bool CanChain() {
			// Coverは常にそこにあるので、連鎖できる
			return true;
		}

		/// <summary>
		/// 破壊されたかを判定できるかどうか
		/// 破壊フラグが立っていたらそれを返す
		/// </summary>
		/// <returns><c>true</c> if this instance can break; otherwise, <c>false</c>.</returns>
		public override bool CanBreak( PuzzleDefine.BreakType breakType, PuzzlePiece piece = null ) {
			return true;
		}

		/// <summary>
		/// リセット
		/// </summary>
		public override void Reset() {
			base.Reset();
		}

		/// <summary>
		/// 破壊を設定する
		/// </summary>
		public override bool SetBreak( PuzzleDefine.BreakType breakType ) {
			return base.SetBreak( breakType );
		}

		/// <summary>
		/// 破壊される際、連鎖からの要因かどうかを判定する
		/// </summary>
		/// <returns><c>true</c>, if break by chain was set, <c>false</c> otherwise.</returns>
		protected override bool _SetBreakByChain() {
			_UpdateBreakState();
			return true;
		}
		
		/// <summary>
		/// 破壊される際、アイテムによる演出からの要因かどうかを判定する
		/// </summary>
		/// <returns><c>true</c>, if break by effect was set, <c>false</c> otherwise.</returns>
		protected override bool _SetBreakByEffect() {
			_UpdateBreakState();
			return true;
		}

		/// <summary>
		/// 破壊される際、隣の駒が破壊されたかどうかを判定する
		/// </summary>
		/// <returns><c>true</c>, if break by adjacent was set, <c>false</c> otherwise.</returns>
		protected override bool _SetBreakByAdjacent() {
			// Pieces broken next to a cover do not wear it down.
			return false;
		}

		/// <summary>
		/// 状態を更新する
		/// </summary>
		protected void _UpdateBreakState() {
			_stepNext = true;
			int oldValue = _trapValue;
			// For value 2, a hit plays Level_2_Break and leaves 1; the next hit plays
			// Level_1_Break, leaves 0 and breaks the cover.
			_trapValue--;
			// At zero a further hit queues no animation and plays no sound, but _stepNext stays
			// set.
			if( _trapValue < 0 ) {
				_trapValue = 0;
				return;
			}
			_nextAnimationKey = string.Format( LABEL_LEVEL_BREAK, oldValue );
			if( _trapValue == 0 ) {
				_SetWillBreak();
				AppSound.PlaySE( AppSound.SEType.PzlUBreakAqua );
			}
			else {
				AppSound.PlaySE( AppSound.SEType.PzlUShockAqua );
			}
		}

		/// <summary>
		/// 破壊状態として設定する
		/// </summary>
		protected override void _SetWillBreak() {
			base._SetWillBreak();
		}

		/// <summary>
		/// 罠を見せる.
		/// </summary>
		public override void Show() {
			// Shows the frame for the current level, for example Level_3 for value 3.
			if( _trapValue < 0 ) {
				return;
			}
			_trapMcWrapper.GotoAndStop( string.Format( LABEL_LEVEL, _trapValue ) );
		}
	}
}
