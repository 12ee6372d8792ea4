using UnityEngine;

namespace App.Common.Utils
{
	/// <summary>Debug output of the test screens.</summary>
	public static class DebugUtils
	{
		public static void Log(string message)
		{
			Debug.Log(message);
		}
	}
}
