/*
 * Enumerates tutorial hint kinds: two circle variants and an ellipse.
 */
using UnityEngine;

namespace App.Common.Tutorial
{
	/// <summary>
	/// チュートリアルヒント種別
	/// </summary>
	public enum TutorialHintType
	{
		CIRCLE_S,
		CIRCLE_L,
		ELLIPSE
	}
}
