/*
 * Captures an object's local position, rotation and scale for saving.
 */
using System;
using UnityEngine;
using App.Define.Battle;

namespace Tools.StageCreator
{
    [Serializable]
    public class TransformObj
    {
        public Vector3 pos;
        public Quaternion rotation;
        public Vector3 scale;

        public TransformObj(Transform target)
        {
            // Player and enemy objects are flattened onto the ground plane, so an enemy at local
            // (2, 1.5, 3) is stored as (2, 0, 3); other objects keep their height.
            if (target.tag == BattleConstants.PLAYER_TAG || target.tag == BattleConstants.ENEMY_TAG)
            {
              pos = new Vector3(target.localPosition.x, 0f, target.localPosition.z);
            }
            else
            {
              pos = target.localPosition;
            }
            rotation = target.localRotation;
            scale = target.localScale;
        }
    }
}
