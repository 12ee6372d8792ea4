using System.Collections.Generic;
using UnityEngine;

namespace App.Common.Data {
	/// <summary>
	/// The stage being played: its ids and master values (type, limit, star scores), the boosters chosen, the layout
	/// and what the play has reached. The layout is the text Resources "Puzzle/Stage/S_E_T": the first line is the colour
	/// count; then one row of cells per line ('0' a random colour, '1'..'6' a colour, '.' a hole); then lines
	/// "row column KIND value" put on that square a trap (KIND a PuzzleTrapType, value its level) or another piece:
	/// SKILL (value the gauge points it gives), ADD_TURN (value the turns or seconds it adds), ITEM (value the target
	/// item 1..3), or a special piece of its cell's colour, EMISSION (value 1 its beam along the row, 2 the column), SUN,
	/// RAINBOW or ROULETTE (value 0). E.g. "0 3 ITEM 1", "2 5 ADD_TURN 5", "4 4 SUN 0", "7 0 COVER 2". A line "DROP column
	/// colours" gives the colours that refill that column before random ones, the first falling first (stage 1's fixed
	/// tutorial board).
	/// </summary>
	public class PuzzleLocalData {
		public int seasonId, episodeId, stageId;
		public int puzzleType = 1;
		public int limit, score1, score2, score3;
		public bool isTutorial;
		public int[] useItemIds;
		public int[] useRewardItemIds { get; set; }
		public uint updateTutorialNum { get; set; }
		public int score, highScore, achievement;
		public bool firstClearFlag;
		/// <summary>The coins a star gives are multiplied by this (1.5 with the coin-up booster's 150 percent).</summary>
		public float coinRate = 1f;
		/// <summary>Set at the end of a play: cleared or not, what the server gave per star, the reward groups shown.</summary>
		public bool puzzleClearFlg;
		public List<StarGetItem> stars;
		public int clearItemGroupId, firstClearItemGroupId;
		public int[] specialPieceAppear = new int[2];
		private Dictionary<int, int> _simultaneous = new Dictionary<int, int>();
		private Dictionary<int, int> _progress = new Dictionary<int, int>();
		private string[] _layout;

		public bool isPuzzleTypeTurn { get { return puzzleType == 1; } }
		public bool isPuzzleTypeTime { get { return puzzleType == 2; } }
		/// <summary>The stars this play earned (1, 11 or 111), 0 when it failed.</summary>
		public int achievementAft { get { return puzzleClearFlg ? achievement : 0; } }

		public string[] layout {
			get {
				if (_layout == null) {
					TextAsset text = Resources.Load<TextAsset>(string.Format("Puzzle/Stage/{0}_{1}_{2}", seasonId, episodeId, stageId));
					_layout = text.text.Trim().Replace("\r", "").Split('\n');
				}
				return _layout;
			}
		}
		public int colorCount { get { return int.Parse(layout[0]); } }
		/// <summary>The rows of cells: the lines before the first one holding a space.</summary>
		public int rowCount { get { int n = 1; while (n < layout.Length && layout[n].IndexOf(' ') < 0) n++; return n - 1; } }
		public int columnCount { get { return layout[1].Length; } }

		public void SetCoinRate(int rate) {
			coinRate = rate / 100f;
		}

		public void ResetSpecialPieceAppear(int kind) {
			specialPieceAppear[kind] = 0;
		}

		public void AddSimultaneousCount(PuzzleBlockData.PieceType pieceType, int type) {
			_Add(_simultaneous, (int)pieceType * 100 + type, 1);
		}

		public void SubSimultaneousCount(PuzzleBlockData.PieceType pieceType, int type) {
			_Add(_simultaneous, (int)pieceType * 100 + type, -1);
		}

		/// <summary>Counts a piece of the kind taken off the board.</summary>
		public void UpdateProgressValue(int pieceType, int type) {
			_Add(_progress, pieceType * 100 + type, 1);
		}

		private static void _Add(Dictionary<int, int> counts, int key, int n) {
			int v;
			counts.TryGetValue(key, out v);
			counts[key] = v + n;
		}
	}
}
