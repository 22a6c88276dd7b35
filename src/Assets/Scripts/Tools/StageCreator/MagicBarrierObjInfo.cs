/*
 * Extends the block-damage record with a MagicBarrier component's height, turn duration and
 * enemy-attack flag, copying them out of the scene and back in.
 */
using System;
using UnityEngine;
using App.Scene.Battle.Stage;

namespace Tools.StageCreator
{
    [Serializable]
    public class MagicBarrierObjInfo : BlockDamageObjInfo
    {
        public float height = 1;
        public int turnDuration;
        public bool isEnemyAttack;

        public MagicBarrierObjInfo(Transform target, string root)
            : base(target, root)
        {
            MagicBarrier comp = target.GetComponent<MagicBarrier>();
            height = comp.height;
            turnDuration = comp.turnDuration;
            isEnemyAttack = comp.isEnemyAttack;
        }

        public void RestoreData(GameObject target)
        {
            // Base fields are restored first, then the barrier's own three; the target needs a
            // MagicBarrier component, or the first assignment below throws.
            base.RestoreData(target);
            MagicBarrier comp = target.GetComponent<MagicBarrier>();
            comp.height = height;
            comp.turnDuration = turnDuration;
            comp.isEnemyAttack = isEnemyAttack;
        }
    }
}
