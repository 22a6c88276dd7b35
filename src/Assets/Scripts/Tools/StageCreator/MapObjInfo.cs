/*
 * Captures a non-prefab map object's optional BoxCollider settings and later reapplies them,
 * adding a BoxCollider to the target if it has none.
 */
using System;
using UnityEngine;

namespace Tools.StageCreator
{
    /// <summary>
    /// プレハブではないマップのオブジェクト（マップのルート、グループ、コライダー）の情報.
    /// </summary>
    [Serializable]
    public class MapObjInfo : PrefabObjInfo
    {
        public bool hasCollider;
        public bool isTrigger;
        public ColliderObj collider;

        public MapObjInfo(Transform target, string root) : base(target, root)
        {
            // The path is reset to empty after base construction.
            path = string.Empty;
            BoxCollider box = target.GetComponent<BoxCollider>();
            hasCollider = box != null;
            // With no box, isTrigger and collider keep their default values and hasCollider stays
            // false.
            if (hasCollider)
            {
                isTrigger = box.isTrigger;
                collider = new ColliderObj(box);
            }
        }

        public void RestoreData(GameObject target)
        {
            // When nothing was captured, the target is left untouched and no collider is added.
            if (hasCollider)
            {
                BoxCollider box = target.GetComponent<BoxCollider>();
                if (box == null)
                {
                    box = target.AddComponent<BoxCollider>();
                }
                box.isTrigger = isTrigger;
                box.center = collider.center;
                box.size = collider.size;
            }
        }
    }
}
