/*
 * A scene that, once the base scene initializes, sets up the native link with a social module and
 * initializes the "MainTestView" scene view, either from the login callback on the first scene or
 * at once otherwise. It then opens a chain of five dialogs, each shown only after the previous one
 * reports "closed". Every frame it forwards the update to all registered scene views. When a view
 * reports its setup, it finishes initialization and enables updates.
 */
using System.Collections.Generic;
using UnityEngine;
using Qualaro.Utils;
using Qualaro.Unity.Display;
using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Event;
using Qualaro.Unity.Base;
using Qualaro.Unity.Media;
using Qualaro.Unity.Utils;
using Qualaro.Unity.Net;
using Qualaro.Unity.Interface;
using Qualaro.Unity.Native;
using Qualaro.Unity.Native.Module;
using App.Common.Base;
using Dialog = Qualaro.Unity.Display.Window.QUALARO_Dialog;

namespace App.Work
{
	public class WorkScene : MtScene
	{
		private bool flg = false;
		public List<GameObject> buttons;
		public List<GameObject> freeObjects;
		public int count1;
		public int count2;
		private GameObject animationObj;
		float _lastModifiedTime = 0;

		// Use this for initialization
		public WorkScene()
		{
		}

		public override void OnUpdate(float delta)
		{
			base.OnUpdate(delta);

			// _sceneViews is keyed by view name, and every view is updated after the base scene's
			// own update.
			foreach (KeyValuePair<string, QUALARO_SceneView> pair in _sceneViews)
			{
				pair.Value.OnUpdate(delta);
			}
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <returns>The init.</returns>
		public override bool Init()
		{
			bool isInit = base.Init();
			if (!isInit)
			{
				return isInit;
			}

			QUALARO_NativeLink.Init();
			QUALARO_NativeLink.AddModule<QUALARO_SocialModule>("", "");

			// オフライン用。
			if(QualaroUnity.sceneManager.isFirstScene)
			{
				// On the first scene, data is initialized and the view waits for the login
				// callback, which initializes it whatever the result is.
				App.Common.Global.API.InitData();
				App.Common.Global.API.ExecLogin((App.Common.Global.API.Result result, QUALARO_NetConnection target) => {
					this._sceneViews["MainTestView"].Init(this);
				});
			}
			else
			{
				this._sceneViews["MainTestView"].Init(this);
			}

			// Each callback ignores every event other than "closed", so the next dialog opens only
			// after the current one closes; the bodies grow from 1 to 4, 7 and 10 lines before a
			// final dialog.
			Dialog.ShowWithDefault("DialogM_OK", "受け取り失敗", "1行目", (type, window) => {
				if (type != "closed")
				{
					return;
				}
				Dialog.ShowWithDefault("DialogM_OK", "受け取り失敗", "1行目\n2行目\n3行目\n4行目", (type2, window2) => {
					if (type2 != "closed")
					{
						return;
					}
					Dialog.ShowWithDefault(
						"DialogM_OK", 
						"受け取り失敗", 
						"1行目\n2行目\n3行目\n4行目\n5行目\n6行目\n7行目", 
						(type3, window3) => {
							if (type3 != "closed")
							{
								return;
							}
							Dialog.ShowWithDefault("DialogM_OK", "受け取り失敗", "1行目\n2行目\n3行目\n4行目\n5行目\n6行目\n7行目\n8行目\n9行目\n10行目", (type4, window4) => {
								if (type4 != "closed")
								{
									return;
								}
								Dialog.ShowWithDefault("DialogL_ONLY", "確認", "日付が変わりました。", (type5, window5) => {
								});
							});
						}
					);
				});
			});
			// Returns true right after queuing this work; it does not wait for the login or the
			// dialog chain.
			return true;
		}

		/// <summary>
		/// 各SceneViewのSetup後のコールバック
		/// </summary>
		/// <param name="target">Target.</param>
		public override void OnSetupedSceneView(QUALARO_SceneView target)
		{
			base.OnSetupedSceneView(target);
			// Runs for each view that reports setup, so these steps repeat once per view.
			this.finishInitialize();
			this.updateEnabled = true;
		}
	}
}
