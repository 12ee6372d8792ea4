using UnityEngine;

namespace Qualaro.Unity.Interface
{
    /// <summary>
    /// フレーム更新インターフェース
    /// </summary>
    public interface QUALARO_IUpdatable
    {
        /// <summary>
        /// フレーム更新
        /// </summary>
        /// <param name="delta">前回のフレーム更新からの経過時間</param>
        void OnUpdate(float delta);

        /// <summary>
        /// 一定間隔(Unityの機能。環境設定の「Time.fixedDeltaTime」で設定した間隔)でフレーム更新
        /// </summary>
        /// <param name="delta">前回のフレーム更新からの経過時間</param>
        void OnFixedUpdate(float delta);
    }
}
