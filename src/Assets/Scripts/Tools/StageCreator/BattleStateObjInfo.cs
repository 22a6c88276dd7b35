/*
 * Records the prefab data plus the battleStateInfo of an ObjectBattleState component, and on
 * restore assigns that stored value back onto the ObjectBattleState of the given object.
 */
using System;
using UnityEngine;
using App.Scene.Battle.Stage;
using App.Scene.Battle.Combat;

namespace Tools.StageCreator
{
    [Serializable]
    public class BattleStateObjInfo : PrefabObjInfo
    {
        public BattleStateInfo battleStateInfo;

        public BattleStateObjInfo(Transform target, string root) : base(target, root)
        {
            battleStateInfo = target.GetComponent<ObjectBattleState>().battleStateInfo;
        }

        public void RestoreData(GameObject target)
        {
            target.GetComponent<ObjectBattleState>().battleStateInfo = this.battleStateInfo;
        }
    }
}
