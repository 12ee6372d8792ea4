/*
 * Adds one lottery holder, get-only, which Init does not replace.
 */
namespace App.Common.Data
{
	public partial class AppData
	{
		public static GachaData gachaData { get; } = new GachaData();
	}
}
