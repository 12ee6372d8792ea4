/*
 * Shows how much skill gauge remains before a skill can be used, and lets the player tap it once
 * it is full. Init loads the skill master and disables the collider and sprite. SetSkillValue
 * shows the remaining amount and, once it reaches zero, enables the collider and plays a sound. A
 * tap posts "tap_character" and after four seconds OnTapEvent resets the full state.
 */
using UnityEngine;
using System.Collections.Generic;
using App.Common.Data;
using App.Common.Text;
using App.Common.Display;
using Qualaro.Unity.Display;
using Qualaro.Unity.Event;
using App.Common.Global;
using App.Common.Camera;

namespace App.Puzzle.Main.UIParts
{
	/// <summary>
	/// パズル内 スキルゲージ
	/// クリックでスキル発動する
	/// </summary>
	public class PuzzleSkillGage : Qualaro.Unity.Base.QUALARO_MonoBehaviour
	{
		/* ============================================================
		 * フィールド変数.
		 * ============================================================ */
		/// <summary>スキルパーツのメインMC.</summary>
		[SerializeField]
		private List<GameObject> _skillObjs = null;
		[SerializeField]
		private UISprite _sprite;
		
		/// <summary>メインコンテナのベースMC.</summary>
		[SerializeField]
		private UIPanel _skillGageBase = null;

		private SkillMaster _skillMaster = null;
		private bool _tapping = false;
        private bool _isLongTapped = false;
        private pumpkin.display.MovieClip _numMc;
		
        private float _tapStartTime = -1f;
        
        private bool _playingSe = false;

		private bool _isFull = false;

    	private bool _isActive = true;


        private void Awake()
        {
        	if (_skillGageBase != null){
	        	// パズルのUIContainerMCより前面に表示する
			    _skillGageBase.renderQueue = UIPanel.RenderQueue.StartAt;
			    // Starts this panel's render queue at 3800 so it draws in front of the puzzle UI
			    // container.
			    _skillGageBase.startingRenderQueue = 3800;
        	}
		}



		/* ============================================================
		 * イベント・プロパティ.
		 * ============================================================ */

		/// <summary>初期化する</summary>
		public void Init(int skillId)
		{
			_skillMaster = AppData.skillData.GetSkillMasterAtId(skillId);
            
            //コライダー無効化
            GetComponent<Collider2D>().enabled = false;
            // The collider stays off until the gauge is full, so taps are ignored before then.
            _sprite.enabled = false;
		}
		
	
		/// <summary>更新処理</summary>
		public override void OnUpdate(float delta)
		{
            base.OnUpdate(delta);
		}


        /// <summary>スキルゲージの値を設定する</summary>
        public void SetSkillValue(int skillValue, bool show = true)
        {
			if (!_isActive){
				return;
			}

        	// With a gauge of 30, a value of 12 shows 18, and a value of 35 clamps to 0 and marks
        	// the gauge full.
        	var value = _skillMaster.gage - skillValue;
        	if (value <= 0){
        		value = 0;
        		
				_isFull = true;
        	}
        	
			//数値表示
			_skillObjs[1].GetComponent<Qualaro.Unity.Display.QUALARO_TextureLabel>().text = value.ToString();
			
    	    if (_isFull){
                GetComponent<Collider2D>().enabled = true;
				// _playingSe limits the ready sound to once per fill; OnTapEvent clears it.
				if (!_playingSe)
				{
					_playingSe = true;
					AppSound.PlaySE(AppSound.SEType.PzlSkillGo);
				}
    	    }

       		// Passing false hides the gauge, and later calls return early until SkillActive runs.
       		if (!show){
        		_isActive = false;
				gameObject.SetActive(false);
       		}
        }
		
        /// <summary>スキルゲージを有効化する</summary>
        public void SkillActive()
        {
        	_isActive = true;
			gameObject.SetActive(true);
        }

        /// <summary>タップコールバック</summary>
		public override void OnTap(GameObject target)
        {
			// 二度押し防止
			QUALARO_SingletonMonoBehaviour<App.Common.Global.AppTouch>.instance.DisabledTouch(0.5f);
			base.OnTap(target);

            if (GetComponent<Collider2D>().enabled){
				QUALARO_EventManager.GetDefault().Post(PuzzleEvent.Create("tap_character", null, 0, name, this));
				
				// タップしてから４秒後にタップ可能状態をリセットする
				Invoke("OnTapEvent", 4f);
            }
        }
        
        public void OnTapEvent()
        {
            // Clearing _isFull here means the collider stays off until SetSkillValue finds the
            // gauge full again.
            _isFull = false;
			GetComponent<Collider2D>().enabled = false;
			_playingSe = false;

        }
        
        /// <summary>スキル無効化デバッグ対応</summary>
        public void NoExecSkill(bool flag = false)
        {
        	_sprite.enabled = !flag;
        }
        
        public bool isNoExecSkill
        {
			// Returns the sprite's enabled state, which NoExecSkill sets to the opposite of its
			// flag and Init sets to false.
			get{ return _sprite.enabled; }
        }
	}
}
