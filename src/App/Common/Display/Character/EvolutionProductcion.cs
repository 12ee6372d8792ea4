/*
 * Plays the character evolution sequence. Play looks up the new skill, shows the stars and bonus,
 * resets the per-play flags, starts the back and telop clips at Action and starts a coroutine. The
 * coroutine fades the BGM, waits for the telop to reach Change, swaps the old form for a
 * transparent new one and fills the skill panel, then plays the evolution voice. Update polls the
 * telop label every frame to start the level telop, slide in the dialog, run the new form's tweens
 * and fire sound cues. A caller polls isFinished, which turns true when OK is tapped after the
 * dialog has slid in.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Qualaro.Unity.Base;
using Qualaro.Unity.Graphic;
using Qualaro.Unity.Utils;
using Qualaro.Unity.Display;
using pumpkin.display;
using pumpkin.ua;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using App.Common.Manager;
using App.Common.Global;
using App.Common.Utils;
using App.Common.Data;
using App.Common.Page;
using App.Common.Display.Train;

namespace App.Common.Display.Character
{
	/// <summary>
	/// 進化演出クラス
	/// </summary>
	public class EvolutionProductcion : QUALARO_MonoBehaviour
	{
		/// <summary>
		/// Frame labels of the telop clip; Play starts the back and telop at ACTION, and Update and
		/// the coroutine poll the telop for the others.
		/// </summary>
		private const string IDLING = "Idling";
		private const string ACTION = "Action";
		private const string ACTION_END = "Action_end";
		private const string CHANGE = "Change";
		private const string LEVEL_TELOP = "Level_Telop";
		private const string DIALOG_IN = "Dialog_In";
		private const string DISPLAY1 = "display1";
		private const string DISPLAY2 = "display2";

		[SerializeField] private QUALARO_MovieClipBehaviour _back;
		[SerializeField] private QUALARO_MovieClipBehaviour _telop;
		[SerializeField] private QUALARO_MovieClipBehaviour _levelUpTelop;
		[SerializeField] private CharacterAnimation _charaAnimationObj;
		[SerializeField] private GameObject _paramObj;              //キャラ配置用parent
		[SerializeField] private GameObject _BtnOkObj;
		[SerializeField] private UILabel _skillDescription;
		[SerializeField] private UILabel _skillGageNum;
		[SerializeField] private UILabel _txtSkillName;
		[SerializeField] private GameObject _starsInEvolution;
		[SerializeField] private CharacterThumbnail _thumbnail;
		[SerializeField] private GameObject _mainProduction;
		[SerializeField] private GameObject _characterContainer;
		private CharacterAnimation _charaAnimationObjAfter;

		private SkillMaster _skillMst;

		private enum RankNum
		{
			Normal = 0,
			Rare = 1,
			SuperRare = 2,
			UltraSuperRare = 3,
		};

		// 演出と会話劇の完了で発行
		public delegate void CharacterProductionDelegate(EventType type);

		// 演出と会話劇の段階
		public enum EventType
		{
			PROGRESS,   // 演出中
			FINISHED        // 終了
		}

		/// <summary>
		/// Label seen in the previous Update, so each cue fires only on the frame its label is
		/// entered; it starts empty, so a label present on the first frame also fires.
		/// </summary>
		private string _prevLabel = string.Empty;

		/// <summary>
		/// 生成メソッド
		/// </summary>
		/// <param name="parent">親オブジェクト</param>
		public static EvolutionProductcion Create(Transform parent = null)
		{
			GameObject go = QUALARO_Resourcse.InstantiateObject("Prefabs/Character/EvolutionProduction", parent);

			return go.GetComponent<EvolutionProductcion>();
		}

		private void Awake()
		{
			// Hides the parameter panel and OK button until the sequence shows them; the coroutine
			// activates the panel.
			_InitObjects();
		}

		protected void _InitObjects()
		{
			_paramObj.SetActive(false);
			_BtnOkObj.SetActive(false);
		}

		/// <summary>
		/// 演出で使用するパラメータのセット
		/// </summary>
		/// <param name="characterId">キャラクターId</param>
		/// <param name="evoluion">進化段階</param>
		public void Play(int characterId, int evoluion)
		{
			_characterId = characterId;
			_evoluion = evoluion;

			// Example: evolving to 3 first shows the form of evolution 2.
			int prevEvol = evoluion - 1;

			// スキル取得
			CharacterEvolutionMaster evolMst = AppData.characterData.GetEvolutionMasterByIdAndEvo(_characterId, _evoluion);
			// This skill fills the name, description and gauge labels once the telop reaches
			// Change.
			_skillMst = AppData.skillData.GetSkillMasterAtId(evolMst.skillId);
			SkillEffectMaster skillEffMst1 = AppData.skillData.GetSkillEffectMasterById(_skillMst.effect1);

			// 進化前のスキル取得
			CharacterEvolutionMaster prevEvolMst = AppData.characterData.GetEvolutionMasterByIdAndEvo(_characterId, prevEvol);
			SkillMaster prevSkillMst = AppData.skillData.GetSkillMasterAtId(prevEvolMst.skillId);
			SkillEffectMaster prevSkillEffMst1 = AppData.skillData.GetSkillEffectMasterById(prevSkillMst.effect1);

			// スキル能力表示
			GameObject starsInEvolution = transform.Find("Camera/PanelParam/StarsInEvolution").gameObject;

			// Star objects are fetched by path on each Play and must exist before _SetRare
			// iterates them.
			_sprStars = new GameObject[6];
			for (int i = 0; i < 6; i++)
			{
				_sprStars[i] = starsInEvolution.transform.Find("Star" + (i + 1)).gameObject;
			}

			_SetRare(_evoluion);
			_SetBonus(characterId);

			
			// Resets the per-play flags before the coroutine starts, so a repeated Play can
			// trigger the dialog, jingle and fade-in again and wait for the slide before OK.
			_jingle = false;
			_isDialogMoved = false;
			_isFinished = false;
			_isMoved = false;
			_skipflg = false;

			// The previous form is shown stopped, and the coroutine cleans it up when the telop
			// reaches Change.
			_charaAnimationObj.SetData(characterId, prevEvol);
			_charaAnimationObj.SetStop(prevEvol);

			_back.movieClip.gotoAndPlay(ACTION);
			_telop.movieClip.gotoAndPlay(ACTION);

			StartCoroutine(_StartAnimation());
		}

		private void _SetBonus(int characterId)
		{
			UILabel bonusLabel = transform.Find("Camera/PanelParam/BonusLabel").GetComponent<UILabel>();
			int grade = AppUtil.GetCharacterGradeFromId(characterId);
			// Bonus comes from the grade derived from the id; example: a bonus of 10 gives
			// "獲得スコア+10%".
			CharacterBonusMaster bonusMaster = AppData.characterData.GetBonusMasterFromRare(grade);
			bonusLabel.text = "獲得スコア+" + bonusMaster.bonus + "%";
		}

		private void _SetRare(int evolution)
		{
			CharacterEvolutionMaster evolMst = AppData.characterData.GetEvolutionMasterByIdAndEvo(_characterId, evolution);
			for (int i = 0; i < _sprStars.Length; i++)
			{
				// Shows the first star-count objects; example: star 4 shows Star1 to Star4 and
				// hides Star5 and Star6.
				if (i < evolMst.star)
				{
					_sprStars[i].SetActive(true);
				}
				else
				{
					_sprStars[i].SetActive(false);
				}
			}
		}

		private GameObject[] _sprStars;
		private int _sequenceIndex = 0; // SEシーケンス管理用
		private int _characterId;
		private int _evoluion;
		private bool _isMoved;
		private bool _isDialogMoved;
		private bool _isFinished;
		private bool _jingle;
		private bool _skipflg = false;

		private IEnumerator _StartAnimation()
		{
			// Runs alongside this coroutine rather than being awaited.
			StartCoroutine(BgmFadeout());

			//ラベル待ち
			while (_telop.movieClip.currentLabel != CHANGE)
			{
				yield return null;
			}

			//キャラの破棄
			_charaAnimationObj.Cleanup();

			// The BGM is stopped and its volume set back to the user setting, so later sound does
			// not play at the faded level.
			AppSound.StopBGM();
			AppSound.SetBgmVolume(AppSettings.bgmVolume);

			// The flag is reset in Play, so the jingle plays once per sequence.
			if (!_jingle)
			{
				_jingle = true;
				AppSound.PlaySE(AppSound.SEType.LevelupJingle);
			}

			// The new form starts invisible at scale 1.3; Update holds it at y 40 and fades it in
			// through tweens.
			_charaAnimationObjAfter = CharacterAnimation.Create(_characterId, _evoluion, _characterContainer.transform);
			_charaAnimationObjAfter.gameObject.layer = _characterContainer.layer;
			_charaAnimationObjAfter.alphaSyncObject = null;
			_charaAnimationObjAfter.SetImageAlpha( 0.0f );
			_charaAnimationObjAfter.transform.localScale = new Vector2(1.3f, 1.3f);

			_txtSkillName.text = _skillMst.name;
			_skillDescription.text = _skillMst.description;
			_skillGageNum.text = _skillMst.gage.ToString();

			// Init must come before SetOpenImage, which uses the cached sprite.
			_thumbnail.Init();
			_thumbnail.SetOpenImage(_characterId, _evoluion);
			_thumbnail.transform.localScale = new Vector2(0.72f,0.72f);

			_charaAnimationObjAfter.SetStop(_evoluion);

			// The panel becomes visible here but stays off screen until DialogMove slides it in.
			_paramObj.SetActive(true);

			yield return new WaitForSeconds(1.0f);

			// 進化ボイス再生
			AppSound.PlayVoiceForEvolve(AppUtil.GetCharacterRangeFromId(_characterId), _evoluion);

			yield return null;
		}

		/// <summary>
		/// 少しづつBGMのボリュームを下げる
		/// </summary>
		/// <returns>The fadeout.</returns>
		private IEnumerator BgmFadeout()
		{
			// Each step lowers the volume by a tenth of the setting every 0.1 s, reaching zero
			// after about 0.9 s; example: a setting of 0.5 goes 0.45, 0.40 and on to 0.05, then 0.
			AppSound.SetBgmVolume(AppSettings.bgmVolume * 0.9f);
			yield return new WaitForSeconds(0.1f);
			AppSound.SetBgmVolume(AppSettings.bgmVolume * 0.8f);
			yield return new WaitForSeconds(0.1f);
			AppSound.SetBgmVolume(AppSettings.bgmVolume * 0.7f);
			yield return new WaitForSeconds(0.1f);
			AppSound.SetBgmVolume(AppSettings.bgmVolume * 0.6f);
			yield return new WaitForSeconds(0.1f);
			AppSound.SetBgmVolume(AppSettings.bgmVolume * 0.5f);
			yield return new WaitForSeconds(0.1f);
			AppSound.SetBgmVolume(AppSettings.bgmVolume * 0.4f);
			yield return new WaitForSeconds(0.1f);
			AppSound.SetBgmVolume(AppSettings.bgmVolume * 0.3f);
			yield return new WaitForSeconds(0.1f);
			AppSound.SetBgmVolume(AppSettings.bgmVolume * 0.2f);
			yield return new WaitForSeconds(0.1f);
			AppSound.SetBgmVolume(AppSettings.bgmVolume * 0.1f);
			yield return new WaitForSeconds(0.1f);
			AppSound.SetBgmVolume(0.0f);
		}

		void Update()
		{
			string label = _telop.movieClip.currentLabel;

			// Nothing runs while the telop has no current label.
			if (label == null) { return; }

			// レベルアップテロップ
			// Started only on the frame its label is first reached, like the sound cues below.
			if (_prevLabel.Equals(LEVEL_TELOP) == false && label.Equals(LEVEL_TELOP))
			{
				// Evolution 2 shows Display1; every other evolution shows Display2.
				if (_evoluion == 2)
				{
					_levelUpTelop.GotoAndPlay("Display1");
				}
				else
				{
					_levelUpTelop.GotoAndPlay("Display2");
				}
			}

			// Triggered once per Play, because the flag is reset only in Play.
			if (!_isDialogMoved && _telop.movieClip.currentLabel == DIALOG_IN)
			{
				_isDialogMoved = true;
				DialogMove();
			}

			// Holds the new form at y 40 and fully transparent while the label is CHANGE, and
			// schedules the move only once. The new form is made by the coroutine, after Update.
			if (_telop.movieClip.currentLabel == CHANGE && _charaAnimationObjAfter != null)
			{
				_charaAnimationObjAfter.transform.localPosition = new Vector2(0.0f, 40.0f);
				_charaAnimationObjAfter.gameObject.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0.0f);

				if (!_isMoved)
				{
					_isMoved = true;
					Invoke("CharaMove", 0.6f);
				}
			}

			// Copies the tween values onto the new form each frame: the alpha through
			// SetImageAlpha, and only the y of the position, with x 0 and z 1; once a tween
			// destroys itself the last value stays.
			if (_charaAnimationObjAfter != null)
			{
				TweenAlpha twAlpha = _charaAnimationObjAfter.gameObject.GetComponent<TweenAlpha>();
				if (twAlpha != null)
				{
					_charaAnimationObjAfter.SetImageAlpha(twAlpha.value);
				}
				TweenPosition twPosition = _charaAnimationObjAfter.gameObject.GetComponent<TweenPosition>();
				if (twPosition != null)
				{
					_charaAnimationObjAfter.transform.localPosition = new Vector3(0, twPosition.value.y, 1f);
				}
			}

			// The else-if chain fires at most one sound cue per frame.
			if (_prevLabel.Equals("SE_oshi_nashi1") == false && label.Equals("SE_oshi_nashi1") == true)
			{
				AppSound.PlaySE(AppSound.SEType.OshiNashi);
			}
			else if (_prevLabel.Equals("SE_oshi_nashi2") == false && label.Equals("SE_oshi_nashi2") == true)
			{
				AppSound.PlaySE(AppSound.SEType.OshiNashi);
			}
			else if (_prevLabel.Equals("SE_oshi_nashi3") == false && label.Equals("SE_oshi_nashi3") == true)
			{
				AppSound.PlaySE(AppSound.SEType.OshiNashi);
			}
			else if (_prevLabel.Equals("SE_oshi_nashi4") == false && label.Equals("SE_oshi_nashi4") == true)
			{
				AppSound.PlaySE(AppSound.SEType.OshiNashi);
			}
			else if (_prevLabel.Equals("SE_oshi_nashi5") == false && label.Equals("SE_oshi_nashi5") == true)
			{
				AppSound.PlaySE(AppSound.SEType.OshiNashi);
			}
			else if (_prevLabel.Equals("SE_gacha_ballresult10") == false && label.Equals("SE_gacha_ballresult10") == true)
			{
				AppSound.PlaySE(AppSound.SEType.OshiHikari2);
			}
			else if (_prevLabel.Equals("SE_oshi_hikari") == false && label.Equals("SE_oshi_hikari") == true)
			{
				AppSound.PlaySE(AppSound.SEType.OshiHikari);
			}

			_prevLabel = label;
		}

		private void CharaMove()
		{
			// Invoked 0.6 s after Change is first seen, this moves the new form from y 40 to 0
			// over 0.63 s after a 0.2 s delay.
			TweenPosition twPosition
				= _charaAnimationObjAfter.gameObject.AddComponent<TweenPosition>();
			twPosition.duration = 0.63f;
			twPosition.from = new Vector2(0.0f, 40.0f);
			twPosition.to = new Vector2(0.0f, 0.0f);
			twPosition.delay = 0.2f;

			twPosition.ResetToBeginning();
			twPosition.enabled = true;

			EventDelegate.Set(twPosition.onFinished, delegate(){
				Destroy(twPosition);
			});

			AnimationCurve curve = new AnimationCurve();
			// Alpha stays 0 for the first 48% of 1.23 s, about 0.59 s, then rises to 1 at the end.
			curve.keys= new Keyframe[]{new Keyframe(0f, 0f), new Keyframe(0.48f, 0), new Keyframe(1f,1)};

			TweenAlpha twAlpha = _charaAnimationObjAfter.gameObject.AddComponent<TweenAlpha>();
			twAlpha.animationCurve = curve;
			twAlpha.duration = 1.23f;
			twAlpha.from = 0;
			twAlpha.to = 1;

			twAlpha.ResetToBeginning();
			twAlpha.enabled = true;


			// Each tween removes itself when finished, so Update stops applying it.
			EventDelegate.Set(twAlpha.onFinished, delegate(){
				Destroy(twAlpha);
			});
		}

		private void DialogMove()
		{
			TweenPosition twPosition
				= _paramObj.AddComponent<TweenPosition>();
			// Slides the panel from x 618 to 0 at y -390 in 0.3 s after a 0.4 s delay.
			twPosition.duration = 0.3f;
			twPosition.from = new Vector2(618.0f, -390.0f);
			twPosition.to = new Vector2(0.0f, -390.0f);
			twPosition.delay = 0.4f;

			twPosition.ResetToBeginning();
			twPosition.enabled = true;

			EventDelegate.Set(twPosition.onFinished, delegate(){
				// Set only when the slide ends, so OK taps before then are ignored.
				_skipflg = true;
				Destroy(twPosition);
			});
		}

		public override void OnTap(GameObject target)
		{
			// Touch is blocked for 0.5 s on every tap, before the base handling runs.
			AppTouch.instance.DisabledTouch (0.5f);
			base.OnTap(target);

			// isFinished becomes true only when OK is tapped after the dialog slide has finished.
			if (target.name == "BtnOK" && _skipflg)
			{
				_isFinished = true;
			}
		}

		/// <summary>
		/// Reset to false by each Play.
		/// </summary>
		public bool isFinished
		{
			get { return _isFinished; }
		}
	}
}
