namespace Qualaro.Unity.Event {
	/// <summary>An event posted through QUALARO_EventManager to the receivers of its key.</summary>
	public class QUALARO_Event {
		public string key { get; set; }
	}
}
