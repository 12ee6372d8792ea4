/*
 * Keeps one singleton object whose AudioSources play the music, the sound effects and the voices,
 * and loads each clip from Resources by a path built from an enum or voice name, caching it by
 * that path. Init adds the looping music source and the voice source once; the music and voice
 * methods call it first. PlaySE instead adds one source per SEType on first use. The Setup methods
 * fill the same cache ahead of time and call back a frame later. Volume is read from AppSettings
 * at each play, so a changed setting takes effect from the next play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Qualaro.Unity.Media;
using Qualaro.Unity.Utils;

namespace App.Common.Global {
	/// <summary>
	/// BGM, sound effects and voices on persistent AudioSources, clips from Resources "Sounds/BGM|SE|Voice/NAME",
	/// at the volumes in AppSettings. A PlaySE callback gets ENDED when the sound has played out.
	/// </summary>
	public class AppSound : QUALARO_SingletonMonoBehaviour<AppSound> {
		/// <summary>
		/// Member names are the file names: "Sounds/BGM/" + Puzzle loads "Sounds/BGM/Puzzle", so
		/// renaming a member changes the clip it loads.
		/// </summary>
		public enum BGMType {
			Title,
			Puzzle,
			PuzzleTimeStage10,
			PuzzleFailed,
		}

		/// <summary>
		/// Used the same way: PzlUTap loads "Sounds/SE/PzlUTap".
		/// </summary>
		public enum SEType {
			BtnPress,
			BtnRelease,
			BtnCancel,
			ItemGet,
			LevelupJingle,
			OshiHikari,
			OshiHikari2,
			OshiNashi,
			PuzzleJingle03,
			PzlResultNew,
			PzlResultOmbonus,
			PzlResultOmbonusLogo,
			PzlResultOmbonusRepeat,
			PzlShuffle,
			PzlSkillFlush,
			PzlSkillGo,
			PzlStar1,
			PzlStar2,
			PzlUAddErosion,
			PzlUBreakAqua,
			PzlUBreakCage,
			PzlUBreakConc,
			PzlUBreakErosion,
			PzlUBreakFence,
			PzlUCombAnime01,
			PzlUCombAnime02,
			PzlUCombAnime03,
			PzlUCombAnime04,
			PzlUCombAnime05,
			PzlUGetTarget,
			PzlUShockAqua,
			PzlUShockConc,
			PzlUShockFence,
			PzlUTap,
			ResultJingle01,
			ResultJingle02,
			ResultStar01,
			ResultStar02,
			ResultStar03,
		}

		private const string VOICE = "Sounds/Voice/";

		private AudioSource _bgm;
		private AudioSource _voice;
		/// <summary>
		/// One source per effect type, so different effects overlap, while replaying a type
		/// restarts its own source.
		/// </summary>
		private Dictionary<SEType, AudioSource> _se = new Dictionary<SEType, AudioSource>();
		/// <summary>
		/// Resources.Load gives null for a missing path; that null is cached too, so the path is
		/// not tried again.
		/// </summary>
		private Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();

		public static void Init() {
			AppSound sound = instance;
			// A null _bgm shows that neither source exists yet, so repeated Init calls add no
			// extra components.
			if (sound._bgm == null) {
				sound._bgm = sound.gameObject.AddComponent<AudioSource>();
				sound._bgm.loop = true;
				sound._voice = sound.gameObject.AddComponent<AudioSource>();
			}
		}

		/// <summary>Loads the splash voices, then calls back with the group's name.</summary>
		public static void SetupSplashSounds(Action<string> callback) {
			_Setup("Splash", callback, VOICE + "Splash1", VOICE + "Splash2");
		}

		/// <summary>Loads the title's BGM and voice, then calls back with the group's name.</summary>
		public static void SetupTitleSounds(Action<string> callback) {
			_Setup("Title", callback, "Sounds/BGM/" + BGMType.Title, VOICE + "Title");
		}

		private static void _Setup(string group, Action<string> callback, params string[] paths) {
			foreach (string path in paths) {
				instance._Clip(path);
			}
			// The loads above are synchronous; only the callback is put off by one frame.
			QUALARO_Action.CallWaitForOneFrame(() => callback(group));
		}

		private AudioClip _Clip(string path) {
			AudioClip clip;
			if (!_clips.TryGetValue(path, out clip)) {
				_clips[path] = clip = Resources.Load(path) as AudioClip;
			}
			return clip;
		}

		public static void PlayBGM(BGMType type) {
			Init();
			AudioSource bgm = instance._bgm;
			// Play restarts the track from its beginning, even when it is the one already playing.
			bgm.clip = instance._Clip("Sounds/BGM/" + type);
			bgm.volume = AppSettings.bgmVolume;
			bgm.Play();
		}

		public static void StopBGM() {
			Init();
			instance._bgm.Stop();
		}

		public static void SetBgmVolume(float volume) {
			Init();
			instance._bgm.volume = volume;
		}

		/// <summary>
		/// Needs no Init, since it adds its own sources.
		/// </summary>
		public static void PlaySE(SEType type, QUALARO_AudioDelegate callback = null) {
			AppSound sound = instance;
			AudioSource source;
			if (!sound._se.TryGetValue(type, out source)) {
				sound._se[type] = source = sound.gameObject.AddComponent<AudioSource>();
			}
			source.clip = sound._Clip("Sounds/SE/" + type);
			source.volume = AppSettings.seVolume;
			source.Play();
			if (callback != null) {
				// If the same type is played again before this one ends, this wait lasts until the
				// new play stops, and both callbacks fire then; StopSE ends the wait at the next
				// frame.
				sound.StartCoroutine(_WaitEnd(source, callback));
			}
		}

		public static void StopSE(SEType type) {
			AudioSource source;
			if (instance._se.TryGetValue(type, out source)) {
				source.Stop();
			}
		}

		private static IEnumerator _WaitEnd(AudioSource source, QUALARO_AudioDelegate callback) {
			while (source.isPlaying) {
				yield return null;
			}
			// The second argument is always null here.
			callback(QUALARO_AudioEventType.ENDED, null);
		}

		/// <summary>
		/// There is a single voice source, so a new voice cuts off the one still playing.
		/// </summary>
		private static void _PlayVoice(string name) {
			Init();
			AudioSource voice = instance._voice;
			voice.clip = instance._Clip(VOICE + name);
			voice.volume = AppSettings.voiceVolume;
			voice.Play();
		}

		public static void PlayVoiceForSplash1() { _PlayVoice("Splash1"); }
		public static void PlayVoiceForSplash2() { _PlayVoice("Splash2"); }
		public static void PlayVoiceForTitle() { _PlayVoice("Title"); }
		public static void PlayVoiceForPuzzleResult() { _PlayVoice("PuzzleResult"); }
		public static void PlayVoiceForPuzzleLose() { _PlayVoice("PuzzleLose"); }
		public static void PlayVoiceForPuzzleLeave() { _PlayVoice("PuzzleLeave"); }

		/// <summary>The voice of the character's range on reaching that evolution.</summary>
		public static void PlayVoiceForEvolve(int range, int evolution) { _PlayVoice("Evolve" + range + "_" + evolution); }
	}
}
