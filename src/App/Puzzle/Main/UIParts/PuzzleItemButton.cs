/*
 * Shows one item's remaining count and posts a "use_item" event when tapped. Init caches the item
 * master, the count label, its background sprite and the start position. UpdateItemValueText
 * reloads _itenInfo and redraws the count, so it must run before the first tap, which reads
 * _itenInfo.
 */
using UnityEngine;

using Qualaro.Unity.Display;
using Qualaro.Unity.Event;
using App.Common.Global;
using App.Common.Data;


namespace App.Puzzle.Main.UIParts
{
	/// <summary>パズル:アイテム選択ボタン.</summary>
	public class PuzzleItemButton : QUALARO_View
    {
        private App.Common.Data.ItemMaster _itemMaster;
		private ItemInfo _itenInfo;
		private UILabel _lblItemVlaue;
		private UISprite _sprBg;

        private Vector2 _defaultPosition = Vector2.zero;
        

		public PuzzleItemButton(){}

		
        public void Init(App.Common.Data.ItemMaster data)
        {
        	_itemMaster = data;
            _lblItemVlaue = transform.Find("LblValue").GetComponent<UILabel>();
            _sprBg = transform.Find("SprValueBg").GetComponent<UISprite>();
            _defaultPosition = transform.localPosition;
        }
        
        public override void OnTap(GameObject target)
        {
        	// 	二度押し防止
			QUALARO_SingletonMonoBehaviour<App.Common.Global.AppTouch>.instance.DisabledTouch(0.5f);
			base.OnTap(target);

			// Item ids 205 and 206 post "support" as the effect type; every other id posts
			// "break".
			var effectType = (_itenInfo.itemId == 205 || _itenInfo.itemId == 206) ? "support" : "break";

			QUALARO_EventManager.GetDefault().Post(PuzzleEvent.Create("use_item", null, _itenInfo.itemId, effectType, this));
        }

        public void UpdateItemValueText()
        {
        	if (_itemMaster == null){
        		return;
        	}

			_itenInfo = AppData.itemData.GetInfoById(_itemMaster.itemId);
			// The count shown is capped at 999, so the label never has more than three digits.
			var shownCount = System.Math.Min(999, _itenInfo.num);
			_lblItemVlaue.text = shownCount.ToString();
			// The background sprite is chosen by digit count; a count of 42 selects
			// "20_item_number_box_2".
			_sprBg.spriteName = "20_item_number_box_" + _lblItemVlaue.text.Length;
			_sprBg.MakePixelPerfect();
        }

		public void Display(bool value)
		{
			// Only true restores the cached position; false leaves the button where it is.
			if (value){
            	transform.localPosition = _defaultPosition;
			}
		}
	}
}
