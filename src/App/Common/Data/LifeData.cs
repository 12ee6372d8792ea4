using LitJson;

namespace App.Common.Data
{
	public class LifeData
	{
		private LifeInfo _myInfo;

		public LifeInfo GetMyInfo()
		{
			return _myInfo;
		}

		public void SetMyLifeInfoFromJson(JsonData data)
		{
			if (_myInfo == null)
				_myInfo = new LifeInfo();
			_myInfo.SetData(data);
		}
	}
}
