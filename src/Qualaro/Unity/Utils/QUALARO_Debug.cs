using System.IO;
using UnityEngine;

namespace Qualaro.Unity.Utils {
	public static class QUALARO_Debug {
		/// <summary>Appends a line to fileName (default "debug.log") in the persistent data folder.</summary>
		public static void WriteLogToFile(string text, string fileName) {
			string name = string.IsNullOrEmpty(fileName) ? "debug.log" : fileName;
			File.AppendAllText(Path.Combine(Application.persistentDataPath, name), text + "\n");
		}
	}
}
