namespace Qualaro.Unity.Net {
	public partial class QUALARO_NetConnection {
		/// <summary>Setup step results; SUCCESS has the number of API.Result.SUCCESS.</summary>
		public enum NetworkError {
			SUCCESS = 0,
			UNKNOWN,
		}
	}
}
