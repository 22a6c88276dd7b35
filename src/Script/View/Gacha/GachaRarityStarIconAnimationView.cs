/*
 * Loads the result-star prefab under a parent and keeps the TweenAlpha of its additive star child.
 * PlayFlashing plays that tween forward, so CreateInstance must be used first to fill the tween
 * reference.
 */
using UnityEngine;
using App.Define.Resource;

namespace App.View.Gacha
{
    /// <summary>
    /// ガチャ結果レアリティ星アイコンアニメーションビュー
    /// </summary>
    sealed class GachaRarityStarIconAnimationView : MonoBehaviour
    {
        // 操作定義
        enum Controls
        {
            // 星スプライト
            [StringValue("StarAdditive")] SartAdditive,
        }

        // プレハブパス
        private static readonly string PrefabPath = PrefabDirectoryPath.ViewGacha.StringValue() + typeof(GachaRarityStarIconAnimationView).Name;

        // TweenAlpha
        TweenAlpha tweenAlphaAdditive;

        /// <summary>
        /// インスタンスの生成
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        internal static GachaRarityStarIconAnimationView CreateInstance(GameObject parent)
        {
            var prefab = Resources.Load<GameObject>(PrefabPath);
            var view = NGUITools.AddChild(parent, prefab);
            view.name = typeof(GachaRarityStarIconAnimationView).Name;
            var result = view.GetComponent<GachaRarityStarIconAnimationView>();
            // The tween is found on the StarAdditive child. It is cached here because PlayFlashing
            // uses it without checking for null.
            result.tweenAlphaAdditive = view.GetChildComponent<TweenAlpha>(Controls.SartAdditive);
            return result;
        }

        /// <summary>
        /// キャラアイコンキラキラ演出
        /// </summary>
        internal void PlayFlashing()
        {
            // PlayForward runs the tween from its current state toward its end value.
            tweenAlphaAdditive.PlayForward();
        }
    }
}
