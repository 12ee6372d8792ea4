/*
 * Stores, per lottery type, the highest lottery id the player has seen under the PlayerPrefs key
 * "LatestGachaTab" plus the type name. A tab gets its badge when any lottery of its type has a
 * higher id.
 */
using UnityEngine;
using App.Common.Data;

namespace App.Common.Utils
{
	/// <summary>The gacha tabs' "new" badges: a tab has one while it lists a lottery newer than the newest page the player has seen.</summary>
	public static partial class LatestInformation
	{
		public static bool NeedsDisplayGachaTabNormal() { return _NeedsGachaTab(GachaMaster.Type.NORMAL); }
		/// <summary>
		/// The cherry tab is the TICKET type, so its key is "LatestGachaTabTICKET".
		/// </summary>
		public static bool NeedsDisplayGachaTabCherry() { return _NeedsGachaTab(GachaMaster.Type.TICKET); }
		public static bool NeedsDisplayGachaTabPremium() { return _NeedsGachaTab(GachaMaster.Type.PREMIUM); }
		public static void UpdateGachaTabNormal(int gachaId) { _UpdateGachaTab(GachaMaster.Type.NORMAL, gachaId); }
		public static void UpdateGachaTabCherry(int gachaId) { _UpdateGachaTab(GachaMaster.Type.TICKET, gachaId); }
		public static void UpdateGachaTabPremium(int gachaId) { _UpdateGachaTab(GachaMaster.Type.PREMIUM, gachaId); }

		private static bool _NeedsGachaTab(GachaMaster.Type type)
		{
			// A missing key reads as 0, so any lottery with a positive id shows the badge.
			int seen = PlayerPrefs.GetInt("LatestGachaTab" + type, 0);
			return AppData.gachaData.GetGachaMasterByType(type).Exists(m => m.gachaId > seen);
		}

		private static void _UpdateGachaTab(GachaMaster.Type type, int gachaId)
		{
			// The stored id is only raised: with 12 stored, 10 leaves 12 and 15 stores 15.
			if (gachaId > PlayerPrefs.GetInt("LatestGachaTab" + type, 0))
			{
				PlayerPrefs.SetInt("LatestGachaTab" + type, gachaId);
				PlayerPrefs.Save();
			}
		}
	}
}
