/*
 * Shows the review reward dialog: an item thumbnail plus a quantity drawn as one digit sprite per
 * decimal digit and a multiplication sign, with a title and body text. Show instantiates the
 * prefab, stores the delegate and fills the data before ShowDefault, so the content is set when
 * the window appears.
 */
using UnityEngine;
using App.Common.Display;
using App.Common.Data;
using Qualaro.Unity.Utils;
using Qualaro.Unity.Base;
using Qualaro.Unity.Display.Window;
using App.Common.Global;

namespace App.Common.Dialog
{
    public class ReviewRewardDialog : QUALARO_Dialog
    {
        [SerializeField] private ItemThumbnail _itemThumbnail = null;

        [SerializeField]
        private GameObject _contentRootInReviewRewadDialog;
        [SerializeField]
        private GameObject _camera;
        
        public ReviewRewardDialog() { }

        /// <summary>
        /// noConnectFlag and continueFlag are accepted but not read here.
        /// </summary>
        public static ReviewRewardDialog Show(string title, string body,
                                              int itemId = -1, int num = -1,
                                              QUALARO_Window.WindowDelegate callback = null,
                                              bool noConnectFlag = false, bool continueFlag = false)
        {
            GameObject go = QUALARO_Resourcse.InstantiateObject("Prefabs/Dialog/Dialog_ReviewReward", QUALARO_Window.windowParent);
            ReviewRewardDialog dialog = go.GetComponent<ReviewRewardDialog>();
            dialog.SetNotChangePosition(false);
            dialog.windowDelegate = callback;
            dialog.SetData(title, body, itemId, num);
            dialog.ShowDefault();
            return dialog;
        }

        /// <summary>
        /// The prefab under _contentRoot needs children named "ItemCount1", "ItemCount10",
        /// "ItemCount100" and so on, one for each power of ten up to one above the digit count; a
        /// missing child makes Find return null and the call throws.
        /// </summary>
        public void SetData(string title, string body, int itemId, int num)
        {
            _itemThumbnail.Init(itemId);
            _itemThumbnail.SetScale(0.64f, 0.64f);
            
            string numStr = string.Empty + num;
            int numLength = numStr.Length;
            string digitSprite;
            string childName;

            // Digit i goes to the child named by its place value, most significant first. For num
            // = 25, "90_2" goes to "ItemCount10" and "90_5" to "ItemCount1"; Math.Pow returns a
            // double, but 10.0 prints as "10", so the names match.
            for (int i = 0; i < numLength; i++)
            {
                digitSprite = "90_" + numStr.Substring(i, 1);
                childName = "ItemCount" + System.Math.Pow(10, numLength - i - 1);
                _contentRoot.transform.Find(childName).gameObject.SetActive(true);
                _contentRoot.transform.Find(childName).gameObject.GetComponent<UISprite>().spriteName = digitSprite;
            }

            //追加（×）
            digitSprite = "90_x";
            // The multiplication sign uses the next place up; for num = 25 that is "ItemCount100",
            // moved 3 units left from its current local position on each call.
            childName = "ItemCount" + System.Math.Pow(10, numLength);
            
            Vector3 v = _contentRoot.transform.Find(childName).localPosition;
            v.x -= 3.0f;
            _contentRoot.transform.Find(childName).localPosition = v;
            _contentRoot.transform.Find(childName).gameObject.SetActive(true);
            _contentRoot.transform.Find(childName).gameObject.GetComponent<UISprite>().spriteName = digitSprite;
            
            SetTitleText(title);
            SetBodyText(body);
        }
    }
}
