/*
 * Runs the puzzle result screen as a timed chain of animations. Show stores the callback and calls
 * SetUp, which builds the header and footer, reads the stored puzzle result, fills the character
 * sprites, reward rows and score label, and creates the bonus pop-up. StartAnimation must come
 * later, since its coroutine reuses that pop-up. The chain plays the telop, shows and closes the
 * bonus, counts the score up, plays stars and the new record mark, then shows the buttons and an
 * optional reward balloon. A tap on the touch object sets a skip flag that the score counter
 * reads.
 */
namespace App.PuzzleResult.Main
{
    using UnityEngine;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Qualaro;
    using Qualaro.Unity.Base;
    using Qualaro.Unity.Display;
    using Qualaro.Unity.Display.Window;
    using Qualaro.Unity.Media;
    using Qualaro.Unity.Extension;
    using Qualaro.Unity.Utils;
    using App.HeaderFooter.Main;
    using App.Common.Factory;
    using App.Common.Global;
    using App.Common.Master;
    using App.Common.Data;
    using App.Common.Utils;
    using App.Common.Base;
    using App.Common.Display;
	using App.Map.Main;
	using App.Common.Display.Controls;
	using pumpkin.display;

	public class PuzzleResultMainDialog : QUALARO_Dialog
    {
        private const int NEED_INIT_COUNT = 3;
        private const string FL_IDLINGX = "Idling{0}";
        private const string FL_IDLINGX_END = "Idling{0}_end";
        private const string FL_DISPLAY = "Display";
        private const string FL_DISPLAY_END = "Display_end";
        private const string FL_OSHIMATSX = "Oshimatsu{0}";
        
		[SerializeField]
        private QUALARO_MovieClipBehaviour _balloonMovieClip = null;
		[SerializeField]
		RewardBalloon _rewardBalloon = null;
		[SerializeField]
		QUALARO_MovieClipBehaviour _telopMovieClip = null;
		[SerializeField]
		QUALARO_TextureLabel _lblScore = null;
		[SerializeField]
		private GameObject _touchEventObj = null;
		[SerializeField]
		UISprite _mainChara = null;
		[SerializeField]
		UISprite _subChara = null;
		[SerializeField]
		List<QUALARO_MovieClipBehaviour> _stars = null;
		[SerializeField]
		List<PuzzleResultItem> _resultItems = null;
		[SerializeField]
		QUALARO_MovieClipBehaviour _newRecord = null;
		[SerializeField]
		UniSwfButton _playBtn = null;
		public HeaderFooterMainView headerFooter;
		public PuzzleLocalData localData;

		MtScene _mtScene;
		UserInfo _userInfo;
		ItemGroupMaster _items;
		MovieClip _telopMc;
		MovieClip _ballonMc;
		int _count = 1;

		List<FirstClearItem> _firstClearData;
        // ボタン群.
        private UniSwfButton[] _buttons;
		/// <summary>
		/// Set by a tap on TouchEventObj and read by SpriteCount. SpriteCount clears it when its
		/// counting loop starts, so only taps made during counting cut the count short.
		/// </summary>
		bool _isSkip = false;
		bool _isUpdate = false;
		/// <summary>バルーンが押されたか.</summary>
		bool _isBalloon = false;
		/// <summary>
		/// Star count from 0 to 3, set in _SetUp. Any achievement value other than 1, 11 or 111
		/// leaves it at 0, and _LoopTelop then plays no star.
		/// </summary>
		int _star = 0;
		int _score = 0;
		/// <summary>
		/// Clear reward count shown in the first reward row. _SetUp adds to its current value, so
		/// each further _SetUp call on the same instance would add to it again.
		/// </summary>
		int _itemNum = 0;
		/// <summary>
		/// Coin total shown in the header: the stored coin count minus _itemNum.
		/// </summary>
		int _nowCoin = 0;
		/// <summary>ボタンムービーを再生中か.</summary>
		bool _btnMovieFlag = false;
		/// <summary>ボーナスのインスタンス.</summary>
		PuzzleResultBonus _bonus = null;


        #region MonoBehaviourSelfProcess
		/// <summary>
		/// Hides the play, select and cancel buttons and turns off their colliders. _AnimTelop
		/// shows them, and it turns the colliders back on only after its animations finish, so taps
		/// on these buttons cannot land early.
		/// </summary>
		public void Init()
		{
			_playBtn.Hide();
			_playBtn.GetComponent<Collider2D> ().enabled = false;
			_btnSelect.GetComponent<UniSwfButton> ().Hide ();
			_btnSelect.GetComponent<Collider2D> ().enabled = false;
			_btnCancel.GetComponent<UniSwfButton> ().Hide ();
			_btnCancel.GetComponent<Collider2D> ().enabled = false;
		}

		/// <summary>
		/// Unlike PuzzleResultBonus.Show, this works on an existing instance. It stores the
		/// callback, runs the whole SetUp, and marks the dialog to destroy itself.
		/// </summary>
		public PuzzleResultMainDialog Show(QUALARO_Window.WindowDelegate callback = null)
		{
			windowDelegate	= callback;
			SetUp ();
			autoDestroy		= true;
			return this;
		}
		private MapSelectedStageDialog _mapSelectedStageDialog;

		public void SetUp()
		{
			// ローカルデータ
			localData   = AppData.puzzleLocalData;
			_lblScore.text = "0";

			_mtScene = QualaroUnity.sceneManager.runningScene as MtScene;
			// SetUp clears IsEnter, and ClearReword sets it back to true.
			_mtScene.IsEnter = false;

			GameObject headerFooterObj = QUALARO_Resourcse.InstantiateObject("Prefabs/HeaderFooter/HeaderFooterMainView", QUALARO_Scene.cameraMain.transform);
            headerFooter = headerFooterObj.GetComponent<HeaderFooterMainView>();
            headerFooter.SetUp(_mtScene);
            headerFooter.HiddenHeaderButton(false);
            headerFooter.HiddenFooterObject(false);

            QUALARO_Resourcse.ClearObject();

			_SetUp();
		}
    #endregion // MonoBehaviourSelfProcess


    #region Privates
		private void _SetUp()
		{
			AppSound.StopBGM();

            _userInfo = AppData.userData.GetMyInfo();
            _ballonMc = _balloonMovieClip.movieClip;

            string targetClip = string.Format(FL_OSHIMATSX, AppUtil.GetCharacterRangeFromId(_userInfo.characterId));
			int range = AppUtil.GetCharacterRangeFromId (_userInfo.characterId); 
			// Sprite names use the two-digit range, so range 3 gives 21_matsu_03 and 21_hand_03.
			// MakePixelPerfect then resizes the sprite to match the new image.
			_mainChara.spriteName = "21_matsu_"+range.ToString("00");
			_mainChara.MakePixelPerfect ();
			_mainChara.transform.Find ("Hand").GetComponent<UISprite> ().spriteName = "21_hand_"+range.ToString("00");
			_mainChara.transform.Find ("Hand").GetComponent<UISprite> ().MakePixelPerfect ();

			MovieClip oshimatsuClip = _ballonMc.getChildByName ("OshimatsuMC") as MovieClip;
			MovieClip balloonClip = _ballonMc.getChildByName ("BalloonMC") as MovieClip;
			// Both balloon child clips stop on the Oshimatsu3 frame, whatever the player's
			// character is.
			string balloonFrame = string.Format(FL_OSHIMATSX, 3);
			oshimatsuClip.gotoAndStop (balloonFrame);
			balloonClip.gotoAndStop (balloonFrame);


			range = AppUtil.GetCharacterRangeFromId (_userInfo.characterIdSub); 
			_subChara.spriteName = "21_matsu_"+range.ToString("00");
			_subChara.MakePixelPerfect ();
			_subChara.transform.Find ("Hand").GetComponent<UISprite> ().spriteName = "21_hand_"+range.ToString("00");
			_subChara.transform.Find ("Hand").GetComponent<UISprite> ().MakePixelPerfect ();

			// ★数によってご褒美アイテムを確定
			EpisodeStageRemuneration remu = AppData.mapData.GetEpisodeStageRemutationFromIdAndNum
                (localData.seasonId, localData.episodeId, localData.stageId, localData.stars != null ? localData.stars.Count : 0);
			// The first lookup uses the number of stars earned, or 0 when stars is null. When no
			// row matches the season, episode, stage and count, the group id falls back to 1.
			localData.clearItemGroupId = (remu == null) ? 1 : remu.itemGroupId;
			// ★0でのアイテムグループIDをセット
			remu = AppData.mapData.GetEpisodeStageRemutationFromIdAndNum(localData.seasonId, localData.episodeId, localData.stageId, 0);
			// This second lookup always uses 0 stars and gives the first clear group, with the
			// same fallback to 1.
			localData.firstClearItemGroupId = (remu == null) ? 1 : remu.itemGroupId;
			

			// Maps achievementAft values 1, 11 and 111 to one, two and three stars.
			int achievement = AppData.puzzleLocalData.achievementAft;
			if (achievement == 1) {
				_star = 1;
			} else if(achievement == 11) {
				_star = 2;
			} else if(achievement == 111) {
				_star = 3;
			}

			_score = localData.score;
			// This call passes 0 as the score, so SpriteCount skips its counting loop and just
			// writes _score. The loop divides by speed, so the 0 speed passed here is never used
			// as a divisor.
			StartCoroutine(SpriteCount (_score, _lblScore,0 ,0));
			List<StarGetItem> starItems = AppData.itemData.GetStarItemData ();
			// When stars exist, _itemNum sums the num of every star item. When stars is null, it
			// is fixed at 100.
			if(localData.stars != null)
			{
				for(int i = 0;i < starItems.Count;i++)
				{
					_itemNum += starItems[i].num;
				}
			}else{
				_itemNum = 100;
			}
			string text = "クリア報酬";
			// Turns the coin rate into a percent above 100. A rate of 1.5 gives 150 - 100 = 50 and
			// the text (+50%), and a rate of 1 gives 0 and no text.
			int percent = (int)(localData.coinRate * 100) - 100;

			string textS = (percent == 0) ? string.Empty : string.Format("(+{0}%)", percent) ;;

			_resultItems[0].SetItem (itemId: 1005);
			_resultItems[0].SetClearBonus (text, textS, _itemNum);

			int coin = AppData.itemData.coin;
			_nowCoin = coin - _itemNum;
			headerFooter.coinLabel.text = _nowCoin.ToString ();
			// Rows 1 and 2 start hidden and are shown below only for first clear rewards.
			_resultItems [1].gameObject.SetActive (false);
			_resultItems [2].gameObject.SetActive (false);
			_firstClearData = AppData.itemData.GetFirstClearItemData ();
			// First clear rows fill slots 1 and up; only slots 0 to 2 exist, so entries past the
			// second are not shown.
			if(localData.firstClearFlag && _firstClearData.Count > 0)
			{
				for (int i = 0; i < _firstClearData.Count && i + 1 < _resultItems.Count; i++) {
					_resultItems [i + 1].gameObject.SetActive (true);
					_resultItems [i + 1].SetItem (_firstClearData [i].itemId);
					_resultItems [i + 1].SetClearBonus ("初クリア報酬!", string.Empty, _firstClearData [i].num);
				}
			}
			headerFooter.coinLabel.text = _nowCoin.ToString ();

            // The bonus pop-up is created now with a no-op callback. _AnimTelop replaces that
            // callback before opening the pop-up, so the open and close events reach that
            // coroutine.
            _bonus = PuzzleResultBonus.Show(new QUALARO_Window.WindowDelegate((type, window) => { return;} ));
		}

		public override void OnUpdate(float delta)
		{
			string label = _playBtn.movieClip.currentLabel;
			base.OnUpdate(delta);
		}

		/// <summary>
		/// Plays the result jingle and starts the voice half a second later. It ends only when the
		/// jingle reports ENDED, because the callback ignores every other audio event.
		/// </summary>
		private IEnumerator _PlaySound()
		{
			bool played = false;
      
			// 曲再生
			AppSound.PlaySE (AppSound.SEType.ResultJingle01, (type, target) => {
				if(!type.Equals(QUALARO_AudioEventType.ENDED)) return;
				played = true;
			});
			yield return new WaitForSeconds(0.5f);
			AppSound.PlayVoiceForPuzzleResult ();
			while (!played) {
				yield return null;
			}
		}

		/// <summary>
		/// _SetUp must have run first, since the chain uses _bonus, _userInfo and the values _SetUp
		/// sets.
		/// </summary>
		public void StartAnimation()
		{
			StartCoroutine(_AnimTelop());
		}

		private IEnumerator _AnimTelop()
		{
			// Started without a yield, so the jingle and voice run alongside the telop instead of
			// delaying it.
			StartCoroutine(_PlaySound());

            _telopMovieClip.movieClip.gotoAndPlay(FL_DISPLAY);
			while(_telopMovieClip.movieClip.currentLabel != "Show")
			{
				yield return null;
			}

			// ボーナス
			int rare = AppUtil.GetCharacterGradeFromId (_userInfo.characterId);
			CharacterBonusMaster bonusMst = AppData.characterData.GetBonusMasterFromRare (rare); 
			int rareSub = AppUtil.GetCharacterGradeFromId (_userInfo.characterIdSub);
			CharacterBonusMaster bonusMstSub = AppData.characterData.GetBonusMasterFromRare (rareSub); 
			// The bonus masters give percents. With a main bonus of 10, a sub bonus of 5 and a
			// score of 10000, scoreBonus is 10000*0.1 + 10000*0.05 = 1500, which shows as 1,500.
			float per = bonusMst.bonus / 100f;
			float conpanion = bonusMstSub.bonus / 100f;

			// ボーナス演出
			float scoreBonus = localData.score * per + localData.score *conpanion;

			bool isBonusOpened = false;
			bool isBonusClosed = false;
			// The two flags let the coroutine wait for the pop-up's open and close events.
			_bonus.windowDelegate = (type, window) =>
			{
				if(type.Equals(EVT_OPENED)){
					isBonusOpened = true;
				}else if(type.Equals(EVT_CLOSED)){
					isBonusClosed = true;
				}
			};
			_bonus.ShowWithAnimation<QUALARO_WindowAnimatorMoveKeyFrame>();
			StartCoroutine(_bonus.Setup((int)scoreBonus));

			while(!isBonusOpened){
				yield return null;
			}
			yield return new WaitForSeconds(1.5f); // ボーナスを見せる時間
			_bonus.CloseWithAnimation<QUALARO_WindowAnimatorMoveKeyFrame>();

			while(!isBonusClosed){
				yield return null;
			}

			// コイン増加演出
			yield return new WaitForSeconds(0.2f);
			// Counts the label up from the base score by the bonus over 30 frames. For 10000 and
			// 1500 it rises by 50 each frame to 11,500, unless a tap skips the count.
			yield return StartCoroutine(SpriteCount ((int)scoreBonus, _lblScore, 30,localData.score));
			yield return StartCoroutine(_LoopTelop());
			yield return new WaitForSeconds(0.2f);

            // The new record mark plays only when highScore is exactly 1, and the chain waits for
            // it to reach Idling2.
            if (AppData.puzzleLocalData.highScore == 1) {
                AppSound.PlaySE (AppSound.SEType.PzlResultNew);
                _newRecord.movieClip.gotoAndPlay(FL_DISPLAY);
                while(_newRecord.movieClip.currentLabel != "Idling2")
				{
					yield return null;
				}
            }

            _btnSelect.GetComponent<UniSwfButton>().Show();
            _btnCancel.GetComponent<UniSwfButton>().Show();

            // ボタンの演出が終わるまで待つ
            while (_btnSelect.GetComponent<UniSwfButton>().movieClip.currentLabel != "Idling")
            {
                yield return null;
            }
            while (_btnCancel.GetComponent<UniSwfButton>().movieClip.currentLabel != "Idling")
            {
                yield return null;
            }

            bool showReward = true;
			// リワードが出るか判定されてなくて、ご褒美が出るか判定する
			showReward = AppReward.ShouldShowPuzzleResultReward(localData.seasonId, localData.episodeId, localData.stageId, _firstClearData.Count > 0);


			if ( showReward == true ) {
				
				// 報酬
				StageRewardMaster master = AppData.mapData.GetEpisodeStageRewardMastersFromId (localData.seasonId, localData.episodeId, localData.stageId);
				_rewardBalloon.SetData(MtRewardType.PUZZLE_RESULT);
				// The balloon's item and count come from the stage reward master.
				SetRewardData(master.resultItem, master.resultItemNum);


                _ballonMc.gotoAndPlay(FL_DISPLAY);
                while (_ballonMc.currentLabel != "BtnAnime")
                {
                    yield return null;
                }

                _playBtn.Show ();
                while (_playBtn.movieClip.currentLabel != "Idling") {
                    yield return null;
                }
                
                // The play button becomes tappable only after its show animation reaches Idling.
                _playBtn.GetComponent<Collider2D> ().enabled = true;

			}

            // Select and cancel become tappable last, after every animation above, whether or not
            // the reward balloon was shown.
            _btnSelect.GetComponent<Collider2D>().enabled = true;
            _btnCancel.GetComponent<Collider2D>().enabled = true;

        }

		/// <summary>
		/// Plays one star clip per earned star, 0.1 seconds apart, with a rising sound for each. It
		/// waits until the last star started reaches Idling2. With _star at 0 it only yields one
		/// frame.
		/// </summary>
		private IEnumerator _LoopTelop()
		{
			string targetLabel = (_star == 1) ? "Idling2_end" : (_star == 2) ? "Idling3_end" : (_star == 3) ? "Idling4_end" : "Idling2_end";
			// 星演出
			if(_star == 1){
				AppSound.PlaySE(AppSound.SEType.ResultStar01);
				_stars [0].movieClip.gotoAndPlay ("Show");
				while(_stars[0].movieClip.currentLabel != "Idling2")
				{
					yield return null;
				}
			}else if(_star == 2){
				AppSound.PlaySE(AppSound.SEType.ResultStar01);
				_stars [0].movieClip.gotoAndPlay ("Show");
				yield return new WaitForSeconds (0.1f);
				_stars [1].movieClip.gotoAndPlay ("Show");
				AppSound.PlaySE(AppSound.SEType.ResultStar02);
				while(_stars[1].movieClip.currentLabel != "Idling2")
				{
					yield return null;
				}
			}else if(_star == 3){
				AppSound.PlaySE(AppSound.SEType.ResultStar01);
				_stars [0].movieClip.gotoAndPlay ("Show");
				yield return new WaitForSeconds (0.1f);
				_stars [1].movieClip.gotoAndPlay ("Show");
				AppSound.PlaySE(AppSound.SEType.ResultStar02);
				yield return new WaitForSeconds (0.1f);
				_stars [2].movieClip.gotoAndPlay ("Show");
				AppSound.PlaySE(AppSound.SEType.ResultStar03);
				while(_stars[2].movieClip.currentLabel != "Idling2")
				{
					yield return null;
				}
			}
			yield return null;
		}

		private void _RepositionCountLabel()
		{

		}

		private void _SetScaleTo()
		{
			Vector3 min		= new Vector3(0,0,0);
			Vector3 middle	= new Vector3(1.1f,1.1f,1.1f);
			Vector3 middle2	= new Vector3(1.1f,1.1f,1.1f);
			Vector3 max		= new Vector3(1f,1f,1f);
		}

		//--------------------------------------------------------------------
		// カウント数字を回転アニメ
		//--------------------------------------------------------------------
		public IEnumerator SpriteCount(int cnt, QUALARO_TextureLabel lable, int speed,int score, string text="")
		{
			// Writes score, then waits 0.2 seconds. Only when score is above 0 does it add cnt /
			// speed per frame until cnt is reached, and the text suffix follows each number.
			float counted = 0;
			lable.text = string.Format("{0:#,0}" + text, score);
			yield return new WaitForSeconds (0.2f);

			if (score > 0) {
				bool isPlaying = false;

				// 曲再生
				AppSound.PlaySE (AppSound.SEType.PzlResultOmbonusRepeat,(type, target) => {
					isPlaying = true;
				});
				while(!isPlaying){
					yield return 0;
				}

				_isSkip = false;
				while (cnt > counted) {
					counted += (float)cnt / speed;
					lable.text = string.Format("{0:#,0}" + text, (int)counted + score);
					// counted is a float and may pass cnt, and a skip jumps it straight to cnt.
					// Either way the loop ends, and the write after the loop shows the exact cnt +
					// score.
					if (_isSkip) {
						counted = cnt;
					}
					yield return 0;
				}

				AppSound.StopSE(AppSound.SEType.PzlResultOmbonusRepeat);
				AppSound.PlaySE(AppSound.SEType.PzlResultOmbonus);

			}

			lable.text = string.Format ("{0:#,0}"+text, cnt + score);
			yield return new WaitForSeconds (0.3f);
			yield return null;
		}


        private void ClearReword()
        {
            // Plays the jingle and clears the first clear data only when it has an entry.
            if (localData.puzzleClearFlg && _firstClearData.Count > 0)
            {
                AppSound.PlaySE(AppSound.SEType.ResultJingle02);
                AppData.itemData.DeleteFirstClearItemData();
            }

			// Whatever the flags, this hides the touch object, so no more skip taps arrive. It
			// also sets the scene's IsEnter back to true, undoing SetUp.
			_touchEventObj.SetActive (false);
			_mtScene.IsEnter = true;

		}
		public override void OnTap (GameObject target)
		{
			// Touch is disabled before any branch runs, for every tapped object, including names
			// not listed below.
			AppTouch.instance.DisabledTouch ();
			switch (target.name) 
			{
			case "BtnSelect":
				base.OnTap (target);
				_mapSelectedStageDialog = MapSelectedStageDialog.Create (null,
					localData.seasonId,
					localData.episodeId,
					localData.stageId,
					(type, window) => { return;},
					false);

				// The stage dialog is created at once but shown one second later.
				QUALARO_Action.CallWaitForSeconds (1.0f, () => {
					_mapSelectedStageDialog.ShowDefault ();
				});

				break;
			case "BtnCancel":
				QualaroUnity.sceneManager.Replace ("Map", false);
				break;
			case "BtnPush":
				PuzzleLocalData pld = AppData.puzzleLocalData;
				// 共有
				AppSocial.ShareTwitterPuzzle (pld.stageId, pld.achievement, pld.score, null);
				break;
			case "BtnMovie":
				// 動画の再生
				AppReward.PlayForPuzzleResult((result) => {
					// The balloon is hidden on any result passed to the callback.
					_balloonMovieClip.gameObject.SetActive (false);
				});

				break;
			case "TouchEventObj":
				// Only sets the flag. SpriteCount reads it inside its loop.
				_isSkip = true;
				break;
			}
		}

        public void SetRewardData(int itemId, int num)
		{
			_rewardBalloon.SetRewardData(itemId, num);
		}

        public void DestroyObject()
        {
            // Any exception from the destroy is swallowed, including one from a null _bonus, and
            // the field is cleared either way.
            try
            {
                DestroyImmediate(_bonus.gameObject);
            }
            catch (Exception)
            {
                
            }
            _bonus = null;
        }
    #endregion
	}
}
