namespace App.Common.Data
{
	/// <summary>A stage's achievement as the server stores it: 1, 11 or 111 for one, two or three stars.</summary>
	public enum AchivementType
	{
		CLEAR = 1,
		COMPLETE = 11,
	}
}
