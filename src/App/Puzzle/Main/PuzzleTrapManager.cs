/*
 * Keeps the field's trap bookkeeping and spreads erosion. SetTrap attaches a trap's clip under the
 * shared parent, creates PuzzleTrap objects for the two multi-stage kinds, blocks the row in
 * column info when the square may not hold a piece, and records erosion squares. DidBreak undoes
 * this when a trap breaks and raises _brokenErosion for erosion. AddErosion grows erosion by one
 * square per call unless an erosion trap broke since the previous call, and always clears that
 * flag afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using Qualaro.Unity.Utils;
using App.Common.Data;
using App.Common.Global;

namespace App.Puzzle.Main
{
	/// <summary>
	/// パズル内で使用するトラップを管理する
	/// 侵食、などイレギュラーなトラップ配置方法を持っている為、
	/// マネージャーを用意
	/// </summary>
	public class PuzzleTrapManager
	{
		private PuzzleFieldPresenter _presenter;
		private List<PuzzleSquare> _erosionSquares = new List<PuzzleSquare>();
		private MovieClipBehaviour _trapParent;
		/// <summary>
		/// The first erosion square placed; it stays in _erosionSquares even after it is broken, so
		/// spreading can still start from it.
		/// </summary>
		private PuzzleSquare _erosionOriginalSquare;
		private bool _brokenErosion = false;
		private int _lastDragCountChangeErosion = 0;
		/// <summary>
		/// Holds only the PuzzleTrap objects created for MULTISTAGE and MULTISTAGE_S traps.
		/// </summary>
		private List<PuzzleTrap> _trapCollider = new List<PuzzleTrap>();


		public PuzzleTrapManager (PuzzleFieldPresenter presenter, MovieClipBehaviour trapParent)
		{
			_presenter = presenter;
			_trapParent = trapParent;
		}

		private PuzzleTrap findPuzzleTrap (PuzzleSquare square)
		{
			return _trapCollider.Find((trap=>{
				// Matches by square reference, and Find returns the first match or null.
				if(trap.mySquare == square)
				{
					return true;
				}
				return false;
			}));	
		}

		public PuzzleSquare erosionOriginalSquare {
			get { return _erosionOriginalSquare; }
		}

		public bool brokenErosion {
			get { return _brokenErosion; }
			set { _brokenErosion = value; }
		}

		public int lastDragCountChangeErosion {
			get { return _lastDragCountChangeErosion; }
			set { _lastDragCountChangeErosion = value; }
		}

		public void SetTrap (PuzzleTrapType type, PuzzleSquare square, int value)
		{
			var columnInfos = _presenter.columnInfos;

			// A null wrapper stops placement before anything is attached, collected or recorded.
			var trapMCWrapper = square.SetPuzzleTrapType (type, value);
			if (trapMCWrapper == null) {
				return;
			}

			var pos = square.position;
			// The y coordinate is negated when the clip is attached, so a square at (40, 120) is
			// placed at (40, -120) in the parent clip.
			trapMCWrapper.AddChildTo(_trapParent.movieClip, pos.x, -pos.y);

			switch (type) {
			case PuzzleTrapType.MULTISTAGE:
			case PuzzleTrapType.MULTISTAGE_S: {
				var trap = PuzzleTrap.Create (type, square, value, _presenter);
				_trapCollider.Add (trap);
				break;
			}
			}

			if (!square.isAllowObjectExist) {
				_presenter.ResetPiece (square.myPiece);
				(columnInfos [square.column]).SetTrap (square.row);
			}

			if (type.Equals (PuzzleTrapType.EROSION)) {
				// The ?? keeps the first erosion square ever placed; later ones only join the
				// list.
				_erosionOriginalSquare = _erosionOriginalSquare ?? square;
				_erosionSquares.Add (square);
			}
		}

		public void DidBreak (PuzzleSquare square)
		{
			var columnInfos = _presenter.columnInfos;
			var trap = findPuzzleTrap (square);
			if (trap != null) {
				_trapCollider.Remove (trap);
				// The trap's GameObject is destroyed after it is dropped from the list, so
				// findPuzzleTrap no longer returns it.
				UnityEngine.Object.Destroy (trap.gameObject);
			}

			if (square.isTrapErosion) {
				this._brokenErosion = true;
				//スタートのエロージョンは配列の要素に引き込まない
				if (square != _erosionOriginalSquare) {
					_erosionSquares.Remove (square);
				}
			}
			if (!square.isAllowObjectExist) {
				(columnInfos [square.column]).SetEnable (square.row);
			}
		}

		//侵食が広がる処理
		public bool AddErosion ()
		{
			bool spread = false;
			// If any erosion trap broke since the last call, nothing spreads this turn.
			if (!_brokenErosion) {
				var spreadableSquares = new List<PuzzleSquare> ();
				var count = _erosionSquares.Count;
				for (var i = 0; i < count; i++) {
					var square = _erosionSquares [i];
					var neighbours = square.GetPerimeterSquares4 ();
					var neighbourCount = neighbours.Count;

					for (var j = 0; j < neighbourCount; j++) {
						if (neighbours [j] == null) {
							continue;
						}
						if (neighbours [j].myPiece != null &&
						    neighbours [j].isTrapNone && neighbours [j].isEnable) {
							// The erosion square itself, not its neighbour, is collected; one
							// usable neighbour is enough, and the break stops the scan of that
							// square.
							spreadableSquares.Add (_erosionSquares [i]);
							//いずれかに生成可能なマスがあれば隣接侵食を生成する
							break;
						}
					}
				}

				if (spreadableSquares.Count > 0) {
					// Range with int bounds excludes the upper bound, so the index is always
					// within the list.
					var random = UnityEngine.Random.Range (0, spreadableSquares.Count);
					var target = spreadableSquares [random];

					var nextNeighbours = target.GetPerimeterSquares4 ();
					var nextNeighbourCount = nextNeighbours.Count;

					var freeSquares = new List<PuzzleSquare> ();
					for (var j = 0; j < nextNeighbourCount; j++) {
						if (nextNeighbours [j] == null) {
							continue;
						}
						if (nextNeighbours [j].myPiece != null &&
						    nextNeighbours [j].isTrapNone && nextNeighbours [j].isEnable) {
							freeSquares.Add (nextNeighbours [j]);
						}
					}

					// freeSquares is never empty here, because target was picked for having at
					// least one usable neighbour.
					random = UnityEngine.Random.Range (0, freeSquares.Count);
					// The new erosion square goes through SetTrap, so it joins _erosionSquares and
					// can spread in later calls.
					SetTrap (PuzzleTrapType.EROSION, freeSquares [random], 1);
					spread = true;
					AppSound.PlaySE(AppSound.SEType.PzlUAddErosion);
				}
			}
			// Cleared after every call, so a broken erosion blocks spreading for one call only.
			_brokenErosion = false;
			return spread;
		}
	}
}
