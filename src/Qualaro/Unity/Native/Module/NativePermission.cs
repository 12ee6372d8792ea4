namespace Qualaro.Unity.Native.Module
{
    /// <summary>
    /// Android固有の許可を受ける権限
    /// </summary>
    public enum NativePermission
    {
        /// <summary>
        /// EXTERNAL_STORAGEへの読み込み権限
        /// </summary>
        READ_EXTERNAL_STORAGE
    }
}
