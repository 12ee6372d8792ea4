using System;
using UnityEngine;

namespace Qualaro.Utils {
	/// <summary>
	/// Lives that come back one every oneRecoverSecond up to max, all of them back at the time given to Setup.
	/// "Now" is the server clock (QualaroUnity.nowTime) plus the time run since it last changed.
	/// </summary>
	public class QUALARO_LifeManager {
		private static DateTime _serverTime;
		private static float _serverTimeAt;
		private DateTime _fullAt;
		private int _max;

		public int oneRecoverSecond { get; set; }

		public void Setup(string fullAtTime, int max, int oneRecoverSecond) {
			_fullAt = QUALARO_DateUtil.DateStringToDateTime(fullAtTime);
			_max = max;
			this.oneRecoverSecond = oneRecoverSecond;
		}

		/// <summary>Whole seconds until every life is back.</summary>
		private int _secondToFull {
			get {
				if (QualaroUnity.nowTime != _serverTime || Time.realtimeSinceStartup < _serverTimeAt) {
					_serverTime = QualaroUnity.nowTime;
					_serverTimeAt = Time.realtimeSinceStartup;
				}
				DateTime now = _serverTime.AddSeconds(Time.realtimeSinceStartup - _serverTimeAt);
				return _fullAt <= now ? 0 : (int)Math.Ceiling((_fullAt - now).TotalSeconds);
			}
		}

		public int currentLife {
			get {
				int left = _secondToFull;
				return left == 0 ? _max : Math.Max(0, _max - (left + oneRecoverSecond - 1) / oneRecoverSecond);
			}
		}

		public int secondToNext {
			get {
				int left = _secondToFull;
				return left == 0 ? 0 : (left - 1) % oneRecoverSecond + 1;
			}
		}

		/// <summary>"mm:ss" to the next life, "00:00" when all are back.</summary>
		public string secondToNextString_mmdd {
			get {
				int second = secondToNext;
				return string.Format("{0:00}:{1:00}", second / 60, second % 60);
			}
		}
	}
}
