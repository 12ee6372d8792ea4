/*
 * Base for modules that exchange commands with native code. Each module keeps its id and one
 * delegate per command key, and subclasses fire that delegate with _Notify when a reply for the
 * command arrives.
 */
using System.Collections.Generic;
using Qualaro.Unity.Native.Object;

namespace Qualaro.Unity.Native.Module
{
	public class QUALARO_LinkModule
	{
		protected string _id = string.Empty;

		public string id {
			get { return _id; }
		}

		protected QUALARO_LinkModule _self;
		protected Dictionary<string, QUALARO_NativeEventDelegate> _callbacks;

		public QUALARO_LinkModule(string id)
		{
			_id = id;
			_self = this;
			_callbacks = new Dictionary<string, QUALARO_NativeEventDelegate>();
		}

		public virtual string SendMessage(QUALARO_LinkObject param)
		{
			return string.Empty;
		}

		public virtual string RecieveMessage(QUALARO_LinkObject param)
		{
			return string.Empty;
		}

		public bool isMatchId(string id)
		{
			return _id.Equals(id);
		}

		/// <summary>
		/// Fires the delegate stored for key. A key that was never added, or was added with a null
		/// callback, does nothing.
		/// </summary>
		protected void _Notify(string key, QUALARO_LinkObject param)
		{
			if (_callbacks.ContainsKey(key) && _callbacks[key] != null) {
				_callbacks[key](param);
			}
		}

		/// <summary>
		/// Only one delegate per key is kept, so a later registration replaces the earlier one.
		/// </summary>
		protected  void _AddCallback(string key, QUALARO_NativeEventDelegate callback)
		{
			if (_callbacks.ContainsKey(key)) {
				_callbacks[key] = callback;
			} else {
				_callbacks.Add(key, callback);
			}
		}

		protected void _RemoveCallback(string key)
		{
			if (_callbacks.ContainsKey(key)) {
				_callbacks.Remove(key);
			}
		}
	}
}
