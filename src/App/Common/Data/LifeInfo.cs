using LitJson;

namespace App.Common.Data
{
	/// <summary>
	/// Lives (server user_life_info): life was exact at lifeUpdateTime, one comes back every 30 minutes
	/// up to 5; lifeInfinityTime ("yyyy-MM-dd HH:mm:ss", the epoch when none) starts 60 minutes of infinite lives.
	/// </summary>
	public class LifeInfo
	{
		public int life;
		public int lifeBack;
		public string lifeUpdateTime;
		public string lifeInfinityTime;

		public void SetData(JsonData data)
		{
			life = AppData.Int(data, "life");
			lifeBack = AppData.Int(data, "life_back");
			lifeUpdateTime = AppData.Str(data, "life_update_time");
			lifeInfinityTime = AppData.Str(data, "life_infinity_time");
		}
	}
}
