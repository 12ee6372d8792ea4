using LitJson;

namespace App.Common.Data
{
	/// <summary>
	/// A shop entry (shop_mst): itemCount of itemId for price of priceItemId. shopKind 1 coins for jewels,
	/// 2 the puzzle's items, 3 lives and the continue item (301), 4 jewels for money (productId, price in yen).
	/// </summary>
	public class ShopMaster
	{
		public int shopKind;
		public int num;
		public int itemId;
		public int itemCount;
		public int priceItemId;
		public int price;
		public string productId;

		public void SetData(JsonData data)
		{
			shopKind = AppData.Int(data, "shop_kind");
			num = AppData.Int(data, "num");
			itemId = AppData.Int(data, "item_id");
			itemCount = AppData.Int(data, "item_count");
			priceItemId = AppData.Int(data, "price_item_id");
			price = AppData.Int(data, "price");
			productId = AppData.Str(data, "product_id");
		}
	}
}
