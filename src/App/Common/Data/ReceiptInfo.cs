namespace App.Common.Data
{
	/// <summary>A store purchase not yet accepted by the server: the shop_mst num, the store's receipt JSON and its status.</summary>
	public class ReceiptInfo
	{
		public int num;
		public string receipt;
		public int status;
	}
}
