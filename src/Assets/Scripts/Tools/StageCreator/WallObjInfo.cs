/*
 * Stores an end wall's BoxCollider center and size and later restores them. Restoring always
 * ensures the target has a BoxCollider.
 */
using System;
using UnityEngine;

namespace Tools.StageCreator
{
    /// <summary>
    /// 端の壁（EndWall）の情報.
    /// </summary>
    [Serializable]
    public class WallObjInfo : PrefabObjInfo
    {
        public ColliderObj collider;

        public WallObjInfo(Transform target, string root) : base(target, root)
        {
            BoxCollider box = target.GetComponent<BoxCollider>();
            // Without a box at capture time, the collider field is not assigned here.
            if (box != null)
            {
                collider = new ColliderObj(box);
            }
        }

        public void RestoreData(GameObject target)
        {
            BoxCollider box = target.GetComponent<BoxCollider>();
            if (box == null)
            {
                box = target.AddComponent<BoxCollider>();
            }
            // If no collider data exists, the found or newly added box keeps its current center
            // and size.
            if (collider != null)
            {
                box.center = collider.center;
                box.size = collider.size;
            }
        }
    }
}
