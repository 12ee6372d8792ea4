/*
 * Parses the lottery masters and the daily-draw records from one reply, then the last draw's
 * results from another. SetFromJson empties and refills both lists, so each call holds only the
 * latest reply. The lookups give the first match or null, or every match by kind.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Qualaro.Utils;

namespace App.Common.Data
{
	/// <summary>When a lottery kind's daily draw was last used (gacha_discount_info).</summary>
	public class GachaDiscountInfo
	{
		public int kind;
		public DateTime lastExecDateVal;
	}

	/// <summary>The lotteries, the daily draws' last use and the characters of the last draw (characterId, isNew).</summary>
	public class GachaData
	{
		private List<GachaMaster> _masters = new List<GachaMaster>();
		private List<GachaDiscountInfo> _discountInfos = new List<GachaDiscountInfo>();

		/// <summary>
		/// SetResultsFromJson assigns a new list, so a list handed out earlier still holds the
		/// previous draw.
		/// </summary>
		public List<KeyValuePair<int, bool>> results { get; private set; } = new List<KeyValuePair<int, bool>>();

		public void SetFromJson(JsonData data)
		{
			_masters.Clear();
			for (int i = 0; i < data["gacha_mst"].Count; i++)
			{
				GachaMaster master = new GachaMaster();
				master.SetData(data["gacha_mst"][i]);
				_masters.Add(master);
			}
			_discountInfos.Clear();
			JsonData rows = data["gacha_discount_info"];
			for (int i = 0; i < rows.Count; i++)
			{
				// last_exec_date arrives as text and is turned into a DateTime by
				// QUALARO_DateUtil.
				_discountInfos.Add(new GachaDiscountInfo { kind = AppData.Int(rows[i], "kind"), lastExecDateVal = QUALARO_DateUtil.DateStringToDateTime(AppData.Str(rows[i], "last_exec_date")) });
			}
		}

		public void SetResultsFromJson(JsonData data)
		{
			results = new List<KeyValuePair<int, bool>>();
			for (int i = 0; i < data.Count; i++)
			{
				// Only the text "1" marks a character as new. A missing flag gives null and counts
				// as not new.
				results.Add(new KeyValuePair<int, bool>(AppData.Int(data[i], "character_id"), AppData.Str(data[i], "new_flg") == "1"));
			}
		}

		public GachaMaster GetGachaMasterById(int gachaId)
		{
			return _masters.Find(m => m.gachaId == gachaId);
		}

		public List<GachaMaster> GetGachaMasterByType(GachaMaster.Type type)
		{
			// kind is held as an int, so the enum is cast, e.g. PREMIUM is 2.
			return _masters.FindAll(m => m.kind == (int)type);
		}

		public GachaDiscountInfo GetGachaDiscountInfoFromKind(int kind)
		{
			return _discountInfos.Find(d => d.kind == kind);
		}
	}
}
