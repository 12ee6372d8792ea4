/*
 * Carries the data for one special-effect run: its type and id, the triggering piece, chain-break
 * data, pieces to break or convert, squares whose traps are cleared, and the piece effect wrapper.
 */
using System.Collections.Generic;

namespace App.Puzzle.Main
{
    /** 特效执行数据 */
    public class PuzzleSpecialEffectExecuteData
    {
        /// <summary>
        /// Not initialised, so it holds the enum's zero value until set; the list fields likewise
        /// start null.
        /// </summary>
        public PuzzleDefine.SpecialEffectType type;
        /** 特效 id */
        public int effectId = -1;
        /** 触发消除的棋子 */
        public PuzzlePiece triggerPiece;
        /** 连消数据 */
        public PuzzleBreakActionData actionData;
        /** 要消除的棋子 */
        public List<PuzzlePiece> breakPieces;
        /** 要转换的棋子 */
        public List<PuzzlePiece> changePieces;
        /** 解除陷阱的格子 */
        public List<PuzzleSquare> trapSquares;
        /** 棋子特效 wrapper */
        public PuzzlePieceEffectMCWrapper itemEffectWrapper;
    }

}
