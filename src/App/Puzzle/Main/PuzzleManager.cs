/*
 * Drives one puzzle stage from setup to a success or failure result, and is the hub that the
 * registered presenters, dialogs and tutorials call into. Presenters must be registered before
 * Setup, which waits for Awake, sets each presenter up in list order and reports "setuped" through
 * the callback. Begin then walks a chain of pre-play steps driven by the Mode field: the theme
 * dialog, the pre-selected items and the start reward. During play OnUpdate forwards each frame to
 * the presenters, while item use, skills and the menu move Mode between PLAYING and its selection
 * modes and hold a counted pause. Reaching the limit either runs a second Mode chain that ends in
 * "ended_success", or offers a continue item, a purchase, a retry or "ended_faild".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Qualaro.Unity.Base;
using Qualaro.Unity.Display.Base;
using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Event;
using Qualaro.Unity.Media;
using Qualaro.Unity.Net;
using Qualaro.Unity.Utils;
using App.Common.Data;
using App.Common.Dialog;
using App.Common.Global;
using App.Common.Tutorial;
using App.Common.Utility;
using App.Map.Main;
using App.Puzzle.Views;
using UnityEngine;

namespace App.Puzzle.Main
{
	/// <summary>
	/// Registers itself as the static instance in Awake, so only the most recently awakened manager
	/// is reachable through instance; it receives "pause", "resume", "show_menu" and
	/// "reward_shuffle" through OnEvent once setup has registered them.
	/// </summary>
	public class PuzzleManager : QUALARO_MonoBehaviour, QUALARO_IEventReciever
	{
		/// <summary>
		/// Numbered in three blocks: pre-play from 0, play from 100 and end from 200. isModeEnd and
		/// the mode setter compare these numbers, so a new member behaves according to the block it
		/// lands in.
		/// </summary>
		public enum Mode
		{
			THEME = 0,
			CHARACTER_OVERLAY,
			SHOW_USE_ITEM,
			START_REWARD,
			USE_START_REWARD_ITEM,
			BEFORE_END,
			PLAYING = 100,
			ITEM_SELECT,
			SKILL_ACTION,
			SKILL_ACTION_SELECT,
			/// <summary>
			/// END_CHEKING starts the end block: every value from here on counts as ended for
			/// isModeEnd and is always accepted by the mode setter.
			/// </summary>
			END_CHEKING = 200,
			CLEAR,
			LAST_BONUS,
			END_PUZZLE
		}

		/// <summary>
		/// Receives the event name and this manager; _Notify sends "setuped", "ended_success" and
		/// "ended_faild".
		/// </summary>
		public delegate void PuzzleManagerDelegate(string type, PuzzleManager pm);

		/// <summary>
		/// Ordered so that OnUpdate can test _status &lt; PLAY_BEFORE: NONE until setup succeeds,
		/// READY after it, PLAY_BEFORE during the pre-play chain, RUNNING once play starts.
		/// </summary>
		public enum Status
		{
			NONE = 0,
			READY,
			PLAY_BEFORE,
			RUNNING
		}

		/// <summary>
		/// Set in Awake and cleared in OnDestroy; with more than one manager alive it points at the
		/// last one awakened.
		/// </summary>
		public static PuzzleManager instance = null;

		[SerializeField]
		private UIWidget _fieldArea;

		[SerializeField]
		private PuzzleUIBaria _uiBaria;

		/// <summary>
		/// Shown by OnApplicationPause while the application is paused, and hidden in Awake.
		/// </summary>
		[SerializeField]
		private GameObject _pauseObj;

		/// <summary>
		/// Read from AppData in _SetupInternal; mainCharacterId and subCharacterId throw before
		/// that because this is still null.
		/// </summary>
		private UserInfo _userInfo;

		private PuzzleScoreCalcrator _scoreCalcrator;

		private PuzzleSkillManager _skillManager;

		/// <summary>
		/// Stored by _SetupInternal from the width and height passed to Setup; fieldWidth and
		/// fieldHeight truncate it to int.
		/// </summary>
		private Vector2 _fieldSize = Vector2.zero;

		private PuzzleManagerDelegate _callback;

		private Status _status;

		/// <summary>
		/// Written directly by Begin and by the pre-play chain, bypassing the guard in the mode
		/// setter; every other change goes through the setter.
		/// </summary>
		private Mode _mode = Mode.PLAYING;

		private bool _modeSub;

		/// <summary>
		/// Defaults that Setup overwrites with the row and column counts it is given.
		/// </summary>
		private int _countRow = 8;

		private int _countColumn = 8;

		private PuzzleLocalData _puzzleData;

		private List<PuzzleContainer> _views = new List<PuzzleContainer>();

		/// <summary>
		/// Kept in registration order, or at the index given to RegisterPresenter. This order
		/// decides presenter Setup order, OnUpdate order and which instance GetPresentor returns
		/// first.
		/// </summary>
		private List<PuzzlePresenter> _presentors = new List<PuzzlePresenter>();

		/// <summary>
		/// Set by Awake; _SetupInternal polls it, so Setup may be called before the component has
		/// awakened.
		/// </summary>
		private bool _isAwaked;

		/// <summary>
		/// Item being used; -1 means none, which makes _UseItem and _UseItemLocal return early.
		/// Their API and timer callbacks read this field when they run, not when they were
		/// scheduled.
		/// </summary>
		protected int _selectedItemId;

		/// <summary>
		/// True while a retry started from the menu is pending; on cancel, _CheckRetry releases the
		/// pause only when it is set, and the purchase dialog uses it to route back to _CheckRetry.
		/// </summary>
		protected bool _menuRetryFlag;

		/// <summary>
		/// Index into the current pre-play item list; both item loops share it, and it is reset to
		/// 0 before the reward items are shown.
		/// </summary>
		private int _showItemLoop;

		/// <summary>
		/// Open menu dialog, or null; OnPause and DestroyDialogAll use it to decide whether to
		/// reopen, rebuild or destroy the menu.
		/// </summary>
		protected PuzzleMenuDialog _menuDialog;

		private bool _pauseFlag;

		/// <summary>
		/// True between the menu's "opened" and "closed" events; OnPause reactivates a menu that
		/// has finished opening but rebuilds one that has not.
		/// </summary>
		private bool _pauseOpenFlag;

		/// <summary>
		/// Number of outstanding pause = true requests; see the pause property.
		/// </summary>
		private int _pauseCount;

		/// <summary>
		/// Seconds of idle play since the last activity, counted in OnUpdate toward the 10 second
		/// leave voice.
		/// </summary>
		private float _leaveVoiceTimeCount;

		/// <summary>
		/// Local field position saved by _NeedsBeginTutorial for the square or piece that started a
		/// tutorial; the step handler places its hint there.
		/// </summary>
		private Vector3 _tutorialHintPosition = Vector3.zero;

		/// <summary>
		/// Set when a break item enters selection, and cleared as soon as a cut-in use begins or a
		/// callback-driven use completes.
		/// </summary>
		private bool _useItem;

		/// <summary>
		/// Backs retryPause; OnPause does not open the menu while it is set, and the start of play
		/// clears it.
		/// </summary>
		private bool _retryFalg;

		/// <summary>
		/// While set, _PuzzleLimitInternal waits before judging the stage; _OnTutorialItem3 clears
		/// it when its tutorial ends.
		/// </summary>
		private bool _tutoItem3Flag;

		/// <summary>
		/// Stops a second _PuzzleLimitInternal run from starting the after-end chain again.
		/// </summary>
		private bool _isFinishing;

		/// <summary>
		/// Set when PUZZLE_TARGET_ITEM3 reaches step 6, so that its later "end" event takes its own
		/// branch in _OnTutorialSequenceEvent.
		/// </summary>
		private bool _isPanties;

		/// <summary>
		/// Guards UseItemForContinue so that only one continue offer is open at a time;
		/// BeginUseItem and a purchase of item 301 reset it.
		/// </summary>
		private bool _isEnd;

		/// <summary>
		/// Hidden after setup, shown by the first pre-play step and destroyed when it closes, after
		/// which this field is null.
		/// </summary>
		[SerializeField]
		private PuzzleThemeDialog _themeDialog;

		/// <summary>
		/// Reused by the failed dialog to rebuild the same stage for a retry.
		/// </summary>
		[SerializeField]
		private MapSelectedStageDialog _mapSelectedStageDialog;

		/// <summary>
		/// Item confirmation dialog that is currently open; FinishUseItem drops the reference and
		/// DestroyDialogAll destroys it.
		/// </summary>
		private ItemUseDialog _itemUseDialog;

		private QUALARO_Dialog _purchaseDialog;

		/// <summary>
		/// Maps each selectable item id to the square codes it may target. Codes come from
		/// getPieceTrapCode (8001 to 8006, by trap) and getPiecePieceCode (the piece type, 7001 to
		/// 7003 or 1001 to 1004); checkPieceByItem looks a square's codes up here. An item with no
		/// entry can target nothing, and ids 201 and 202 share the same list.
		/// </summary>
		private Dictionary<int, int[]> _itemSelectedPiece = new Dictionary<int, int[]>
		{
			{
				204,
				new int[15]
				{
					1, 2, 3, 4, 5, 6, 1001, 1002, 7003, 8001,
					8002, 8003, 8004, 8005, 8006
				}
			},
			{
				203,
				new int[12]
				{
					1, 2, 3, 4, 5, 6, 1001, 1002, 8002, 8003,
					8005, 8006
				}
			},
			{
				201,
				new int[19]
				{
					1, 2, 3, 4, 5, 6, 1001, 1002, 1003, 1004,
					7001, 7002, 7003, 8001, 8002, 8003, 8004, 8005, 8006
				}
			},
			{
				202,
				new int[19]
				{
					1, 2, 3, 4, 5, 6, 1001, 1002, 1003, 1004,
					7001, 7002, 7003, 8001, 8002, 8003, 8004, 8005, 8006
				}
			}
		};

		/// <summary>
		/// Set once the player accepts a continue, so that the jingle's end callback does not start
		/// the failed BGM over the restored stage BGM.
		/// </summary>
		private bool continueJinglePlay;

		public int mainCharacterId
		{
			get
			{
				return _userInfo.characterId;
			}
		}

		public int subCharacterId
		{
			get
			{
				return _userInfo.characterIdSub;
			}
		}

		public PuzzleScoreCalcrator scoreCalcrator
		{
			get
			{
				return _scoreCalcrator;
			}
		}

		public PuzzleSkillManager skillManager
		{
			get
			{
				return _skillManager;
			}
		}

		public UIWidget fieldArea
		{
			get
			{
				return _fieldArea;
			}
		}

		public PuzzleUIBaria uiBaria
		{
			get
			{
				return _uiBaria;
			}
		}

		public int fieldWidth
		{
			get
			{
				return (int)_fieldSize.x;
			}
		}

		public int fieldHeight
		{
			get
			{
				return (int)_fieldSize.y;
			}
		}

		public PuzzleLocalData puzzleData
		{
			get
			{
				return _puzzleData;
			}
		}

		public PuzzleManagerDelegate callback
		{
			set
			{
				_callback = value;
			}
		}

		public int countRow
		{
			get
			{
				return _countRow;
			}
		}

		public int countColumn
		{
			get
			{
				return _countColumn;
			}
		}

		public int selectedItemId
		{
			get
			{
				return _selectedItemId;
			}
			set
			{
				_selectedItemId = value;
			}
		}

		public bool useItem
		{
			get
			{
				return _useItem;
			}
		}

		/// <summary>
		/// Accepts any end-block value (anything above SKILL_ACTION_SELECT), and accepts other
		/// values only while the current mode is below CLEAR. From END_CHEKING a lost stage can
		/// still return to PLAYING, but once CLEAR, LAST_BONUS or END_PUZZLE is reached, a late
		/// PLAYING from FinishUseItem or FinishSkillAction is dropped.
		/// </summary>
		public Mode mode
		{
			get
			{
				return _mode;
			}
			set
			{
				// For example, with _mode at LAST_BONUS, setting ITEM_SELECT (101) fails both
				// tests and is ignored, while END_PUZZLE (203) passes the first test.
				if (value > Mode.SKILL_ACTION_SELECT || _mode < Mode.CLEAR)
				{
					_mode = value;
				}
			}
		}

		public bool modeSub
		{
			get
			{
				return _modeSub;
			}
			set
			{
				_modeSub = value;
			}
		}

		public bool isRunning
		{
			get
			{
				return _status == Status.RUNNING;
			}
		}

		public bool isModePlaying
		{
			get
			{
				return _mode == Mode.PLAYING;
			}
		}

		public bool isModeItemSelect
		{
			get
			{
				return _mode == Mode.ITEM_SELECT;
			}
		}

		public bool isModeSkillSelect
		{
			get
			{
				return _mode == Mode.SKILL_ACTION_SELECT;
			}
		}

		public bool isModeEnd
		{
			get
			{
				return _mode >= Mode.END_CHEKING;
			}
		}

		/// <summary>
		/// Counts requests: each true adds one and sets the flag, and each false removes one but
		/// clears the flag only at zero. Two pause = true calls followed by one pause = false leave
		/// the game paused, and surplus false calls are clamped to a count of 0.
		/// </summary>
		public bool pause
		{
			get
			{
				return _pauseFlag;
			}
			set
			{
				if (value)
				{
					_pauseCount++;
					_pauseFlag = true;
				}
				else
				{
					_pauseCount--;
					if (_pauseCount <= 0)
					{
						_pauseCount = 0;
						_pauseFlag = false;
					}
				}
			}
		}

		public bool retryPause
		{
			get
			{
				return _retryFalg;
			}
			set
			{
				_retryFalg = value;
			}
		}

		public bool tutoItem3Flag
		{
			get
			{
				return _tutoItem3Flag;
			}
			set
			{
				_tutoItem3Flag = value;
			}
		}

		/// <summary>
		/// Each of these presenter properties searches the presenter list on every access and
		/// returns null if that presenter type was not registered.
		/// </summary>
		public PuzzleAchivementPresenter achivementPresenter
		{
			get
			{
				return GetPresentor<PuzzleAchivementPresenter>();
			}
		}

		public PuzzleAnimationPresenter animationPresenter
		{
			get
			{
				return GetPresentor<PuzzleAnimationPresenter>();
			}
		}

		public PuzzleFieldPresenter fieldPresenter
		{
			get
			{
				return GetPresentor<PuzzleFieldPresenter>();
			}
		}

		public PuzzleEffectPresenter effectPresenter
		{
			get
			{
				return GetPresentor<PuzzleEffectPresenter>();
			}
		}

		/// <summary>
		/// Publishes this object as instance and releases the wait in _SetupInternal.
		/// </summary>
		protected void Awake()
		{
			instance = this;
			_isAwaked = true;
			_pauseObj.SetActive(false);
		}

		protected void OnDestroy()
		{
			instance = null;
		}

		/// <summary>
		/// Does nothing without a callback; otherwise it hands the call to
		/// QUALARO_Action.CallWaitForOneFrame rather than calling the listener inline.
		/// </summary>
		protected void _Notify(string type)
		{
			if (_callback != null)
			{
				QUALARO_Action.CallWaitForOneFrame(delegate
				{
					_callback(type, this);
				});
			}
		}

		/// <summary>
		/// Creates the presenter, lets it hook into this manager, then adds it to the list. A
		/// priority other than -1 is used as the insertion index, so it must not exceed the current
		/// count (List.Insert throws otherwise); index 0 puts the presenter first for setup,
		/// updates and GetPresentor. Register before Setup, which sets up only the presenters
		/// already in the list.
		/// </summary>
		public T RegisterPresenter<T>(int priority = -1) where T : PuzzlePresenter, new()
		{
			T presenter = new T();
			presenter.RegisterManagerAndRecieveEvents(this);
			if (priority != -1)
			{
				_presentors.Insert(priority, presenter);
			}
			else
			{
				_presentors.Add(presenter);
			}
			return presenter;
		}

		/// <summary>
		/// Linear search that returns the first presenter that is a T, subclasses included, or null
		/// when none matches.
		/// </summary>
		public T GetPresentor<T>() where T : PuzzlePresenter
		{
			foreach (PuzzlePresenter presentor in _presentors)
			{
				if (presentor is T)
				{
					return presentor as T;
				}
			}
			return null;
		}

		/// <summary>
		/// Ignored while a tutorial runs. Otherwise it covers the UI and, unless the scene disables
		/// pausing, makes sure a menu is showing: it opens one when none exists (not during a retry
		/// pause, and only while playing unpaused), reactivates one that has finished opening, and
		/// replaces one that has not.
		/// </summary>
		public void OnPause()
		{
			if (!TutorialManager.IsNotExecuting())
			{
				return;
			}
			uiBaria.SetPauseCover(true);
			if (QualaroUnity.GetRunningScene<PuzzleScene>().noPause)
			{
				return;
			}
			if (_menuDialog == null)
			{
				if (retryPause)
				{
					return;
				}
				// Opens the menu without animation and with force set, because the mode was
				// already checked here.
				if (!pause && isModePlaying)
				{
					_ShowMenuDialog(false, true);
				}
			}
			else if (_pauseOpenFlag)
			{
				_menuDialog.gameObject.SetActive(true);
			}
			else
			{
				// A menu that never reported "opened" is destroyed and rebuilt; the touch locks
				// are released first so that the new menu can take input.
				UnityEngine.Object.Destroy(_menuDialog.gameObject);
				_menuDialog = null;
				QUALARO_TouchInterceptor.UnlockAll();
				QUALARO_TouchInterceptor.UnlockAbsolute();
				_ShowMenuDialog(false, true);
			}
		}

		/// <summary>
		/// Covers and blocks the whole UI; DoEventAfterEnd calls this before every after-end step.
		/// </summary>
		public void OnAllPause()
		{
			uiBaria.SetPauseCover(true);
			uiBaria.SetAll(true);
		}

		/// <summary>
		/// Removes the cover only outside tutorials, so a running tutorial keeps it in place.
		/// </summary>
		public void OnResume()
		{
			if (TutorialManager.IsNotExecuting())
			{
				uiBaria.SetPauseCover(false);
			}
		}

		/// <summary>
		/// Setup runs as a coroutine, so completion is reported by the "setuped" notification
		/// rather than by this call returning.
		/// </summary>
		public virtual void Setup(int width, int height, int countRow, int countCol)
		{
			StartCoroutine(_SetupInternal(width, height, countRow, countCol));
		}

		/// <summary>
		/// Waits at least one frame and until Awake has run, then stops if setup has already
		/// happened (status not NONE).
		/// </summary>
		private IEnumerator _SetupInternal(int width, int height, int countRow, int countCol)
		{
			do
			{
				yield return null;
			}
			while (!_isAwaked);
			if (_status != Status.NONE)
			{
				yield break;
			}
			// Event registration comes first, so even a setup that fails below leaves this manager
			// listening for these keys.
			QUALARO_EventManager.GetDefault().Register("pause", this);
			QUALARO_EventManager.GetDefault().Register("resume", this);
			QUALARO_EventManager.GetDefault().Register("show_menu", this);
			QUALARO_EventManager.GetDefault().Register("reward_shuffle", this);
			_isEnd = false;
			_userInfo = AppData.userData.GetMyInfo();
			_scoreCalcrator = new PuzzleScoreCalcrator(1);
			_skillManager = new PuzzleSkillManager();
			// The skill manager takes this manager plus both character ids, so _userInfo must
			// already be read at this point.
			_skillManager.Init(this, _userInfo.characterId, _userInfo.characterIdSub);
			_puzzleData = AppData.puzzleLocalData;
			_countRow = countRow;
			_countColumn = countCol;
			_fieldSize = new Vector2(width, height);
			// Hook for subclasses; it runs after the field size is stored and before any presenter
			// is set up.
			_SetFieldSize();
			bool err = false;
			// Presenters are set up in list order and the loop stops at the first failure. That
			// leaves status at NONE and sends no "setuped" notification, so Begin then does
			// nothing.
			foreach (PuzzlePresenter presentor in _presentors)
			{
				if (!presentor.Setup())
				{
					err = true;
					break;
				}
			}
			if (!err)
			{
				AppReward.ShouldShowPuzzleStartReward(_puzzleData.seasonId, _puzzleData.episodeId, _puzzleData.stageId);
				_themeDialog.gameObject.SetActive(false);
				_status = Status.READY;
				_Notify("setuped");
			}
		}

		protected virtual void _SetFieldSize()
		{
		}

		/// <summary>
		/// Runs only from READY: it blocks the UI, locks the field and starts the pre-play chain at
		/// THEME. Calls in any other status are ignored, so it cannot restart a running game.
		/// </summary>
		public void Begin()
		{
			if (_status == Status.READY)
			{
				uiBaria.SetAll(true);
				GetPresentor<PuzzleFieldPresenter>().lockFlag = true;
				_status = Status.PLAY_BEFORE;
				_mode = Mode.THEME;
				DoEventBefore();
			}
		}

		/// <summary>
		/// Every pre-play step re-enters through here, and each call runs one step of the chain.
		/// </summary>
		public void DoEventBefore()
		{
			QUALARO_Action.CallWaitForOneFrame(_DoEventBeforeInternal);
		}

		/// <summary>
		/// Runs one pre-play step per call, chosen by _mode. A step either sets the next mode and
		/// calls DoEventBefore at once, or shows a dialog whose close leads back here. With no
		/// items and no reward the chain goes THEME, theme dialog closed, CHARACTER_OVERLAY,
		/// SHOW_USE_ITEM, START_REWARD, BEFORE_END, then play starts in the final branch.
		/// </summary>
		private void _DoEventBeforeInternal()
		{
			if (_mode.Equals(Mode.THEME))
			{
				// The mode moves on before the dialog opens, so the call made when the dialog
				// closes runs the next step.
				_mode = Mode.CHARACTER_OVERLAY;
				_themeDialog.gameObject.SetActive(true);
				_themeDialog.notAutoErase = true;
				_themeDialog.Show(_puzzleData, delegate(string type, QUALARO_Window window)
				{
					if (type.Equals("closed"))
					{
						DoEventBefore();
						_themeDialog.transform.Find("Camera1").gameObject.SetActive(false);
						_themeDialog.transform.Find("Camera2").gameObject.SetActive(false);
						// The theme dialog is destroyed and its field nulled right after the next
						// step is requested, so this branch can run only once per manager.
						UnityEngine.Object.DestroyImmediate(_themeDialog.gameObject);
						_themeDialog = null;
					}
				});
			}
			else if (_mode.Equals(Mode.CHARACTER_OVERLAY))
			{
				_mode = Mode.SHOW_USE_ITEM;
				DoEventBefore();
			}
			else if (_mode.Equals(Mode.SHOW_USE_ITEM))
			{
				// Shows one pre-selected item per pass. The closed handler applies the item, and
				// _UseItemPLayBefore schedules the next DoEventBefore; the index is bumped before
				// that call runs. With two items this step runs three times: item 0, item 1, then
				// the move to START_REWARD.
				if (_puzzleData.useItemIds != null && _showItemLoop < _puzzleData.useItemIds.Length)
				{
					int itemId = _puzzleData.useItemIds[_showItemLoop];
					PuzzleUseItemView.Show(itemId, delegate(string type, QUALARO_Window window)
					{
						if (type.Equals("closed"))
						{
							_UseItemPLayBefore(itemId);
							_showItemLoop++;
						}
					});
				}
				else
				{
					_mode = Mode.START_REWARD;
					DoEventBefore();
				}
			}
			else if (_mode.Equals(Mode.START_REWARD))
			{
				// The reward is offered only after the tutorial has ended and when AppReward
				// allows it for this stage; otherwise the chain goes straight to BEFORE_END.
				if (TutorialManager.isEnded && AppReward.ShouldShowPuzzleStartReward(_puzzleData.seasonId, _puzzleData.episodeId, _puzzleData.stageId))
				{
					AppSound.PlaySE(AppSound.SEType.PzlShuffle);
					AppReward.PlayForPuzzleStart(delegate(int result)
					{
						// Result 0 takes the first received reward item and spends it through the
						// API. Only a SUCCESS result shows it through the USE_START_REWARD_ITEM
						// loop; any other API result leaves the chain at its current mode.
						if (result == 0)
						{
							// The item index is shared between the two loops, so it is reset here
							// before the reward loop reuses it.
							_showItemLoop = 0;
							List<RewardRecieveItem> rewardRecieveItems = AppData.otherData.GetRewardRecieveItems();
							API.ResponseCallback callback = delegate(API.Result useResult, QUALARO_NetConnection nc)
							{
								if (useResult.Equals(API.Result.SUCCESS))
								{
									_puzzleData.useRewardItemIds = new int[1] { rewardRecieveItems[0].itemId };
									_mode = Mode.USE_START_REWARD_ITEM;
									DoEventBefore();
								}
							};
							API.UseItems(callback, new Dictionary<int, int>
							{
								{
									rewardRecieveItems[0].itemId,
									rewardRecieveItems[0].count
								}
							}, true);
						}
						else
						{
							_mode = Mode.BEFORE_END;
							DoEventBefore();
						}
					});
				}
				else
				{
					_mode = Mode.BEFORE_END;
					DoEventBefore();
				}
			}
			else if (_mode.Equals(Mode.USE_START_REWARD_ITEM))
			{
				// Same loop as SHOW_USE_ITEM, run over the one-item array built from the reward.
				if (_puzzleData.useRewardItemIds != null && _showItemLoop < _puzzleData.useRewardItemIds.Length)
				{
					int rewardItemId = _puzzleData.useRewardItemIds[_showItemLoop];
					PuzzleUseItemView.Show(rewardItemId, delegate(string type, QUALARO_Window window)
					{
						if (type.Equals("closed"))
						{
							_UseItemPLayBefore(rewardItemId);
							_showItemLoop++;
						}
					});
				}
				else
				{
					_mode = Mode.BEFORE_END;
					DoEventBefore();
				}
			}
			else
			{
				// Final step, reached from BEFORE_END: it unlocks the field, offers the shuffle
				// reward when allowed and switches to PLAYING and RUNNING. The UI stays blocked if
				// a tutorial starts, because the tutorial handlers manage it from there.
				GetPresentor<PuzzleFieldPresenter>().lockFlag = false;
				if (TutorialManager.isEnded && AppReward.ShouldShowPuzzleShuffleReward(_puzzleData.seasonId, _puzzleData.episodeId, _puzzleData.stageId))
				{
					AppReward.SetPlayReward((int)AdvertmentMaster.ADMASTERID.PUZZLE_SHUFFLE);
					achivementPresenter.SetShuffleBtnEnabled(true, false);
					AppSound.PlaySE(AppSound.SEType.PzlShuffle);
				}
				else
				{
					achivementPresenter.SetShuffleBtnEnabled(false, true);
				}
				_mode = Mode.PLAYING;
				_status = Status.RUNNING;
				retryPause = false;
				if (!_NeedsBeginTutorial())
				{
					uiBaria.SetAll(false);
					StartCoroutine(_PlayEffectDebug());
				}
			}
		}

		private IEnumerator _PlayEffectDebug()
		{
			yield return null;
		}

		/// <summary>
		/// Decides whether a tutorial starts together with play, and starts it. Hints are switched
		/// off first and switched back on only when the method returns false. The checks run in
		/// order: a non-tutorial stage, a stage tutorial already running, a stage tutorial that
		/// needs to begin, square traps, piece kinds, then a time stage. The first match wins and
		/// returns true.
		/// </summary>
		private bool _NeedsBeginTutorial()
		{
			fieldPresenter.hintEnabled = false;
			if (!AppData.puzzleLocalData.isTutorial)
			{
				fieldPresenter.hintEnabled = true;
				return false;
			}
			// A stage tutorial already in progress for the matching stage id resumes with Step(-1)
			// instead of beginning again.
			if ((TutorialManager.IsExecuting(TutorialManager.Sequence.STAGE01) && _puzzleData.stageId == 1) || (TutorialManager.IsExecuting(TutorialManager.Sequence.STAGE02) && _puzzleData.stageId == 2) || (TutorialManager.IsExecuting(TutorialManager.Sequence.STAGE03) && _puzzleData.stageId == 3))
			{
				uiBaria.SetAll(false);
				uiBaria.SetUI(true);
				TutorialManager.SetTutorialSequenceEventCallback(_OnTutorialSequenceEvent);
				TutorialManager.Step(-1);
				return true;
			}
			// Picks the first of STAGE01, STAGE02 and STAGE03 that still needs to begin, and
			// starts it only if the stage id matches. A player on stage 2 who has not yet begun
			// STAGE01 therefore gets no stage tutorial here.
			TutorialManager.Sequence sequence = TutorialManager.NeedsBegin(TutorialManager.Sequence.STAGE01) ? TutorialManager.Sequence.STAGE01 : (TutorialManager.NeedsBegin(TutorialManager.Sequence.STAGE02) ? TutorialManager.Sequence.STAGE02 : (TutorialManager.NeedsBegin(TutorialManager.Sequence.STAGE03) ? TutorialManager.Sequence.STAGE03 : default(TutorialManager.Sequence)));
			if ((sequence.Equals(TutorialManager.Sequence.STAGE01) && _puzzleData.stageId == 1) || (sequence.Equals(TutorialManager.Sequence.STAGE02) && _puzzleData.stageId == 2) || (sequence.Equals(TutorialManager.Sequence.STAGE03) && _puzzleData.stageId == 3))
			{
				uiBaria.SetAll(false);
				uiBaria.SetUI(true);
				TutorialManager.Begin(sequence, _OnTutorialSequenceEvent, 3);
				return true;
			}
			// Squares are scanned in array order, and each square tests its traps in a fixed
			// order, so when several squares qualify the first one in the array decides the
			// tutorial; its x and y become the hint position.
			PuzzleSquare[] squares = fieldPresenter.squares;
			for (int i = 0; i < squares.GetLength(0); i++)
			{
				if (squares[i].isTrapWrapped && TutorialManager.NeedsBegin(TutorialManager.Sequence.PUZZLE_TRAP_WRAPPED))
				{
					_tutorialHintPosition = new Vector2(squares[i].x, squares[i].y);
					TutorialManager.Begin(TutorialManager.Sequence.PUZZLE_TRAP_WRAPPED, _OnTutorialSequenceEvent, 0);
					return true;
				}
				if (squares[i].isTrapErosion && TutorialManager.NeedsBegin(TutorialManager.Sequence.PUZZLE_TRAP_EROSION))
				{
					_tutorialHintPosition = new Vector2(squares[i].x, squares[i].y);
					TutorialManager.Begin(TutorialManager.Sequence.PUZZLE_TRAP_EROSION, _OnTutorialSequenceEvent, 0);
					return true;
				}
				if (squares[i].isTrapMultiStageS && TutorialManager.NeedsBegin(TutorialManager.Sequence.PUZZLE_TRAP_MULTI_S))
				{
					_tutorialHintPosition = new Vector2(squares[i].x, squares[i].y);
					TutorialManager.Begin(TutorialManager.Sequence.PUZZLE_TRAP_MULTI_S, _OnTutorialSequenceEvent, 0);
					return true;
				}
				if (squares[i].isTrapCover && TutorialManager.NeedsBegin(TutorialManager.Sequence.PUZZLE_TRAP_COVER))
				{
					_tutorialHintPosition = new Vector2(squares[i].x, squares[i].y);
					TutorialManager.Begin(TutorialManager.Sequence.PUZZLE_TRAP_COVER, _OnTutorialSequenceEvent, 0);
					return true;
				}
			}
			// Pieces follow the same first-match rule, but the hint position comes from the piece
			// transform's local position.
			PuzzlePiece[] pieces = fieldPresenter.pieces;
			for (int j = 0; j < pieces.GetLength(0); j++)
			{
				if (pieces[j].isPieceAddTurn && TutorialManager.NeedsBegin(TutorialManager.Sequence.PUZZLE_EXTEND))
				{
					_tutorialHintPosition = new Vector2(pieces[j].transform.localPosition.x, pieces[j].transform.localPosition.y);
					TutorialManager.Begin(TutorialManager.Sequence.PUZZLE_EXTEND, _OnTutorialSequenceEvent, 0);
					return true;
				}
				if (pieces[j].isPieceItem && pieces[j].type == 1 && TutorialManager.NeedsBegin(TutorialManager.Sequence.PUZZLE_TARGET_ITEM1))
				{
					_tutorialHintPosition = new Vector2(pieces[j].transform.localPosition.x, pieces[j].transform.localPosition.y);
					TutorialManager.Begin(TutorialManager.Sequence.PUZZLE_TARGET_ITEM1, _OnTutorialSequenceEvent, 0);
					return true;
				}
				if (pieces[j].isPieceItem && pieces[j].type == 2 && TutorialManager.NeedsBegin(TutorialManager.Sequence.PUZZLE_TARGET_ITEM2))
				{
					_tutorialHintPosition = new Vector2(pieces[j].transform.localPosition.x, pieces[j].transform.localPosition.y);
					TutorialManager.Begin(TutorialManager.Sequence.PUZZLE_TARGET_ITEM2, _OnTutorialSequenceEvent, 0);
					return true;
				}
				if (pieces[j].isPieceItem && pieces[j].type == 3 && TutorialManager.NeedsBegin(TutorialManager.Sequence.PUZZLE_TARGET_ITEM3))
				{
					_tutorialHintPosition = new Vector2(pieces[j].transform.localPosition.x, pieces[j].transform.localPosition.y);
					TutorialManager.Begin(TutorialManager.Sequence.PUZZLE_TARGET_ITEM3, _OnTutorialSequenceEvent, 0);
					return true;
				}
			}
			// Checked last, so a trap or piece tutorial on the same stage takes priority over the
			// time stage tutorial.
			if (AppData.puzzleLocalData.puzzleType == 2 && TutorialManager.NeedsBegin(TutorialManager.Sequence.PUZZLE_TIME_STAGE))
			{
				TutorialManager.Begin(TutorialManager.Sequence.PUZZLE_TIME_STAGE, _OnTutorialSequenceEvent, 0);
				return true;
			}
			fieldPresenter.hintEnabled = true;
			return false;
		}

		/// <summary>
		/// Handles the tutorial callbacks. On "step" it prepares the field for the current step
		/// number: circle hints near chosen pieces, and BoxCollider2D enabled only on the pieces
		/// the player may touch. On "end" it finishes the tutorial, saving progress first for the
		/// non-stage sequences.
		/// </summary>
		private void _OnTutorialSequenceEvent(string type, TutorialSequenceData sequenceData)
		{
			if (type.Equals("step"))
			{
				// Offset applied to every piece-based hint, so that the circle sits 110 units
				// below the piece's local position.
				Vector3 hintOffset = new Vector3(0f, -110f, 0f);
				int currentSequenceNum = TutorialManager.currentSequenceNum;
				if (TutorialManager.IsExecuting(TutorialManager.Sequence.STAGE01))
				{
					if (currentSequenceNum == 3)
					{
						// Step 3 turns off touch on every piece before the guided moves begin.
						PuzzlePiece[] pieces = fieldPresenter.pieces;
						for (int i = 0; i < pieces.GetLength(0); i++)
						{
							pieces[i].GetComponent<BoxCollider2D>().enabled = false;
						}
						uiBaria.SetUI(true);
					}
					else if (currentSequenceNum == 4)
					{
						// From step 4 on, each branch shows hints numbered from 0 and then enables
						// colliders on exactly the listed pieces. Here only the pieces at row 3,
						// columns 5 and 6, accept touch, whichever pieces the hints circle.
						PuzzlePiece piece = fieldPresenter.GetPieceByPosition(3, 3);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 0, 0.7f);
						piece = fieldPresenter.GetPieceByPosition(3, 4);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 1, 0.7f);
						piece = fieldPresenter.GetPieceByPosition(3, 6);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 2, 0.7f);
						PuzzlePiece[] pieces = fieldPresenter.pieces;
						for (int i = 0; i < pieces.GetLength(0); i++)
						{
							pieces[i].GetComponent<BoxCollider2D>().enabled = (pieces[i].row == 3 && pieces[i].column == 5) || (pieces[i].row == 3 && pieces[i].column == 6);
						}
					}
					else if (currentSequenceNum == 5)
					{
						PuzzlePiece piece = fieldPresenter.GetPieceByPosition(3, 2);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 0, 0.7f);
						piece = fieldPresenter.GetPieceByPosition(4, 3);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 1, 0.7f);
						piece = fieldPresenter.GetPieceByPosition(3, 4);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 2, 0.7f);
						piece = fieldPresenter.GetPieceByPosition(3, 5);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 3, 0.7f);
						PuzzlePiece[] pieces = fieldPresenter.pieces;
						for (int i = 0; i < pieces.GetLength(0); i++)
						{
							pieces[i].GetComponent<BoxCollider2D>().enabled = (pieces[i].row == 3 && pieces[i].column == 3) || (pieces[i].row == 4 && pieces[i].column == 3);
						}
					}
					else if (currentSequenceNum == 6)
					{
						PuzzlePiece piece = fieldPresenter.GetPieceByPosition(3, 3);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 0, 0.7f);
						piece = fieldPresenter.GetPieceByPosition(2, 4);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 1, 0.7f);
						piece = fieldPresenter.GetPieceByPosition(2, 5);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 2, 0.7f);
						PuzzlePiece[] pieces = fieldPresenter.pieces;
						for (int i = 0; i < pieces.GetLength(0); i++)
						{
							pieces[i].GetComponent<BoxCollider2D>().enabled = (pieces[i].row == 3 && pieces[i].column == 3) || (pieces[i].row == 2 && pieces[i].column == 3);
						}
					}
					else if (currentSequenceNum == 7)
					{
						PuzzlePiece piece = fieldPresenter.GetPieceByPosition(3, 3);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 0, 0.7f);
						piece = fieldPresenter.GetPieceByPosition(1, 4);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 1, 0.7f);
						piece = fieldPresenter.GetPieceByPosition(2, 4);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 2, 0.7f);
						piece = fieldPresenter.GetPieceByPosition(3, 5);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 3, 0.7f);
						piece = fieldPresenter.GetPieceByPosition(3, 6);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 4, 0.7f);
						PuzzlePiece[] pieces = fieldPresenter.pieces;
						for (int i = 0; i < pieces.GetLength(0); i++)
						{
							pieces[i].GetComponent<BoxCollider2D>().enabled = (pieces[i].row == 3 && pieces[i].column == 3) || (pieces[i].row == 3 && pieces[i].column == 4);
						}
					}
					else if (currentSequenceNum == 8)
					{
						PuzzlePiece piece = fieldPresenter.GetPieceByPosition(3, 4);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 0, 0.7f);
						piece = fieldPresenter.GetPieceByPosition(3, 5);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 1, 0.7f);
						piece = fieldPresenter.GetPieceByPosition(4, 6);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 2, 0.7f);
						PuzzlePiece[] pieces = fieldPresenter.pieces;
						for (int i = 0; i < pieces.GetLength(0); i++)
						{
							pieces[i].GetComponent<BoxCollider2D>().enabled = (pieces[i].row == 3 && pieces[i].column == 6) || (pieces[i].row == 4 && pieces[i].column == 6);
						}
					}
					else if (currentSequenceNum == 9)
					{
						PuzzlePiece piece = fieldPresenter.GetPieceByPosition(2, 2);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 0, 0.7f);
						piece = fieldPresenter.GetPieceByPosition(2, 3);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 1, 0.7f);
						piece = fieldPresenter.GetPieceByPosition(1, 4);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 2, 0.7f);
						piece = fieldPresenter.GetPieceByPosition(2, 5);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 3, 0.7f);
						piece = fieldPresenter.GetPieceByPosition(2, 6);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 4, 0.7f);
						PuzzlePiece[] pieces = fieldPresenter.pieces;
						for (int i = 0; i < pieces.GetLength(0); i++)
						{
							pieces[i].GetComponent<BoxCollider2D>().enabled = (pieces[i].row == 2 && pieces[i].column == 4) || (pieces[i].row == 1 && pieces[i].column == 4);
						}
					}
					else if (currentSequenceNum == 10)
					{
						PuzzlePiece piece = fieldPresenter.GetPieceByPosition(2, 4);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 0, 0.7f);
						piece = fieldPresenter.GetPieceByPosition(3, 4);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 1, 0.7f);
						PuzzlePiece[] pieces = fieldPresenter.pieces;
						for (int i = 0; i < pieces.GetLength(0); i++)
						{
							pieces[i].GetComponent<BoxCollider2D>().enabled = (pieces[i].row == 2 && pieces[i].column == 4) || (pieces[i].row == 3 && pieces[i].column == 4);
						}
					}
					else if (currentSequenceNum == 12)
					{
						PuzzlePiece piece = fieldPresenter.GetPieceByPosition(2, 4);
						// Step 12 also turns both hinted pieces into EMISSION specials before the
						// player touches them.
						piece.handler.SetSpecialType(PuzzlePieceSpecialType.EMISSION, -1, true, -1);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 0, 0.7f);
						piece = fieldPresenter.GetPieceByPosition(3, 4);
						piece.handler.SetSpecialType(PuzzlePieceSpecialType.EMISSION, -1, true, -1);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 1, 0.7f);
						PuzzlePiece[] pieces = fieldPresenter.pieces;
						for (int i = 0; i < pieces.GetLength(0); i++)
						{
							pieces[i].GetComponent<BoxCollider2D>().enabled = (pieces[i].row == 2 && pieces[i].column == 4) || (pieces[i].row == 3 && pieces[i].column == 4);
						}
					}
					else if (currentSequenceNum == 14)
					{
						PuzzlePiece piece = fieldPresenter.GetPieceByPosition(3, 4);
						// Step 14 turns the single touchable piece into a ROULETTE special.
						piece.handler.SetSpecialType(PuzzlePieceSpecialType.ROULETTE, -1, true, -1);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 0, 0.7f);
						PuzzlePiece[] pieces = fieldPresenter.pieces;
						for (int i = 0; i < pieces.GetLength(0); i++)
						{
							pieces[i].GetComponent<BoxCollider2D>().enabled = (pieces[i].row == 3 && pieces[i].column == 4);
						}
					}
					else if (currentSequenceNum == 15)
					{
						PuzzlePiece piece = fieldPresenter.GetPieceByPosition(3, 4);
						// Step 15 places an ellipse at a fixed position instead of on a piece.
						TutorialManager.ShowHint(TutorialHintType.ELLIPSE, new Vector2(-90f, 254f), 0, 1f);
					}
					else if (currentSequenceNum == 16)
					{
						TutorialManager.HideHintAll();
					}
					// Runs after any STAGE01 step, including step numbers that have no branch
					// above.
					uiBaria.SetUI(true);
				}
				else if (TutorialManager.IsExecuting(TutorialManager.Sequence.STAGE02))
				{
					uiBaria.SetUI(true);
					if (currentSequenceNum == 5)
					{
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, new Vector2(-59f, 354f), 0, 1f);
						PuzzlePiece[] pieces = fieldPresenter.pieces;
						for (int i = 0; i < pieces.GetLength(0); i++)
						{
							pieces[i].GetComponent<BoxCollider2D>().enabled = false;
						}
					}
					else if (currentSequenceNum == 7)
					{
						TutorialManager.HideHintAll();
						PuzzlePiece piece = fieldPresenter.GetPieceByPosition(1, 4);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 0, 0.7f);
						piece = fieldPresenter.GetPieceByPosition(2, 3);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 1, 0.7f);
						piece = fieldPresenter.GetPieceByPosition(2, 5);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 2, 0.7f);
						PuzzlePiece[] pieces = fieldPresenter.pieces;
						for (int i = 0; i < pieces.GetLength(0); i++)
						{
							pieces[i].GetComponent<BoxCollider2D>().enabled = (pieces[i].row == 1 && pieces[i].column == 4) || (pieces[i].row == 2 && pieces[i].column == 4);
						}
					}
					else if (currentSequenceNum == 9)
					{
						// Step 9 adds 999 to skill target 0 and refreshes the skill display while
						// every piece is untouchable.
						AddSkillValue(999, 0);
						achivementPresenter.UpdateSkillDisplay();
						PuzzlePiece[] pieces = fieldPresenter.pieces;
						for (int i = 0; i < pieces.GetLength(0); i++)
						{
							pieces[i].GetComponent<BoxCollider2D>().enabled = false;
						}
					}
					else if (currentSequenceNum == 12)
					{
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_L, new Vector2(-176f, 420f), 0, 1f);
						uiBaria.SetAll(false);
						uiBaria.SetBottom(true);
					}
					else if (currentSequenceNum == 13)
					{
						TutorialManager.HideHintAll();
					}
				}
				else if (TutorialManager.IsExecuting(TutorialManager.Sequence.STAGE03))
				{
					uiBaria.SetBottom(true);
					if (currentSequenceNum == 3)
					{
						// Step 3 hints at a square instead of a piece, adding the offset to the
						// square's own coordinates.
						PuzzleSquare square = fieldPresenter.GetSquareByPosition(3, 4, false);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, new Vector2(square.x + hintOffset.x, square.y + hintOffset.y), 0, 0.7f);
						PuzzlePiece[] pieces = fieldPresenter.pieces;
						for (int i = 0; i < pieces.GetLength(0); i++)
						{
							pieces[i].GetComponent<BoxCollider2D>().enabled = false;
						}
					}
					else if (currentSequenceNum == 4)
					{
						TutorialManager.HideHintAll();
						PuzzlePiece piece = fieldPresenter.GetPieceByPosition(1, 4);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 0, 0.7f);
						piece = fieldPresenter.GetPieceByPosition(2, 3);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 1, 0.7f);
						piece = fieldPresenter.GetPieceByPosition(2, 5);
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, piece.transform.localPosition + hintOffset, 2, 0.7f);
						PuzzlePiece[] pieces = fieldPresenter.pieces;
						for (int i = 0; i < pieces.GetLength(0); i++)
						{
							pieces[i].GetComponent<BoxCollider2D>().enabled = (pieces[i].row == 1 && pieces[i].column == 4) || (pieces[i].row == 2 && pieces[i].column == 4);
						}
					}
					else if (currentSequenceNum == 6)
					{
						TutorialManager.HideHintAll();
						TutorialManager.ShowHint(TutorialHintType.CIRCLE_L, new Vector2(172f, 264f), 0, 1f);
					}
				}
				else if (TutorialManager.IsExecuting(TutorialManager.Sequence.PUZZLE_TARGET_ITEM3))
				{
					// The hint at the saved position is shown again on every step. Step 6 ends the
					// sequence early and sets _isPanties, so the later "end" event is routed to
					// its own branch.
					TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, _tutorialHintPosition + hintOffset, 0, 1f);
					if (currentSequenceNum == 6)
					{
						TutorialManager.HideHintAll();
						_FinishPantiesTutorial();
						_isPanties = true;
					}
				}
				else if ((TutorialManager.IsExecuting(TutorialManager.Sequence.PUZZLE_TRAP_WRAPPED) || TutorialManager.IsExecuting(TutorialManager.Sequence.PUZZLE_TRAP_EROSION) || TutorialManager.IsExecuting(TutorialManager.Sequence.PUZZLE_TRAP_MULTI_S) || TutorialManager.IsExecuting(TutorialManager.Sequence.PUZZLE_TRAP_COVER) || TutorialManager.IsExecuting(TutorialManager.Sequence.PUZZLE_EXTEND) || TutorialManager.IsExecuting(TutorialManager.Sequence.PUZZLE_TARGET_ITEM1) || TutorialManager.IsExecuting(TutorialManager.Sequence.PUZZLE_TARGET_ITEM2)) && TutorialManager.currentSequenceNum == 0)
				{
					// These single-hint sequences show their hint only at step 0.
					TutorialManager.ShowHint(TutorialHintType.CIRCLE_S, _tutorialHintPosition + hintOffset, 0, 1f);
				}
			}
			else if (type.Equals("end"))
			{
				// Stage tutorials finish at once; the non-stage sequences below are saved first
				// and finished in the save callback.
				if (TutorialManager.IsExecuting(TutorialManager.Sequence.STAGE01))
				{
					_FinishTutorial();
				}
				else if (TutorialManager.IsExecuting(TutorialManager.Sequence.STAGE02))
				{
					_FinishTutorial();
				}
				else if (TutorialManager.IsExecuting(TutorialManager.Sequence.STAGE03))
				{
					_FinishTutorial();
				}
				else if (_isPanties)
				{
					_FinishTutorial();
					fieldPresenter.ClearHint();
					_isPanties = false;
				}
				else if (TutorialManager.IsExecuting(TutorialManager.Sequence.PUZZLE_TRAP_WRAPPED) || TutorialManager.IsExecuting(TutorialManager.Sequence.PUZZLE_TRAP_EROSION) || TutorialManager.IsExecuting(TutorialManager.Sequence.PUZZLE_TRAP_MULTI_S) || TutorialManager.IsExecuting(TutorialManager.Sequence.PUZZLE_TRAP_COVER) || TutorialManager.IsExecuting(TutorialManager.Sequence.PUZZLE_EXTEND) || TutorialManager.IsExecuting(TutorialManager.Sequence.PUZZLE_TARGET_ITEM1) || TutorialManager.IsExecuting(TutorialManager.Sequence.PUZZLE_TARGET_ITEM2) || TutorialManager.IsExecuting(TutorialManager.Sequence.PUZZLE_TARGET_ITEM3) || TutorialManager.IsExecuting(TutorialManager.Sequence.PUZZLE_TIME_STAGE))
				{
					TutorialManager.Save(TutorialManager.currentSequence, delegate
					{
						_FinishTutorial();
					}, false);
				}
			}
		}

		/// <summary>
		/// Records the finished sequence in the puzzle data, turns hints on, unblocks the UI, ends
		/// the tutorial and re-enables touch on every piece. This undoes the collider limits set by
		/// the step handler.
		/// </summary>
		private void _FinishTutorial()
		{
			TutorialManager.HideHintAll();
			_puzzleData.updateTutorialNum = (uint)TutorialManager.currentSequence;
			fieldPresenter.hintEnabled = true;
			uiBaria.SetAll(false);
			TutorialManager.Finish();
			PuzzlePiece[] pieces = fieldPresenter.pieces;
			for (int i = 0; i < pieces.GetLength(0); i++)
			{
				pieces[i].GetComponent<BoxCollider2D>().enabled = true;
			}
		}

		/// <summary>
		/// Lighter finish used at step 6 of PUZZLE_TARGET_ITEM3. It records the sequence and
		/// unblocks the UI but leaves hints and piece colliders as they are; the full
		/// _FinishTutorial follows on that sequence's "end" event.
		/// </summary>
		private void _FinishPantiesTutorial()
		{
			TutorialManager.HideHintAll();
			_puzzleData.updateTutorialNum = (uint)TutorialManager.currentSequence;
			uiBaria.SetAll(false);
			TutorialManager.Finish();
		}

		/// <summary>
		/// Coroutine that starts PUZZLE_TARGET_ITEM3 with _OnTutorialItem3 as its handler after
		/// half a second. Before that it waits out any pause, unless the stage's goal is already
		/// complete.
		/// </summary>
		public IEnumerator OnTutorialSequenceEvent()
		{
			yield return new WaitForSeconds(0.5f);
			PuzzleAchivementPresenter presenter = GetPresentor<PuzzleAchivementPresenter>();
			if (!presenter.isComplete)
			{
				while (pause)
				{
					yield return null;
				}
			}
			TutorialManager.Begin(TutorialManager.Sequence.PUZZLE_TARGET_ITEM3, _OnTutorialItem3, 8);
		}

		/// <summary>
		/// Ignores steps. On "end" it saves progress, finishes the tutorial and clears
		/// tutoItem3Flag, which releases a waiting _PuzzleLimitInternal, then re-checks the end
		/// after a short UI hold.
		/// </summary>
		private void _OnTutorialItem3(string type, TutorialSequenceData sequenceData)
		{
			if (type.Equals("step"))
			{
				return;
			}
			if (type.Equals("end"))
			{
				TutorialManager.Save(TutorialManager.currentSequence, delegate
				{
					_FinishTutorial();
					tutoItem3Flag = false;
					uiBaria.StartAllLittle();
					StartCoroutine(_OnTutorialItem3Aft());
				}, false);
			}
		}

		/// <summary>
		/// Pairs with the StartAllLittle call in the save callback; the end check runs only after
		/// the 0.1 second hold.
		/// </summary>
		private IEnumerator _OnTutorialItem3Aft()
		{
			yield return new WaitForSeconds(0.1f);
			uiBaria.EndAllLittle();
			achivementPresenter.CheckEnd();
			yield return null;
		}

		/// <summary>
		/// Applies one pre-selected item before play and schedules the next pre-play step. Id 105
		/// adds to the limit through the SkillSupport object, using effect for puzzleType 1 and
		/// effect2 otherwise. Id 104 sets the coin rate, and any other id runs as a field item
		/// effect.
		/// </summary>
		private void _UseItemPLayBefore(int itemId)
		{
			ItemMaster masterById = AppData.itemData.GetMasterById(itemId);
			switch (itemId)
			{
			case 105:
			{
				GameObject skillSupportObject = GameObject.Find("SkillSupport");
				// Either early return here also skips the DoEventBefore scheduled at the end of
				// this method.
				if (skillSupportObject == null)
				{
					return;
				}
				PuzzleSkillSupport skillSupport = skillSupportObject.GetComponent<PuzzleSkillSupport>();
				if (skillSupport == null)
				{
					return;
				}
				int effectValue = 0;
				effectValue = ((_puzzleData.puzzleType == 1) ? masterById.effect : masterById.effect2);
				skillSupport.ShowLimitPlus(effectValue, false, null, masterById.itemId);
				// Touch is locked for the 1.7 second display and unlocked after the limit has been
				// added.
				QUALARO_TouchInterceptor.Lock();
				QUALARO_Action.CallWaitForSeconds(1.7f, delegate
				{
					achivementPresenter.AddLimitValue(effectValue, false, false, false);
					FinishUseItem();
					SetPresenterLock(false);
					QUALARO_TouchInterceptor.Unlock();
				});
				break;
			}
			case 104:
				_puzzleData.SetCoinRate(masterById.effect);
				break;
			default:
				_selectedItemId = itemId;
				fieldPresenter.ExecuteItemEffect();
				break;
			}
			// Id 105 waits 3 seconds, so the next step starts after its 1.7 second limit display;
			// every other id waits 0.6 seconds.
			float waitTime = 0.6f;
			if (itemId == 105)
			{
				waitTime = 3f;
			}
			QUALARO_Action.CallWaitForSeconds(waitTime, delegate
			{
				DoEventBefore();
			});
		}

		/// <summary>
		/// Does nothing before the pre-play chain has started. Each presenter is updated in list
		/// order, and their isActing flags are OR-ed together.
		/// </summary>
		public override void OnUpdate(float delta)
		{
			if (_status < Status.PLAY_BEFORE)
			{
				return;
			}
			bool anyActing = false;
			foreach (PuzzlePresenter presentor in _presentors)
			{
				presentor.OnUpdate(delta);
				anyActing |= presentor.isActing;
			}
			// The idle timer grows only while no presenter acts, the game is not paused, the field
			// allows voices and the mode is PLAYING. Any activity or pause resets it, and in other
			// modes it is held. After 10 idle seconds the voice plays once and the timer restarts
			// from zero, so a still player hears it every 10 seconds.
			if (!anyActing && !pause && fieldPresenter.isVoicePlay)
			{
				if (isModePlaying)
				{
					_leaveVoiceTimeCount += delta;
					if (_leaveVoiceTimeCount >= 10f)
					{
						_leaveVoiceTimeCount = 0f;
						AppSound.PlayVoiceForPuzzleLeave();
					}
				}
			}
			else
			{
				_leaveVoiceTimeCount = 0f;
			}
			// Runs every frame from PLAY_BEFORE on, whether or not the game is paused.
			fieldPresenter.CheckSkillUpdate();
		}

		/// <summary>
		/// Forwards to the field presenter without checking the status.
		/// </summary>
		public override void OnFixedUpdate(float delta)
		{
			fieldPresenter.OnFixedUpdate(delta);
		}

		/// <summary>
		/// Keys match those registered in _SetupInternal. "pause" and "resume" go through the
		/// counted pause property, so they must come in pairs.
		/// </summary>
		public void OnEvent(QUALARO_Event e)
		{
			if (e.key.Equals("pause"))
			{
				pause = true;
			}
			else if (e.key.Equals("resume"))
			{
				pause = false;
			}
			else if (e.key.Equals("show_menu"))
			{
				_ShowMenuDialog();
			}
			else if (e.key.Equals("reward_shuffle"))
			{
				_RewardShuffle();
			}
		}

		/// <summary>
		/// Sets the same lock on every presenter; the end check locks them all, and item
		/// completions unlock them all.
		/// </summary>
		public void SetPresenterLock(bool value)
		{
			foreach (PuzzlePresenter presentor in _presentors)
			{
				presentor.lockFlag = value;
			}
		}

		private bool _AllPresenterNotActing()
		{
			foreach (PuzzlePresenter presentor in _presentors)
			{
				if (presentor.isActing)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// For a combo of 2 or less it only clears the hint and returns false. For 3 or more it
		/// pauses, blocks the UI and shows the combo, undoes both when the display calls back, and
		/// returns true.
		/// </summary>
		public bool ShowComboTelop()
		{
			int combo = _scoreCalcrator.nowCombo;
			if (combo <= 2)
			{
				fieldPresenter.ClearHint();
				return false;
			}
			pause = true;
			uiBaria.SetAll(true);
			effectPresenter.ShowComboTelop(combo, delegate
			{
				pause = false;
				uiBaria.SetAll(false);
				fieldPresenter.ClearHint();
			});
			return true;
		}

		/// <summary>
		/// Always waits one frame before the first check, then yields until no presenter is acting.
		/// </summary>
		private IEnumerator _WaitForAllPresenterNotActing()
		{
			yield return null;
			while (!_AllPresenterNotActing())
			{
				yield return null;
			}
		}

		/// <summary>
		/// Destroys whichever of the menu, item use and purchase dialogs exist and aborts any
		/// reward playback; only the menu reference is cleared here.
		/// </summary>
		public void DestroyDialogAll()
		{
			if (_menuDialog != null)
			{
				UnityEngine.Object.Destroy(_menuDialog.gameObject);
			}
			if (_itemUseDialog != null)
			{
				UnityEngine.Object.Destroy(_itemUseDialog.gameObject);
			}
			if (_purchaseDialog != null)
			{
				UnityEngine.Object.Destroy(_purchaseDialog.gameObject);
			}
			_menuDialog = null;
			AppReward.Abort();
		}

		/// <summary>
		/// Called when the stage limit is reached. An open item or skill selection is closed first,
		/// and any other mode that is not PLAYING makes the call a no-op. The end check starts only
		/// while no break effect is running (isRunEffectBreaking at 0 or below); otherwise the call
		/// does nothing further.
		/// </summary>
		public void OnPuzzleLimit()
		{
			if (!isModePlaying)
			{
				if (mode == Mode.ITEM_SELECT)
				{
					FinishUseItem();
				}
				else
				{
					if (mode != Mode.SKILL_ACTION_SELECT)
					{
						return;
					}
					FinishSkillAction();
				}
			}
			if (fieldPresenter.isRunEffectBreaking <= 0)
			{
				DestroyDialogAll();
				mode = Mode.END_CHEKING;
				SetPresenterLock(true);
				StartCoroutine(_PuzzleLimitInternal());
			}
		}

		/// <summary>
		/// Waits for the presenters to settle and for the item 3 tutorial to end, then judges the
		/// stage. A complete goal pauses, blocks the UI and starts the after-end chain once.
		/// Otherwise the lose voice plays, the mode returns to PLAYING (allowed because END_CHEKING
		/// is below CLEAR) and a continue is offered, with the presenters still locked.
		/// </summary>
		private IEnumerator _PuzzleLimitInternal()
		{
			yield return StartCoroutine(_WaitForAllPresenterNotActing());
			// Dialogs are destroyed again in case one opened during the wait.
			DestroyDialogAll();
			while (tutoItem3Flag)
			{
				yield return null;
			}
			PuzzleAchivementPresenter presenter = GetPresentor<PuzzleAchivementPresenter>();
			if (presenter.isComplete)
			{
				pause = true;
				uiBaria.SetAll(true);
				if (_isFinishing)
				{
					yield break;
				}
				_isFinishing = true;
				DoEventAfterEnd();
			}
			else
			{
				AppSound.PlayVoiceForPuzzleLose();
				mode = Mode.PLAYING;
				UseItemForContinue();
			}
		}

		/// <summary>
		/// Blocks the whole UI, then runs one after-end step once wait seconds have passed.
		/// </summary>
		public void DoEventAfterEnd(float wait = 0.5f)
		{
			OnAllPause();
			QUALARO_Action.CallWaitForSeconds(wait, _DoEventAfterEndInternal);
		}

		/// <summary>
		/// Steps through END_CHEKING, CLEAR, LAST_BONUS and END_PUZZLE, then sends "ended_success".
		/// The CLEAR step only starts the clear effect and schedules nothing, so the next
		/// DoEventAfterEnd call must come from elsewhere. The LAST_BONUS step shows the bonus or
		/// moves on at once, and END_PUZZLE follows after 0.1 seconds.
		/// </summary>
		private void _DoEventAfterEndInternal()
		{
			if (_mode.Equals(Mode.END_CHEKING))
			{
				mode = Mode.CLEAR;
				GetPresentor<PuzzleAnimationPresenter>().CLear();
				GetPresentor<PuzzleEffectPresenter>().ShowClear(mainCharacterId);
				puzzleData.ResetSpecialPieceAppear(0);
				puzzleData.ResetSpecialPieceAppear(1);
			}
			else if (mode.Equals(Mode.CLEAR))
			{
				mode = Mode.LAST_BONUS;
				PuzzleAchivementPresenter puzzleAchivementPresenter = GetPresentor<PuzzleAchivementPresenter>();
				if (puzzleAchivementPresenter.CanRunLastBonus() || fieldPresenter.CanRunLastBonus())
				{
					PuzzleEffectPresenter puzzleEffectPresenter = GetPresentor<PuzzleEffectPresenter>();
					puzzleEffectPresenter.ShowLastBonus(subCharacterId);
				}
				else
				{
					DoEventAfterEnd();
				}
			}
			else if (mode.Equals(Mode.LAST_BONUS))
			{
				mode = Mode.END_PUZZLE;
				DoEventAfterEnd(0.1f);
			}
			else if (mode.Equals(Mode.END_PUZZLE))
			{
				_Notify("ended_success");
			}
		}

		/// <summary>
		/// Opens the pause menu, or returns null when force is false and the mode is not PLAYING.
		/// It adds one pause, and the close paths that return to play remove it: no tapped button,
		/// close and resume. Retry keeps the pause for _CheckRetry, and to-map keeps it unless the
		/// player cancels the confirmation.
		/// </summary>
		private PuzzleMenuDialog _ShowMenuDialog(bool useAnimation = true, bool force = false)
		{
			if (!force && !mode.Equals(Mode.PLAYING))
			{
				return null;
			}
			pause = true;
			_menuDialog = PuzzleMenuDialog.Show(useAnimation, delegate(string type, QUALARO_Window window)
			{
				if (type.Equals("opened"))
				{
					// Marks the menu as fully opened for OnPause.
					_pauseOpenFlag = true;
				}
				else
				{
					if (!type.Equals("closed"))
					{
						return;
					}
					_pauseOpenFlag = false;
					PuzzleMenuDialog puzzleMenuDialog = window as PuzzleMenuDialog;
					if (puzzleMenuDialog.lastTapObject == null)
					{
						pause = false;
					}
					else if (puzzleMenuDialog.lastTapObject.name.Equals("BtnClose"))
					{
						pause = false;
					}
					else if (puzzleMenuDialog.lastTapObject.name.Equals("BtnResume"))
					{
						pause = false;
					}
					else if (puzzleMenuDialog.lastTapObject.name.Equals("BtnRetry"))
					{
						_menuRetryFlag = true;
						_CheckRetry();
					}
					else if (puzzleMenuDialog.lastTapObject.name.Equals("BtnToMap"))
					{
						QUALARO_Dialog.ShowWithDefault("DialogS_OKC", "確認", "ギブアップして\nマップ画面にもどりますか？", delegate(string type2, QUALARO_Window window2)
						{
							if (type2.Equals("closed"))
							{
								QUALARO_Dialog dialog = window2 as QUALARO_Dialog;
								if (dialog.isLastTapOk)
								{
									QualaroUnity.GetRunningScene<PuzzleScene>().ReturnMap();
								}
								else
								{
									pause = false;
								}
							}
						});
					}
					// Cleared on every close, whichever button was tapped.
					_menuDialog = null;
				}
			}, this);
			return _menuDialog;
		}

		public bool pauseOpenFlag
		{
			get
			{
				return _pauseOpenFlag;
			}
			set
			{
				_pauseOpenFlag = value;
			}
		}

		/// <summary>
		/// Asks the player to confirm a retry. On OK it first pushes the locally tracked counts of
		/// items 201 to 206 to the server when continue info exists, then asks the scene to retry;
		/// without continue info it retries at once. On cancel the pause is released only if the
		/// retry came from the menu.
		/// </summary>
		private void _CheckRetry()
		{
			QUALARO_Dialog.ShowWithDefault("DialogS_OKC", "やりなおす", "ライフを１つ消費して\nやりなおしますか？", delegate(string type, QUALARO_Window window)
			{
				if (type.Equals("closed"))
				{
					QUALARO_Dialog dialog = window as QUALARO_Dialog;
					if (dialog == null)
					{
						return;
					}
					if (dialog.isLastTapOk)
					{
						ItemContinueInfo continueItemInfoData = AppData.itemData.continueItemInfoData;
						if (continueItemInfoData != null)
						{
							int item201Num = continueItemInfoData.item201Num;
							int item202Num = continueItemInfoData.item202Num;
							int item203Num = continueItemInfoData.item203Num;
							int item204Num = continueItemInfoData.item204Num;
							int item205Num = continueItemInfoData.item205Num;
							int item206Num = continueItemInfoData.item206Num;
							API.UpdateItemsLocalData(delegate
							{
								_menuRetryFlag = false;
								QualaroUnity.GetRunningScene<PuzzleScene>().Retry();
							}, item201Num, item202Num, item203Num, item204Num, item205Num, item206Num, false);
						}
						else
						{
							_menuRetryFlag = false;
							QualaroUnity.GetRunningScene<PuzzleScene>().Retry();
						}
					}
					else
					{
						if (_menuRetryFlag)
						{
							pause = false;
						}
						_menuRetryFlag = false;
					}
				}
			});
		}

		/// <summary>
		/// Works only while PLAYING. It pauses for the reward playback and, on result 0, disables
		/// the shuffle button and shuffles the field; the reward setting is refreshed and the pause
		/// released whatever the result.
		/// </summary>
		private void _RewardShuffle()
		{
			if (mode.Equals(Mode.PLAYING))
			{
				AppReward.ShouldShowPuzzleShuffleReward(_puzzleData.seasonId, _puzzleData.episodeId, _puzzleData.stageId);
				pause = true;
				AppReward.PlayForPuzzleShuffle(delegate(int result)
				{
					if (result == 0)
					{
						achivementPresenter.SetShuffleBtnEnabled(false, true);
						fieldPresenter.StartShuffle(true, 0f);
					}
					AppReward.SetPlayReward((int)AdvertmentMaster.ADMASTERID.PUZZLE_SHUFFLE);
					pause = false;
				});
			}
		}

		/// <summary>
		/// Ignored in an end mode unless the value is 0 or negative. Readiness of both skills is
		/// sampled before adding, so the tap prompt appears only on a change from not ready to
		/// ready that CanExecute also allows. A gauge that becomes ready shows the prompt once, and
		/// later additions while it stays ready do not show it again. The field's skill check runs
		/// on every accepted call.
		/// </summary>
		public void AddSkillValue(int value, int target = -1)
		{
			if (!isModeEnd || value <= 0)
			{
				bool couldExecuteMain = _skillManager.canExecuteMain;
				bool couldExecuteSub = _skillManager.canExecuteSub;
				_skillManager.AddSkillValue(value, target);
				if (value > 0)
				{
					if (!couldExecuteMain && _skillManager.canExecuteMain && _skillManager.CanExecute(0, false))
					{
						effectPresenter.ShowSkillTap(0);
					}
					if (!couldExecuteSub && skillManager.canExecuteSub && _skillManager.CanExecute(1, false))
					{
						effectPresenter.ShowSkillTap(1);
					}
				}
				fieldPresenter.CheckSkill(target, false);
			}
		}

		/// <summary>
		/// Shows the tap prompt for target 0 or 1 when that skill is ready; any other target,
		/// including the default -1, does nothing.
		/// </summary>
		public void SetSkillValue(int target = -1)
		{
			if (_skillManager.canExecuteMain && target == 0)
			{
				effectPresenter.ShowSkillTap(target);
			}
			if (_skillManager.canExecuteSub && target == 1)
			{
				effectPresenter.ShowSkillTap(target);
			}
		}

		public bool PrepareExecuteSkill(int target)
		{
			if (mode.Equals(Mode.PLAYING) && _skillManager.CanExecute(target, true))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Starts a skill. Its pause is released by FinishSkillAction, so the two calls must pair
		/// up.
		/// </summary>
		public void StartSkillEffect(int target, int executeId, int supportId, int direction)
		{
			_uiBaria.SetUI(true);
			mode = Mode.SKILL_ACTION;
			pause = true;
			achivementPresenter.HideCover();
			animationPresenter.SkillBefore(target);
			effectPresenter.ShowSkillCutin(executeId, supportId, direction);
			effectPresenter.HideTap(target);
			AppSound.PlaySE(AppSound.SEType.PzlSkillFlush);
		}

		/// <summary>
		/// When Execute reports completion the skill is finished at once; otherwise the mode stays
		/// SKILL_ACTION.
		/// </summary>
		public void ExecuteSkill()
		{
			mode = Mode.SKILL_ACTION;
			achivementPresenter.HideCover();
			if (_skillManager.Execute())
			{
				FinishSkillAction();
			}
		}

		/// <summary>
		/// Enters target selection: it shows the cover with the number of picks needed and greys
		/// every square the action cannot target.
		/// </summary>
		public void SetSkillSelectMode()
		{
			mode = Mode.SKILL_ACTION_SELECT;
			achivementPresenter.SetCoverDisplayForSkill(_skillManager.executingAction.effectMaster, _skillManager.executingAction.needsSlectCount);
			dimmerPieceBySkill(_skillManager.executingAction);
		}

		private bool isSkillSelectable(PuzzleSkillActionData executingAction, PuzzleSquare square)
		{
			return 0 <= executingAction.targetSquares.FindIndex((PuzzleSquare a) => a == square);
		}

		/// <summary>
		/// Skips squares with a negative row or that are disabled; for the rest, non-targets have
		/// their piece and trap wrapper tinted gray. clearPieceBySkill restores white on the same
		/// set of squares.
		/// </summary>
		private void dimmerPieceBySkill(PuzzleSkillActionData executingAction)
		{
			PuzzleSquare[] squares = fieldPresenter.squares;
			foreach (PuzzleSquare puzzleSquare in squares)
			{
				if (puzzleSquare.row < 0 || !puzzleSquare.isEnable)
				{
					continue;
				}
				if (!isSkillSelectable(executingAction, puzzleSquare))
				{
					PuzzlePiece myPiece = puzzleSquare.myPiece;
					if (myPiece != null && myPiece.pieceMc != null)
					{
						myPiece.pieceMc.colorTransform = Color.gray;
					}
					if (puzzleSquare.trapWrapper != null)
					{
						puzzleSquare.trapWrapper.selfObject.colorTransform = Color.gray;
					}
				}
			}
		}

		private void clearPieceBySkill()
		{
			PuzzleSquare[] squares = fieldPresenter.squares;
			foreach (PuzzleSquare puzzleSquare in squares)
			{
				if (puzzleSquare.row < 0 || !puzzleSquare.isEnable)
				{
					continue;
				}
				PuzzlePiece myPiece = puzzleSquare.myPiece;
				if (myPiece != null && myPiece.pieceMc != null)
				{
					myPiece.pieceMc.colorTransform = Color.white;
				}
				if (puzzleSquare.trapWrapper != null)
				{
					puzzleSquare.trapWrapper.selfObject.colorTransform = Color.white;
				}
			}
		}

		/// <summary>
		/// With no picks needed, the skill is executed through QUALARO_Action.CallWaitForOneFrame
		/// inside a StartAllLittle/EndAllLittle pair; otherwise the cover is updated with the
		/// remaining count.
		/// </summary>
		public void SelectPieceForSkill()
		{
			int needsSlectCount = _skillManager.executingAction.needsSlectCount;
			if (needsSlectCount == 0)
			{
				_uiBaria.StartAllLittle();
				QUALARO_Action.CallWaitForOneFrame(delegate
				{
					ExecuteSkill();
					_uiBaria.EndAllLittle();
				});
			}
			else
			{
				achivementPresenter.SetCoverDisplayForSkill(_skillManager.executingAction.effectMaster, needsSlectCount);
			}
		}

		/// <summary>
		/// Undoes everything a skill set up: the tint, the skill manager state, the mode, one pause
		/// and the UI block. The mode returns to PLAYING only if the mode setter still accepts it.
		/// </summary>
		public void FinishSkillAction()
		{
			clearPieceBySkill();
			_skillManager.Clear();
			mode = Mode.PLAYING;
			pause = false;
			_uiBaria.SetUI(false);
		}

		/// <summary>
		/// Clears the continue guard, then, only in PLAYING or ITEM_SELECT, records the item and
		/// adds one pause that FinishUseItem removes. Only BREAK items enter ITEM_SELECT, show the
		/// selection cover and grey squares the item cannot target; support and continue items stay
		/// in PLAYING.
		/// </summary>
		public void BeginUseItem(int itemId, PuzzleDefine.ItemType type)
		{
			if (_isEnd)
			{
				_isEnd = false;
			}
			if (isModePlaying || isModeItemSelect)
			{
				_selectedItemId = itemId;
				pause = true;
				if (type.Equals(PuzzleDefine.ItemType.BREAK))
				{
					mode = Mode.ITEM_SELECT;
					achivementPresenter.SetCoverDisplayForItem();
					dimmerPiceByItem();
					_useItem = true;
				}
			}
		}

		/// <summary>
		/// Maps a square's trap to its code in _itemSelectedPiece. A square with a negative row, a
		/// disabled square or an unlisted trap gives 0.
		/// </summary>
		private int getPieceTrapCode(PuzzleSquare square)
		{
			if (square.row < 0 || !square.isEnable)
			{
				return 0;
			}
			switch (square.statusTrap)
			{
			case PuzzleTrapType.MULTISTAGE:
				return 8001;
			case PuzzleTrapType.WRAPPED:
				return 8002;
			case PuzzleTrapType.EROSION:
				return 8003;
			case PuzzleTrapType.MULTISTAGE_S:
				return 8004;
			case PuzzleTrapType.COVER:
				return 8005;
			case PuzzleTrapType.IN_ITEM:
				return 8006;
			default:
				return 0;
			}
		}

		/// <summary>
		/// Builds the code for the square's piece. The base is the piece type, replaced by 7001,
		/// 7002 or 7003 for item, skill or add-turn pieces, and a normal handler's special flag
		/// overrides that again with 1001 to 1004. A type 3 piece whose handler reports
		/// isSpecialSun yields 1002; a missing or disabled piece yields 0, which no list contains.
		/// </summary>
		private int getPiecePieceCode(PuzzleSquare square)
		{
			if (square.row < 0 || !square.isEnable)
			{
				return 0;
			}
			int code = 0;
			PuzzlePiece myPiece = square.myPiece;
			if (myPiece != null && myPiece.isEnable)
			{
				code = myPiece.type;
				if (myPiece.isPieceItem)
				{
					code = 7001;
				}
				else if (myPiece.isPieceSkill)
				{
					code = 7002;
				}
				else if (myPiece.isPieceAddTurn)
				{
					code = 7003;
				}
				PuzzlePieceHandlerNormal puzzlePieceHandlerNormal = myPiece.handler as PuzzlePieceHandlerNormal;
				if (puzzlePieceHandlerNormal != null)
				{
					if (puzzlePieceHandlerNormal.isSpecialFlash)
					{
						code = 1001;
					}
					else if (puzzlePieceHandlerNormal.isSpecialSun)
					{
						code = 1002;
					}
					else if (puzzlePieceHandlerNormal.isSpecialRoulette)
					{
						code = 1003;
					}
					else if (puzzlePieceHandlerNormal.isSpecialRainbow)
					{
						code = 1004;
					}
				}
			}
			return code;
		}

		/// <summary>
		/// True when itemId may target the square. A trap whose code is not in the item's list
		/// rejects the square, a listed 8001 or 8004 trap accepts it at once, and any other listed
		/// trap falls through to the piece test. With item 203, whose list lacks 8001, a MULTISTAGE
		/// square is rejected; with item 204, a WRAPPED square (8002) is decided by its piece.
		/// </summary>
		public bool checkPieceByItem(int itemId, PuzzleSquare square)
		{
			if (!_itemSelectedPiece.ContainsKey(itemId))
			{
				return false;
			}
			int trapCode = getPieceTrapCode(square);
			if (trapCode != 0)
			{
				if (0 <= Array.FindIndex(_itemSelectedPiece[itemId], (int a) => a == trapCode))
				{
					if (trapCode == 8001 || trapCode == 8004)
					{
						return true;
					}
				}
				else
				{
					return false;
				}
			}
			// The piece test needs a piece with a pieceMc and a code that is in the item's list.
			PuzzlePiece myPiece = square.myPiece;
			if (myPiece != null && myPiece.pieceMc != null)
			{
				int pieceCode = getPiecePieceCode(square);
				if (0 <= Array.FindIndex(_itemSelectedPiece[itemId], (int a) => a == pieceCode))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Runs only for items in the table, and tints the trap wrapper only when the square has a
		/// trap.
		/// </summary>
		private void dimmerPiceByItem()
		{
			if (_itemSelectedPiece.ContainsKey(_selectedItemId))
			{
				PuzzleSquare[] squares = fieldPresenter.squares;
				foreach (PuzzleSquare square in squares)
				{
					if (square.row < 0 || !square.isEnable)
					{
						continue;
					}
					PuzzlePiece myPiece = square.myPiece;
					if (!checkPieceByItem(_selectedItemId, square))
					{
						if (myPiece != null && myPiece.pieceMc != null)
						{
							myPiece.pieceMc.colorTransform = Color.gray;
						}
						if (!square.isTrapNone && square.trapWrapper != null)
						{
							square.trapWrapper.selfObject.colorTransform = Color.gray;
						}
					}
				}
			}
		}

		/// <summary>
		/// Restores white on every valid square, whether or not it was greyed.
		/// </summary>
		private void clearPiceByItem()
		{
			PuzzleSquare[] squares = fieldPresenter.squares;
			foreach (PuzzleSquare puzzleSquare in squares)
			{
				if (puzzleSquare.row < 0 || !puzzleSquare.isEnable)
				{
					continue;
				}
				PuzzlePiece myPiece = puzzleSquare.myPiece;
				if (puzzleSquare.trapWrapper != null)
				{
					puzzleSquare.trapWrapper.selfObject.colorTransform = Color.white;
				}
				if (myPiece != null && myPiece.pieceMc != null)
				{
					myPiece.pieceMc.colorTransform = Color.white;
				}
			}
		}

		/// <summary>
		/// Acts only in PLAYING or ITEM_SELECT. It restores tints, returns to PLAYING, removes one
		/// pause, resets the selected item to -1, hides the cover and drops the dialog reference.
		/// Passing false keeps the current hint, as CheckUseItem does.
		/// </summary>
		public void FinishUseItem(bool initHint = true)
		{
			if (isModePlaying || isModeItemSelect)
			{
				clearPiceByItem();
				mode = Mode.PLAYING;
				pause = false;
				_selectedItemId = -1;
				GetPresentor<PuzzleAchivementPresenter>().HideCover();
				_itemUseDialog = null;
				if (initHint)
				{
					fieldPresenter.ClearHint();
				}
			}
		}

		/// <summary>
		/// Spends one of the selected item through the API and applies it on SUCCESS. Ids 105, 206
		/// and 301 add to the limit through SkillSupport (effect on turn stages, effect2 on time
		/// stages), locking touch for 1.7 seconds, or 2 for id 206, before finishing. Other ids run
		/// the given callback or the field item effect. On failure only the presenter lock is
		/// released.
		/// </summary>
		private void _UseItem(Action callBack = null)
		{
			float waitTime = 1.7f;
			if (_selectedItemId == -1)
			{
				return;
			}
			clearPiceByItem();
			API.ResponseCallback callback = delegate(API.Result result, QUALARO_NetConnection target)
			{
				// _selectedItemId is read here when the response arrives, so it must not change
				// while the request is pending.
				if (result.Equals(API.Result.SUCCESS))
				{
					PuzzleAchivementPresenter presenter = GetPresentor<PuzzleAchivementPresenter>();
					if (_selectedItemId == 105 || _selectedItemId == 206 || _selectedItemId == 301)
					{
						ItemMaster masterById = AppData.itemData.GetMasterById(_selectedItemId);
						GameObject skillSupportObject = GameObject.Find("SkillSupport");
						if (skillSupportObject == null)
						{
							return;
						}
						PuzzleSkillSupport skillSupport = skillSupportObject.GetComponent<PuzzleSkillSupport>();
						if (skillSupport == null)
						{
							return;
						}
						if (masterById.itemId == 206)
						{
							waitTime = 2f;
						}
						if (_puzzleData.isPuzzleTypeTurn)
						{
							skillSupport.ShowLimitPlus(masterById.effect, false, null, masterById.itemId);
							QUALARO_TouchInterceptor.Lock();
							QUALARO_Action.CallWaitForSeconds(waitTime, delegate
							{
								presenter.AddLimitValue(masterById.effect, false, false, false);
								FinishUseItem();
								SetPresenterLock(false);
								QUALARO_TouchInterceptor.Unlock();
							});
						}
						else if (_puzzleData.isPuzzleTypeTime)
						{
							skillSupport.ShowLimitPlus(masterById.effect2, false, null, masterById.itemId);
							QUALARO_TouchInterceptor.Lock();
							QUALARO_Action.CallWaitForSeconds(waitTime, delegate
							{
								presenter.AddLimitValue(masterById.effect2, false, false, false);
								FinishUseItem();
								SetPresenterLock(false);
								QUALARO_TouchInterceptor.Unlock();
							});
						}
					}
					else if (callBack != null)
					{
						callBack();
						_useItem = false;
					}
					else
					{
						GetPresentor<PuzzleFieldPresenter>().ExecuteItemEffect();
					}
					presenter.UpdateItemButtons();
					// Ids 206 and 301 rely on the timer above to finish; every other id, 105
					// included, finishes here straight away.
					if (_selectedItemId != 206 && _selectedItemId != 301)
					{
						FinishUseItem();
						SetPresenterLock(false);
					}
				}
				else
				{
					SetPresenterLock(false);
				}
			};
			API.UseItems(callback, new Dictionary<int, int> { { _selectedItemId, 1 } }, false);
		}

		/// <summary>
		/// Applies the same effects as _UseItem but spends the item locally, without a request. It
		/// returns without spending when the achievement presenter has ended and its CheckUseItem
		/// agrees, except for id 301.
		/// </summary>
		private void _UseItemLocal(Action callBack = null)
		{
			float waitTime = 1.7f;
			if (_selectedItemId == -1)
			{
				return;
			}
			PuzzleAchivementPresenter achivementPresenter = GetPresentor<PuzzleAchivementPresenter>();
			if (achivementPresenter.isEnd && achivementPresenter.CheckUseItem() && _selectedItemId != 301)
			{
				return;
			}
			ItemInfo infoById = AppData.itemData.GetInfoById(_selectedItemId);
			// The count drops by one locally: 3 in stock leaves 2. For ids 201 to 206 that 2 is
			// copied into the continue info, which retry, failure and purchase later send with
			// UpdateItemsLocalData.
			int itemCount = infoById.num - 1;
			AppData.itemData.UpdateInfoById(_selectedItemId, itemCount);
			// Falls back to CurrentContinueInfo when no continue info is stored yet.
			ItemContinueInfo continueInfo = AppData.itemData.continueItemInfoData ?? AppData.itemData.CurrentContinueInfo();
			if (_selectedItemId == 201)
			{
				continueInfo.item201Num = itemCount;
			}
			if (_selectedItemId == 202)
			{
				continueInfo.item202Num = itemCount;
			}
			if (_selectedItemId == 203)
			{
				continueInfo.item203Num = itemCount;
			}
			if (_selectedItemId == 204)
			{
				continueInfo.item204Num = itemCount;
			}
			if (_selectedItemId == 205)
			{
				continueInfo.item205Num = itemCount;
			}
			if (_selectedItemId == 206)
			{
				continueInfo.item206Num = itemCount;
			}
			AppData.itemData.continueItemInfoData = continueInfo;
			if (_selectedItemId == 105 || _selectedItemId == 206 || _selectedItemId == 301)
			{
				ItemMaster masterById = AppData.itemData.GetMasterById(_selectedItemId);
				GameObject skillSupportObject = GameObject.Find("SkillSupport");
				if (skillSupportObject == null)
				{
					return;
				}
				PuzzleSkillSupport skillSupport = skillSupportObject.GetComponent<PuzzleSkillSupport>();
				if (skillSupport == null)
				{
					return;
				}
				if (masterById.itemId == 206)
				{
					waitTime = 2f;
				}
				if (_puzzleData.isPuzzleTypeTurn)
				{
					skillSupport.ShowLimitPlus(masterById.effect, false, null, masterById.itemId);
					QUALARO_TouchInterceptor.Lock();
					QUALARO_Action.CallWaitForSeconds(waitTime, delegate
					{
						achivementPresenter.AddLimitValue(masterById.effect, false, false, false);
						FinishUseItem();
						SetPresenterLock(false);
						QUALARO_TouchInterceptor.Unlock();
					});
				}
				else if (_puzzleData.isPuzzleTypeTime)
				{
					skillSupport.ShowLimitPlus(masterById.effect2, false, null, masterById.itemId);
					QUALARO_TouchInterceptor.Lock();
					QUALARO_Action.CallWaitForSeconds(waitTime, delegate
					{
						achivementPresenter.AddLimitValue(masterById.effect2, false, false, false);
						FinishUseItem();
						SetPresenterLock(false);
						QUALARO_TouchInterceptor.Unlock();
					});
				}
			}
			else if (callBack != null)
			{
				callBack();
				_useItem = false;
			}
			else
			{
				GetPresentor<PuzzleFieldPresenter>().ExecuteItemEffect();
			}
			achivementPresenter.UpdateItemButtons();
			if (_selectedItemId != 206 && _selectedItemId != 301)
			{
				FinishUseItem();
				SetPresenterLock(false);
			}
		}

		/// <summary>
		/// With a cut-in, the item is shown first and used afterwards; without one it is used at
		/// once. Both paths spend the item locally.
		/// </summary>
		public void UseItem(bool showCutin = false)
		{
			clearPiceByItem();
			if (showCutin)
			{
				StartCoroutine(_UseItemInternal());
			}
			else
			{
				_UseItemLocal();
			}
		}

		/// <summary>
		/// As UseItem, but the item is spent through the API.
		/// </summary>
		public void UseItemConnectApi(bool showCutin = false)
		{
			clearPiceByItem();
			if (showCutin)
			{
				StartCoroutine(_UseItemInternalConnectApi());
			}
			else
			{
				_UseItem();
			}
		}

		/// <summary>
		/// Locks touch, waits half a second, then shows the item view for id 301, or clears the
		/// field hints and shows the cut-in. Touch is unlocked as soon as the view has been
		/// started, and the item is used locally once its close callback sets ended.
		/// </summary>
		private IEnumerator _UseItemInternal()
		{
			QUALARO_TouchInterceptor.Lock();
			yield return new WaitForSeconds(0.5f);
			bool ended = false;
			_useItem = false;
			if (_selectedItemId == 301)
			{
				PuzzleUseItemView.Show(_selectedItemId, delegate(string type, QUALARO_Window window)
				{
					if (type.Equals("closed"))
					{
						ended = true;
					}
				});
			}
			else
			{
				List<PuzzlePiece> hintPieces = fieldPresenter.hintPieces;
				foreach (PuzzlePiece puzzlePiece in hintPieces)
				{
					puzzlePiece.HintEnable(false, true);
				}
				hintPieces.Clear();
				PuzzleItemCutin.Show(_selectedItemId, base.transform, delegate
				{
					ended = true;
				});
			}
			QUALARO_TouchInterceptor.Unlock();
			while (!ended)
			{
				yield return null;
			}
			_UseItemLocal();
		}

		/// <summary>
		/// Like _UseItemInternal but without the half-second wait. Closing the id 301 view also
		/// clears achivementPresenter.isEnd, which _UseItemLocal's early return reads.
		/// </summary>
		private IEnumerator _UseItemInternalConnectApi()
		{
			QUALARO_TouchInterceptor.Lock();
			bool ended = false;
			_useItem = false;
			if (_selectedItemId == 301)
			{
				PuzzleUseItemView.Show(_selectedItemId, delegate(string type, QUALARO_Window window)
				{
					if (type.Equals("closed"))
					{
						ended = true;
						achivementPresenter.isEnd = false;
					}
				});
			}
			else
			{
				List<PuzzlePiece> hintPieces = fieldPresenter.hintPieces;
				foreach (PuzzlePiece puzzlePiece in hintPieces)
				{
					puzzlePiece.HintEnable(false, true);
				}
				hintPieces.Clear();
				PuzzleItemCutin.Show(_selectedItemId, base.transform, delegate
				{
					ended = true;
				});
			}
			QUALARO_TouchInterceptor.Unlock();
			while (!ended)
			{
				yield return null;
			}
			_UseItem();
		}

		/// <summary>
		/// Uses item 204 with its cut-in and passes callBack on to _UseItemLocal. Unlike the other
		/// cut-in paths, touch stays locked until the cut-in ends.
		/// </summary>
		public IEnumerator UseBreakMultiStage(Action callBack = null)
		{
			QUALARO_TouchInterceptor.Lock();
			_selectedItemId = 204;
			bool ended = false;
			PuzzleItemCutin.Show(_selectedItemId, base.transform, delegate
			{
				ended = true;
			});
			while (!ended)
			{
				yield return null;
			}
			QUALARO_TouchInterceptor.Unlock();
			_UseItemLocal(callBack);
		}

		/// <summary>
		/// On a shortage it closes the current item use without clearing the hint and, if asked,
		/// opens the purchase dialog for shopKind. Returns whether enough of the item is held.
		/// </summary>
		public bool CheckUseItem(int itemId, int consume, int shopKind = 2, bool showPurchaseDialog = true)
		{
			if (!AppData.itemData.IsEnough(itemId, consume))
			{
				FinishUseItem(false);
				if (showPurchaseDialog)
				{
					_ShowPurchaseItemDialog(shopKind, itemId);
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// A continue is handled in any mode; support and break items need PLAYING, and other types
		/// are ignored.
		/// </summary>
		public void UseItemWrappper(string type, int itemId)
		{
			if (type.Equals("continue"))
			{
				UseItemForContinue();
			}
			else
			{
				if (!mode.Equals(Mode.PLAYING))
				{
					return;
				}
				if (type.Equals("support"))
				{
					UseItemForSupport(itemId);
				}
				else if (type.Equals("break"))
				{
					UseItemForBreak(itemId);
				}
			}
		}

		/// <summary>
		/// Offers item 301 as a continue after a loss, at most once per guard: _isEnd stays set
		/// after a decline, and only BeginUseItem or a purchase of 301 resets it. It adds one
		/// pause, removed when the dialog closes. The jingle's end starts the failed BGM unless the
		/// player has already accepted.
		/// </summary>
		public void UseItemForContinue()
		{
			if (_isEnd)
			{
				return;
			}
			_isEnd = true;
			pause = true;
			int itemId = 301;
			continueJinglePlay = false;
			AppSound.StopBGM();
			AppSound.PlaySE(AppSound.SEType.PuzzleJingle03, delegate(QUALARO_AudioEventType type, QUALARO_AudioEventTarget target)
			{
				if (type.Equals(QUALARO_AudioEventType.ENDED) && !continueJinglePlay)
				{
					AppSound.PlayBGM(AppSound.BGMType.PuzzleFailed);
				}
			});
			_itemUseDialog = ItemUseDialog.ShowForContinuePuzzle(delegate(string eventType, QUALARO_Window window)
			{
				if (eventType.Equals("closed"))
				{
					ItemUseDialog itemUseDialog = window as ItemUseDialog;
					if (itemUseDialog == null)
					{
						return;
					}
					if (itemUseDialog.selectFlag)
					{
						continueJinglePlay = true;
						AppSound.StopBGM();
						// Stage BGM is restored for puzzleType 1 and 2; other types get none.
						switch (AppData.puzzleLocalData.puzzleType)
						{
						case 1:
							AppSound.PlayBGM(AppSound.BGMType.Puzzle);
							break;
						case 2:
							AppSound.PlayBGM(AppSound.BGMType.PuzzleTimeStage10);
							break;
						}
						// Enough of item 301 starts an API use with cut-in; a shortage opens the
						// shop kind 3 purchase dialog through CheckUseItem.
						if (CheckUseItem(itemId, 1, 3))
						{
							BeginUseItem(itemId, PuzzleDefine.ItemType.CONTINUE);
							UseItemConnectApi(true);
						}
					}
					else
					{
						_ShowFailedView();
					}
					pause = false;
				}
			});
		}

		/// <summary>
		/// Needs the item in stock (shop kind 2 on a shortage) and starts a support use. Id 301 is
		/// used at once, and other ids ask first. After a yes, 205 and 206 are refused once the
		/// achievement presenter has ended, otherwise use local spending with cut-in; the rest use
		/// local spending without. Declining finishes the item use.
		/// </summary>
		public void UseItemForSupport(int itemId)
		{
			if (CheckUseItem(itemId, 1, 2))
			{
				BeginUseItem(itemId, PuzzleDefine.ItemType.SUPPORT);
				if (itemId == 301)
				{
					UseItemConnectApi(true);
				}
				else
				{
					_itemUseDialog = ItemUseDialog.ShowForUsePuzzle(itemId, delegate(string eventType, QUALARO_Window window)
					{
						if (eventType.Equals("closed"))
						{
							ItemUseDialog itemUseDialog = window as ItemUseDialog;
							if (itemUseDialog != null && itemUseDialog.selectFlag)
							{
								if ((itemId == 206 || itemId == 205) && achivementPresenter.isEnd)
								{
									return;
								}
								if (itemId == 206 || itemId == 205 || itemId == 301)
								{
									if (itemId == 301)
									{
										UseItemConnectApi(true);
									}
									else
									{
										UseItem(true);
									}
								}
								else
								{
									UseItem();
								}
							}
							else
							{
								FinishUseItem();
								if (itemId == 301)
								{
									_ShowFailedView();
								}
							}
						}
					});
				}
			}
		}

		/// <summary>
		/// Only checks the stock and enters ITEM_SELECT through BeginUseItem.
		/// </summary>
		public void UseItemForBreak(int itemId)
		{
			if (CheckUseItem(itemId, 1))
			{
				BeginUseItem(itemId, PuzzleDefine.ItemType.BREAK);
			}
		}

		/// <summary>
		/// Pauses and offers itemId from the first shop entry of the given kind. Item 301 has its
		/// own flow; every other item uses ItemPurchaseDialog and routes the outcome by kind and by
		/// _menuRetryFlag.
		/// </summary>
		protected void _ShowPurchaseItemDialog(int kind, int itemId)
		{
			List<ShopMaster> shops = AppData.shopData.GetShopMasterByItemId(kind, itemId);
			pause = true;
			if (itemId == 301)
			{
				// A purchase that ends without a continue offers it again through UseItemForContinue.
				_isEnd = false;
				// With a matsuTotal of 2 or more the item is bought directly, after syncing local
				// item counts when continue info exists; success uses it as support, and failure
				// re-offers the continue. Otherwise the player confirms a purchase first, and both
				// a cancel and the close of MatsuPurchaseDialog lead back to UseItemForContinue.
				if (AppData.itemData.matsuTotal >= 2)
				{
					ItemContinueInfo itemInfo = AppData.itemData.continueItemInfoData;
					if (itemInfo != null)
					{
						int item201Num = itemInfo.item201Num;
						int item202Num = itemInfo.item202Num;
						int item203Num = itemInfo.item203Num;
						int item204Num = itemInfo.item204Num;
						int item205Num = itemInfo.item205Num;
						int item206Num = itemInfo.item206Num;
						API.ShowSpinner = false;
						API.UpdateItemsLocalData(delegate
						{
							API.PurchaseItem(delegate(API.Result result, QUALARO_NetConnection nc)
							{
								if (result.Equals(API.Result.SUCCESS))
								{
									UseItemForSupport(itemId);
								}
								else
								{
									UseItemForContinue();
								}
							}, shops[0].shopKind, shops[0].num, 1, itemInfo);
						}, item201Num, item202Num, item203Num, item204Num, item205Num, item206Num, true);
					}
					else
					{
						API.PurchaseItem(delegate(API.Result result, QUALARO_NetConnection nc)
						{
							if (result.Equals(API.Result.SUCCESS))
							{
								UseItemForSupport(itemId);
							}
							else
							{
								UseItemForContinue();
							}
						}, shops[0].shopKind, shops[0].num, 1, itemInfo);
					}
				}
				else
				{
					_purchaseDialog = MatsuPurchaseDialog.ShowConfirm(delegate(string type, QUALARO_Window window)
					{
						if (type.Equals("closed"))
						{
							QUALARO_Dialog qualaRo_Dialog = window as QUALARO_Dialog;
							if (qualaRo_Dialog.isLastTapOk)
							{
								pause = true;
								_purchaseDialog = MatsuPurchaseDialog.Show(delegate(string type2, QUALARO_Window window2)
								{
									if (type2.Equals("closed"))
									{
										_purchaseDialog = null;
										if (window2 is MatsuPurchaseDialog)
										{
											UseItemForContinue();
										}
										pause = false;
									}
								}, 0.2f);
							}
							else
							{
								_purchaseDialog = null;
								UseItemForContinue();
							}
						}
					}, false);
				}
			}
			else
			{
				// With no shop entry the dialog gets kind 0. The close always removes one pause
				// before the outcome is routed.
				ItemPurchaseDialog.Show(((shops.Count > 0) ? shops[0].shopKind : 0), itemId, ItemPurchaseDialog.Type.PUZZLE, delegate(string eventType, QUALARO_Window window)
				{
					if (eventType.Equals("closed"))
					{
						pause = false;
						ItemPurchaseDialog itemPurchaseDialog = window as ItemPurchaseDialog;
						if (itemPurchaseDialog == null)
						{
							return;
						}
						// Purchased: kind 2 refreshes the buttons and retries the item as support
						// (205, 206) or break; kind 3 retries 301 as support; other kinds go to
						// the menu retry or the failed dialog.
						if (itemPurchaseDialog.isPurchase)
						{
							if (kind == 2)
							{
								GetPresentor<PuzzleAchivementPresenter>().UpdateItemButtons();
								if (itemId == 206 || itemId == 205)
								{
									UseItemForSupport(itemId);
								}
								else
								{
									UseItemForBreak(itemId);
								}
							}
							else if (kind == 3)
							{
								if (itemId == 301)
								{
									UseItemForSupport(itemId);
								}
							}
							else if (_menuRetryFlag)
							{
								_CheckRetry();
								_menuRetryFlag = false;
							}
							else
							{
								_ShowFailedDialog();
							}
						}
						else if (kind == 2)
						{
							if (itemId == 301)
							{
								UseItemForContinue();
							}
						}
						else if (kind == 3)
						{
							if (itemId == 301)
							{
								UseItemForContinue();
							}
							else
							{
								_ShowFailedDialog();
							}
						}
						else if (_menuRetryFlag)
						{
							_CheckRetry();
						}
						else
						{
							_ShowFailedDialog();
						}
					}
				}, false);
			}
		}

		protected void _ShowFailedView()
		{
			_ShowFailedDialog();
		}

		public void ShowFailedDialog()
		{
			_ShowFailedDialog();
		}

		/// <summary>
		/// Pauses and shows the failure dialog. OK rebuilds the same stage through
		/// _mapSelectedStageDialog, syncing local item counts first when continue info exists;
		/// cancel reports "ended_faild".
		/// </summary>
		protected void _ShowFailedDialog()
		{
			pause = true;
			PuzzleFailedDialog.Show(delegate(string type, QUALARO_Window window)
			{
				if (type.Equals("closed"))
				{
					PuzzleFailedDialog puzzleFailedDialog = window as PuzzleFailedDialog;
					if (puzzleFailedDialog.isLastTapOk)
					{
						ItemContinueInfo continueItemInfoData = AppData.itemData.continueItemInfoData;
						if (continueItemInfoData != null)
						{
							int item201Num = continueItemInfoData.item201Num;
							int item202Num = continueItemInfoData.item202Num;
							int item203Num = continueItemInfoData.item203Num;
							int item204Num = continueItemInfoData.item204Num;
							int item205Num = continueItemInfoData.item205Num;
							int item206Num = continueItemInfoData.item206Num;
							API.UpdateItemsLocalData(delegate
							{
								PuzzleLocalData puzzleData = AppData.puzzleLocalData;
								LoadingSpinner loadingSpinner = LoadingSpinner.Open();
								// noPause makes OnPause return before touching the menu while the
								// stage dialog is up.
								QualaroUnity.GetRunningScene<PuzzleScene>().noPause = true;
								_mapSelectedStageDialog.gameObject.SetActive(true);
								_mapSelectedStageDialog.CreatePuzzle(puzzleData.seasonId, puzzleData.episodeId, puzzleData.stageId, delegate(string type3, QUALARO_Window window3)
								{
									loadingSpinner.CloseSpinner();
								}, false);
								QUALARO_Action.CallWaitForSeconds(1f, delegate
								{
									_mapSelectedStageDialog.ShowDefault();
								});
								// Without item 1007, checked against shop kind 1 with no purchase
								// dialog, the stage dialog is switched to a reward retry; either
								// way the game stays paused.
								if (!CheckUseItem(1007, 1, 1, false))
								{
									AppReward.SetPlayReward((int)AdvertmentMaster.ADMASTERID.PUZZLE_RETRY);
									_mapSelectedStageDialog.isRewardRetry = true;
									pause = true;
								}
								else
								{
									pause = true;
								}
							}, item201Num, item202Num, item203Num, item204Num, item205Num, item206Num, true);
						}
						else
						{
							PuzzleLocalData puzzleData = AppData.puzzleLocalData;
							LoadingSpinner loadingSpinner = LoadingSpinner.Open();
							QualaroUnity.GetRunningScene<PuzzleScene>().noPause = true;
							_mapSelectedStageDialog.gameObject.SetActive(true);
							_mapSelectedStageDialog.CreatePuzzle(puzzleData.seasonId, puzzleData.episodeId, puzzleData.stageId, delegate(string type3, QUALARO_Window window3)
							{
								loadingSpinner.CloseSpinner();
							}, false);
							QUALARO_Action.CallWaitForSeconds(1f, delegate
							{
								_mapSelectedStageDialog.ShowDefault();
							});
							if (!CheckUseItem(1007, 1, 1, false))
							{
								AppReward.SetPlayReward((int)AdvertmentMaster.ADMASTERID.PUZZLE_RETRY);
								_mapSelectedStageDialog.isRewardRetry = true;
								pause = true;
							}
							else
							{
								pause = true;
							}
						}
					}
					else
					{
						_Notify("ended_faild");
					}
				}
			});
		}

		/// <summary>
		/// Unity calls this with true when the application is paused and false when it resumes, and
		/// the overlay object follows that state.
		/// </summary>
		private void OnApplicationPause(bool status)
		{
			if (status)
			{
				_pauseObj.SetActive(true);
			}
			else
			{
				_pauseObj.SetActive(false);
			}
		}
	}
}
