/*
 * Turns a trap into a tappable board piece. Create builds a new object beside the square's piece
 * and copies that piece's parent, position, layer and collider size. It then calls init, which
 * sets up the piece data, a trap handler and a click trigger. Input callbacks forward to that
 * handler and do nothing while it is unset.
 */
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
using UnityEngine;
using App.Common.Data;
using Qualaro.Unity.Interface;

namespace App.Puzzle.Main {
	/// <summary>
	/// 罠駒クラス.
	/// </summary>
	public class PuzzleTrap : PuzzlePiece {
		/// <summary>
		/// Values stored by init for the trap's type, square and value.
		/// </summary>
		private PuzzleTrapType _type;
		private PuzzleSquare _square;
		private int _value;

		public PuzzleTrap() {
		}

		/// <summary>
		/// 作成.
		/// </summary>
		/// <returns>The create.</returns>
		/// <param name="square">Square.</param>
		/// <param name="presenter">Presenter.</param>
		public static PuzzleTrap Create( PuzzleTrapType type, PuzzleSquare square, int value, PuzzleFieldPresenter presenter ) {
			GameObject trapObject = new GameObject( "trap" );
			// The square must already hold a piece, since its parent, layer and collider are
			// reused.
			trapObject.transform.parent = square.myPiece.transform.parent;
			trapObject.transform.localPosition = new Vector3( square.position.x, square.position.y, 0 );
			trapObject.transform.localScale = Vector3.one;
			trapObject.transform.localRotation = Quaternion.identity;
			trapObject.layer = square.myPiece.gameObject.layer;
			var collider = trapObject.AddComponent< BoxCollider2D >();
			// Copying the collider size gives the trap the same touch area as the piece it sits
			// beside.
			collider.size = square.myPiece.GetComponent< BoxCollider2D >().size;
			PuzzleTrap trap = trapObject.AddComponent< PuzzleTrap >();
			trap.init( type, square, value, presenter );
			return trap;
		}

		/// <summary>
		/// 初期化.
		/// </summary>
		/// <param name="presenter">Presenter.</param>
		/// <param name="square">Square.</param>
		public void init( PuzzleTrapType type, PuzzleSquare square, int value, PuzzleFieldPresenter presenter ) {
			Init( presenter, square.index, square.row, square.column );
			// Init names the object after the piece on the square; the tap target takes its trap's name.
			name = square.trapWrapper.name;
			_type = type;
			_square = square;
			_value = value;

			// The handler is created before the click trigger is attached, because every input
			// callback goes through it.
			_handler = new PuzzlePieceHandlerTrap();
			_handler.Init( this );
			UIEventTrigger trigger = this.gameObject.AddComponent< UIEventTrigger >();
			trigger.onClick.Add( new EventDelegate( OnClick ) );
		}

		/// <summary>
		/// アイテムが使われた時に駒が破壊されるための指定をする.
		/// </summary>
		public virtual void RunItemBreak() {
		}

		/// <summary>
		/// マウスを押入れた.
		/// </summary>
		protected virtual void OnPressEvent() {
			// Each input callback does nothing until init has created the handler.
			if( _handler == null ) {
				return;
			}
			_handler.OnPress();
		}

		/// <summary>
		/// マウスを動かし始めた.
		/// </summary>
		protected virtual void OnDragStartEvent() {
			if( _handler == null ) {
				return;
			}
			_handler.OnDragStart();
		}

		/// <summary>
		/// マウスを動かした.
		/// </summary>
		/// <param name="delta">Delta.</param>
		protected virtual void OnDrag( Vector2 delta ) {
			if( _handler == null ) {
				return;
			}
			if( !_handler.OnDrag( delta ) ) {
				return;
			}
		}

		/// <summary>
		/// マウスを動かすの終わった.
		/// </summary>
		protected virtual void OnDragEndEvent() {
			if( _handler == null ) {
				return;
			}
			_handler.OnDragEnd();
		}

		/// <summary>
		/// マウスを離した.
		/// </summary>
		protected virtual void OnReleaseEvent() {
			if( _handler == null ) {
				return;
			}
			_handler.OnRelease();
		}

		/// <summary>
		/// 駒をクリックした.
		/// </summary>
		protected void OnClick() {
			// Clicks are ignored while the presenter is locked, before the handler is even
			// checked.
			if( _presenter.lockFlag ) {
				return;
			}
			if( _handler == null ) {
				return;
			}
			_handler.OnClick();
		}
	}
}
