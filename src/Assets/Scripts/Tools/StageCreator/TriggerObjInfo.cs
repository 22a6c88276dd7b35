/*
 * Extends the prefab record with a TriggerObject's turn duration, height, first and required turn,
 * and enemy-attack flag, copied out at construction and written back by RestoreData.
 */
using System;
using UnityEngine;
using App.Scene.Battle.Stage;

namespace Tools.StageCreator
{
    [Serializable]
    public class TriggerObjInfo : PrefabObjInfo
    {
        public int turnDuration;
        public float height;
        public int firstTurn;
        public int requiredTurn;
        public bool isEnemyAttack;

        public TriggerObjInfo(Transform target, string root) : base(target, root)
        {
            TriggerObject comp = target.GetComponent<TriggerObject>();
            turnDuration = comp.turnDuration;
            // Height is read and written through the Height property, unlike the other four
            // values, which are plain fields on the component.
            height = comp.Height;
            firstTurn = comp.firstTurn;
            requiredTurn = comp.requiredTurn;
            isEnemyAttack = comp.isEnemyAttack;
        }

        public void RestoreData(GameObject target)
        {
            TriggerObject comp = target.GetComponent<TriggerObject>();
            comp.turnDuration = turnDuration;
            comp.Height = height;
            comp.firstTurn = firstTurn;
            comp.requiredTurn = requiredTurn;
            comp.isEnemyAttack = isEnemyAttack;
        }
    }
}
