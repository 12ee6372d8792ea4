/*
 * Keeps the shop entries from server JSON, and one store receipt persisted through AppData under a
 * fixed key.
 */
using System.Collections.Generic;
using LitJson;

namespace App.Common.Data
{
	/// <summary>The shop's entries and the store purchase waiting for the server.</summary>
	public class ShopData
	{
		private const string RECEIPT_KEY = "__Saved_Receipt_Info__";

		private List<ShopMaster> _masters = new List<ShopMaster>();

		public void SetMastersFromJson(JsonData data)
		{
			_masters.Clear();
			for (int i = 0; i < data.Count; i++)
			{
				ShopMaster master = new ShopMaster();
				master.SetData(data[i]);
				_masters.Add(master);
			}
		}

		public List<ShopMaster> GetShopMasterByItemId(int shopKind, int itemId)
		{
			// Returns every entry that matches both kind and item, in server order, or an empty
			// list when none matches.
			return _masters.FindAll(master => master.shopKind == shopKind && master.itemId == itemId);
		}

		/// <summary>Kept across restarts; null when none.</summary>
		public ReceiptInfo GetSavedReceiptInfo()
		{
			return AppData.Load<ReceiptInfo>(RECEIPT_KEY);
		}

		public void SetSavedReceiptInfo(ReceiptInfo info)
		{
			// Writes under the same key that GetSavedReceiptInfo reads back.
			AppData.Save(RECEIPT_KEY, info);
		}
	}
}
