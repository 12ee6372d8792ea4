/*
 * Base handler that holds per-piece input, drag and special-effect state, plus default behaviour
 * that piece-type handlers can override. Input arrives through OnPress, OnDragStart, OnDrag,
 * OnDragEnd, OnRelease and OnClick. Most of these reject fixed pieces or pieces not in wait state,
 * and drag direction comes from accumulated deltas. PlayAnimation maps lower-case names to piece
 * clip labels, and OnAnimationEnded reports the end of "Out" back to the piece as a finished
 * break. SetBreak sends each break type to a hook that returns false here, and SetSpecialEffect
 * creates the effect wrapper that RemoveEffect later ends and drops.
 */
using UnityEngine;
using System.Collections.Generic;
using pumpkin.display;
using App.Common.Data;
using App.Common.Global;
using App.Puzzle.Common;

namespace App.Puzzle.Main
{
	public class PuzzlePieceHandlerBase : Qualaro.Unity.Interface.QUALARO_IUpdatable
	{
		#region variables
		
		protected PuzzlePiece	_piece;
		public PuzzlePiece piece { get { return _piece; } }
		
		/// <summary>
		/// Incremented on each drag start, and its value before the increment becomes the drag id.
		/// </summary>
		protected int			_touchCount = 0;
		/// <summary>
		/// -1 means no drag is in progress; ResetDrag restores it.
		/// </summary>
		protected int			_dragId = -1;
		public bool isDragging { get { return ( _dragId != -1 ); } }
		
		/// <summary>
		/// Sum of deltas since OnDragStart, which _UpdateDragInfo compares against a threshold of
		/// 20.
		/// </summary>
		protected Vector2		_dragTotalDiff	= Vector2.zero;
		protected Qualaro.Utils.QUALARO_Direction _dragDirection = Qualaro.Utils.QUALARO_Direction.NONE;
		public Qualaro.Utils.QUALARO_Direction dragDirection { get { return _dragDirection; } }

		protected bool		_forceBreakFlag = false;
		public bool forceBreakFlag { get { return _forceBreakFlag; } set { _forceBreakFlag = value; } }
		
		protected bool		_doneSpecialEffectFlag = false;
		public bool doneSpecialEffectFlag { get { return _doneSpecialEffectFlag; } set { _doneSpecialEffectFlag = value; } }

		protected PuzzlePieceSpecialType	_statusSpecial		= PuzzlePieceSpecialType.NONE;
		public PuzzlePieceSpecialType statusSpecial { get { return _statusSpecial; } set { _statusSpecial = value; } }
		protected int						_statusSpecialValue	= -1;
		public int statusSpecialValue { get { return _statusSpecialValue; } set { _statusSpecialValue = value; } }

		public bool isSpecialNone { get { return ( _statusSpecial == PuzzlePieceSpecialType.NONE ); } }
		public bool isSpecialFlash { get { return ( _statusSpecial == PuzzlePieceSpecialType.EMISSION ); } }
		public bool isSpecialSun { get { return ( _statusSpecial == PuzzlePieceSpecialType.SUN ); } }

		public bool isSpecialRainbow { get { return ( _statusSpecial == PuzzlePieceSpecialType.RAINBOW ); } }
		public bool isSpecialRoulette { get { return ( _statusSpecial == PuzzlePieceSpecialType.ROULETTE ); } }

		/// <summary>
		/// When true, tap and release animations are skipped but still reported as handled.
		/// </summary>
		protected bool _forbidChangeAnimation = false;
		/// <summary>
		/// Effect clip made by SetSpecialEffect; RemoveEffect marks it ended before dropping the
		/// reference.
		/// </summary>
		protected PuzzlePieceEffectMCWrapper _effectMcWrapper	=null;
		public PuzzlePieceEffectMCWrapper effectMcWrapper { get { return _effectMcWrapper; } set { _effectMcWrapper = value; } }

		/// <summary>
		/// While true, press and release skip their tap and release animations; SetWait clears it.
		/// </summary>
		protected bool	_skillSelected	=false;
		public bool skillSelected { get { return _skillSelected; } set{ _skillSelected = value; } }

		protected bool _isKamimatsuKamimatsu = false;
		public bool isKamimatsuKamimatsu { get { return _isKamimatsuKamimatsu; } set { _isKamimatsuKamimatsu = value; } }

		public virtual bool isActing { get { return false; } }

		public virtual string swfPath { get { return string.Empty; } }

		protected bool	_executeSun	=false;
		public bool executeSun { get { return _executeSun; } set{ _executeSun = value; } }

		#endregion
		
		//=========================================================
		#region public methods
		
		public PuzzlePieceHandlerBase() : base()
		{
			
		}
		
		/// <summary>
		/// Stores the piece, then SetWait clears drag, special-effect-done and skill-selection
		/// state.
		/// </summary>
		public virtual void Init( PuzzlePiece piece )
		{
			_piece	= piece;

			SetWait();
		}

		public virtual void SetDataWithJson( LitJson.JsonData jsonData )
		{
		}
		
		public virtual void OnUpdate( float delta )
		{
		}
		
		public virtual void OnFixedUpdate( float delta )
		{
		}
		
		public virtual void Destroy()
		{
		}
		
		// ------------------------
		
		public virtual bool PlayAnimation( string animation )
		{
			// Names are matched case-sensitively, and an unknown name returns false so callers can
			// tell it was not handled.
			if( animation.Equals("idling") )
			{
				_piece.GotoAndStop( "Idling", null, false );
			}
			else if( animation.Equals("out") )
			{
				// A normal piece with no special status first switches its inner clip to the
				// numbered out frame, so type 3 gives "Piece03_Out"; otherwise a set
				// isKamimatsuKamimatsu flag is consumed instead.
				if( _piece.pieceType.Equals( PuzzleBlockData.PieceType.NORMAL ) )
				{
					if( isSpecialNone && ! isKamimatsuKamimatsu )
					{
						_piece.GotoAndStop( string.Format("Piece{0:D2}_Out", _piece.type), _piece.pieceMc, false );
					}
					else
					{
						isKamimatsuKamimatsu = false;
					}
				}
				// Every piece then plays "Out", and OnAnimationEnded catches its end.
				_piece.GotoAndPlay( "Out", null, "!Out", null );
			}
			else if( animation.Equals("wait") )
			{
				_piece.GotoAndStop( "Wait", null, false );
			}
			else if( animation.Equals("tap") )
			{
				// Tap is skipped but still returns true when animation changes are forbidden, or
				// when skill select mode is on and the skill manager rejects this piece.
				if( _forbidChangeAnimation ) return true;
				if( _piece.presenter != null && _piece.presenter.manager != null && _piece.presenter.manager.isModeSkillSelect && ! _piece.presenter.manager.skillManager.CheckSelectPiece(_piece) ) return true;
				_piece.GotoAndPlay( "Tap", null, string.Empty, null );
			}
			else if( animation.Equals("release") )
			{
				if( _forbidChangeAnimation ) return true;
				// Release uses the same guards as tap.
				if( _piece.presenter != null && _piece.presenter.manager != null && _piece.presenter.manager.isModeSkillSelect && ! _piece.presenter.manager.skillManager.CheckSelectPiece(_piece) ) return true;
				_piece.GotoAndPlay( "Release", null, "!Release", null );
			}
			else if( animation.Equals("flashing") )
			{
				_piece.GotoAndPlay( "Flashing", null, string.Empty, null );
			}
			else if( animation.Equals("sun_flashing") )
			{
				_piece.GotoAndPlay( "Sun_Flashing", null, string.Empty, null );
			}
			else if( animation.Equals("landing") )
			{
				_piece.GotoAndPlay( "Landing", null, string.Empty, null );
			}
			else
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// The end of "Out" finishes the break on the piece; other labels return false for
		/// overrides to handle.
		/// </summary>
		public virtual bool OnAnimationEnded( MovieClip mc, string label )
		{
			if( label.Equals("Out") )
			{
				_piece.OnBreakFinished();
				return true;
			}
			return false;
		}
		
		// ------------------------
		// input event
		
		public virtual bool OnPress()
		{
			// Returns false without animating for fixed pieces, pieces not waiting, or a drag
			// already in progress. The direction is cleared so a new gesture starts undecided.
			if( _piece.isFiexed ) return false;
			if( !_piece.isWait || isDragging ) return false;
			if( !_skillSelected ){
				PlayAnimation( "tap" );
			}
			_dragDirection = Qualaro.Utils.QUALARO_Direction.NONE;
			return true;
		}
		
		public virtual bool OnDragStart()
		{
			if( _piece.isFiexed ) return false;
			if( !_piece.isWait || isDragging ) return false;
			if( _piece.presenter.manager.isModeSkillSelect || _piece.presenter.manager.isModeItemSelect ) return false;
			
			// Example: the first drag gets id 0 and leaves _touchCount at 1, and isDragging stays
			// true until ResetDrag puts -1 back.
			_dragId = _touchCount++;
			_dragTotalDiff = Vector2.zero;
			return true;
		}
		
		public virtual bool OnDrag( Vector2 delta )
		{
			if( _piece.isFiexed ) return false;
			// Returns true only once the accumulated movement has chosen a direction.
			if( _piece.isMoving || !isDragging ) return false;
			if( _piece.presenter.manager.isModeSkillSelect || _piece.presenter.manager.isModeItemSelect ) return false;
			
			_UpdateDragInfo( delta );
			return !(_dragDirection.Equals(Qualaro.Utils.QUALARO_Direction.NONE));
		}
		
		public virtual bool OnDragEnd()
		{
			if( _piece.isFiexed ) return false;
			if( !_piece.isWait ) return false;
			if( _piece.presenter.manager.isModeSkillSelect || _piece.presenter.manager.isModeItemSelect ) return false;
			
			// Ending a drag resets drag state through SetWait, which also clears skill selection.
			SetWait();	
			return true;
		}
		
		public virtual bool OnRelease()
		{
			if( _piece.isFiexed ) return false;
			// Unlike the other input calls, release is also accepted while the piece is moving.
			if( !_piece.isWait && ! _piece.isMoving ) return false;
			if( !_skillSelected )
				PlayAnimation( "release" );

			_dragDirection = Qualaro.Utils.QUALARO_Direction.NONE;
			
			return true;
		}
		
		public virtual bool OnClick()
		{
			// isFixed2 is set on the square before any check, so it is set even when the click is
			// rejected.
			_piece.mySquare.isFixed2 = true;
			if( _piece.isWait && !isDragging )
			{
				// In skill select mode a click toggles the piece. A selected piece is removed, and
				// _skillSelected clears only when RemoveSelectPiece returns 0; otherwise the piece
				// is added if the skill manager accepts it.
				if( _piece.presenter.manager.isModeSkillSelect )
				{
					// 削除
					if( _piece.presenter.manager.skillManager.ContainSelectPiece(_piece) )
					{
						if( _piece.presenter.manager.skillManager.RemoveSelectPiece(_piece) == 0 )
						{
							_skillSelected	=false;
						}
						_piece.HintEnable( false, true );
						_piece.PlayAnimation( "idling" );
						_piece.presenter.manager.SelectPieceForSkill();
					}
					// 追加
					else if( _piece.presenter.manager.skillManager.AddSelectPiece(_piece) )
					{
						_piece.HintEnable( true, false );
						if( _piece.isFiexed ) { _piece.PlayAnimation( "block_skill_selects" ); }
						_skillSelected	=true;
						_piece.presenter.manager.SelectPieceForSkill();
					}
				}
				
				// The tap sound plays for every accepted click, in or out of skill mode.
				AppSound.PlaySE( AppSound.SEType.PzlUTap, null );
				return true;
			}
			return false;
		}
		
		#endregion
		//=========================================================
		#region protected & private methods
		
		protected void _UpdateDragInfo( Vector2 delta )
		{
			// Horizontal wins ties: a total of (-25, 25) gives LEFT, and (5, 30) gives TOP. When
			// the dominant axis is below 20, the previous direction is kept.
			_dragTotalDiff	+= delta;
			if( Mathf.Abs( _dragTotalDiff.x ) >= 20 && Mathf.Abs( _dragTotalDiff.x ) >= Mathf.Abs( _dragTotalDiff.y ) )
			{
				if( _dragTotalDiff.x < 0 ){	_dragDirection = Qualaro.Utils.QUALARO_Direction.LEFT;
				}else{						_dragDirection = Qualaro.Utils.QUALARO_Direction.RIGHT;
				}
			}
			else if( Mathf.Abs( _dragTotalDiff.y ) >= 20 && Mathf.Abs( _dragTotalDiff.x ) < Mathf.Abs( _dragTotalDiff.y ) )
			{
				if( _dragTotalDiff.y < 0 ){	_dragDirection = Qualaro.Utils.QUALARO_Direction.BOTTOM;
				}else{						_dragDirection = Qualaro.Utils.QUALARO_Direction.TOP;
				}
			}
		}
		
		// ------------------------
		
		
		public virtual bool CanChain ( List<PuzzlePiece> pieces, SeachPieceInfo searchInfo )
		{
			// Defaults: no chaining, falling allowed, and no status changes.
			return false;
		}
		
		public virtual bool CanFall()
		{
			return true;
        }
        public virtual bool CanChangeStatus(PuzzlePiece.Status status)
        {
            return false;
        }

		public virtual void ResetDrag()
		{
			_dragId	= -1;
			_dragDirection = Qualaro.Utils.QUALARO_Direction.NONE;
		}
		
		public virtual void SetWait()
		{
			ResetDrag();
			// Any return to wait also drops the effect-done flag and the piece's skill selection.
			_doneSpecialEffectFlag = false;
			_skillSelected = false;
		}
		
		public virtual bool SetBreak ( PuzzleDefine.BreakType breakType )
		{
			// CHAIN and EFFECT have their own hooks, and every other break type counts as
			// adjacent; all three return false in the base.
			return ( breakType.Equals( PuzzleDefine.BreakType.CHAIN ) ? _SetBreakByChain ()
					: breakType.Equals( PuzzleDefine.BreakType.EFFECT ) ? _SetBreakByEffect ()
					: _SetBreakByAdjacent ()
			);
		}
		
		protected virtual bool _SetBreakByChain ()
		{
			return false;
		}
		
		protected virtual bool _SetBreakByEffect ()
		{
			return false;
		}
		
		protected virtual bool _SetBreakByAdjacent ()
		{
			return false;
		}
		
		// ------------------------
		
		public virtual void SetSpecialType  ( PuzzlePieceSpecialType type, int subtype=-1, bool useAnimation=true, int skillType=-1 )
		{
			// The base only resets the done flag and ignores the type arguments.
			_doneSpecialEffectFlag = false;
		}

		public virtual void SetSpecialTypeViewNoAnimation( PuzzlePieceSpecialType type=PuzzlePieceSpecialType.NONE, int subtype=-1, int skillType=-1, bool isOnUUpdate=false )
		{
		}
		
		public virtual void SetOtherType  ( PuzzleBlockData.PieceType pieceType, int subtype=-1, int value=-1, bool useAnimation=true, int skillType=-1 )
		{
			// Delegates to the piece with 0 as the last argument; useAnimation and skillType are
			// not used here.
			piece.PrepareWithPieceType  ( pieceType, subtype, value, 0 );
		}

		public virtual void SetSpecialEffect( PuzzleDefine.SpecialEffectType type )
		{
			// Replaces the reference without marking any earlier wrapper ended; RemoveEffect does
			// that.
			_effectMcWrapper	= PuzzlePieceEffectMCWrapper.Create( type );
		}
		
		public virtual void ExecuteSpecialEffect()
		{
		}
		
		public virtual void OnRecieveExecuteSpecialEffect()
		{
		}
		
		public virtual void RunActionForBreak()
		{
		}
		
		public virtual void RunActionForSpecialEffect( System.Action<PuzzlePieceHandlerBase> callback )
		{
		}
		
		public virtual void OnFalled()
		{
		}

		public void RemoveEffect()
		{
			if( _effectMcWrapper != null )
			{
				// Marks the wrapper ended so code polling isEnded treats it as finished, then
				// clears the field whether or not a wrapper existed.
				_effectMcWrapper.isEnded	=true;
			}

			_effectMcWrapper	=null;
		}

		public virtual void RunItemBreak()
		{
		}

		#endregion
	}
}
