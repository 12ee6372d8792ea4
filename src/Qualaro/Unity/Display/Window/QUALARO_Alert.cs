namespace Qualaro.Unity.Display.Window {
	/// <summary>Alerts that stop the game.</summary>
	public static class QUALARO_Alert {
		/// <summary>A device the game does not support (rooted): a dialog with no way to go on.</summary>
		public static void ErrorCustomDevice() {
			QUALARO_Dialog.ShowWithDefault("DialogMS_ONLY2", "エラー", "ご利用の端末では\nプレイできません。", null);
		}
	}
}
