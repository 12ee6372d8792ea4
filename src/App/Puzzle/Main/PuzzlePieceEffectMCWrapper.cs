/*
 * Wraps one special-effect movie clip for a puzzle piece: it loads the swf and symbol chosen for
 * its effect type and drives the clip through labelled animation phases. Create builds the wrapper
 * and loads it. Prepare then plays "Create" and runs a coroutine on the field container that calls
 * a one-shot callback once the clip reaches its idle label, for the types that wait. Show plays
 * "Out" or "Create" depending on type and starts a second coroutine that watches labels or
 * playback and raises isAnimationEnded and isEnded for callers to poll. fieldContainer must be set
 * before Prepare or Show, since both start their coroutines on it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Qualaro.Unity.Base;
using pumpkin.events;
using pumpkin.display;
using pumpkin.swf;
using App.Common.Data;
using App.Common.Global;
using App.Puzzle.Common;

namespace App.Puzzle.Main
{
	public class PuzzlePieceEffectMCWrapper : QUALARO_MovieClipWrapper
	{
		#region dictioanry
		/// <summary>
		/// Maps each effect type to the swf file to load, and H_BREAK and V_BREAK share one file. A
		/// type missing from this table makes SetData throw KeyNotFoundException.
		/// </summary>
		private readonly Dictionary<PuzzleDefine.SpecialEffectType, string> DIR_PATHS = new Dictionary<PuzzleDefine.SpecialEffectType, string>(){
			{ PuzzleDefine.SpecialEffectType.EMISSION,			"Swfs/Puzzle/PieceEffect/uniEmission.swf" },
			{ PuzzleDefine.SpecialEffectType.SUN,				"Swfs/Puzzle/PieceEffect/uniSun.swf" },
			{ PuzzleDefine.SpecialEffectType.EMISSION2,			"Swfs/Puzzle/PieceEffect/uniEmissionEmission.swf" },
			{ PuzzleDefine.SpecialEffectType.EMISSION_SUN,		"Swfs/Puzzle/PieceEffect/uniEmissionSun.swf" },
			{ PuzzleDefine.SpecialEffectType.SUN2,				"Swfs/Puzzle/PieceEffect/uniSunSun.swf" },
			{ PuzzleDefine.SpecialEffectType.ROULETTE,			"Swfs/Puzzle/PieceEffect/uniRouletteBeam.swf" },
			{ PuzzleDefine.SpecialEffectType.RAINBOW,			"Swfs/Puzzle/PieceEffect/uniRainbowBeam.swf" },
			{ PuzzleDefine.SpecialEffectType.H_BREAK,			"Swfs/Puzzle/PieceEffect/uniDayonBeam.swf" },
			{ PuzzleDefine.SpecialEffectType.V_BREAK,			"Swfs/Puzzle/PieceEffect/uniDayonBeam.swf" }
		};
		/// <summary>
		/// Names the symbol inside that swf, keyed like DIR_PATHS, so both tables must list the
		/// same types.
		/// </summary>
		private readonly Dictionary<PuzzleDefine.SpecialEffectType, string> SYMBOL_NAMES = new Dictionary<PuzzleDefine.SpecialEffectType, string>(){
			{ PuzzleDefine.SpecialEffectType.EMISSION,			"Emission" },
			{ PuzzleDefine.SpecialEffectType.SUN,				"Sun" },
			{ PuzzleDefine.SpecialEffectType.EMISSION2,			"EmissionEmission" },
			{ PuzzleDefine.SpecialEffectType.EMISSION_SUN,		"EmissionSun" },
			{ PuzzleDefine.SpecialEffectType.SUN2,				"SunSun" },
			{ PuzzleDefine.SpecialEffectType.ROULETTE,			"RouletteBeam" },
			{ PuzzleDefine.SpecialEffectType.RAINBOW,			"RainbowBeam" },
			{ PuzzleDefine.SpecialEffectType.H_BREAK,			"DayonBeam" },
			{ PuzzleDefine.SpecialEffectType.V_BREAK,			"DayonBeam" }
		};
		#endregion

		// ---------------------------------------------------
		#region veriables

		PuzzleDefine.SpecialEffectType                          _type           = PuzzleDefine.SpecialEffectType.EMISSION;

		/// <summary>
		/// Counts finished Out plays for SUN, which needs two before isEnded is set; SUN2 sets it
		/// to 1 after its first phase.
		/// </summary>
		int     _outCount       = 0;

		/// <summary>
		/// Supplies the MonoBehaviour whose StartCoroutine runs the prepare and end checks, so it
		/// must be assigned before Prepare or Show.
		/// </summary>
		PuzzleContainerField    _fieldContainer;
		public   PuzzleContainerField fieldContainer        { get{ return _fieldContainer;  } set{ _fieldContainer = value; } }

		public   PuzzleDefine.SpecialEffectType type        { get{ return _type;            } }

		/// <summary>
		/// Set by _CheckEnd when the effect is fully over, and by the handler's RemoveEffect to
		/// force it over.
		/// </summary>
		bool    _isEnded        = false;
		public   bool isEnded                               { get{ return _isEnded;         } set{ _isEnded = value; } }

		/// <summary>
		/// Holds the Prepare callback until _CheckPrepareEnd fires it; it is then cleared so it
		/// runs at most once.
		/// </summary>
		System.Action   _prepareCallback    = null;

		/// <summary>
		/// Goes true when the current visible phase finishes; for SUN and SUN2 this can come before
		/// isEnded.
		/// </summary>
		bool    _animationEnded = false;
		public   bool isAnimationEnded                      { get{ return _animationEnded;  } set{ _animationEnded = value; } }

		/// <summary>
		/// Zero while no display object is loaded, otherwise the clip's display id widened to
		/// ulong.
		/// </summary>
		public ulong instanceId { get { return (ulong)( (_selfObject ==null) ? 0 : _selfObject.uniqueDispId ); } }

		#endregion

		// ---------------------------------------------------
		#region construct methods

		public static  PuzzlePieceEffectMCWrapper Create(PuzzleDefine.SpecialEffectType type)
		{
			var wrapper = new PuzzlePieceEffectMCWrapper();
			wrapper.Init();
			wrapper.SetData( type );
			return wrapper;
		}

		public void SetData(PuzzleDefine.SpecialEffectType type)
		{
			_type   = type;

			// Both lookups use the indexer, so an unmapped type throws before any resource is
			// loaded.
			InitWithResources( DIR_PATHS[ type ], SYMBOL_NAMES[ type ] );
		}

		#endregion

		// ---------------------------------------------------
		#region control methods

		public void Prepare( System.Action callback=null )
		{
			// A second Prepare before the first completes overwrites the pending callback, and
			// whichever coroutine finishes first invokes it once.
			_prepareCallback    = callback;
			GotoAndPlay( "Create", string.Empty, false );
			_fieldContainer.StartCoroutine( _CheckPrepareEnd() );
		}

		/// <summary>
		/// For EMISSION, H_BREAK, V_BREAK and SUN, this waits while the clip is unloaded or not
		/// yet on "Idling". Other types call back at once.
		/// </summary>
		IEnumerator _CheckPrepareEnd()
		{
			if( _type.Equals( PuzzleDefine.SpecialEffectType.EMISSION ) ||
				_type.Equals( PuzzleDefine.SpecialEffectType.H_BREAK ) ||
				_type.Equals( PuzzleDefine.SpecialEffectType.V_BREAK )
			)
			{
				// Unlike the waits in _CheckEnd, a null clip keeps this loop waiting rather than
				// ending it.
				while( selfObject == null || !selfObject.currentLabel.Equals("Idling") )
				{
					yield return null;
				}
			}
			else if( _type.Equals( PuzzleDefine.SpecialEffectType.SUN ) )
			{
				while( selfObject == null || !selfObject.currentLabel.Equals("Idling") )
				{
					yield return null;
				}
			}

			// Cleared after the call so a second running check does not invoke it again.
			if( _prepareCallback != null )
			{
				_prepareCallback();
				_prepareCallback    = null;
			}

			yield return null;
		}

		// --------------------------------------------------

		public void Show()
		{
			// Reset so pollers see false until the new phase's end check passes.
			_animationEnded = false;

			if( _type.Equals( PuzzleDefine.SpecialEffectType.EMISSION ) ||
				_type.Equals( PuzzleDefine.SpecialEffectType.H_BREAK ) ||
				_type.Equals( PuzzleDefine.SpecialEffectType.V_BREAK )
			)
			{
				// The types whose Prepare waited for "Idling" go on to "Out" here, and every other
				// listed type plays "Create".
				GotoAndPlay( "Out", string.Empty, false );
			}
			else if( _type.Equals( PuzzleDefine.SpecialEffectType.SUN ) )
			{
				GotoAndPlay( "Out", string.Empty, false );
			}
			else if( _type.Equals( PuzzleDefine.SpecialEffectType.EMISSION2 ) )
			{
				GotoAndPlay( "Create", string.Empty, false );
			}
			else if( _type.Equals( PuzzleDefine.SpecialEffectType.EMISSION_SUN ) )
			{
				GotoAndPlay( "Create", string.Empty, false );
			}
			else if( _type.Equals( PuzzleDefine.SpecialEffectType.SUN2 ) )
			{
				GotoAndPlay( "Create", string.Empty, false );
			}
			else if( _type.Equals( PuzzleDefine.SpecialEffectType.ROULETTE ) ||
					 _type.Equals( PuzzleDefine.SpecialEffectType.RAINBOW ) )
			{
				GotoAndPlay( "Create", string.Empty, false );
			}

			// A type that matches no branch plays nothing, and its check ends without setting
			// either flag.
			_fieldContainer.StartCoroutine( _CheckEnd() );
		}

		IEnumerator _CheckEnd()
		{
			if( _type.Equals( PuzzleDefine.SpecialEffectType.EMISSION ) ||
				_type.Equals( PuzzleDefine.SpecialEffectType.H_BREAK ) ||
				_type.Equals( PuzzleDefine.SpecialEffectType.V_BREAK )
			)
			{
				// Each wait in this coroutine stops as soon as selfObject is null, so a destroyed
				// clip still reaches the flag assignments. This branch waits for "eB_out", calls
				// Play, then waits for playback to stop.
				while( selfObject != null && ! selfObject.currentLabel.Equals("eB_out") )
				{
					yield return null;
				}
				
				Play( string.Empty );

				while( selfObject != null && selfObject.isPlaying )
				{
					yield return null;
				}

				_animationEnded = true;
				_isEnded = true;
			}
			else if( _type.Equals( PuzzleDefine.SpecialEffectType.SUN ) )
			{
				while( selfObject != null && selfObject.isPlaying )
				{
					yield return null;
				}

				// Example: the first Show on a SUN effect leaves _outCount at 1 and sets only
				// isAnimationEnded; a second Show makes it 2 and sets isEnded.
				_outCount++;
				_animationEnded = true;

				if( _outCount >= 2 )
				{
					_isEnded = true;
				}
			}
			else if( _type.Equals( PuzzleDefine.SpecialEffectType.ROULETTE ) ||
					 _type.Equals( PuzzleDefine.SpecialEffectType.RAINBOW ) )
			{
				while( selfObject != null && selfObject.isPlaying )
				{
					yield return null;
				}
				_animationEnded = true;

				_isEnded = true;
			}
			else if( _type.Equals( PuzzleDefine.SpecialEffectType.EMISSION2 ) )
			{
				while( selfObject != null && ! selfObject.currentLabel.Equals("Create_end"))
				{
					yield return null;
				}

				_animationEnded = true;
				_isEnded = true;
			}
			else if( _type.Equals( PuzzleDefine.SpecialEffectType.EMISSION_SUN ) )
			{
				while( selfObject != null && ! selfObject.currentLabel.Equals("Create_end"))
				{
					yield return null;
				}

				_animationEnded = true;
				_isEnded = true;
			}
			else if( _type.Equals( PuzzleDefine.SpecialEffectType.SUN2 ) )
			{
				// SUN2 reports in two steps: reaching "Idling" marks the visible phase done, and
				// reaching "Create2_end" ends the effect.
				while( selfObject != null && ! selfObject.currentLabel.Equals("Idling"))
				{
					yield return null;
				}

				_outCount = 1;
				_animationEnded = true;

				while( selfObject != null && ! selfObject.currentLabel.Equals("Create2_end"))
				{
					yield return null;
				}

				_isEnded = true;
			}

			yield return null;
		}
		#endregion
			
		// --------------------------------------------------
		
		public override void Destroy()
		{
			// With no clip loaded, nothing is unloaded and the base Destroy is skipped too.
			if( selfObject == null ) return;

			selfObject.removeAllChildren();
			// Children are removed first, then the swf is unloaded through the clip's own uri
			// before the base teardown runs.
			MovieClipPlayer.unloadSwf( selfObject.swfUri.swf );

			base.Destroy();
		}

	}

}
