/*
 * Dialog result values and six dialog types: sizes S and L, each with YN, OK and OC.
 */
using UnityEngine;
using UnityDebug = UnityEngine.Debug;
using Qualaro.Unity.Media;

namespace Qualaro.Unity.Display.Window
{
	public enum DialogResult
	{
		SELECT,
		CANCEL,
		OK,
		CLOSE,
	}

	public enum DialogType
	{
		SIZE_S_YN,
		SIZE_S_OK,
		SIZE_S_OC,
		SIZE_L_YN,
		SIZE_L_OK,
		SIZE_L_OC,
	}
}
