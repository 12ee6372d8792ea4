/*
 * Declares START, a string constant whose value is "start"; nothing else is declared.
 */
using UILib.Display;
using UnityEngine;

using App.Common.Global;

using Qualaro.Unity.Base;
using Qualaro.Unity.Utils;

namespace App.Common.Display
{
	public class GachaProductionEvent
	{
		public const string START = "start";
	}
}
