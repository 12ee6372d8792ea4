namespace Qualaro.Unity.Event
{
    /// <summary>
    /// イベント受信インターフェース
    /// </summary>
    public interface QUALARO_IEventReciever
    {
        /// <summary>
        /// イベント受信イベント
        /// </summary>
        /// <param name="e">イベント情報</param>
        void OnEvent(QUALARO_Event e);
    }
}
