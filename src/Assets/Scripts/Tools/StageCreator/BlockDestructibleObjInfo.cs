/*
 * Extends the block damage record with a BlockDestructible component's hit points, destroy and
 * collision effect keys, destructible type and drop-info key. The base constructor first reads the
 * BlockDamage fields from the same object.
 */
using System;
using UnityEngine;
using App.Api.EnumModel;
using App.Scene.Battle.Stage;

namespace Tools.StageCreator
{
    [Serializable]
    public class BlockDestructibleObjInfo : BlockDamageObjInfo
    {
        public int hitPoints;
        public EffectType destroyEffectKey;
        public EffectType collisionEffectKey;
        public BlockDestructible.DestructibleObject destructibleType;
        public string stage_drop_info_key;

        public BlockDestructibleObjInfo(Transform target, string root) : base(target, root)
        {
            BlockDestructible comp = target.GetComponent<BlockDestructible>();
            hitPoints = comp.hitPoints;
            destroyEffectKey = comp.destroyEffectKey;
            collisionEffectKey = comp.collisionEffectKey;
            destructibleType = comp.destructibleType;
            stage_drop_info_key = comp.stage_drop_info_key;
        }

        /// <summary>
        /// Declared new rather than override, so calling RestoreData through a BlockDamageObjInfo
        /// reference runs only the base version and skips these fields.
        /// </summary>
        public new void RestoreData(GameObject target)
        {
            BlockDestructible comp = target.GetComponent<BlockDestructible>();
            // The base damage fields are written first through the BlockDamage component, then the
            // destructible fields.
            base.RestoreData(target);
            comp.hitPoints = hitPoints;
            comp.destroyEffectKey = destroyEffectKey;
            comp.collisionEffectKey = collisionEffectKey;
            comp.destructibleType = destructibleType;
            comp.stage_drop_info_key = stage_drop_info_key;
        }
    }
}
