/*
 * Shows one gacha master inside a tab. SetUp builds the page: a balance row of item icon and
 * count, pull buttons that report back to OnTap, and asynchronously loaded banner textures whose
 * arrivals are counted for IsImageSetFinished. OnTap sends single and ten-pull taps to the owning
 * GachaCategory's ExecGacha, with special handling during the tutorial. When a daily button object
 * exists, the page polls CheckGacha each update until the daily pull is found to have been used.
 */
using UnityEngine;
using Qualaro.Utils;
using Qualaro.Unity.Base;
using Qualaro.Unity.Net;
using Qualaro.Unity.Utils;
using Qualaro.Unity.Display.Window;
using App.Common.Global;
using App.Common.Data;
using App.Common.Utils;
using App.Common.Api;
using App.Common.Api.UnityRequest;
using App.Common.Tutorial;
using App.Common.Display;
using App.Common.Display.Controls;
using pumpkin.display;
using pumpkin.text;
using App.Common.Data.PostData;
namespace App.Gacha.Main
{
	public class GachaCategoryPage : QUALARO_MonoBehaviour
	{
		const string MY_MATSH_NUM = "所持数：有償{0}個 無償{1}個";
		const string MY_COIN_NUM = "所持数：{0}枚";
		const string MY_CHERRY_NUM = "所持数：{0}個";

        [SerializeField]
		App.Common.Display.ItemThumbnail _consumeItemIcon;
		[SerializeField]
		UILabel _lblCost;
		[SerializeField]
		GameObject _dailyObj;

		GachaCategory _gachaCategory;
		GachaMaster _master;
		UITexture _textureBg;
		UITexture _textureBgSub;
		ItemData _itemData;
		/// <summary>
		/// Counts banner loads that have finished. It is compared with _imageSettedNeedCount, which
		/// is 2 when a sub banner is loaded and 1 otherwise.
		/// </summary>
		int _imageSettedCount;
		int _imageSettedNeedCount;
		/// <summary>
		/// Keeps OnUpdate calling CheckGacha until CheckGacha clears this flag.
		/// </summary>
		bool _checkGacha;
		UniSwfButton _btnPlay1day;

		public GachaMaster gachaMaster { get { return _master; } }


		//================================================================================
		// 最初の設定
		//================================================================================
		public void SetUp(GachaCategory gachaCategory, GachaMaster master)
		{	
			_gachaCategory = gachaCategory;
			_master = master;

			_checkGacha = true;

			_itemData = AppData.itemData;

			// The item id selects the balance format. Ids other than 1001, 1005 and 1004 leave the
			// label text unchanged.
			if(master.itemId == 1001)
			{
				_lblCost.text = string.Format(MY_MATSH_NUM, _itemData.matsuDisp, _itemData.matsuFreeDisp);
			}
			else if(master.itemId == 1005)
			{
				_lblCost.text = string.Format(MY_COIN_NUM, _itemData.coinDisp);
			}
			else if(master.itemId == 1004)
			{
				_lblCost.text = string.Format(MY_CHERRY_NUM, _itemData.cherryDisp);
			}
			_lblCost.MakePixelPerfect();

			//消費アイテムのアイコンセット
			_consumeItemIcon.Init(_master.itemId);
			_consumeItemIcon.SetScale(0.28f, 0.28f);

			var consumeItemWidth = _consumeItemIcon.width;
			var consumeLabelWidth = _lblCost.width;
			// Centres the icon and label as one row. Example: an icon 40 wide and a label 160 wide
			// give a row of 200. The icon then sits at x -100 and the label at -100 + 40 + 10 =
			// -50, with a 10-unit gap.
			var rowWidth = consumeItemWidth + consumeLabelWidth;

			_consumeItemIcon.transform.localPosition = new Vector2(-rowWidth * 0.5f, 0);
			_lblCost.transform.localPosition = new Vector2(-rowWidth * 0.5f + consumeItemWidth + 10,-3);

			var triggers = GetComponentsInChildren<UIEventTrigger>();
			QUALARO_MovieClipBehaviour mc = null;
			for(int i=0; i < triggers.Length; ++i)
			{
				//GachaCategoryPage直下にいるEventTriggerがdailyの場合は次へ
				if(triggers[i].gameObject.name == "BtnPlay1dayGacha")
				{
					continue;
				}

				// The delegate calls OnTap by name. Its first parameter is bound to the trigger's
				// own GameObject, so OnTap can switch on the button name.
				var tapDelegate = new EventDelegate(this, "OnTap");
				var parameter = tapDelegate.parameters[0];
				parameter.obj = triggers[i].gameObject;
				// Clearing first replaces any handlers set up in the scene, so each trigger calls
				// only OnTap.
				triggers[i].onClick.Clear();
				triggers[i].onClick.Add(tapDelegate);

				mc = triggers[i].GetComponent<QUALARO_MovieClipBehaviour>();
				if(mc.gameObject.name == "BtnPlay1")
				{
					var _lblMC = GetMCBtnLabel(mc.movieClip);
					_lblMC.text = string.Format("{0}枚個", _master.use1);
				}
				else if(mc.gameObject.name == "BtnPlay10")
				{
					var _lblMC = GetMCBtnLabel(mc.movieClip);
					_lblMC.text = string.Format("{0}枚個", _master.use10);
				}
			}

			_SetBannerTexture();

			if(_dailyObj != null)
			{
				_btnPlay1day = _dailyObj.transform.Find("BtnPlay1dayGacha").GetComponent<UniSwfButton>();

				// Registers the page as an updater, so OnUpdate runs CheckGacha; only pages with a
				// daily object are registered.
				QualaroUnity.updateManager.AddUpdater(this, true, 100);

				var _lblMC = _btnPlay1day.movieClip.getChildByName("BtnMain").getChildByName("BtnMC").getChildByName<pumpkin.text.TextField>("text");
				_lblMC.text = string.Format("{0}個", _master.use99);
			}

			// NORMAL and TICKET masters also load a sub banner and need two finished loads. Every
			// other kind needs only the main banner.
			if(_master.kind == (int)GachaMaster.Type.NORMAL || _master.kind == (int)GachaMaster.Type.TICKET)
			{
				_SetSubBannerTexture();
				_imageSettedNeedCount = 2;
			}
			else
			{
				_imageSettedNeedCount = 1;
			}
		}

		public override void OnUpdate(float delta)
		{
			base.OnUpdate(delta);
			if(_checkGacha)
			{
				CheckGacha();
			}
		}

		//================================================================================
		// Imageセット完了しているか.
		//================================================================================
		public bool IsImageSetFinished()
		{
			// The comparison reads counters that the asynchronous load callbacks increment, so it
			// turns true only after those callbacks have run.
			return _imageSettedCount >= _imageSettedNeedCount;
		}

		void _SetBannerTexture()
		{
			_textureBg = transform.Find("TxtBG").GetComponent<UITexture>();
			var url = string.Format(URL.GACHA_BANNER_TEXTURE, _master.gachaId.ToString());
			QUALARO_ResourceLoader.Load(ResourceType.TEXTURE, url, (urlKey, resource) =>
			{
				_textureBg.mainTexture = resource as Texture2D;
				_textureBg.MakePixelPerfect();
				_imageSettedCount++;
			});
		}

		void _SetSubBannerTexture()
		{
			// Because of this guard, a PREMIUM master never loads a sub banner.
			if(_master.kind == (int)GachaMaster.Type.PREMIUM)
			{
				return;
			}

			_textureBgSub = transform.Find("TxtBGSub").GetComponent<UITexture>();
			var url = string.Format(URL.GACHA_BANNER_SUB_TEXTURE, _master.gachaId.ToString());
			QUALARO_ResourceLoader.Load(ResourceType.TEXTURE, url, (urlKey, resource) =>
			{
				// The loaded sub-banner texture is copied with Instantiate before it is assigned,
				// while the main banner uses the loaded texture directly.
				_textureBgSub.mainTexture = Instantiate(resource as Texture2D);
				_textureBgSub.MakePixelPerfect();
				_imageSettedCount++;
			});
		}
		//================================================================================
		// 開封を実行
		//================================================================================
		public override void OnTap(GameObject target)
		{
			AppTouch.instance.DisabledTouch(0.5f);
			base.OnTap(target);
			switch(target.name)
			{
				case "BtnPlay1":
					int gachaId = _master.gachaId;
					// During tutorial step 9, only a premium page responds. It swaps in the first
					// TUTORIAL master's id, advances the tutorial, and pulls once 0.2 seconds
					// later. At that step, taps on other pages are ignored. Outside step 9, a
					// single pull runs normally.
					if(!TutorialManager.isEnded && TutorialManager.currentSequenceNum == 9)
					{
						if(_master.kind == (int)GachaMaster.Type.PREMIUM)
						{
							// Touch stays locked during the 0.2-second delay and is unlocked just
							// before ExecGacha runs.
							QUALARO_TouchInterceptor.Lock();
							var masters = AppData.gachaData.GetGachaMasterByType(GachaMaster.Type.TUTORIAL);
							gachaId = masters[0].gachaId;
							TutorialManager.stepLock = false;
							TutorialManager.Step(-1);
							// The lambda captures the swapped gachaId, so the tutorial master is
							// pulled, not this page's own master.
							QUALARO_Action.CallWaitForSeconds(0.2f, () =>
							{	
								TutorialManager.HideHintAll();
								var cameraBack = GameObject.Find("TutorialWindow/CameraBack");

								if (cameraBack != null)
								{
									cameraBack.SetActive(false);
								}
								QUALARO_TouchInterceptor.Unlock();
								_gachaCategory.ExecGacha(gachaId, 1);
							});
						}
						else
						{
							return;
						}
					}
					else
					{
						_gachaCategory.ExecGacha(gachaId, 1);
					}
					break;
				case "BtnPlay10":
					// Ten-pulls and the detail page do nothing until the tutorial has ended.
					if(!TutorialManager.isEnded)
					{
						return;
					}
					_gachaCategory.ExecGacha(_master.gachaId, 10);
					break;
				case "BtnDetail":
					if(!TutorialManager.isEnded)
					{
						return;
					}
					_ShowWebView("http://www.yahoo.co.jp/");
					break;
			}
		}

		TextField GetMCBtnLabel(MovieClip mc)
		{
			// Walks the button's BtnMain, then BtnMC, then text child path to reach its label. The
			// daily-button label is reached through the same path.
			var btnMain = mc.getChildByName("BtnMain") as MovieClip;
			var btnMC = btnMain.getChildByName ("BtnMC") as MovieClip;
			return btnMC.getChildByName<pumpkin.text.TextField>("text");
		}

		/// <summary>
		/// Unlike SetUp, which uses the display properties, this uses the raw counts with caps.
		/// Example: 120000 paid and 500 free shows 99999 and 500. Coins are capped at 99999999 and
		/// cherries at 9999.
		/// </summary>
		public void UpdateDisplay()
		{
			if(_master.itemId == 1001)
			{
				if(_itemData.matsu > 99999 && _itemData.matsuFree > 99999)
				{
					_lblCost.text = string.Format(MY_MATSH_NUM, 99999, 99999);
				}
				else if(_itemData.matsu > 99999)
				{
					_lblCost.text = string.Format(MY_MATSH_NUM, 99999, _itemData.matsuFree);
				}
				else if(_itemData.matsuFree > 99999)
				{
					_lblCost.text = string.Format(MY_MATSH_NUM, _itemData.matsu, 99999);
				}
				else
				{
					_lblCost.text = string.Format(MY_MATSH_NUM, _itemData.matsu, _itemData.matsuFree);
				}
			}
			else if(_master.itemId == 1005)
			{
				if(_itemData.coin > 99999999)
				{
					_lblCost.text = string.Format(MY_COIN_NUM, 99999999);
				}
				else
				{
					_lblCost.text = string.Format(MY_COIN_NUM, _itemData.coin);
				}
			}
			else if(_master.itemId == 1004)
			{
				if(_itemData.cherry > 9999)
				{
					_lblCost.text = string.Format(MY_CHERRY_NUM, 9999);
				}
				else
				{
					_lblCost.text = string.Format(MY_CHERRY_NUM, _itemData.cherry);
				}
			}
		}

		//================================================================================
		// webview表示
		//================================================================================
		private void _ShowWebView(string urlStr)
		{
			// The detail URL is built from this page's gacha id padded to four digits, for example
			// 12 becomes "0012". The method's argument does not enter the URL.
			var url = string.Format(URL.GACHA_DETAIL_HTML, _master.gachaId.ToString("0000"));
			PluginManager.ShowWebView(url);
		}

		//チュートリアル用のGachaCategoryPageの再描画処理
		public void Redraw()
		{
			// Unity's object bool test skips textures that were never found or have been
			// destroyed. Only the main banner is moved back to (0, 130) before both are marked
			// dirty.
			if(_textureBg)
			{
				_textureBg.gameObject.SetPosition(0.0f, 130.0f);
				_textureBg.SetDirty();
			}

			if(_textureBgSub)
			{
				_textureBgSub.SetDirty();
			}
		}

		private void CheckGacha()
		{
			// If no discount info exists for kind 2, nothing changes and the check repeats on the
			// next update.
			var gachaDiscountInfo = AppData.gachaData.GetGachaDiscountInfoFromKind(2);
			if(gachaDiscountInfo != null)
			{
				// Any result other than -1 from the date-only comparison of the last daily run
				// against now disables the daily button and stops polling.
				if(QUALARO_DateUtil.CompareWithIgnoreTime(gachaDiscountInfo.lastExecDateVal, QualaroUnity.nowTime) != -1)
				{
					var _lblMC = _btnPlay1day.movieClip.getChildByName("BtnMain").getChildByName("BtnMC").getChildByName<pumpkin.text.TextField>("text");
					_lblMC.text = string.Format("{0}個", _master.use99);
					_btnPlay1day.Disabled(true);
					_lblMC = _btnPlay1day.movieClip.getChildByName("BtnMain").getChildByName("BtnMC").getChildByName<pumpkin.text.TextField>("text");
					_lblMC.text = string.Format("{0}個", _master.use99);
					_checkGacha = false;
				}
			}
		}
	}
}
