namespace App.Common.Data
{
	public partial class ItemData
	{
		/// <summary>The player's coins (item 1005).</summary>
		public int coin
		{
			get { return _Num(1005); }
		}
	}
}
