namespace App.Common.Global
{
	/// <summary>What an ad reports back: result 0 when it did its part (loaded, or watched to the end), 1 when not.</summary>
	public class AdsEventArgs : System.EventArgs
	{
		public int result;
	}
}
