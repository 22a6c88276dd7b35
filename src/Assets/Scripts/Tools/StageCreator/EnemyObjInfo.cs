/*
 * Records the EnemyEditor's stage info alongside the base prefab data. An object without an
 * EnemyEditor leaves the field null, and RestoreData then assigns a new EnemyStageInfo in place of
 * null.
 */
using System;
using UnityEngine;
using App.Api.DomainModel;
using App.Scene.Battle.Stage;

namespace Tools.StageCreator
{
    /// <summary>
    /// 敵の配置情報.
    /// </summary>
    [Serializable]
    public class EnemyObjInfo : PrefabObjInfo
    {
        public EnemyStageInfo enemyStageInfo;

        public EnemyObjInfo(Transform target, string root) : base(target, root)
        {
            EnemyEditor comp = target.GetComponent<EnemyEditor>();
            if (comp != null)
            {
                enemyStageInfo = comp.enemyStageInfo;
            }
        }

        public void RestoreData(GameObject target)
        {
            target.GetComponent<EnemyEditor>().enemyStageInfo = enemyStageInfo ?? new EnemyStageInfo();
        }
    }
}
