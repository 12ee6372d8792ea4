/*
 * Holds app settings as static properties, most of them persisted in PlayerPrefs under fixed keys.
 * Getters reread PlayerPrefs on every call and copy the value into a backing field, while setters
 * write PlayerPrefs only. When a key is unset, the default passed to PlayerPrefs applies, not the
 * field initializer. The bundle version is instead fetched once from the native side and cached.
 * takeOverUserId and takeOverNickName live only in memory and are lost when the app restarts.
 */
using Qualaro.Unity.Native;
using Qualaro.Unity.Native.Module;
using UnityEngine;
using Facebook.MiniJSON;
using Qualaro.Unity.Utils;
using System;

using Qualaro.Unity.Display.Window;
using System.Security.Cryptography;
using Qualaro.Unity.Net;
using App.Common.Data;
using App.Common.Global;
using App.Common.Dialog;
using Qualaro.Utils;
/**
 * アプリ設定
 */
public static class AppSettings
{
	private static string _bundleVersion = string.Empty;		// バンドルバージョン
	private static int _severVersion = -1;				// サーババージョン
	private static int _userId = -1;					// ユーザーID
	private static float _bgmVolume = 1f;				// BGM音量
	private static float _seVolume = 1f;				// SE音量
	private static float _voiceVolume = 1f;				// VOICE音量
	private static int _takeOverNum = -1;				// 引き継ぎ状態
	private static int _takeOverPasswordLength;	// パスワードの文字数
	private static int _takeOverUserid;
	
	private static string _takeOverNickName = string.Empty;	// 引き継ぐユーザーのニックネーム
	
	/**
	 * アプリ内のバンドルバージョンを取得
	 */
	public static string bundleVersionCode{
		get{
			
			/**
			 * 一度取得したらはバンドルバージョン変更してもアプリリロードするまで
			 * アップデータが掛からないように設定
			 */
			if(!_bundleVersion.Equals(string.Empty)) return _bundleVersion;
			
			// アプリ内に入っているアプリバージョンを直接Native側から取得
			_bundleVersion = QUALARO_NativeLink.GetModule<QUALARO_SystemModule>().GetVersionName();
			
			return _bundleVersion;
		}
	}
	
	public static int severVersion{
		get{
			// Reads -1 when the key was never written.
			_severVersion = PlayerPrefs.GetInt("__Server_Version__", -1);
			return _severVersion;
		}
		set{
			PlayerPrefs.SetInt("__Server_Version__", value);
		}
	}

	public static int userId{
		get{
			// Reads -1 when no user id has been stored.
			_userId = PlayerPrefs.GetInt("__User_ID__", -1 );
			return _userId;
		}
		set{
			PlayerPrefs.SetInt("__User_ID__", value);
		}
	}
	
	public static float bgmVolume{
		get{
			// When unset, volumes default to 0.5 for BGM and SE and 0.8 for voice, not the 1f
			// initializers.
			_bgmVolume = PlayerPrefs.GetFloat("__BGM_VOLUME__", 0.5f );
			return _bgmVolume;
		}
		set{
			PlayerPrefs.SetFloat("__BGM_VOLUME__", value);
		}
	}
	
	public static float seVolume
	{
		get{
			_seVolume = PlayerPrefs.GetFloat("__SE_VOLUME__", 0.5f );
			return _seVolume;
		}
		set{
			PlayerPrefs.SetFloat("__SE_VOLUME__", value);
		}
	}
	
	public static float voiceVolume
	{
		get{
			_voiceVolume = PlayerPrefs.GetFloat("__VOICE_VOLUME__", 0.8f );
			return _voiceVolume;
		}
		set{
			PlayerPrefs.SetFloat("__VOICE_VOLUME__", value);
		}
	}

	public static int takeOverNum{
		get{
			// No default is passed, so an unset key reads as 0 rather than the -1 initializer.
			_takeOverNum = PlayerPrefs.GetInt("__TakeOverManager__Status_");
			return _takeOverNum;
		}set{
			PlayerPrefs.SetInt("__TakeOverManager__Status_", value);
		}

	}
	
	public static int takeOverPasswordLength
	{
			get{
				// An unset key reads as 0.
				_takeOverPasswordLength = PlayerPrefs.GetInt("__Take_Over_Password_Length");		//パスワードの長さを取得
				return _takeOverPasswordLength;
			}
			set{
				PlayerPrefs.SetInt("__Take_Over_Password_Length", value);
			}
	}
	
	public static int takeOverUserId
	{
		get
		{
			return _takeOverUserid;
		}
		set
		{
			_takeOverUserid = value;
		}
	}
	
	public static string takeOverNickName
	{
		get{
			return _takeOverNickName;
		}set{
			_takeOverNickName = value;
		}
		
	}
}
