using Qualaro.Unity.Native.Object;

namespace Qualaro.Unity.Native.Module
{
    /// <summary>
    /// ネイティブ側から来るイベントのデリゲート
    /// </summary>
    /// <param name="param">パラメータ</param>
    public delegate void QUALARO_NativeEventDelegate(QUALARO_LinkObject param);
}
