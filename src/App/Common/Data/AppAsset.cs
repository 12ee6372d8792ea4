using System;
using System.Collections.Generic;
using Qualaro.Unity.Net;
using Qualaro.Unity.Utils;
using App.Common.Dialog;
using App.Common.Display;
using App.Common.Global;

namespace App.Common.Data
{
	/// <summary>The game's downloadable assets.</summary>
	public static partial class AppAsset
	{
		private const string ASSETS_INFO = "assets/assets_info_puzz2.json";
		// CheckFiles loads, of the keys under its folder, only those listed; at the start every asset
		// is loaded, so the folder is "|", which no key holds (the saved key list is joined with it).
		private const string NO_FOLDER = "|";

		/// <summary>
		/// Brings the data folder's assets up to the list on the CDN, showing the download's progress
		/// in the loading view, then calls back with a NetworkError number (UNKNOWN when it failed).
		/// </summary>
		public static void DownloadServerAssets(Action<int> callback, LoadingSpinner spinner)
		{
			QUALARO_AssetManager.serverOrigin = URL.CDN_ORIGIN;
			QUALARO_AssetManager.clientAppVersion = AppSettings.bundleVersionCode;
			spinner.ShowSpinner();
			QUALARO_AssetManager.CheckFiles(delegate(QUALARO_AssetManager.Type type) {
				QUALARO_AssetManager am = QUALARO_AssetManager.instance;
				switch (type)
				{
					case QUALARO_AssetManager.Type.DOWNLOAD_BEGIN:
						spinner.CloseSpinner();
						if (am.totalCount > 0)
						{
							LoadingView.Show(LoadingView.Type.PROCESSING, false);
							LoadingView.SetProgressBarVisible(true);
							LoadingView.SetDownloadCount(0, am.totalCount);
						}
						break;
					case QUALARO_AssetManager.Type.PROGRESS:
						LoadingView.SetDownloadCount(am.downloadCount);
						break;
					case QUALARO_AssetManager.Type.COMPLETE:
						LoadingView.SetProgressBarVisible(false);
						LoadingView.Hide(true, false, () => callback((int)QUALARO_NetConnection.NetworkError.SUCCESS));
						break;
				}
			}, delegate() {
				spinner.CloseSpinner();
				callback((int)QUALARO_NetConnection.NetworkError.UNKNOWN);
			}, URL.CDN_ORIGIN + ASSETS_INFO, new List<string>(), NO_FOLDER);
		}
	}
}
