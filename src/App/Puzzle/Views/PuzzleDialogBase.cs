/*
 * Base for puzzle-scene dialogs. It adds protected initialized and resume flags for subclasses and
 * a property that looks up the running PuzzleScene on each access.
 */
using UnityEngine;
using Qualaro.Unity.Base;
using Qualaro.Unity.Display.Window;
using Qualaro.Unity;


namespace App.Puzzle.Views
{
	/// <summary>
	/// パズルシーン用ダイアログのベースクラス.
	/// </summary>
	public class PuzzleDialogBase : QUALARO_Dialog 
	{
		//-------------------------------------------
		//変数宣言
		//-------------------------------------------
		protected bool _initialized = false;
		protected bool _resumeFlag = false;


		/// <summary>
		/// PuzzleSceneを取得する.
		/// </summary>
		public PuzzleScene puzzleScene { get { return QualaroUnity.GetRunningScene<PuzzleScene>(); } }

	}
} 
