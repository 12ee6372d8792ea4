using System;
using UnityEngine;
using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Utils;

namespace App.Common.Display
{
	/// <summary>
	/// The full-screen loading view (view file Prefabs/Common/LoadingView) under the window parent: a
	/// download progress bar with its count, and a debug label of the setup step and its marker.
	/// </summary>
	public class LoadingView : MonoBehaviour
	{
		public enum Type
		{
			PROCESSING,
		}

		private const float FADE_TIME = 0.2f;

		[SerializeField] private UIPanel _panel;
		[SerializeField] private UILabel _lblDebug;
		[SerializeField] private GameObject _progress;
		[SerializeField] private UIProgressBar _progressBar;
		[SerializeField] private UILabel _lblCount;

		private static LoadingView _view;
		private string _debug = string.Empty;
		private int _total;

		private static LoadingView _Get()
		{
			if (_view == null)
			{
				_view = QUALARO_Resourcse.InstantiateObject("Prefabs/Common/LoadingView", QUALARO_Window.windowParent).GetComponent<LoadingView>();
			}
			return _view;
		}

		/// <summary>Shows the view, faded in when animated, then calls back.</summary>
		public static void Show(Type type, bool animated, Action callback = null)
		{
			LoadingView view = _Get();
			view.gameObject.SetActive(true);
			view._Fade(animated, 1f, callback);
		}

		public static void Hide()
		{
			Hide(false);
		}

		/// <summary>Hides the view, faded out when animated, then calls back; destroy drops it until the next Show.</summary>
		public static void Hide(bool animated, bool destroy = false, Action callback = null)
		{
			LoadingView view = _view;
			if (view == null || !view.gameObject.activeSelf)
			{
				if (callback != null)
					callback();
				return;
			}
			view._Fade(animated, 0f, delegate() {
				view.gameObject.SetActive(false);
				if (destroy)
					Destroy(view.gameObject);
				if (callback != null)
					callback();
			});
		}

		private void _Fade(bool animated, float alpha, Action callback)
		{
			if (animated)
			{
				QUALARO_Action.FadeTo(gameObject, FADE_TIME, alpha, 1f - alpha, 0f, go => {
					if (callback != null)
						callback();
				});
				return;
			}
			_panel.alpha = alpha;
			if (callback != null)
				callback();
		}

		/// <summary>The setup step shown in the debug label; SetDebugLabelSeq adds the marker reached in it.</summary>
		public static void SetDebugLabel(string text)
		{
			LoadingView view = _Get();
			view._debug = text;
			view._lblDebug.text = text;
		}

		public static void SetDebugLabelSeq(int seq)
		{
			LoadingView view = _Get();
			view._lblDebug.text = view._debug + "-" + seq;
		}

		public static void SetProgressBarVisible(bool visible)
		{
			_Get()._progress.SetActive(visible);
		}

		public static void SetDownloadCount(int count, int total)
		{
			_Get()._total = total;
			SetDownloadCount(count);
		}

		public static void SetDownloadCount(int count)
		{
			LoadingView view = _Get();
			view._lblCount.text = count + "/" + view._total;
			view._progressBar.value = view._total > 0 ? (float)count / view._total : 0f;
		}
	}
}
