/*
 * Copies a Barrier component's turn duration and enemy-attack flag into serializable fields on top
 * of the base prefab record, and RestoreData writes them back onto another object's Barrier. Both
 * throw if the object has no Barrier.
 */
using System;
using UnityEngine;
using App.Scene.Battle.Stage;

namespace Tools.StageCreator
{
    [Serializable]
    public class BarrierObjInfo : PrefabObjInfo
    {
        public int turnDuration;
        public bool isEnemyAttack;

        public BarrierObjInfo(Transform target, string root) : base(target, root)
        {
            Barrier comp = target.GetComponent<Barrier>();
            turnDuration = comp.turnDuration;
            isEnemyAttack = comp.isEnemyAttack;
        }

        public void RestoreData(GameObject target)
        {
            Barrier comp = target.GetComponent<Barrier>();
            comp.turnDuration = turnDuration;
            comp.isEnemyAttack = isEnemyAttack;
        }
    }
}
