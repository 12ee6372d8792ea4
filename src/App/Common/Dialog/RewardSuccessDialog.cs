/*
 * Shows the result dialog after a reward is granted and plays the item-get sound. Shuffle and
 * retry use a second prefab with fixed congratulation texts, result and login bonus show the item
 * thumbnail with its name and count, and puzzle start leaves the prefab's content as is. Show
 * stores the delegate and fills the data before ShowDefault.
 */
using UnityEngine;
using App.Common.Data;
using App.Common.Display;
using App.Common.Global;
using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Utils;

namespace App.Common.Dialog
{
    public class RewardSuccessDialog : QUALARO_Dialog
    {
        [SerializeField] private ItemThumbnail _itemThumbnail = null;
        [SerializeField] UILabel _lblitem;
        
        public RewardSuccessDialog() { }

        /// <summary>
        /// noConnectFlag and continueFlag are accepted but not read here.
        /// </summary>
        public static RewardSuccessDialog Show(MtRewardType type, int itemId = -1, int num = -1, QUALARO_Window.WindowDelegate callback = null,
		                                       bool noConnectFlag = false, bool continueFlag = false)
        {
            GameObject go;
            
            if(type.Equals(MtRewardType.PUZZLE_SHUFFLE) || type.Equals(MtRewardType.PUZZLE_RETRY)){
                go = QUALARO_Resourcse.InstantiateObject("Prefabs/Dialog/Dialog_RewardSuccess2", QUALARO_Window.windowParent);
            }else{
                go = QUALARO_Resourcse.InstantiateObject("Prefabs/Dialog/Dialog_RewardSuccess", QUALARO_Window.windowParent);
            }
            
            RewardSuccessDialog dialog = go.GetComponent<RewardSuccessDialog>();
            dialog.windowDelegate = callback;
            dialog.SetData(type, itemId, num);
            dialog.ShowDefault();
            // The sound plays right after the dialog is shown, for every reward type.
            AppSound.PlaySE(AppSound.SEType.ItemGet);
            return dialog;
        }

        public void SetData(MtRewardType type, int itemId, int num)
        {
            _notChangePosition = false;
            // Counter word written after the number; item ids 1005 and 1006 get the alternate one.
            string singleName = "個";
            if (itemId == 1006 || itemId == 1005)
            {
                singleName = "枚";
            }
            
            // PUZZLE_START sets nothing, so the prefab's own texts stay.
            if (type.Equals(MtRewardType.PUZZLE_START))
            {
            }
            else if(type.Equals(MtRewardType.PUZZLE_SHUFFLE))
            {
                SetTitleText("やったね！");
                SetBodyText("シャッフルスタート！");
            }
            else if(type.Equals(MtRewardType.PUZZLE_RETRY))
            {
                SetTitleText("やったね！");
                SetBodyText("もう一回チャレンジ！");
            }
            else if (type.Equals(MtRewardType.PUZZLE_RESULT))
            {
                // The result and login-bonus branches are identical: with num = 3 the label reads
                // the item master's name, a line break, then "3" followed by the counter word. The
                // item id must exist in the item master, or master is used while unset.
                _itemThumbnail.Init(itemId);
                _itemThumbnail.SetScale(0.64f, 0.64f);
                
                SetTitleText("報酬GET！");
                ItemMaster master = AppData.itemData.GetMasterById(itemId);
                _lblitem.text = master.name + "\n" + num + singleName;
            }
            else if (type.Equals(MtRewardType.LOGIN_BONUS))
            {
                _itemThumbnail.Init(itemId);
                _itemThumbnail.SetScale(0.64f, 0.64f);
                
                SetTitleText("報酬GET！");
                ItemMaster master = AppData.itemData.GetMasterById(itemId);
                _lblitem.text = master.name + "\n" + num + singleName;
            }
        }
    }
}
