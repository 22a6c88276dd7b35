/*
 * Extends the prefab record with a Warp component's random-destination flag, destination string,
 * turn duration and enemy-attack flag, copied from the component at construction and written back
 * to another object's Warp by RestoreData.
 */
using System;
using UnityEngine;
using App.Scene.Battle.Stage;

namespace Tools.StageCreator
{
    [Serializable]
    public class WarpObjInfo : PrefabObjInfo
    {
        public bool randomDestination;
        public string destTeleport;
        public int turnDuration;
        public bool isEnemyAttack;

        public WarpObjInfo(Transform target, string root)
            : base(target, root)
        {
            Warp comp = target.GetComponent<Warp>();
            randomDestination = comp.randomDestination;
            destTeleport = comp.destTeleport;
            turnDuration = comp.turnDuration;
            isEnemyAttack = comp.isEnemyAttack;
        }

        public void RestoreData(GameObject target)
        {
            // The target must carry a Warp component; otherwise GetComponent returns null and the
            // first assignment throws.
            Warp comp = target.GetComponent<Warp>();
            comp.randomDestination = randomDestination;
            comp.destTeleport = destTeleport;
            comp.turnDuration = turnDuration;
            comp.isEnemyAttack = isEnemyAttack;
        }
    }
}
