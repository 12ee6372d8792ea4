/*
 * Shows one clear reward row. SetItem stores the item id and sets the thumbnail, and SetClearBonus
 * fills the two captions and the count.
 */
namespace App.PuzzleResult.Main
{
    using UnityEngine;
    using Qualaro;
    using Qualaro.Unity.Base;
    using Qualaro.Unity.Display;
    using Qualaro.Unity.Utils;
    using App.Common.Display;
    using App.Common.Controllers;

    public class PuzzleResultItem : QUALARO_MonoBehaviour
    {
        [SerializeField]
        private ItemThumbnail _sprCoin;
        [SerializeField]
        private UILabel _lblClearBonus;
        [SerializeField]
        private UILabel _lblClearBonusS;
        [SerializeField]
        private UILabel _lblItemCnt;

        private int _itemId = -1;

        public void SetItem(int itemId)
        {
            _itemId = itemId;
            _sprCoin.Init (itemId);
        }

        public void SetClearBonus(string text, string textS, int num)
        {
            // The counter word depends on the stored id, so call SetItem first. Item 1005 shows
            // counts like 5枚, and any other id, including the unset -1, shows 5個.
            string suffix = _itemId == 1005 ? "{0}枚" : "{0}個";

            _lblClearBonus.text = text;
            _lblClearBonusS.text = textS;
            _lblItemCnt.text = string.Format(suffix, num);
        }
    }
}
