/*
 * Adds currency counts read from the held items, and text forms of them capped for display.
 */
namespace App.Common.Data
{
	public partial class ItemData
	{
		public int cherry { get { return _Num(1004); } }
		public int matsu { get { return _Num(1001); } }
		public int matsuFree { get { return _Num(1002); } }

		public string coinDisp { get { return _Disp(coin, 99999999); } }
		public string cherryDisp { get { return _Disp(cherry, 9999); } }
		public string matsuDisp { get { return _Disp(matsu, 99999); } }
		public string matsuFreeDisp { get { return _Disp(matsuFree, 99999); } }

		/// <summary>
		/// Only the shown text is capped, e.g. 123456789 coins give "99999999"; the count itself is
		/// left unchanged.
		/// </summary>
		private static string _Disp(int num, int max)
		{
			return System.Math.Min(num, max).ToString();
		}
	}
}
