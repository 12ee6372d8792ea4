namespace Qualaro.Unity.Media
{
	/// <summary>
	/// AFWオーディオデリゲート
	/// </summary>
	public delegate void QUALARO_AudioDelegate(QUALARO_AudioEventType type, QUALARO_AudioEventTarget target);
}
