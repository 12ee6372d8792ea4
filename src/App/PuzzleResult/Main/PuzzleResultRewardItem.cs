/*
 * Shows one reward as an item thumbnail beside a count label. Init sets the thumbnail for an item
 * id at half scale, and RepositionCountLabel then centers the pair horizontally. numLabel exposes
 * the label so callers can set the count text.
 */
namespace App.PuzzleResult.Main
{
    using UnityEngine;
    using Qualaro;
    using Qualaro.Unity.Base;
    using Qualaro.Unity.Display;
    using Qualaro.Unity.Display.Window;
    using Qualaro.Unity.Utils;
    using App.Common.Display;
    using App.Common.Factory;
    using App.Common.Controllers;
	using App.Common.Utils;

    public class PuzzleResultRewardItem : QUALARO_View
    {
        [SerializeField]
        ItemThumbnail _itemThumbnail = null;
        [SerializeField]
        private UILabel _lblCount = null;

        public UILabel numLabel
        {
            get { return _lblCount; }
        }
		int _itemId = -1;


        public void Init(int itemId)
        {
			_itemId = itemId;
			_itemThumbnail.Init (_itemId);
			_itemThumbnail.SetScale (0.5f, 0.5f);
        }

		public void RepositionCountLabel()
		{
			// With a thumbnail width of 100 and a label width of 60, the total is 160. The
			// thumbnail center goes to -80 + 50 = -30, and the label goes to x 20, the thumbnail's
			// right edge.
			float width = _itemThumbnail.width + _lblCount.width;
			_itemThumbnail.transform.localPosition = new Vector2(-(width/2) + _itemThumbnail.width/2,0);
			_lblCount.transform.localPosition = new Vector2(-(width/2) + _itemThumbnail.width, 0);
		}
    }
}
