using LitJson;

namespace App.Common.Data
{
	public class LifeData
	{
		// empty (no times) until the server's arrives, so AppLife counts nothing meanwhile
		private LifeInfo _myInfo = new LifeInfo();

		public LifeInfo GetMyInfo()
		{
			return _myInfo;
		}

		public void SetMyLifeInfoFromJson(JsonData data)
		{
			_myInfo.SetData(data);
		}
	}
}
