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

		/// <summary>The puzzle items' counts held now, where the counts kept on the device start.</summary>
		public ItemContinueInfo CurrentContinueInfo()
		{
			return new ItemContinueInfo { item201Num = _Num(201), item202Num = _Num(202), item203Num = _Num(203), item204Num = _Num(204), item205Num = _Num(205), item206Num = _Num(206) };
		}

		private int _Num(int itemId)
		{
			ItemInfo info = GetInfoById(itemId);
			return info == null ? 0 : info.num;
		}
	}
}
