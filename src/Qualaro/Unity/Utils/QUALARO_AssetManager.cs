/*
 * Keeps a game's downloadable asset files in step with a server list on Android. It fetches the
 * server's JSON asset list, compares it with the copy saved under the app's files directory, and
 * builds a map from local relative path to download url. It then downloads that map one file at a
 * time, with each saved file removed from the map until it is empty. Calls run CheckFiles,
 * _GetAssetsInfo, _CheckFilesInternal, AssetsInfoChecker.Prepare and CompareFileVersion,
 * LoadAssets, then the recursive _Load, all sharing state on the singleton instance. Keys still
 * waiting are kept in PlayerPrefs so an interrupted run resumes on the next check, and saved files
 * are later loaded as asset bundles or audio clips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Qualaro.Utils;
using Qualaro.Unity.Net;
using Qualaro.Unity.Native;
using UnityEngine;
using LitJson;

namespace Qualaro.Unity.Utils {
public class QUALARO_AssetManager : QUALARO_SingletonMonoBehaviour<QUALARO_AssetManager> {

	/// <summary>
	/// Prefix put before every asset url taken from the server list; left empty, those urls are
	/// used as they stand.
	/// </summary>
	public static string serverOrigin = string.Empty;
	public static string clientAppVersion = "999.999.999"; /* 아무리 큰 버전도 오류가 나지 않도록. */

	public static string dataPath {
		get {
			// Asks the Android activity class for its files directory on each access, through a
			// new Java class handle each time. The added slash lets relative keys be appended
			// directly, and every path below is built on it.
			using (AndroidJavaClass ajc = new AndroidJavaClass("qualaro.external.unityandroid.activity.QUALARO_UnityActivity")) {
				return ajc.CallStatic<string>("getFilesDirectory") + "/";
			}
		}
	}

	public static string assetBundlePath {
		get { return QUALARO_AssetManager.dataPath + "assets/ab/00/"; }
	}

	public static string localPathRoot {
		get { return "file://" + QUALARO_AssetManager.dataPath; }
	}

	public static string localManifestPath {
		get { return QUALARO_AssetManager.dataPath + string.Empty; }
	}

	/// <summary>
	/// PlayerPrefs entry holding the '|'-joined keys that are still waiting for download. It is
	/// rewritten whenever targetAssets changes through _UpdateDownloadFileKey.
	/// </summary>
	private const string DOWNLOAD_FILE_KEYS_KEY = "PrefKey_QUALARO_AssetManager_DownloadFileKey";
	/// <summary>
	/// Relative path of the saved list. Its file name is also matched literally in _GetAssetsInfo
	/// when switching to the old list.
	/// </summary>
	private const string ASSETS_INFO_PATH = "assets/assets_info_puzz2.json";

	/// <summary>
	/// Raised in this order: the two CHECK events from _CheckFilesInternal, DOWNLOAD_BEGIN from
	/// LoadAssets, PROGRESS for each saved or skipped file, then COMPLETE once the map is empty.
	/// </summary>
	public enum Type {
		CHECK_BEGIN,
		CHECK_COMPLETE,
		DOWNLOAD_BEGIN,
		PROGRESS,
		COMPLETE
	}

	public delegate void AMEventDelegate(Type type);
	/// <summary>
	/// Assigning replaces the previous handler rather than adding to it; LoadAssets assigns both
	/// handlers again.
	/// </summary>
	public AMEventDelegate OnCallback {
		set { _eventDelegate = value; }
	}

	public delegate void AMErrorEventDelegate();
	public AMErrorEventDelegate OnError {
		set { _errorEventDelegate = value; }
	}

	/// <summary>
	/// Bundles keyed by their path relative to dataPath. A key may hold null, which the loaders
	/// treat as not cached.
	/// </summary>
	private Dictionary<string, AssetBundle> _cachedBundles = new Dictionary<string, AssetBundle>();
	/// <summary>
	/// Keys allowed to download inside _folderName. SetLoadUrls stores the caller's list itself,
	/// and _Load removes each key from it as it is used.
	/// </summary>
	private List<string> _loadLists = new List<string>();
	private string _folderName = string.Empty;

	/// <summary>
	/// Consecutive failed downloads, shared through a static field. It is reset by a success or a
	/// skipped entry, and a fifth failure in a row stops the chain with an error.
	/// </summary>
	private static int _failedCount = 0;
	private int _downloadCount = 0;
	private int _totalCount = 0;
	private AMEventDelegate _eventDelegate = null;
	private AMErrorEventDelegate _errorEventDelegate = null;
	private AssetsInfoChecker _assetsInfoChecker = null;
	/// <summary>
	/// Set by LoadAssets. When true, the folder filter is bypassed and _Load adds the origin and
	/// version folder to each url itself.
	/// </summary>
	private bool _isNew = false;

	public bool isComplete {
		get { return _downloadCount >= _totalCount; }
	}

	public int downloadCount {
		get { return _downloadCount; }
	}

	public int totalCount {
		get { return _totalCount; }
	}

	public float progressRate {
		// Saved files over the total, e.g. 3 of 12 gives 0.25.
		get { return ((float)_downloadCount / _totalCount); }
	}

	public void DispatchEvent(Type type) {
		if(_eventDelegate != null) {
			_eventDelegate(type);
		}
	}

	public void Setup() {

	}

	public void DispatchErrorEvent() {
		if(_errorEventDelegate != null) {
			_errorEventDelegate();
		}
	}

	/// <summary>
	/// Returns without calling either handler when the url is empty. A new checker is made on each
	/// call, so checkCount starts again at zero.
	/// </summary>
	public static void CheckFiles(AMEventDelegate callback, AMErrorEventDelegate errCallback, string assetsInfoUrl, List<string> lists = null, string folder = "") {
		if(assetsInfoUrl == string.Empty) {
			return;
		}

		QUALARO_AssetManager am = QUALARO_AssetManager.instance;
		am.OnCallback = callback;
		am.OnError = errCallback;
		am.SetLoadUrls(lists);
		am.SetFolderName(folder);

		// The timestamp goes into the list url as a query, so each call requests a url that
		// differs from the previous one.
		string dateTime = System.DateTime.Now.ToString("yyyyMMddHHmmssff");
		assetsInfoUrl = QUALARO_AssetManager.GetRandomQueryAddedUrl(assetsInfoUrl, dateTime);

		// AssetsInfoChecker
		am._assetsInfoChecker = new AssetsInfoChecker();
		_GetAssetsInfo(assetsInfoUrl);
	}

	protected static void _GetAssetsInfo(string url) {
		QUALARO_AssetManager am = QUALARO_AssetManager.instance;
		QUALARO_AssetManager.AssetsInfoChecker aic = am._assetsInfoChecker;

		// Each Lock is matched by the Unlock run when its own request finishes; the local read
		// below takes a separate pair.
		QUALARO_TouchInterceptor.Lock();
		QUALARO_NetConnection.Create(QUALARO_NetConnection.RequestType.GET, url, null, delegate(QUALARO_NetConnection.EventType type1, QUALARO_NetConnection target1) {
			if(type1 == QUALARO_NetConnection.EventType.FINISHED) {
				if(target1.isSuccess) {		/* 서버 파일은 존재한다. 체크! */
					aic.srvWww = target1.www;
					aic.srvJsonStr = target1.www.text;

					// When the list needs a newer app, the first check tries the old list at the
					// same url, keeping its query. checkCount reaches 2 only on that second list,
					// so a second too-new list raises the error instead.
					if(aic.isClientVersionOld()) {
						// 한번만 체크한다.
						if(aic.checkCount == 1) {
							string assetsOld = url.Replace("assets_info_puzz2.json", "assets_info_old.json") ;
							QUALARO_AssetManager._GetAssetsInfo(assetsOld);
						}
						else {
							am.DispatchErrorEvent();
						}
                    }
					else {
						if(!QUALARO_AssetManager.ExistsOnLocal(QUALARO_AssetManager.ASSETS_INFO_PATH))															/* 로컬 파일이 없을 때 */
						{
							// A blank local list with version 0.0.0 and no assets makes every
							// server entry count as new.
							am._assetsInfoChecker.localJsonStr = "{\"version\":\"0.0.0\", \"assets\":{}}";

							// The server list is written to disk only when the check returns 0, so
							// after a failed check the next run compares against the earlier local
							// list.
							if(am._CheckFilesInternal() == 0) {
								QUALARO_AssetManager._SaveFile(QUALARO_AssetManager.ASSETS_INFO_PATH, am._assetsInfoChecker.srvWww);
							}
						}
						else {
							string localUrl = QUALARO_AssetManager.localPathRoot + QUALARO_AssetManager.ASSETS_INFO_PATH;

							QUALARO_TouchInterceptor.Lock();
							QUALARO_NetConnection.Create(QUALARO_NetConnection.RequestType.GET, localUrl, null, delegate(QUALARO_NetConnection.EventType type2, QUALARO_NetConnection target2) {
								if(type2 == QUALARO_NetConnection.EventType.FINISHED) {
									if(target2.isSuccess) {
										am._assetsInfoChecker.localJsonStr = target2.www.text;
										if(am._CheckFilesInternal() == 0) {
											QUALARO_AssetManager._SaveFile(QUALARO_AssetManager.ASSETS_INFO_PATH, am._assetsInfoChecker.srvWww);
										}
									}
									else if(target2.isFailure) {
										am.DispatchErrorEvent();
									}

									QUALARO_TouchInterceptor.Unlock();
								}
								
							}).Request(am);

						}
					}
				}
				else if(target1.isFailure) {
					am.DispatchErrorEvent();
				}
				QUALARO_TouchInterceptor.Unlock();
			}

		}).Request(am);
	}

	public void SetLoadUrls(List<string> lists) {
		_loadLists = lists;
	}

	public void SetFolderName(string folderName) {
		_folderName = folderName;
	}

	private static string _randomQuery = string.Empty;

	public static string GetRandomQueryAddedUrl(string url, string query = "") {
		return url + (url.Contains("?") ? "&" : "?") + "rdmqry=" + (query.Equals(string.Empty) ? QUALARO_AssetManager._randomQuery : query);
	}

	/// <summary>
	/// Returns -1 and raises the error handler when either stage fails. Otherwise it starts the
	/// downloads with the current handlers and returns 0.
	/// </summary>
	protected int _CheckFilesInternal() {
		QUALARO_AssetManager am = QUALARO_AssetManager.instance;

		if(am._assetsInfoChecker.Prepare() == -1) {
			DispatchErrorEvent();
			return -1;
		}

		DispatchEvent(Type.CHECK_BEGIN);
		if(am._assetsInfoChecker.CompareFileVersion() == -1) {
			DispatchErrorEvent();
			return -1;
		}
		DispatchEvent(Type.CHECK_COMPLETE);
		QUALARO_AssetManager.LoadAssets(am._assetsInfoChecker.targetAssets, _eventDelegate, _errorEventDelegate);
		return 0;
	}

	/// <summary>
	/// Holds both parsed lists and their version parts. targetAssets maps each local relative path
	/// to its full download url.
	/// </summary>
	private class AssetsInfoChecker {
		public WWW srvWww = null;

		public JsonData localJson = null;
		public JsonData srvJson = null;
		public string localJsonStr = string.Empty;
		public string srvJsonStr = string.Empty;
		public Dictionary<string, string> targetAssets = new Dictionary<string, string>();

		public bool isUpdated = false;
		public bool isAppVerLower = false;

		public string versionDirKey = string.Empty;

		public string[] localInfoVersionData = null;
		public string[] srvInfoVersionData = null;

		public string localMainVersionStr = string.Empty;
		public string srvMainVersionStr = string.Empty;

		public int checkCount = 0;

		/// <summary>
		/// Returns false without counting when the server list lacks version or assets. A version
		/// without '-' gets "-001", e.g. "1.2.0" becomes "1.2.0-001" and splits into
		/// ["1.2.0","001"], and only the first part is compared with clientAppVersion.
		/// </summary>
		public bool isClientVersionOld()
		{
			srvJson = JsonMapper.ToObject(this.srvJsonStr);
			
			if (!srvJson.Keys.Contains("version") || !srvJson.Keys.Contains("assets"))
			{
				return false;
			}

			srvMainVersionStr = (string)srvJson["version"];
			
			if(srvMainVersionStr.IndexOf('-') == -1)
			{
				srvMainVersionStr += "-001";
			}

			srvInfoVersionData = srvMainVersionStr.Split('-');

			// The app counts as older when CompareVersion returns -1 for the client and the
			// server's first part.
			isAppVerLower = QUALARO_StringUtil.CompareVersion(QUALARO_AssetManager.clientAppVersion, srvInfoVersionData[0]) == -1;
			
			checkCount++;

			return isAppVerLower;
		}

		/// <summary>
		/// Returns -1 when the local list lacks fields, otherwise 0. For local "1.2.0-003" against
		/// server "1.2.0-005", the first parts are equal, so the suffixes decide: 3 &lt; 5 sets
		/// isUpdated.
		/// </summary>
		public int Prepare() {
			localJson = JsonMapper.ToObject(localJsonStr);
			// srvInfoVersionData is unset when the server list lacks its version or assets.
			if(!localJson.Keys.Contains("version") || !localJson.Keys.Contains("assets") || srvInfoVersionData == null) {
				return -1;
			}

			localMainVersionStr = (string)localJson["version"];
			// A local version without '-' gets the suffix "001", matching the server side.
			localInfoVersionData = (localMainVersionStr.IndexOf("-") != -1) ? localMainVersionStr.Split('-') : new string[] {localMainVersionStr, "001"};
			isUpdated = false;
			versionDirKey = (srvMainVersionStr.IndexOf('-') != -1) ? srvMainVersionStr : srvMainVersionStr + "-001";

			if(QUALARO_StringUtil.CompareVersion(localInfoVersionData[0], srvInfoVersionData[0]) == -1) {
				isUpdated = true;
			}
			else {
				// A suffix that is not a number makes int.Parse throw here.
				isUpdated = int.Parse(localInfoVersionData[1]) < int.Parse(srvInfoVersionData[1]);
			}

			// From here on, every GetRandomQueryAddedUrl call with an empty query adds the server
			// version, so each file url is the same for one version.
			QUALARO_AssetManager._randomQuery = versionDirKey;
			return 0;
		}

		/// <summary>
		/// Replacing "$pf$" in a server key with the platform name gives the local path. An entry
		/// lacking "v" or "url" stops the loop and returns -1 without saving the pending list,
		/// though targetAssets may already hold earlier entries.
		/// </summary>
		public int CompareFileVersion() {
			JsonData locals = this.localJson["assets"];
			JsonData srvs = this.srvJson["assets"];

			// An empty preference gives a list holding one empty string.
			List<string> downList = new List<string>(PlayerPrefs.GetString(QUALARO_AssetManager.DOWNLOAD_FILE_KEYS_KEY, string.Empty).Split('|'));

			bool errFlag = false;
			foreach(string key in srvs.Keys) {	
				string newKey = key.Replace("$pf$", QualaroUnity.platformName);

				if(srvs[key].Keys.Contains("v") && srvs[key].Keys.Contains("url")) {
					bool isAdded = false;
					int srvValue = (int)srvs[key]["v"];
					
					if(downList.IndexOf(newKey) != -1)	 {
						/* 중지된 다운로드 파일 항목. */
						isAdded = true;
					} else if(srvValue == 0) {
						/* 버전에 상관없이 항상 다운로드. > 기존의 "url"로 아예 다운로드 되었던 기존 버전 파일을 동일한 이름의 파일 이름으로 갱신 처리시키기 위해(Bundle Version 처리). */
						if(!QUALARO_AssetManager.ExistsOnLocal(newKey)) {
							isAdded = true;
						}
					} else if(!locals.Keys.Contains(key)) {
						// An entry the local list does not know is always fetched.
						isAdded = true;
					} else if(isUpdated && srvValue > (int)locals[key]["v"]) {
						/* Remote 버전 업이 있고 파일의 버전이 낮을 때. */
						isAdded = true;
					} else if(!QUALARO_AssetManager.ExistsOnLocal(newKey)) {
						/* 파일이 로컬에 존재하지 않는것. */
						isAdded = true;
					}

					if(isAdded) {
						// With platformName "Android" and versionDirKey "1.2.0-005",
						// "assets/$pf$/ui.ab" becomes "assets/1.2.0-005/Android/ui.ab". Every
						// "assets/" in the url gets the folder, and serverOrigin goes in front.
						string url = ((string)srvs[key]["url"]).Replace("$pf$", QualaroUnity.platformName).Replace("assets/", "assets/" + versionDirKey + "/");
						
						// When two server keys map to the same local path, the later url wins.
						if(targetAssets.ContainsKey(newKey)) {
							targetAssets[newKey] = QUALARO_AssetManager.serverOrigin + url;
						}
						else {
							targetAssets.Add(newKey, QUALARO_AssetManager.serverOrigin + url);
						}
					}
				}
				else {
					errFlag = true;
					break;
				}
			}

			if(errFlag) {
				return -1;
			}

			QUALARO_AssetManager._UpdateDownloadFileKey();
			return 0;
		}
	}

	/// <summary>
	/// Joins the keys with '|', or stores an empty string for an empty map. It runs after the
	/// comparison and after each saved file, so the stored list shrinks as downloads finish.
	/// </summary>
	private static void _UpdateDownloadFileKey() {
		string downKeys = string.Empty;
		Dictionary<string, string> targetAssets = QUALARO_AssetManager.instance._assetsInfoChecker.targetAssets;
		foreach(KeyValuePair<string, string> item in targetAssets) {
			downKeys += (downKeys.Equals(string.Empty)) ? item.Key : ("|" + item.Key);
		}

		PlayerPrefs.SetString(QUALARO_AssetManager.DOWNLOAD_FILE_KEYS_KEY, downKeys);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Assumes CheckFiles has already created the checker. With isNew, Prepare recomputes
	/// versionDirKey from the current lists, and the given map becomes targetAssets, so _Load and
	/// _SaveFile work on that same map.
	/// </summary>
	public static void LoadAssets(Dictionary<string, string> urls, AMEventDelegate callback = null, AMErrorEventDelegate errorCallback = null, bool isNew = false) {
		QUALARO_AssetManager am = QUALARO_AssetManager.instance;
		am.OnCallback = callback;
		am.OnError = errorCallback;
		am._downloadCount = 0;
		am._isNew = isNew;
		if(isNew) {
			am._assetsInfoChecker.Prepare();
			QUALARO_AssetManager.instance._assetsInfoChecker.targetAssets = urls;
		}

		int denyCnt = 0;
		bool isDenied = false;

		foreach(KeyValuePair<string, string> item in urls) {
			// Keys in the folder but not in the requested list are skipped and left out of the
			// total, so progress counts only real downloads. An empty folder name skips none.
			if(!am._folderName.Equals(string.Empty) && item.Key.Contains(am._folderName) && !isNew) {
				isDenied = true;
				foreach(string Url in am._loadLists) {
					if(Url == item.Key) {
						isDenied = false;
						break;
					}
				}

				if(isDenied) {
					denyCnt++;
				}
			}
		}

		// With 10 urls, 3 under the folder and 1 of those listed, denyCnt is 2 and the total is 8,
		// since skipped entries never raise _downloadCount.
		am._totalCount = urls.Count - denyCnt;
		am.DispatchEvent(Type.DOWNLOAD_BEGIN);
		am._Load(urls);
	}

	/// <summary>
	/// Takes the first entry on each call. urls is the same dictionary as targetAssets on both call
	/// paths, and a save or skip removes that entry from it. Each recursion therefore moves to the
	/// next entry until the map is empty and COMPLETE fires.
	/// </summary>
	private void _Load(Dictionary<string, string> urls) {
		if(urls.Count > 0) {
			string key = string.Empty;
			string url = string.Empty;
			foreach(KeyValuePair<string, string> item in urls) {
				key = item.Key;
				url = item.Value;
				break;
			}

			bool isDenied = false;
			if(!_folderName.Equals(string.Empty) && key.Contains(_folderName) && !_isNew) {
				isDenied = true;
				foreach(string Url in _loadLists) {
					if(Url == key) {
						// The break right after Remove stops the loop before it continues over the
						// changed list.
						_loadLists.Remove(Url);
						isDenied = false;
						break;
					}
				}
			}

			if(isDenied) {
				_failedCount = 0;
				QUALARO_AssetManager.instance._assetsInfoChecker.targetAssets.Remove(key);
				DispatchEvent(Type.PROGRESS);
				_Load(urls);
				return;
			}

			// Urls handed in with isNew are server-relative, so the origin and version folder are
			// added here rather than in CompareFileVersion.
			if(_isNew)
			{
				url = QUALARO_AssetManager.serverOrigin + url.Replace("assets/", "assets/" + this._assetsInfoChecker.versionDirKey + "/");
			}

			// A key that resolves outside dataPath, for example through "..", stops the chain with
			// the error handler and writes nothing.
			if(!QUALARO_AssetManager._IsInsideDataPath(key)) {
				DispatchErrorEvent();
				return;
			}

			/* 기존에 파일이 존재하면 다운로드 전에 기존의 파일 삭제. */
			if(QUALARO_AssetManager.ExistsOnLocal(key)) {
				QUALARO_AssetManager.DeleteFile(key);
			}
			// With an empty query, the version held in _randomQuery is appended to the url.
			QUALARO_NetConnection.Create(QUALARO_NetConnection.RequestType.GET, QUALARO_AssetManager.GetRandomQueryAddedUrl(url, string.Empty), null, delegate (QUALARO_NetConnection.EventType type, QUALARO_NetConnection target) {
				if(type == QUALARO_NetConnection.EventType.FINISHED) {
					if(target.isSuccess) {
						_failedCount = 0;
						_downloadCount++;

						// On success _SaveFile removes the key, so the next _Load takes the
						// following entry. Any other result (-1, -2 or 100) stops the chain.
						int err = QUALARO_AssetManager._SaveFile(key, target.www);
						if(err == 0) {
							DispatchEvent(Type.PROGRESS);
							_Load(urls);
						}
						else {
							DispatchErrorEvent();
						}
					} else if(target.isFailure) {
						_failedCount++;
						if(_failedCount >= 5) {
							DispatchErrorEvent();
						} else {
							// The failed entry is still first in the map, so this call retries it.
							_Load(urls);
						}
					} else {
						// A finished request that is neither success nor failure also stops the
						// chain.
						DispatchErrorEvent();
					}
				}

			}).Request(this);
		}
		else {
			DispatchEvent(Type.COMPLETE);
		}
	}

	/// <summary>
	/// Resolves both paths and requires the target to start with the base plus a separator,
	/// compared ordinally and so case-sensitively. For example, "../x" resolves above the base and
	/// gives false.
	/// </summary>
	private static bool _IsInsideDataPath(string path) {
		string root = QUALARO_AssetManager.dataPath;
		string basePath = Path.GetFullPath(root);
		if(!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString())) {
			basePath += Path.DirectorySeparatorChar;
		}
		string fullPath = Path.GetFullPath(root + path);
		return fullPath.StartsWith(basePath, StringComparison.Ordinal);
	}

	/// <summary>
	/// Returns 0 when saved, -1 for null www or a path outside dataPath, -2 when free space is not
	/// above the download size, and 100 on a SystemException. On success it also drops the path
	/// from targetAssets and rewrites the pending list, which happens for the asset list file too.
	/// </summary>
	private static int _SaveFile(string path, WWW www) {
		if(www != null) {
			if(!QUALARO_AssetManager._IsInsideDataPath(path)) {
				return -1;
			}
			string savedPath = QUALARO_AssetManager.dataPath + path;
			string directoryPath = QUALARO_StringUtil.DeleteFilenameInPath(savedPath);
			// Free bytes come from the native module registered as "SYSTEM".
			long remainMemory = QUALARO_NativeLink.GetModule<Native.Module.QUALARO_SystemModule>("SYSTEM").GetFreeBytes(QUALARO_AssetManager.dataPath);

			/* 남은 용량이 다운 받을 용량 이하이면 저장하지 않는다. */
			if(remainMemory <= www.size) {
				return -2;
			}
			
			if(!QUALARO_AssetManager.ExistsOnLocal(directoryPath)) {
				Directory.CreateDirectory(directoryPath);
			}

			try {
				File.WriteAllBytes(savedPath, www.bytes);
				QUALARO_AssetManager.instance._assetsInfoChecker.targetAssets.Remove(path);
				_UpdateDownloadFileKey();
				return 0;
			} catch(SystemException) {
				return 100;
			}
		}
		return -1;
	}

	public static void DeleteFile(string path) {
		File.Delete(QUALARO_AssetManager.dataPath + path);
	}

	/// <summary>
	/// Unlike the other helpers, this one takes a full path. It clears file attributes so read-only
	/// files can be deleted, empties subfolders depth-first, then removes the folder; a missing
	/// folder returns at once.
	/// </summary>
	public static void DeleteDirectory(string path) {
		if(!Directory.Exists(path))	return;
		string[] files = Directory.GetFiles(path);	
		foreach (string file in files)  
		{  
			File.SetAttributes(file, FileAttributes.Normal);  
			File.Delete(file);  
		}  
		string[] dirs = Directory.GetDirectories(path);  
		foreach (string dir in dirs){
			DeleteDirectory(dir);
		}  

		Directory.Delete(path);  
	}

	/// <summary>
	/// Checks files only; a directory path gives false.
	/// </summary>
	public static bool ExistsOnLocal(string path) {
		return File.Exists(QUALARO_AssetManager.dataPath + path);
	}

	// 주의: AssetBundleManifest는 캐싱하지 않으므로 사용하지 않는 AssetBundleManifest은 직접 메모리를 해제해줘야 함
	public static void ClearCache() {
		// Unload(true) also unloads the objects already loaded from each bundle before the map is
		// emptied.
		Dictionary<string, AssetBundle> bundles = QUALARO_AssetManager.instance._cachedBundles;
		if(bundles != null) {
			foreach(KeyValuePair<string, AssetBundle > item in bundles) {
				if(item.Value != null) {
					item.Value.Unload(true);
				}
			}
			bundles.Clear();
		}
	}

	/// <summary>
	/// Unloads the matching bundle and removes its key. A null entry is removed by the final
	/// Remove.
	/// </summary>
	public static void ClearCacheByKey(string key) {
		Dictionary<string, AssetBundle > bundles = QUALARO_AssetManager.instance._cachedBundles;
		if(bundles != null) {
			foreach(KeyValuePair<string, AssetBundle > item in bundles) {
				if(item.Key == key) {
					if(item.Value != null) {
						item.Value.Unload(true);
						bundles[item.Key] = null;
						bundles.Remove(item.Key);
					}
					break;
				}
			}
		}

		bundles.Remove(key);
	}

	public static T LoadAssetFromResources<T>(string sourcePath) where T : UnityEngine.Object
	{
		// Gives null when nothing is found at the path or the asset is not a T.
		return Resources.Load(sourcePath, typeof(T)) as T;
	}

	public static AssetBundle LoadAssetBundle(string url) {
		Dictionary<string, AssetBundle > caches = QUALARO_AssetManager.instance._cachedBundles;
		// A cached entry that is null counts as missing and leads to a fresh load, which takes
		// its place.
		if(caches.ContainsKey(url) && caches[url] != null) {
			return caches[url];
		}

		// Reads the whole file into memory and loads it synchronously; a missing file makes
		// ReadAllBytes throw.
		byte[] bytes = File.ReadAllBytes(QUALARO_AssetManager.dataPath + url);
		AssetBundle bundle = AssetBundle.LoadFromMemory(bytes);
		caches[url] = bundle;

		return bundle;
	}

	public static void LoadAssetBundleAsync(string url, Action<AssetBundle> callback = null) {
		Dictionary<string, AssetBundle > caches = QUALARO_AssetManager.instance._cachedBundles;
		if(caches.ContainsKey(url) && caches[url] != null) {
			// A cache hit still reaches the callback one frame later rather than during this call.
			QUALARO_Action.CallWaitForOneFrame( delegate () {
				if(callback != null) {
					callback(caches[url]);
				}
			});
			return;
		}

		QUALARO_AssetManager am = QUALARO_AssetManager.instance;
		QUALARO_NetConnection.Create(QUALARO_NetConnection.RequestType.GET, QUALARO_AssetManager.localPathRoot + url, null, delegate (QUALARO_NetConnection.EventType type, QUALARO_NetConnection target) {
			if(type == QUALARO_NetConnection.EventType.FINISHED) {
				if(target.isSuccess) {
					// The bundle is cached on success, unless an overlapping load of the url
					// cached one first; a failed load hands null to the callback and caches nothing.
					if(!caches.ContainsKey(url) || caches[url] == null) {
						caches[url] = target.www.assetBundle;
					}
					if(callback != null) {
						callback(caches[url]);
					}
				}

				if(target.isFailure) {
					if(callback != null) {
						callback(null);
					}
				}
			}
		}).Request(am);
	}

	public static void LoadAudioClip(string path, AudioType audioType, Action<AudioClip> callback = null) {
		if(QUALARO_AssetManager.ExistsOnLocal(path)) {
			QUALARO_AssetManager am = QUALARO_AssetManager.instance;
			QUALARO_NetConnection.Create(QUALARO_NetConnection.RequestType.GET, QUALARO_AssetManager.localPathRoot + path, null, delegate (QUALARO_NetConnection.EventType type, QUALARO_NetConnection target) {
				if(type == QUALARO_NetConnection.EventType.FINISHED) {
					if(target.isSuccess) {
						if(callback != null) {
							callback(target.www.GetAudioClip(false, false, audioType));
						}
					} else if(target.isFailure) {
						if(callback != null) {
							callback(null);
						}
					}
				}
			}).Request(am);

		} else {
			QUALARO_Action.CallWaitForOneFrame( delegate () {
				if(callback != null) {
					callback(null);
				}
			});
		}
	}
}

}
