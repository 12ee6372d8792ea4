namespace App.Common.Data
{
	public partial class ItemData
	{
		/// <summary>All the player's jewels, paid (1001) and free (1002).</summary>
		public int matsuTotal
		{
			get { return _Num(1001) + _Num(1002); }
		}

		public bool IsEnough(int itemId, int count)
		{
			return _Num(itemId) >= count;
		}

		/// <summary>The count kept on the device while a stage is played (sent later by UpdateItemsLocalData).</summary>
		public void UpdateInfoById(int itemId, int num)
		{
			ItemInfo info = GetInfoById(itemId);
			if (info == null)
			{
				info = new ItemInfo { itemId = itemId };
				_infos.Add(info);
			}
			info.num = num;
		}

		private int _Num(int itemId)
		{
			ItemInfo info = GetInfoById(itemId);
			return info == null ? 0 : info.num;
		}
	}
}
