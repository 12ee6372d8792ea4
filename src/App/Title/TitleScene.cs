/*
 * Drives the title scene from the splash animation, through a numbered chain of startup steps, to
 * the map scene. Once both scene views report setup, the splash coroutine plays and then calls
 * _OnSetuped. Each success moves _setupSequence on by one and starts the step for the new value,
 * and every step reports back through _OnSetuped, either directly or from an asynchronous
 * callback. The chain waits at LOGIN with the title shown until Login is called, and the later
 * steps resume from the registration dialog or from RequestNotificationReturnInstance. A failure
 * shows an error dialog and rewinds _setupSequence; the last step replaces the scene with the map,
 * first reporting an unfinished puzzle when one is pending.
 */
using System.Collections.Generic;

using Qualaro.Unity;
using Qualaro.Unity.Base;
using Qualaro.Unity.Display.Effect;
using Qualaro.Unity.Display.Sheet;
using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Native;
using Qualaro.Unity.Native.Module;
using Qualaro.Unity.Native.Object;
using Qualaro.Unity.Utils;
using Qualaro.Unity.Net;
using Qualaro.Unity.Base.Event;

using App.Common;
using App.Common.Global;
using App.Common.Base;
using App.Common.Data;
using App.Common.Display;
using App.Common.Dialog;
using App.Common.Utils;
using App.Title.Main;

using LibUni.Utils;

using System.Collections;

using UnityEngine;
using System.IO;

namespace App.Title
{

	/// <summary>
	/// タイトルのシーンです。
	/// </summary>
	public class TitleScene : MtScene
	{

		/// <summary>
		/// セットアップのシーケンス ID です。
		/// </summary>
		private enum SetupSeq
		{/// <summary>
		 /// なし
		 /// </summary>
			NONE = 0,

			/// <summary>
			/// モジュールのセットアップ
			/// </summary>
			MODULE_SETUP,

			/// <summary>
			/// 課金関連のセットアップ
			/// </summary>
			PAYMENT_SETUP,

			/// <summary>
			/// アプリケーションのセットアップ
			/// </summary>
			APPLICATION_SETUP,
			/// <summary>
			/// Steps run in declaration order because _OnSetuped moves on by incrementing this
			/// enum, so a new member shifts every later step and changes which steps count as
			/// before LOGIN in the error path.
			/// </summary>
			GET_INIT_DATE,
			SQLITE_GET,
			/// <summary>
			/// Replays a saved purchase receipt, if one exists, before login.
			/// </summary>
			CHECK_PURCHASE,

			/// <summary>
			/// ログイン
			/// </summary>
			LOGIN,

			/// <summary>
			/// Advances straight on without any request.
			/// </summary>
			GET_STARTUP_SRV_DATA,
			/// <summary>
			/// Requests notification permission natively and resumes in
			/// RequestNotificationReturnInstance, which takes the _isInit branch that this step
			/// sets.
			/// </summary>
			GET_NOTIFICATION_KEY,


			/// <summary>
			/// Hands _OnSetuped to the asset download as its completion callback, so the download's
			/// result decides whether FINISHED runs or the error path does.
			/// </summary>
			DOWNLOAD_SRV_ASSETS,

			/// <summary>
			/// 完了
			/// </summary>
			FINISHED
		}


		/// <summary>
		/// 新規登録ダイアログ
		/// </summary>
		[SerializeField]
		private RegNewDialog _regNewDialog;


		/// <summary>
		/// True while a device token is expected for the GET_NOTIFICATION_KEY step, so
		/// RequestNotificationReturnInstance updates user data instead of logging in; Login clears
		/// it for an existing user, and the ChangeUserData callback clears it after use.
		/// </summary>
		private bool _isInit = false;

		/// <summary>
		/// セットアップのシーケンス
		/// </summary>
		private SetupSeq _setupSequence = SetupSeq.NONE;

		/// <summary>
		/// シーンビュー
		/// </summary>
		private TitleSplashView _splashView = null;
		/// <summary>
		/// Title view, which plays the title after LOGIN and whose play button is re-enabled on any
		/// setup failure.
		/// </summary>
		private TitleMainView _mainView = null;

		/// <summary>
		/// セットアップ数
		/// </summary>
		private int _setupCount = 0;

		/// <summary>
		/// スピナー
		/// </summary>
		private LoadingSpinner _spinner;

		[SerializeField]
		private GameObject _purchaseBackground;

		/// <summary>
		/// 初期化
		/// </summary>
		public override bool Init()
		{
			// Androidバージョン判定
			AndroidJavaClass version = new AndroidJavaClass("android.os.Build$VERSION");
			int ver = version.GetStatic<int>("SDK_INT"); // Androidバージョン取得

			// Android5.0以下の場合にフルスクリーンを無効にする
			if (ver < 21)
			{
				// SDK level 21 is Android 5.0, so only earlier versions leave full screen.
				Screen.fullScreen = false;
			}

			// The Android check runs before base.Init, so it applies even when base initialization
			// fails and Init returns false.
			if (!base.Init())
			{
				return false;
			}

			QUALARO_NativeLink.Init();
			AppSound.Init();

			// スプラッシュの初期化
			this._splashView = this.GetSceneView<TitleSplashView>("TitleSplashView");
			this._splashView.Init(this);

			// タイトル画面の初期化
			this._mainView = this.GetSceneView<TitleMainView>("TitleMainView");
			this._mainView.Init(this);

			// The spinner is opened once and kept hidden, and later steps show and close this same
			// instance; the registration dialog and the asset download also receive it.
			this._spinner = LoadingSpinner.Open();

            this._spinner.CloseSpinner();

            this.gameObject.AddComponent<MeshRenderer>();
			return true;
		}

		/// <summary>
		/// シーンビューのセットアップが完了した時
		/// </summary>
		public override void OnSetupedSceneView(QUALARO_SceneView target)
		{
			base.OnSetupedSceneView(target);

			// シーンビューのセットアップ数が、共通数より少ない場合はなにもしない
			if (++this._setupCount < 2)
			{
				return;
			}

			// Two is the number of scene views initialized in Init: the first call raises the
			// count to 1 and returns, and the second raises it to 2, loads the splash sounds and
			// starts StartSpl from their callback.
			AppSound.SetupSplashSounds(delegate (string name)
			{
				this.StartCoroutine(this.StartSpl());
			});
        }

		/// <summary>
		/// Plays the splash as timed stages counted with Time.deltaTime: a 2 s logo, a 0.5 s
		/// cross-dissolve inside a 2 s wait, a 0.5 s fade and a 0.2 s back-sheet fade. Every wait
		/// except the last ends early once IsSkip reads true, and a skip during the first wait
		/// leaves out the cross-dissolve.
		/// </summary>
		public IEnumerator StartSpl()
		{
			this._splashView.SetSplashDT(true);
			AppSound.PlayVoiceForSplash1();
			float count = 0.0f;
			while (count < 2.0f && !this._splashView.IsSkip)
			{
				count += Time.deltaTime;
				yield return null;
			}
			if (!this._splashView.IsSkip)
			{
				this._splashView.StartCrossDissolve(0.5f);
			}
			count = 0.0f;
			float prevCount = 0.0f;
			while (count < 2.0f && !this._splashView.IsSkip)
			{
				count += Time.deltaTime;
				// Plays the second voice once, on the frame where count first reaches 0.5; for
				// example, frames at 0.48 and then 0.51 trigger it, and the next frame's prevCount
				// of 0.51 prevents a repeat.
				if (count >= 0.5f && prevCount < 0.5f)
				{
					AppSound.PlayVoiceForSplash2();
				}
				prevCount = count;
				yield return null;
			}
    
			this._splashView.StartSplashMM(0.5f);
			count = 0;
			while (count < 0.5f && !this._splashView.IsSkip)
			{
				count += Time.deltaTime;
				yield return null;
			}
			this._splashView.SetSplashMM(false);
    
			this._splashView.StartBackSheetFade(0.2f);
    
			count = 0.0f;
			// This wait ignores IsSkip, so even a skipped splash takes at least 0.2 s to end.
			while (count < 0.2f)
			{
				count += Time.deltaTime;
				yield return null;
			}
    
			this._splashView.IsSkip = true;
			this._splashView.gameObject.SetActive(false);
			
			// Setup starts only from the loading view's callback, and the SUCCESS passed here
			// moves _setupSequence from NONE to MODULE_SETUP.
			LoadingView.Show(LoadingView.Type.PROCESSING, false, delegate ()
			{
				_OnSetuped((int)QUALARO_NetConnection.NetworkError.SUCCESS);
				
			});
		}

		/// <summary>
		/// SplashViewを非アクティブ化とタイトルフェードインを開始
		/// </summary>
		private void _SwitchView()
		{
			// Ends the splash with a 0.5 s fade, then, from the loading view's callback, hides the
			// splash and starts setup the same way StartSpl ends.
			this._splashView.StartSplashMM(0.5f);

			LoadingView.Show(LoadingView.Type.PROCESSING, false, delegate ()
			{
				this._splashView.SetSplashMM(false);

				this._splashView.IsSkip = true;

				this._splashView.gameObject.SetActive(false);

				// ここまで来たら完了
				this._OnSetuped((int)QUALARO_NetConnection.NetworkError.SUCCESS);
			});
		}

		/// <summary>
		/// モジュールのセットアップ
		/// </summary>
		private void _InitModules()
		{
			// 報酬
			LoadingView.SetDebugLabelSeq(1);
			AppReward.Init();
			AppReward.SetPlayReward((int)AdvertmentMaster.ADMASTERID.PUZZLE_START);

			LoadingView.SetDebugLabelSeq(2);
			QUALARO_SystemModule system = QUALARO_NativeLink.GetModule<QUALARO_SystemModule>("SYSTEM");

			// 認定外デバイス検査
			if (system.IsCustomDevice())
			{
				// A custom device stops setup at MODULE_SETUP: the alert is shown and _OnSetuped
				// is not called, so no later step runs.
				LoadingView.SetDebugLabelSeq(3);
				// NOTE: 複数回アラートが出るとアプリが終了する事があるので、
				//       一旦ローディングを無効化する
				LoadingView.Hide(true);

				LoadingView.SetDebugLabelSeq(4);
				QUALARO_Alert.ErrorCustomDevice();

				LoadingView.SetDebugLabelSeq(5);
			}
			else
			{
				LoadingView.SetDebugLabelSeq(10);

				// ソーシャルモジュールを追加
				QUALARO_NativeLink.AddModule<QUALARO_SocialModule>(string.Empty, string.Empty);

				LoadingView.SetDebugLabelSeq(11);
				this._OnSetuped((int)QUALARO_NetConnection.NetworkError.SUCCESS);
			}
		}


		private void _InitPayment()
		{
			LoadingView.SetDebugLabelSeq(1);
			QUALARO_StoreModule store = QUALARO_NativeLink.GetModule<QUALARO_StoreModule>(string.Empty);

			// The sequence stays at PAYMENT_SETUP until this callback reports success or failure.
			store.InitPaymentService((QUALARO_LinkObject param) =>
			{
				LoadingView.SetDebugLabelSeq(2);
				if (param.isSuccess)
				{
					LoadingView.SetDebugLabelSeq(3);
					this._OnSetuped((int)QUALARO_NetConnection.NetworkError.SUCCESS);
				}
				else
				{
					LoadingView.SetDebugLabelSeq(4);
					// A payment service failure takes the error path, which runs this step again
					// once its dialog closes.
					this._OnSetuped((int)QUALARO_NetConnection.NetworkError.UNKNOWN);
				}
			});
		}


		/// <summary>
		/// セットアップの完了
		/// </summary>
		private void _OnSetuped(int result)
		{
			// 成功時はシーケンスを進める
			if (result == (int)QUALARO_NetConnection.NetworkError.SUCCESS)
			{
				// Incrementing first means each case below handles the step just reached, and the
				// debug label shows its number, for example 5 for SQLITE_GET.
				this._setupSequence++;
				LoadingView.SetDebugLabel(((int)this._setupSequence).ToString());

				switch (this._setupSequence)
				{
					case SetupSeq.MODULE_SETUP:
						this._InitModules();
						break;

					case SetupSeq.PAYMENT_SETUP:
						this._InitPayment();
						break;

					case SetupSeq.APPLICATION_SETUP:
						// InitData runs before the initial-date request, CheckTakeover runs in its
						// callback either way, and the request's result then advances or fails the
						// step.
						App.Common.Global.API.InitData();
						App.Common.Global.API.GetInitializeDate((result1, nc) =>
						{
							LoadingView.SetDebugLabelSeq(30);
							App.Common.Global.API.CheckTakeover();
							this._OnSetuped((int)result1);
						});
						break;
					// The main database is fetched first and the user database only after it
					// succeeds. A failure in either takes the error path.
					case SetupSeq.SQLITE_GET:
						LoadingView.SetDebugLabelSeq(1);
						this.GetSqliteFile(delegate (Type type)
						{
							if (type == Type.SUCCESS)
							{
								LoadingView.SetDebugLabelSeq(2);
								this.GetSqliteFile(delegate (Type type2)
								{
									if (type2 == Type.SUCCESS)
									{
										LoadingView.SetDebugLabelSeq(3);
										this._OnSetuped((int)QUALARO_NetConnection.NetworkError.SUCCESS);
									}
									else
									{
										LoadingView.SetDebugLabelSeq(4);
										this._OnSetuped((int)QUALARO_NetConnection.NetworkError.UNKNOWN);
									}
								},
								URL.CDN_ORIGIN, URL.SQLITE_USER_FILE_NAME
								);
							}
							else
							{
								LoadingView.SetDebugLabelSeq(5);
								this._OnSetuped((int)QUALARO_NetConnection.NetworkError.UNKNOWN);
							}
						},
					URL.CDN_ORIGIN, URL.SQLITE_FILE_NAME
					);
						break;

					case SetupSeq.GET_INIT_DATE:
						// The server-time result decides whether SQLITE_GET follows or the error
						// path runs.
						App.Common.Global.API.GetServerTime((result1, nc) =>
						{
							this._OnSetuped((int)result1);
						});
						break;

					case SetupSeq.CHECK_PURCHASE:
						// PurchaseRetry calls _OnSetuped itself, directly when no receipt is saved
						// or from the replay callback.
						this.PurchaseRetry();
						break;

					case SetupSeq.LOGIN:
						LoadingView.SetDebugLabelSeq(1);
						// Reads the group master table from the main database downloaded in
						// SQLITE_GET, then destroys the SqliteDatabase component at once and
						// clears the local reference.
						SqliteDatabase sqlite = QUALARO_SingletonMonoBehaviour<SqliteDatabase>.instance;
						LoadingView.SetDebugLabelSeq(2);
						sqlite.SetSqliteDatabase(URL.SQLITE_FILE_NAME);
						LoadingView.SetDebugLabelSeq(3);
						string select_group_mst = @"select * from item_group_mst";

						LoadingView.SetDebugLabelSeq(4);
						DataTable groupMasterTable = sqlite.ExecuteQuery(select_group_mst);
						LoadingView.SetDebugLabelSeq(5);
						AppData.itemData.SetGroupMastersFromSql(groupMasterTable);
						LoadingView.SetDebugLabelSeq(6);
						DestroyImmediate(sqlite);
						LoadingView.SetDebugLabelSeq(7);
						sqlite = null;

						LoadingView.SetDebugLabelSeq(8);

						// LOGIN never calls _OnSetuped: the title plays and the sequence waits
						// here until Login moves it on, through the registration dialog or the
						// device-token callback.
						AppSound.SetupTitleSounds(delegate (string name)
						{
							LoadingView.SetDebugLabelSeq(9);

							LoadingView.Hide(true, false, delegate ()
							{
								LoadingView.SetDebugLabelSeq(10);
								this._mainView.PlayTitle();
							});
						});
						break;

					case SetupSeq.GET_STARTUP_SRV_DATA:
						this._OnSetuped((int)QUALARO_NetConnection.NetworkError.SUCCESS);
						break;

					case SetupSeq.GET_NOTIFICATION_KEY:
						var message = AppData.otherData.GetFixedPhraseMaster(FixedPhraseMaster.Type.PUSH, (int)FixedPhraseMaster.TYPE_PUSH.NOT_AUTHORIZED).message;
						// _isInit is set here so that the token callback updates user data rather
						// than logging in.
						this._isInit = true;
						using (AndroidJavaClass jc = new AndroidJavaClass("com.dalrenix.puzzmatsu2.PuzzmatsuActivity"))
						{
							jc.CallStatic("RequestNotification", message);
						}
					break;
					case SetupSeq.DOWNLOAD_SRV_ASSETS:
						// Touch stays absolutely locked through the download, and FINISHED or the
						// error path releases it.
						QUALARO_TouchInterceptor.LockAbsolute();
						LoadingView.Hide(true, false, delegate ()
						{
							AppAsset.DownloadServerAssets(this._OnSetuped, this._spinner);
						});
					break;
					case SetupSeq.FINISHED:
						// _ReplaceScene may wait on an API call before changing scene, but touch
						// is unlocked right after that call starts.
						this._ReplaceScene();
						// ロックを解除します
						QUALARO_TouchInterceptor.UnlockAbsolute();
						break;
				}
			}
			else
			{
				// Each failure closes the spinner and the loading view and releases both touch
				// locks, so the error dialog can be used.
				this._spinner.CloseSpinner();
				// エラー（失敗時は、ローディングが出しっぱなしなのでそれも閉じる）
				LoadingView.Hide();

				QUALARO_TouchInterceptor.Unlock();
				QUALARO_TouchInterceptor.UnlockAbsolute();
				ErrorDialog.Error1((string errorResult, QUALARO_Window window) =>
				{
					// A step before LOGIN runs again once this dialog closes.
					if (errorResult == QUALARO_Window.EVT_CLOSED && this._setupSequence < SetupSeq.LOGIN)
					{
						this._OnSetuped((int)QUALARO_NetConnection.NetworkError.SUCCESS);
					}
				});

				// For example, a failure at SQLITE_GET (5) rewinds to GET_INIT_DATE (4), so the
				// SUCCESS sent when the dialog closes increments back to 5 and downloads again; a
				// failure at DOWNLOAD_SRV_ASSETS (10) rewinds to LOGIN (7).
				this._mainView.PlayBtnActive(true);

				// A failure before LOGIN parks the sequence just before the failed step, so the next
				// success runs that step again. A later failure parks it at LOGIN, so the next
				// successful login moves on to GET_STARTUP_SRV_DATA; the re-enabled play button is
				// the way back in.
				this._setupSequence = this._setupSequence < SetupSeq.LOGIN ? this._setupSequence - 1 : SetupSeq.LOGIN;
				// 何かエラーがあり、リセットします。
				// NOTE: セットアップの状態も戻しておかないと"セットアップ中"なんだから動作しないですよ、のエラーになる。

			}
		}

		public void Login()
		{
			// A userId of -1 means no registered user, so the registration dialog is shown and its
			// close advances from LOGIN. Otherwise _isInit is cleared and notification permission
			// is requested, and the token callback then performs the login.
			if (AppSettings.userId == -1)
			{
				this._regNewDialog.windowDelegate = delegate (string type, QUALARO_Window window)
				{
					if (type == "closed")
					{
						// Before advancing, calls the Java activity's hideNavigation with the
						// current Unity activity.
						AndroidJavaClass jc = new AndroidJavaClass("com.dalrenix.puzzmatsu2.PuzzmatsuActivity");
						AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
						AndroidJavaObject jo = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
						jc.CallStatic("hideNavigation", jo);
						this._OnSetuped((int)QUALARO_NetConnection.NetworkError.SUCCESS);
					}
				};
				this._regNewDialog.SetSpinner(this._spinner);
				this._regNewDialog.ShowDefault();
			}
			else
			{
					var message = AppData.otherData.GetFixedPhraseMaster(FixedPhraseMaster.Type.PUSH, (int)FixedPhraseMaster.TYPE_PUSH.NOT_AUTHORIZED).message;
					this._isInit = false;
					using (AndroidJavaClass jc = new AndroidJavaClass("com.dalrenix.puzzmatsu2.PuzzmatsuActivity"))
					{
						jc.CallStatic("RequestNotification", message);
					}
			}
		}


		private void _Login()
		{
			this._spinner.ShowSpinner();
			ItemContinueInfo info = AppData.itemData.continueItemInfoData;
			// Saved continue item counts are sent to the server before login. A server error stops
			// here with only the spinner closed; any other failure takes the error path.
			if (info != null)
			{
				int item201Num = info.item201Num;
				int item202Num = info.item202Num;
				int item203Num = info.item203Num;
				int item204Num = info.item204Num;
				int item205Num = info.item205Num;
				int item206Num = info.item206Num;

				API.UpdateItemsLocalData((result, target) =>
				{
					if (result.Equals(API.Result.SUCCESS))
					{
						_ExecLogin();
					}
					else if (result.Equals(API.Result.SERVER_ERROR))
					{
						this._spinner.CloseSpinner();
					}
					else
					{
						this._OnSetuped((int)result);
					}
				},
				item201Num,
				item202Num,
				item203Num,
				item204Num,
				item205Num,
				item206Num);
			}
			else
			{
				_ExecLogin();
			}
		}


		private void _ExecLogin()
		{

			// Success advances from LOGIN, and a server error only closes the spinner, leaving the
			// sequence waiting at LOGIN. A response with reason "100" restarts Login, and any
			// other failure takes the error path.
			API.ExecLogin((result, target) =>
			{
				if (result.Equals(API.Result.SUCCESS))
				{
					if(App.Common.Data.AppData.userData.GetMyInfo() == null || App.Common.Data.AppData.userData.GetMyInfo().characterId == 0 ||
							App.Common.Data.AppData.userData.GetMyInfo().characterIdSub == 0)
					{
						// A player missing either character gets the default pair. The selection
						// result is what advances the sequence.
						API.SelectInitCharacter((result2, target2) =>
						{
							this._OnSetuped((int)result2);
						}, 
						11001,
						21001);
					}
					else
					{
						this._OnSetuped((int)result);
					}
				}
				else if (result.Equals(API.Result.SERVER_ERROR))
				{
					this._spinner.CloseSpinner();
				}
				else if(target.responseJsonObject != null)
				{
					// なりすましアカウントが存在した場合
					if (target.responseJsonObject["reason"].ToString().Equals("100"))
					{
						// 再度ログイン
						this._spinner.CloseSpinner();
						this.Login();
					}
					else
					{
						this._spinner.CloseSpinner();
						this._OnSetuped((int)result);
					}
				}
				else
				{
					this._spinner.CloseSpinner();
					this._OnSetuped((int)result);
				}
			});
		}

		/// <summary>
		/// シーンの差し替え
		/// </summary>
		private void _ReplaceScene()
		{
			// NOTE: 途中で強制終了するとマネージド書き換えで作られた texture が残る状態になってしまうので削除しておく
			
			this._splashView.DestroyTexture();
			
			PuzzleContinuInfo continueInfo = AppData.puzzleData.continueData;

			// A pending puzzle result is reported with EndPuzzle before the move to the map, and
			// if that call does not succeed the scene stays on the title; coinRate is divided by
			// 1000, so 1500 becomes 1.5.
			if (continueInfo != null && continueInfo.needsCallApiFlag) //パズルオーバーの場合
			{
				API.EndPuzzle((result, target) =>
				{
					if (result == API.Result.SUCCESS)
					{
						QualaroUnity.sceneManager.Replace(SN_MAP, false);
					}
				},
				continueInfo.seasonId,
				continueInfo.episodeId,
				continueInfo.stageId,
				1,
				continueInfo.achivement,
				continueInfo.score,
				continueInfo.coinRate / 1000f,
				continueInfo.updateTutorialNum);

			}
			else
			{
				QualaroUnity.sceneManager.Replace(SN_MAP, false);
			}
		}

		public static void RequestNotification(string message)
		{
		}

		/// <summary>
		/// Stores the device token first, then lets _isInit choose the branch: true finishes
		/// GET_NOTIFICATION_KEY through ChangeUserData, and false runs the login for an existing
		/// user.
		/// </summary>
		public void RequestNotificationReturnInstance(string deviceToken)
		{
			API.SetDeviceToken(deviceToken);
			if(this._isInit)
			{
				// The ChangeUserData result advances to DOWNLOAD_SRV_ASSETS or takes the error
				// path, and clearing _isInit sends any later token to login.
				API.ChangeUserData((result, target) =>
				{
					this._isInit = false;
					this._OnSetuped((int)result);
				},
				1000,
				AppData.userData.GetMyInfo(),
				-1,
				-1,
				0,
				true
				);
			}
			else
			{
				this._Login();
			}
		}

		/// <summary>
		/// With no saved receipt the step advances at once. Otherwise the receipt is replayed and
		/// the step advances on any PurchaseSupport result, because both status branches run the
		/// same call and differ only in their debug label numbers.
		/// </summary>
		public void PurchaseRetry()
		{
			LoadingView.SetDebugLabelSeq(1);
			ReceiptInfo receiptInfo = AppData.shopData.GetSavedReceiptInfo();
			LoadingView.SetDebugLabelSeq(2);
			if (receiptInfo == null)
			{
				LoadingView.SetDebugLabelSeq(3);
				this._OnSetuped((int)QUALARO_NetConnection.NetworkError.SUCCESS);
				return;
			}

			LoadingView.SetDebugLabelSeq(4);
			if (receiptInfo.status == 0)
			{
				LoadingView.SetDebugLabelSeq(5);
				PurchaseSupport.ExecuteBySaveReceipt(delegate (PurchaseSupport.Result result2)
				{
					LoadingView.SetDebugLabelSeq(6);
					this._OnSetuped((int)QUALARO_NetConnection.NetworkError.SUCCESS);
				});
			}
			else
			{
				LoadingView.SetDebugLabelSeq(7);
				PurchaseSupport.ExecuteBySaveReceipt(delegate (PurchaseSupport.Result result2)
				{
					LoadingView.SetDebugLabelSeq(8);
					this._OnSetuped((int)QUALARO_NetConnection.NetworkError.SUCCESS);
				});
			}
			// Reached only when a receipt exists; the loading view is hidden as soon as the replay
			// call returns, without waiting for its callback.
			LoadingView.SetDebugLabelSeq(9);
			LoadingView.Hide(true);
		}

		public delegate void ASEventDelegate(Type type);

		/// <summary>
		/// アセットを取得します
		/// </summary>
		/// <param name="callback">CallBack関数</param>
		/// <param name="cdnUrl">CDN の url</param>
		/// <param name="filename">ファイル名</param>
		public void GetSqliteFile(ASEventDelegate callback, string cdnUrl, string filename)
		{
			// The URL joins cdnUrl and the file name with "assets/" and no separator before it, so
			// cdnUrl has to end with a slash.
			string assetUrl = cdnUrl + "assets/" + filename;
			//データが閲覧可能なサーバであり取得済みの場合は読み込まない
			if (CheckLocalFile(QUALARO_AssetManager.dataPath + "/assets/" + filename) && AppSettings.userId != -1 && !QUALARO_Singleton<AppData>.instance.severVersion)
			{
				// A local copy is reused only for a registered user (userId not -1) while
				// severVersion is false; in every other case the file is downloaded again.
				callback(Type.SUCCESS);
			}
			else
			{
				if (!CheckLocalFile(QUALARO_AssetManager.dataPath + "/assets"))
				{
					Directory.CreateDirectory(QUALARO_AssetManager.dataPath + "/assets");
				}
				// The request runs on this scene, and only the FINISHED event is handled.
				QUALARO_NetConnection.Create(QUALARO_NetConnection.RequestType.GET, assetUrl, null, delegate (QUALARO_NetConnection.EventType type, QUALARO_NetConnection target)
				{
					switch (type)
					{
						case QUALARO_NetConnection.EventType.FINISHED:
							if (target.isSuccess)
							{
								// The local file name comes from the last segment of the response
								// URL, and any older copy is deleted before the bytes are written.
								string path = QUALARO_AssetManager.dataPath + "/assets/" + Path.GetFileName(target.www.url);
								if (CheckLocalFile(path))
								{
									File.Delete(path);
								}
								File.WriteAllBytes(path, target.www.bytes);
								callback(Type.SUCCESS);
							}
							else if (target.isFailure)
							{
								callback(Type.FAILURE);
							}
							// The touch lock is released after every finished request, whether it
							// succeeded or not.
							QUALARO_TouchInterceptor.Unlock();
							break;
					}
				}).Request(this);
			}
		}

		public bool CheckLocalFile(string path)
		{
			if (!File.Exists(path))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Outcome that GetSqliteFile passes to its ASEventDelegate callback.
		/// </summary>
		public enum Type
		{
			SUCCESS,
			FAILURE
		}

	}
}
