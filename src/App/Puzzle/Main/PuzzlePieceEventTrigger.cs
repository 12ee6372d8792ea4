/*
 * Turns a click on a puzzle square into the manager's multi-stage break, but only while item use
 * is on and item id 204 is selected; the callback breaks the square's trap and shows the break
 * effect.
 */
using UnityEngine;
using App.Common.Data;
using App.Common.Global;
using App.Puzzle.Common;

namespace App.Puzzle.Main
{
	public class PuzzlePieceEventTrigger : Qualaro.Unity.Base.QUALARO_MonoBehaviour
	{
		bool _isWait = false;

		PuzzleSquare _square;

		//=========================================================
		#region public methods

		public PuzzlePieceEventTrigger() : base()
		{
		}
		
		public void Init( PuzzleSquare square )
		{
			_square = square;
		}

		public void OnClick()
		{
			if( ! _square.fieldPresenter.manager.useItem ) return;

			if( _square.fieldPresenter.manager.selectedItemId != 204 ) return;

			// Set before the coroutine starts and cleared only in its callback, so repeat clicks
			// are ignored until the break completes.
			if( _isWait ) return;
			_isWait = true;

			StartCoroutine( _square.fieldPresenter.manager.UseBreakMultiStage( () => {

				_square.BreakTrap( PuzzleDefine.BreakType.EFFECT );
				_square.fieldPresenter.ShowBreakMultiStage( _square.position, _square, 0 );

				_isWait = false;
			}));
		}

		public void Destory()
		{
			GameObject.Destroy( gameObject );
		}

		#endregion
	}
}
