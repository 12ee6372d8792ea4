/*
 * Fills one message label, either with a fixed line per reward type or with an item's name and
 * count.
 */
using UnityEngine;
using App.Common.Data;

namespace App.Common.Display
{
	/// <summary>The balloon of a rewarded video offer: what watching the video gives.</summary>
	public class RewardBalloon : MonoBehaviour
	{
		[SerializeField] private UILabel _lblMessage;

		public void SetData(MtRewardType type)
		{
			switch (type)
			{
				case MtRewardType.PUZZLE_START: _lblMessage.text = "動画を見てアイテムを持ってスタート！"; break;
				case MtRewardType.PUZZLE_SHUFFLE: _lblMessage.text = "動画を見てシャッフル！"; break;
				case MtRewardType.PUZZLE_RETRY: _lblMessage.text = "動画を見てもう一回チャレンジ！"; break;
				// Any other reward type gets the generic line.
				default: _lblMessage.text = "動画を見て報酬をもらおう！"; break;
			}
		}

		public void SetRewardData(int itemId, int num)
		{
			ItemMaster master = AppData.itemData.GetMasterById(itemId);
			// An unknown item id leaves the name empty; count 3 then shows " 3個".
			_lblMessage.text = "動画を見て\n" + (master != null ? master.name : string.Empty) + " " + num + "個もらおう！";
		}
	}
}
