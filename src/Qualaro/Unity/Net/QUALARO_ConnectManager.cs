/*
 * Runs queued network requests one at a time from the update loop. On each tick with no request in
 * flight, it dequeues the next connection, swaps its callback for _OnResponsed and starts it. The
 * in-flight flag stays set until a FINISHED event clears it through success, failure or timeout.
 */
using System;
using System.Collections;
using Qualaro.Unity.Interface;
using Qualaro.Utils;

namespace Qualaro.Unity.Net
{
	public class QUALARO_ConnectManager : QUALARO_IUpdatable
	{
		private Queue _queue;
		private bool _isConnecting = false;
		private QUALARO_NetConnection _netConnection;
		private QUALARO_NetConnection.QUALARO_NetConnectionDelegate _callback;

		public QUALARO_ConnectManager()
		{
			_queue = new Queue();
		}

		public void AddRequest(QUALARO_NetConnection nc)
		{
			_queue.Enqueue(nc);
		}

		public void OnUpdate (float delta)
		{
			if (_isConnecting) {
				return;
			}
			if (_queue.Count == 0) {
				return;
			}

			// A null entry is dequeued and discarded, and the next tick takes the following entry.
			_netConnection = (QUALARO_NetConnection)_queue.Dequeue();
			if (_netConnection == null) {
				return;
			}

			_callback = _netConnection.callback;
			_netConnection.callback = _OnResponsed;
			_netConnection.Request();
			_isConnecting = true;
		}

		public void OnFixedUpdate (float delta)
		{
		}

		private void _OnResponsed(QUALARO_NetConnection.EventType type, QUALARO_NetConnection target)
		{
			// Events other than FINISHED leave the flag set and are only forwarded to the caller's
			// callback.
			if (type == QUALARO_NetConnection.EventType.FINISHED) {
				if (target.isSuccess) {
					// サーバー時間を取得
					var obj = target.responseJsonObject;
					if (obj != null && obj.Keys.Contains("time")) {
						QualaroUnity.nowTime = QUALARO_DateUtil.DateStringToDateTime( (string)obj["time"] );
					}
					_isConnecting = false;
				} else if (target.isFailure) {
					Abort();
				} else if (target.isTimeout) {
					Abort();
				}
			} else {
			}
			if (_callback != null) {
				_callback(type, target);
			}
		}

		public void Abort()
		{
			_isConnecting = false;
		}
	}
}
