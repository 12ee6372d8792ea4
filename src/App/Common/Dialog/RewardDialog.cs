/*
 * Builds the reward offer dialog for one MtRewardType. PUZZLE_START gets its own prefab and three
 * thumbnails for the current stage's start items. The other types share a prefab and only change
 * the title, plus a balloon offset for shuffle. The RewardBalloon is configured for the type in
 * every case, and SetRewardData can later pass it the actual item and count.
 */
using UnityEngine;
using App.Common.Data;
using App.Common.Display;
using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Utils;

namespace App.Common.Dialog
{
    public class RewardDialog : QUALARO_Dialog
    {
        [SerializeField] private RewardBalloon _rewardBalloon = null;
        [SerializeField] private ItemThumbnail[] _itemThumbnails = null;
        
        public RewardDialog() { }

        /// <summary>
        /// The type picks the prefab before SetData runs, so a PUZZLE_START dialog always gets the
        /// layout with the three start-item thumbnails.
        /// </summary>
        public static RewardDialog Show(MtRewardType type, QUALARO_Window.WindowDelegate callback = null)
        {
            string adress = type.Equals(MtRewardType.PUZZLE_START)
                ? "Prefabs/Dialog/Dialog_RewardPuzzleStart"
                : "Prefabs/Dialog/Dialog_Reward";
            GameObject go = QUALARO_Resourcse.InstantiateObject(adress, QUALARO_Window.windowParent);
            RewardDialog dialog = go.GetComponent<RewardDialog>();
            dialog.windowDelegate = callback;
            dialog.SetData(type);
            dialog.ShowDefault();
            return dialog;
        }

        /// <summary>
        /// The PUZZLE_START branch reads the current puzzle's season, episode and stage ids from
        /// AppData.puzzleLocalData, so that data must describe the stage being started.
        /// </summary>
        public void SetData(MtRewardType type)
        {
            if (type.Equals(MtRewardType.PUZZLE_START))
            {
                PuzzleLocalData data = AppData.puzzleLocalData;
                StageRewardMaster master = AppData.mapData.GetEpisodeStageRewardMastersFromId(data.seasonId, data.episodeId, data.stageId);
                // Needs at least three thumbnails in _itemThumbnails, one for each start item of
                // the stage reward master.
                _itemThumbnails[0].Init(master.startItem1);
                _itemThumbnails[1].Init(master.startItem2);
                _itemThumbnails[2].Init(master.startItem3);
                _itemThumbnails[0].SetScale(0.64f, 0.64f);
                _itemThumbnails[1].SetScale(0.64f, 0.64f);
                _itemThumbnails[2].SetScale(0.64f, 0.64f);
                _rewardBalloon.SetData(type);
            }
            else
            {
                if (type.Equals(MtRewardType.PUZZLE_SHUFFLE))
                {
                    // For PUZZLE_SHUFFLE the CmBalloon child is moved 1 unit up; types not listed
                    // keep the prefab's title.
                    SetTitleText("シャッフルチャンス");
                    
                    Transform tf = transform.Find("ContentRoot/CmBalloon");
                    tf.localPosition = new Vector2(tf.localPosition.x, tf.localPosition.y + 1f);
                }
                else if (type.Equals(MtRewardType.PUZZLE_RETRY))
                {
                    SetTitleText("今だけ！チャンス！");
                }
                else if (type.Equals(MtRewardType.LOGIN_BONUS))
                {
                    SetTitleText("コインをGETしよう");
                }
                _rewardBalloon.SetData(type);
            }
        }

        /// <summary>
        /// Passes the granted item and count to the balloon; it is not called by Show.
        /// </summary>
        public void SetRewardData(int itemId , int num)
        {
            _rewardBalloon.SetRewardData(itemId, num);
        }
    }
}
