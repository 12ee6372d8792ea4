using System.Collections.Generic;
using LitJson;

namespace App.Common.Data
{
	/// <summary>The player's items and currencies (1001 paid jewels, 1002 free jewels, 1004 cherries, 1005 coins) and the item masters.</summary>
	public partial class ItemData
	{
		private const string CONTINUE_KEY = "__Item_Continue_Info__";

		private List<ItemInfo> _infos = new List<ItemInfo>();
		private List<ItemMaster> _masters = new List<ItemMaster>();
		private List<ItemGroupMaster> _groupMasters = new List<ItemGroupMaster>();
		private List<StarGetItem> _starItems = new List<StarGetItem>();
		private List<FirstClearItem> _firstClearItems = new List<FirstClearItem>();

		/// <summary>Kept across restarts until set to null.</summary>
		public ItemContinueInfo continueItemInfoData {
			get { return AppData.Load<ItemContinueInfo>(CONTINUE_KEY); }
			set { AppData.Save(CONTINUE_KEY, value); }
		}

		/// <summary>Updates the rows given and keeps the others.</summary>
		public void SetInfosFromJson(JsonData data)
		{
			for (int i = 0; i < data.Count; i++)
			{
				int itemId = AppData.Int(data[i], "item_id");
				ItemInfo info = GetInfoById(itemId);
				if (info == null)
				{
					info = new ItemInfo();
					_infos.Add(info);
				}
				info.SetData(data[i]);
			}
		}

		public ItemInfo GetInfoById(int itemId)
		{
			return _infos.Find(info => info.itemId == itemId);
		}

		public void SetMastersFromJson(JsonData data)
		{
			_masters.Clear();
			for (int i = 0; i < data.Count; i++)
			{
				ItemMaster master = new ItemMaster();
				master.SetData(data[i]);
				_masters.Add(master);
			}
		}

		public ItemMaster GetMasterById(int itemId)
		{
			return _masters.Find(master => master.itemId == itemId);
		}

		/// <summary>item_group_mst read from the master file.</summary>
		public void SetGroupMastersFromSql(DataTable data)
		{
			_groupMasters.Clear();
			foreach (DataRow row in data.Rows)
			{
				ItemGroupMaster master = new ItemGroupMaster();
				master.SetData2(row);
				_groupMasters.Add(master);
			}
		}

		public ItemGroupMaster GetGroupMasterByIdAndNum(int groupId, int num)
		{
			return _groupMasters.Find(master => master.itemGroupId == groupId && master.num == num);
		}

		/// <summary>What each star of the last cleared stage gave.</summary>
		public void SetStarGetItem(JsonData data)
		{
			_starItems.Clear();
			for (int i = 0; i < data.Count; i++)
			{
				StarGetItem item = new StarGetItem();
				item.SetData(data[i]);
				_starItems.Add(item);
			}
		}

		public List<StarGetItem> GetStarItemData()
		{
			return _starItems;
		}

		/// <summary>What the last stage's first clear gave (empty when it was not the first).</summary>
		public void SetFirstClear(JsonData data)
		{
			_firstClearItems.Clear();
			for (int i = 0; i < data.Count; i++)
			{
				FirstClearItem item = new FirstClearItem();
				item.SetData(data[i]);
				_firstClearItems.Add(item);
			}
		}

		public List<FirstClearItem> GetFirstClearItemData()
		{
			return _firstClearItems;
		}

		public void DeleteFirstClearItemData()
		{
			_firstClearItems.Clear();
		}
	}
}
