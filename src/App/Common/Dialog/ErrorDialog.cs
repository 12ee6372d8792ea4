using Qualaro.Unity.Display.Window;

namespace App.Common.Dialog
{
	/// <summary>
	/// The network error dialogs: Error1 (a setup step failed), Error2 (retry or cancel), Error3
	/// (retry only), Error5 (notice). isLastTapOk tells a retry from a cancel.
	/// </summary>
	public class ErrorDialog : QUALARO_Dialog
	{
		private const string TITLE = "通信エラー";

		public static ErrorDialog Error1(WindowDelegate callback)
		{
			return _Show("DialogError", "エラー", "通信に失敗しました。\nもう一度お試しください。", callback);
		}

		public static ErrorDialog Error2(WindowDelegate callback)
		{
			return _Show("DialogErrorRetry", TITLE, "通信に失敗しました。\n再送信しますか？", callback);
		}

		public static ErrorDialog Error3(WindowDelegate callback)
		{
			return _Show("DialogError", TITLE, "通信に失敗しました。\n再送信します。", callback);
		}

		public static ErrorDialog Error5(WindowDelegate callback)
		{
			return _Show("DialogError", TITLE, "通信に失敗しました。", callback);
		}

		private static ErrorDialog _Show(string prefab, string title, string body, WindowDelegate callback)
		{
			return (ErrorDialog)ShowWithDefault(prefab, title, body, callback);
		}
	}
}
