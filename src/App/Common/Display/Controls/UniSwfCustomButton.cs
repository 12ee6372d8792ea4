/*
 * A UniSwfButton that adds a press callback, a timed release sound and a guard against releases
 * that come too close together. Most of its methods are declared without override and so hide the
 * base versions; calls made through the base type, including base.OnPressEvent's call to OverAnim,
 * still reach UniSwfButton's code. OnPressEvent is the override, and it records the press time
 * that OutAnim uses. OutAnim shares the static recentlyReleased flag with every other button: the
 * first release in a 0.1 s window plays Out, and a later one in that window detaches the trigger's
 * onClick for 0.1 s.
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
	/** Swfサポートボタン */
	public class UniSwfCustomButton : UniSwfButton {
		public delegate void OnPressCallback();
		/// <summary>
		/// Called on every press that reaches OnPressEvent, even when the base handling returned
		/// early because touch was disabled, the clip was faded or the button was disabled.
		/// </summary>
		public OnPressCallback _onPressCallback = null;
		/// <summary>
		/// Set on each press and read by OutAnim to time the release sound.
		/// </summary>
		private float _pressTime;

		// override
		public override void Awake() {
			base.Awake();
			UIEventTrigger uiEventTrigger = this.gameObject.GetComponent<UIEventTrigger>();
			if (uiEventTrigger!=null) {
				// The base Awake bound UniSwfButton's release handler, because this class's
				// OnReleaseEvent hides it rather than overriding it; rebinding here replaces it
				// with this class's handler.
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

			// Behaves like UniSwfButton.Disabled and sets the same _isDisabled field.
			_isDisabled	=	flag;
			GotoAndStop (_isDisabled ? "Disabled" : "Idling");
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
			// Hides the base method, so a press that comes through base.OnPressEvent runs
			// UniSwfButton.OverAnim, not this one.
			if (AppTouch.instance.touchDisabledFlg)	return;
			if(GetAlpha() < 0.9f) return;
			AppSound.PlaySE(AppSound.SEType.BtnPress);
			if (!_isDisabled) GotoAndPlay ("Over");
		}

		public virtual void OutAnim() {
			if (AppTouch.instance.touchDisabledFlg)	return;
			if(GetAlpha() < 1) return;
			if (!_isDisabled) {
				// A release within 0.1 s of the one that set the shared flag clears onClick for
				// 0.1 s and then puts it back, which drops any click that arrives in that time.
				if(UniSwfButton.recentlyReleased)
				{
					// A non-null clickEvents means a detach is already pending, so overlapping
					// releases do not detach the list again. Nothing happens if there is no
					// UIEventTrigger.
					if(clickEvents == null && gameObject.GetComponent<UIEventTrigger>())
					{
						clickEvents = gameObject.GetComponent<UIEventTrigger>().onClick;
						gameObject.GetComponent<UIEventTrigger>().onClick = null;
						QUALARO_Action.CallWaitForSeconds(0.1f, ()=>{
							// Puts back the exact list taken off, then clears the holder so a
							// later release can detach again.
							gameObject.GetComponent<UIEventTrigger>().onClick = clickEvents;
							clickEvents = null;
						});
					}
				}
				else
				{
					// The flag clears itself after 0.1 s, reopening the window for every button.
					UniSwfButton.recentlyReleased = true;
					QUALARO_Action.CallWaitForSeconds(0.1f, ()=>{ UniSwfButton.recentlyReleased = false; });
					GotoAndPlay ("Out");
				}

				// Time since the press; a release within 0.2 s waits the rest of the 0.2 s before
				// its sound, and a slower one plays it at once. For example, a release 0.15 s after
				// the press waits 0.05 s.
				float elapsed = Time.time - _pressTime;
				if( elapsed < 0.2f )
				{
					// The release sound is scheduled on both branches, including a release whose
					// click is being dropped.
					Invoke("PlayReleaseSe", 0.2f - elapsed);
				}
				else
				{
					Invoke("PlayReleaseSe", 0.0f);
				}


				GotoAndPlay ("Out");
			}
		}
		private void PlayReleaseSe()
		{
			// Same symbol check as the base OutAnim, run when the delay ends.
			if( movieClip.getSymbolName() != "Btn_close" )
			{
				AppSound.PlaySE(AppSound.SEType.BtnRelease);
			}
			else
			{
				AppSound.PlaySE(AppSound.SEType.BtnCancel);
			}
		}

		public void ClickAnim() {}

		/// <summary>
		/// マウスダウン時の挙動
		/// 通常セットしているであろうロジックは下記
		/// _BIND_("onPress", _toFunc(_onPress), this);
		/// 個別に挙動を変えたい場合はこれをOverrideする
		/// </summary>
		public override void OnPressEvent() {
			// Runs UniSwfButton's press checks and its OverAnim before the time is recorded.
			base.OnPressEvent();
			_pressTime = Time.time;

			if (_onPressCallback != null)
			{
				_onPressCallback();
			}
		}
		/// <summary>
		/// マウスアップ時の挙動
		/// OnPressと同じ使い方
		/// </summary>
		public virtual void OnReleaseEvent() {
			// This is the handler Awake binds to onRelease, so releases reach this class's
			// OutAnim.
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
			// Like the base, it only blocks all touch for half a second.
			AppTouch.instance.DisabledTouch(0.5f);
		}
		
		public void IdlingAnim() { GotoAndStop("Idling"); }
		
		/// <summary>
		/// Btn_cash用
		/// </summary>
		public void AddItemButtonValue( int place, int value ){
			MovieClip Btn = this.movieClip.getChildByName("BtnMain") as MovieClip;
			MovieClip BuyBtn = Btn.getChildByName("BuyBtn") as MovieClip;
			MovieClip NumMC = BuyBtn.getChildByName("NumMC" + place.ToString()) as MovieClip;
			
			// Same digit selection as UniSwfButton.AddItemButtonValue, including NoNum for a place
			// past the last digit.
			if( value.ToString().Length < place ) {
				NumMC.gotoAndStop( "NoNum" );
			}
			else {
				NumMC.gotoAndStop( "Num" + value.ToString().Substring( value.ToString().Length - place, 1  )  );
			}				
			
		}
		
		/// <summary>
		/// ソーシャルスタンプ用
		/// </summary>
		public void ChangeBtnMcFrame( string label ) {
			// Activated first so the coroutine can start.
			this.gameObject.SetActive(true);
			StartCoroutine( _ChangeBtnMcFrameInternal( label ) );
		}
		private IEnumerator _ChangeBtnMcFrameInternal( string label ) {
			
			// Waits for the base behaviour to finish waking so _btnMc is set before the jump.
			while( ! _isAwaked ) {
				yield return null;
			}
			
			GotoAndStop( label, _btnMc );
			
		}
		
		/// <summary>
		/// BtnMcのラベルを取得する
		/// </summary>
		public string GetBtnMcCurrentLabel() {
			// Empty when the clip has no BtnMC child.
			return ( _btnMc == null ) ? string.Empty : _btnMc.currentLabel;
		}
		
		/// <summary>
		/// ソーシャルスタンプのモーダルでボタンの表示非表示を切り替える
		/// </summary>
		public void SetActive( bool value ) {
			
			// HitAreaが存在していた場合はそちらの表示も切り替える
			Transform hitArea = this.transform.Find("HitArea");
			// Keeps the HitArea child's own active flag in step with the button.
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
