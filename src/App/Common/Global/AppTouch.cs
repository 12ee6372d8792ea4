using System.Collections;
using UnityEngine;
using Qualaro.Unity.Utils;

namespace App.Common.Global {
	/// <summary>Turns touch off for a short time after a tap, so a second tap cannot land.</summary>
	public class AppTouch : QUALARO_SingletonMonoBehaviour<AppTouch> {
		private int _disabledCount;

		public bool touchDisabledFlg {
			get { return _disabledCount > 0; }
		}

		public void DisabledTouch(float seconds = 0.5f) {
			_disabledCount++;
			QUALARO_TouchInterceptor.Lock();
			StartCoroutine(_EnableTouch(seconds));
		}

		private IEnumerator _EnableTouch(float seconds) {
			yield return new WaitForSeconds(seconds);
			_disabledCount--;
			QUALARO_TouchInterceptor.Unlock();
		}
	}
}
