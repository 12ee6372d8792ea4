using UnityEngine;
using System.Collections;
using System;

namespace Qualaro.Unity.Utils
{
    /// <summary>
    /// シーン読み込みアニメーションの振る舞いを規定するインターフェース
    /// </summary>
    public interface QUALARO_ISceneLoadAnimator
    {
        /// <summary>
        /// 現在シーンの退場アニメーションを再生
        /// </summary>
        /// <param name="callback">アニメーション終了後コールバック</param>
        /// <returns>コルーチン</returns>
        IEnumerator SceneOutAnimation(Action callback = null);

        /// <summary>
        /// 必要に応じてシーン切り替えアニメーションを変更する
        /// </summary>
        /// <param name="callback">終了時のコールバック</param>
        /// <returns>コルーチン</returns>
        IEnumerator CheckSwitchLevelBefore(Action callback = null);

        /// <summary>
        /// 次のシーンのロード中アニメーションのセット
        /// </summary>
        /// <returns>コルーチン</returns>
        IEnumerator SetLoadingAnimation();

        /// <summary>
        /// シーン入場アニメーション
        /// </summary>
        /// <returns>コルーチン</returns>
        IEnumerator SceneInAnimation();
    }
}
