/*
 * Button behaviour over a SWF movie clip. Awake routes UIEventTrigger press and release to
 * OnPressEvent and OnReleaseEvent, and caches the BtnMain child and its BtnMC child. A press plays
 * the Over frame with a press sound, and a release plays Out with a release sound, or a cancel
 * sound for the Btn_close symbol. Both are skipped while touch is globally disabled, while the
 * clip is faded, or while the button is disabled. Other methods set disabled state, jump to
 * frames, and drive digit sub-clips.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using App;
using App.Common.Global;

using UILib.Display;
using Qualaro.Unity.Base;
using Qualaro.Unity.Utils;

using pumpkin.display;
using pumpkin.swf;

namespace App.Common.Display.Controls {
	public class UniSwfButton : QUALARO_MovieClipBehaviour {
		/************************************
		*  変数宣言　
		*************************************/
		protected static bool  recentlyReleased = false;

		/// <summary>
		/// Holds a UIEventTrigger's onClick list while UniSwfCustomButton has it detached; null
		/// when nothing is detached.
		/// </summary>
		protected List<EventDelegate> clickEvents;
		protected EventDelegate _onClickEvent;
		protected UIEventTrigger _eventTrigger;
		/// <summary>
		/// Both stay null if the clip has no BtnMain or BtnMC child, and GetBtnMcCurrentLabel then
		/// returns an empty string.
		/// </summary>
		protected MovieClip _btnMain;
		protected MovieClip _btnMc;
		protected bool _isDisabled=false;

		[SerializeField]
		protected bool _isCancelBtn=false;
		/************************************/
		// イベント統合
		/************************************/


		// override
		public override void Awake() {
			base.Awake();
            UIEventTrigger uiEventTrigger = this.gameObject.GetComponent<UIEventTrigger>();
			if (uiEventTrigger!=null) {
                // EventDelegate.Set replaces what is already on each list, so these become the
                // only press and release handlers.
                EventDelegate.Set(uiEventTrigger.onPress, OnPressEvent);
                EventDelegate.Set(uiEventTrigger.onRelease, OnReleaseEvent);
			}

			if (movieClip != null) {
				_btnMain = movieClip.getChildByName<MovieClip>("BtnMain");
				if (_btnMain != null) {
						_btnMc = _btnMain.getChildByName<MovieClip>("BtnMC");
				}
			}
		}

		// override
		public override void OnDestroy() {
			base.OnDestroy();
		}

		/************************************
		*  基本アニメーション
		*************************************/
		public void Disabled(bool flag) {

			_isDisabled	=	flag;
			GotoAndStop (_isDisabled ? "Disabled" : "Idling");
			// Turning the collider off stops a disabled button from receiving hits at all.
			if (gameObject.GetComponent<Collider2D>() != null ) {
				gameObject.GetComponent<Collider2D>().enabled = ! flag;
			}
		}

		public void Show() {
			GotoAndPlay("show",null,string.Empty,null);
		}
		public void Hide() {
			GotoAndPlay("hide",null,string.Empty,null);
		}

		public virtual void OverAnim() {
			if (AppTouch.instance.touchDisabledFlg)	return;
			// Calls that come through OnPressEvent have already required alpha of at least 1, so
			// the 0.9 limit only matters when OverAnim is called directly.
			if(GetAlpha() < 0.9f) return;
			AppSound.PlaySE(AppSound.SEType.BtnPress);
			if (!_isDisabled) GotoAndPlay ("Over");
		}

		public virtual void OutAnim() {
			if (AppTouch.instance.touchDisabledFlg)	return;
			if(GetAlpha() < 1) return;
			if (!_isDisabled) {
				// The Btn_close symbol gets the cancel sound and every other symbol gets the
				// release sound.
				if( movieClip.getSymbolName() != "Btn_close" )
				{
					AppSound.PlaySE(AppSound.SEType.BtnRelease);
				}
				else
				{
					AppSound.PlaySE(AppSound.SEType.BtnCancel);
				}
				GotoAndPlay ("Out");
			}
		}

		public void ClickAnim() {}

		/// <summary>
		/// マウスダウン時の挙動
		/// 通常セットしているであろうロジックは下記
		/// _BIND_("onPress", _toFunc(_onPress), this);
		/// 個別に挙動を変えたい場合はこれをOverrideする
		/// </summary>
		public virtual void OnPressEvent() {
			if (AppTouch.instance.touchDisabledFlg)	return;
			if(GetAlpha() < 1) return;
			if (_isDisabled) { return; }
			OverAnim();
		}
		/// <summary>
		/// マウスアップ時の挙動
		/// OnPressと同じ使い方
		/// </summary>
		public virtual void OnReleaseEvent() {
			if (AppTouch.instance.touchDisabledFlg)	return;
			if(GetAlpha() < 1) return;
			if (_isDisabled) { return; }
			OutAnim();
		}

		/// <summary>
		/// マウスアップ時の挙動
		/// OnPressと同じ使い方
		/// </summary>
		public virtual void OnTap(GameObject target) {
            // Only blocks all touch for half a second; the click action itself is handled
            // elsewhere.
            AppTouch.instance.DisabledTouch(0.5f);
		}

		public void IdlingAnim() { GotoAndStop("Idling"); }
		
		/// <summary>
		/// Btn_cash用
		/// </summary>
		public void AddItemButtonValue( int place, int value ){
			// Expects BtnMain, then BuyBtn, then a NumMC child named for the place, for example
			// NumMC2 for place 2.
			MovieClip Btn = this.movieClip.getChildByName("BtnMain") as MovieClip;
			MovieClip BuyBtn = Btn.getChildByName("BuyBtn") as MovieClip;
			MovieClip NumMC = BuyBtn.getChildByName("NumMC" + place.ToString()) as MovieClip;
			
			// place picks a digit counting from the right, starting at 1. For example, with value
			// 305, place 1 shows Num5 and place 3 shows Num3, and place 4 shows NoNum because 305 has
			// only three digits.
			if( value.ToString().Length < place ) {
				NumMC.gotoAndStop( "NoNum" );
			}
			else {
				// The digit is taken at index Length minus place; for 305 and place 2 that is
				// index 1, giving Num0.
				NumMC.gotoAndStop( "Num" + value.ToString().Substring( value.ToString().Length - place, 1  )  );
			}

		}
		
		/// <summary>
		/// ソーシャルスタンプ用
		/// </summary>
		public void ChangeBtnMcFrame( string label ) {
			this.gameObject.SetActive(true);
			// The object is activated first because a coroutine cannot be started on an inactive
			// object.
			StartCoroutine( _ChangeBtnMcFrameInternal( label ) );
		}
		private IEnumerator _ChangeBtnMcFrameInternal( string label ) {

			// Waits until the base behaviour reports it has awoken so the clip and _btnMc are set
			// before the jump.
			while( ! _isAwaked ) {
				yield return null;
			}

			GotoAndStop( label, _btnMc );

		}

		/// <summary>
		/// BtnMcのラベルを取得する
		/// </summary>
		public string GetBtnMcCurrentLabel() {
			return ( _btnMc == null ) ? string.Empty : _btnMc.currentLabel;
		}

		/// <summary>
		/// ソーシャルスタンプのモーダルでボタンの表示非表示を切り替える
		/// </summary>
		public void SetActive( bool value ) {
			
			// HitAreaが存在していた場合はそちらの表示も切り替える
			Transform hitArea = this.transform.Find("HitArea");
			// The HitArea child's own active flag is set as well, so it comes back when the button
			// is shown again.
			if( hitArea != null ) {
				hitArea.gameObject.SetActive( value );
			}

			this.gameObject.SetActive( value );



		}

		public override void Update() {

			base.Update();

		}
		
		public void DebugLabel() {
		
			// Steps through frames 0 to 49 in one call and stops on frame 49.
			for( int i = 0; i < 50; ++i ) {
				movieClip.gotoAndStop(i);			
			}
		
		
		}
	}
}
