using UnityEngine;

namespace App.Common.Global {
	/// <summary>Sound effects, played on one persistent AudioSource from Resources "Sounds/SE/NAME".</summary>
	public class AppSound : QUALARO_SingletonMonoBehaviour<AppSound> {
		public enum SEType {
			BtnPress,
			BtnRelease,
			BtnCancel,
		}

		public static void PlaySE(SEType type) {
			AudioSource source = instance.GetComponent<AudioSource>();
			if (source == null) {
				source = instance.gameObject.AddComponent<AudioSource>();
			}
			source.PlayOneShot(Resources.Load("Sounds/SE/" + type) as AudioClip);
		}
	}
}
