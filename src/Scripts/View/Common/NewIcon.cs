/*
 * Creates a NEW badge from its prefab under a parent, sized and layered by the caller, and returns
 * its NewIcon component.
 */
using App.Define.Resource;
using UnityEngine;

namespace App.View.Common
{
    /// <summary>
    /// 「NEW」アイコン.
    /// </summary>
    public sealed class NewIcon : MonoBehaviour
    {
        private static readonly string PrefabPath = PrefabDirectoryPath.ViewCommon.StringValue() + typeof(NewIcon).Name;

        /// <summary>
        /// 親の下にアイコンを作る
        /// </summary>
        /// <param name="parent">親</param>
        /// <param name="depth">ウィジェットの深度</param>
        /// <param name="scale">大きさ</param>
        public static NewIcon CreateInstance(GameObject parent, int depth, float scale)
        {
            var go = NGUITools.AddChild(parent, Resources.Load<GameObject>(PrefabPath));
            go.name = typeof(NewIcon).Name;
            // Only x and y are scaled and z stays 1, e.g. a scale of 0.5 gives (0.5, 0.5, 1).
            go.transform.localScale = new Vector3(scale, scale, 1f);
            var widget = go.GetComponent<UIWidget>();
            // Depth is applied only when the prefab root has a UIWidget; otherwise the argument
            // has no effect.
            if (widget != null) { widget.depth = depth; }
            var icon = go.GetComponent<NewIcon>();
            // The component is added when the prefab lacks it, so the result is never null.
            return icon != null ? icon : go.AddComponent<NewIcon>();
        }
    }
}
