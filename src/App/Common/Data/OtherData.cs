/*
 * Holds lists of masters and reward items read from server JSON arrays, and hands out rows by key.
 * Each setter clears its list before filling it, so a reply replaces the earlier rows instead of
 * adding to them. Lookups search the list in order and return the first match, or null when
 * nothing matches. The review master is a single object, built new on each call, not a list.
 */
using System.Collections.Generic;
using LitJson;

namespace App.Common.Data
{
	/// <summary>Fixed texts and the items of the last reward claim.</summary>
	public class OtherData
	{
		private List<FixedPhraseMaster> _fixedPhraseMasters = new List<FixedPhraseMaster>();
		private List<RewardRecieveItem> _rewardItems = new List<RewardRecieveItem>();
		private ReviewMaster _reviewMaster;
		private List<AdvertmentMaster> _advertmentMasters = new List<AdvertmentMaster>();

		public void SetFixedPhraseMastersFromJson(JsonData data)
		{
			_fixedPhraseMasters.Clear();
			for (int i = 0; i < data.Count; i++)
			{
				FixedPhraseMaster master = new FixedPhraseMaster();
				master.SetData(data[i]);
				_fixedPhraseMasters.Add(master);
			}
		}

		public void SetAdvertmentMastersFromJson(JsonData data)
		{
			_advertmentMasters.Clear();
			for (int i = 0; i < data.Count; i++)
			{
				AdvertmentMaster master = new AdvertmentMaster();
				master.SetData(data[i]);
				_advertmentMasters.Add(master);
			}
		}

		public AdvertmentMaster GetAdvertmentMaster(int advertmentId)
		{
			return _advertmentMasters.Find(master => master.advertmentId == advertmentId);
		}

		public FixedPhraseMaster GetFixedPhraseMaster(FixedPhraseMaster.Type type, int num)
		{
			// Both the type, compared as its int value, and num must match; if two rows share a
			// pair, the earlier row wins.
			return _fixedPhraseMasters.Find(master => master.type == (int)type && master.num == num);
		}

		/// <summary>Replaces the items of the previous claim.</summary>
		public void SetRewardItemsFromJson(JsonData data)
		{
			_rewardItems.Clear();
			for (int i = 0; i < data.Count; i++)
			{
				RewardRecieveItem item = new RewardRecieveItem();
				item.SetData(data[i]);
				_rewardItems.Add(item);
			}
		}

		public List<RewardRecieveItem> GetRewardRecieveItems()
		{
			// The held list itself is returned, so the next SetRewardItemsFromJson clears and
			// refills what callers already hold.
			return _rewardItems;
		}

		/// <summary>The review reward, the first row of review_mst.</summary>
		public void SetReviewMaterFromJson(JsonData data)
		{
			_reviewMaster = new ReviewMaster();
			// Only the first row is read and any later rows are ignored; a new object replaces the
			// old one instead of updating it.
			_reviewMaster.SetData(data[0]);
		}

		public ReviewMaster GetReveiwMaster()
		{
			// Null until SetReviewMaterFromJson has run.
			return _reviewMaster;
		}
	}
}
