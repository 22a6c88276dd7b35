/*
 * Extends the prefab record with a PickUpGenerator's pick type, spawn probability and value, read
 * from the component at construction and written back by RestoreData.
 */
using System;
using UnityEngine;
using App.Scene.Battle.Stage;

namespace Tools.StageCreator
{
    [Serializable]
    public class PickUpObjInfo : PrefabObjInfo
    {
        public PickType pickType;
        public float spawnProbability;
        public int value;

        public PickUpObjInfo(Transform target, string root)
            : base(target, root)
        {
            PickUpGenerator comp = target.GetComponent<PickUpGenerator>();
            pickType = comp.pickType;
            spawnProbability = comp.spawnProbability;
            value = comp.value;
        }

        /// <summary>
        /// Only the three pick-up fields are written here; this method makes no base call.
        /// </summary>
        public void RestoreData(GameObject target)
        {
            PickUpGenerator comp = target.GetComponent<PickUpGenerator>();
            comp.pickType = pickType;
            comp.spawnProbability = spawnProbability;
            comp.value = value;
        }
    }
}
