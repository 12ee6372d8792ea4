// Stand-in for Unity's Java bridge: every call goes to the device stand-in in stubs/Android by class and method name.
using System;

namespace UnityEngine {
	public class AndroidJavaObject : IDisposable {
		protected readonly string className;
		public AndroidJavaObject (string className, params object[] args) { this.className = className; }
		public void CallStatic (string method, params object[] args) { Android.Device.Call (className, method, args); }
		public T CallStatic<T> (string method, params object[] args) { return (T)Android.Device.Call (className, method, args); }
		public T GetStatic<T> (string field) { return (T)Android.Device.Call (className, field, null); }
		public void Dispose () { }
	}
	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass (string className) : base (className) { }
	}
}
