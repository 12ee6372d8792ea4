// Stand-in for the Android device behind AndroidJavaClass: the activity and the native link, answered by method name.
using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

namespace Android {
	public static class Device {
		public static object Call (string className, string method, object[] args) {
			switch (method) {
			case "unity2JavaEvent": return UnityLink.Event ((string)args[0]);
			case "getFilesDirectory": return Application.persistentDataPath;
			case "SDK_INT": return 28;
			case "currentActivity": return new AndroidJavaObject ("android.app.Activity");
			case "hideNavigation": return null;
			case "RequestNotification":
				EngineLoop.UnitySendMessage ("TitleScene", "RequestNotificationReturnInstance", DataFile ("device_token", () => Convert.ToHexString (RandomNumberGenerator.GetBytes (32)).ToLowerInvariant ()));
				return null;
			}
			Debug.LogWarning ("device: no answer for " + className + "." + method);
			return null;
		}

		/// <summary>A value kept in a file of the data folder, made by make on first use.</summary>
		internal static string DataFile (string name, Func<string> make) {
			string path = Path.Combine (Application.persistentDataPath, name);
			if (!File.Exists (path)) File.WriteAllText (path, make ());
			return File.ReadAllText (path);
		}
	}
}
