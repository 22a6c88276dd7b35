/*
 * Captures a placed object's name, hierarchy root path, tag, layer, transform and prefab path.
 * RestoreTransform writes everything except the paths onto another object.
 */
using System;
using UnityEngine;

namespace Tools.StageCreator
{
    /// <summary>
    /// ステージに置かれたプレハブの情報（名前、プレハブのパス、親のパス、タグ、レイヤー、Transform）.
    /// </summary>
    [Serializable]
    public class PrefabObjInfo
    {
        private const string PREFAB_FOLDER = "Prefab/Battle/Stage/";

        public string name;
        public string path;
        public string root;
        public string tag;
        public int layer;
        public TransformObj transform;

        public PrefabObjInfo(Transform target, string root)
        {
            name = target.name;
            this.root = root;
            tag = target.tag;
            layer = target.gameObject.layer;
            transform = new TransformObj(target);
            path = StageLoaderRuntime.GetPrefabPath(target);
            if (string.IsNullOrEmpty(path))
            {
                // When the loader returns no path, one is built from the object name: "(Clone)" is
                // removed and only the text before the first space is kept, so "Rock (Clone)"
                // becomes "Prefab/Battle/Stage/Rock".
                path = PREFAB_FOLDER + target.name.Replace("(Clone)", string.Empty).Split(' ')[0];
            }
        }

        /// <summary>
        /// 名前、タグ、レイヤー、Transform を戻す.
        /// </summary>
        public void RestoreTransform(GameObject target)
        {
            target.name = name;
            // An empty tag is skipped, so the target keeps its own tag.
            if (!string.IsNullOrEmpty(tag))
            {
                target.tag = tag;
            }
            target.layer = layer;
            // The saved values are applied as local position, rotation and scale, so the final
            // world pose depends on the target's parent.
            target.transform.localPosition = transform.pos;
            target.transform.localRotation = transform.rotation;
            target.transform.localScale = transform.scale;
        }
    }
}
