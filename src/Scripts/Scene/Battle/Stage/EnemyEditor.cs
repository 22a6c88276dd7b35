/*
 * Holds an enemy's stage info on a scene object.
 */
using UnityEngine;

namespace App.Scene.Battle.Stage
{
    [System.Serializable]
    public sealed class EnemyEditor : MonoBehaviour
    {
        public Api.DomainModel.EnemyStageInfo enemyStageInfo;
    }
}
