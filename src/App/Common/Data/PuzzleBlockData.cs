namespace App.Common.Data {
	/// <summary>What a square of a stage layout holds. pieceType 80 marks a special entry read from the sub fields.</summary>
	public class PuzzleBlockData {
		public enum PieceType { DEFAULT, NORMAL, SKILL, ADD_TURN, ITEM }

		public int pieceType;
		public int type;
		public int value;
		public int subPieceType;
		public int subType;
		public int subValue;
	}
}
