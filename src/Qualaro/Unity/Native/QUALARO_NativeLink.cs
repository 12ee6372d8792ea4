/*
 * Bridges Unity to an Android Java class. Outgoing commands are serialised to JSON and passed
 * synchronously to a static Java method, and asynchronous replies come back as JSON strings to
 * Unity2NativeEventCallback. The singleton holds modules by id and registers each one's
 * RecieveMessage as the dispatch callback for that id, so a reply is routed by its module field.
 * Init registers the system and store modules.
 */
using System.Collections.Generic;
using UnityEngine;
using Qualaro.Unity.Native.Module;
using Qualaro.Unity.Native.Object;

namespace Qualaro.Unity.Native
{
	public partial class QUALARO_NativeLink : QUALARO_SingletonMonoBehaviour<QUALARO_NativeLink>
	{
		public delegate string OnNativeEventCallback(QUALARO_LinkObject param);

		private Dictionary<string, QUALARO_LinkModule> _modules = new Dictionary<string, QUALARO_LinkModule>();
		private Dictionary<string, OnNativeEventCallback> _callbacks = new Dictionary<string, OnNativeEventCallback>();


		public static void Init()
		{
			// Empty class and package names make AddNativeModule return a local success reply
			// without calling Java.
			AddModule<QUALARO_SystemModule>(string.Empty, string.Empty);
			AddModule<QUALARO_StoreModule>(string.Empty, string.Empty);
		}

		[System.Obsolete("Use AddModule<T>")]
		public static void AddModule(QUALARO_LinkModule module, string nativeClassname = "", string package = "")
		{
			if (module == null) {
				return;
			}
			var dict = instance._modules;
			// A module with the same id is replaced, and AddCallback then overwrites its callback
			// entry.
			RemoveModule(module.id);
			dict.Add(module.id, module);
			AddCallback(module.id, module.RecieveMessage);
			AddNativeModule(nativeClassname, package);
		}

		/// <summary>
		/// The lookup is by type: it returns the first module assignable to T in dictionary
		/// enumeration order, or null if there is none.
		/// </summary>
		public static T GetModule<T>(string moduleId = "") where T : QUALARO_LinkModule
		{
			var dict = instance._modules;
			foreach (KeyValuePair<string, QUALARO_LinkModule> kvp in dict) {
				if (kvp.Value is T) {
					return (T)kvp.Value;
				}
			}
			return null;
		}

		/// <summary>
		/// Only the module entry is dropped. A dispatch callback under the same id stays in
		/// _callbacks until RemoveCallback is called.
		/// </summary>
		public static void RemoveModule(string moduleId)
		{
			if (instance._modules.ContainsKey(moduleId)) {
				instance._modules.Remove(moduleId);
			}
		}

		public static string AddNativeModule(string classname, string package = "")
		{
			if (classname.Equals(string.Empty)) {
				return QUALARO_LinkObject.CreateNoneResultJson("CORE", "ADD_MODULE");
			}
			var _cname = classname;
			if (!package.Equals(string.Empty)) {
				// For example, package a.b and classname Mod send a.b.Mod as the classname.
				_cname = package + "." + classname;
			}
			var json = QUALARO_LinkObject.Create("CORE", "ADD_MODULE");
			json.AddData("classname", _cname);
			return Unity2NativeEvent(json);
		}

		public static string Unity2NativeEvent(QUALARO_LinkObject param)
		{
			string json = param.ToJson();
			string result = string.Empty;
			// The Java class object is created for each call and disposed by the using block, and
			// the call blocks until Java returns its string.
			using(var _javaClass = new AndroidJavaClass("qualaro.external.unityandroid.QUALARO_UnityLink")) {
				result = _javaClass.CallStatic<string>("unity2JavaEvent", new object[]{ json });
			}
			return result;
		}


		#region EVENT_CALLBACK

		public void Unity2NativeEventCallback(string message)
		{
			QUALARO_LinkObject obj = QUALARO_LinkObject.Create(message);
			// Replies are routed by their module field, and a reply with no registered callback
			// for that id is ignored.
			if (_callbacks.ContainsKey(obj.moduleId)) {
				_callbacks[obj.moduleId](obj);
			}
		}

		public void Unity2NativeEventCallbackSendDeviceToken(string message)
		{
			App.Common.Global.API.SetDeviceToken(message);
			// ユーザー削除時はここから再登録できない
			if( App.Common.Data.AppData.userData.GetMyInfo() == null ) { return; }
			try {
				if (App.Common.Global.API.isAlreadyLogin()) {
					App.Common.Global.API.ChangeUserData( (result, _) => {
					}, 1000, App.Common.Data.AppData.userData.GetMyInfo());
				}
			} catch {
			}
		}

		public static void AddCallback(string key, OnNativeEventCallback callback)
		{
			var dict = instance._callbacks;
			if (dict.ContainsKey(key)) {
				dict[key] = callback;
			} else {
				dict.Add(key, callback);
			}
		}

		public static void RemoveCallback(string key)
		{
			var dict = instance._callbacks;
			if (dict.ContainsKey(key)) {
				dict.Remove(key);
			}
		}

		#endregion
	}
}
