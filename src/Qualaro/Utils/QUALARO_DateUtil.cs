using System;
using System.Globalization;

namespace Qualaro.Utils {
	/// <summary>Dates as the server writes them, "yyyy-MM-dd HH:mm:ss".</summary>
	public static class QUALARO_DateUtil {
		public const string UNIX_EPOCH_STR = "1970-01-01 00:00:00";

		/// <summary>An empty or missing date reads as DateTime.MinValue (never).</summary>
		public static DateTime DateStringToDateTime(string date) {
			return string.IsNullOrEmpty(date) ? DateTime.MinValue : DateTime.Parse(date, CultureInfo.InvariantCulture);
		}

		public static string DateTimeToDateString(DateTime date, string format) {
			return date.ToString(format, CultureInfo.InvariantCulture);
		}

		/// <summary>-1, 0 or 1 as a's day is before, on or after b's day.</summary>
		public static int CompareWithIgnoreTime(DateTime a, DateTime b) {
			return a.Date.CompareTo(b.Date);
		}
	}
}
