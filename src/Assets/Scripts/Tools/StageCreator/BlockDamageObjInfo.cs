/*
 * Adds a BlockDamage component's damage, attribute and damage type to the base prefab record,
 * reading them when constructed and writing them back in RestoreData. RestoreData is not virtual,
 * so derived versions run only when called through the derived type.
 */
using System;
using UnityEngine;
using App.Api.EnumModel;
using App.Scene.Battle.Stage;

namespace Tools.StageCreator
{
    [Serializable]
    public class BlockDamageObjInfo : PrefabObjInfo
    {
        public int damage;
        public AttributeType attributeType;
        public DamageType damageType;

        public BlockDamageObjInfo(Transform target, string root) : base(target, root)
        {
            BlockDamage comp = target.GetComponent<BlockDamage>();
            damage = comp.damage;
            attributeType = comp.attributeType;
            damageType = comp.damageType;
        }

        public void RestoreData(GameObject target)
        {
            BlockDamage comp = target.GetComponent<BlockDamage>();
            comp.damage = damage;
            comp.attributeType = attributeType;
            comp.damageType = damageType;
        }
    }
}
