/*
 * Builds battle stats for a block object so it can take part in damage exchange. The constructor
 * gives it hit points, empty skill and ability holders, and an attack stat that matches its damage
 * type, plus an attribute ability when it deals damage. CalculateDamage runs the block-as-attacker
 * pipeline and records the result on the defender's DamageInfo. ObjectsDealDamage keeps a list of
 * units without duplicates whose DamageInfo can be reset together. DamageInfo holds the running
 * totals.
 */
using System.Collections.Generic;
using UnityEngine;
using App.Api.EnumModel;
using App.Api.DomainModel;
using App.Data.Cache;
using App.Define;
using App.Scene.Battle.Combat;
using App.Scene.Battle.Unit.Interfaces;
using App.Scene.Battle.Unit;
using App.Scene.Battle.Stage;
using App.Util;
using App.Define.Battle;

namespace App.Scene.Battle.Unit
{
    public class BattleBlockInfo : BattleUnitInfo, App.Scene.Battle.Unit.Interfaces.IBattleUnitInfo
    {   
        public BattleBlockInfo(BlockDamage unitBlockInfo, int hitPoints = 0)
        {
            //Basic info
            this.battleId = unitBlockInfo.objectId;

            //Skills
            this.battleSkills = null;
            this.activeAbilities = new List<AbilityInfo>();
            this.battleSkills = new List<CombatBattleSkillInfo>();
            this.activeBattleSkillList = new ActiveBattleSkills();
            this.battleSkillChecker = null;

            //Stats
            this.base_stats = new Stats();
            // hitPoints defaults to 0, so a block built without it starts with no HP.
            this.base_stats.hit_point = hitPoints;

            this.hit_point = hitPoints;
            this.max_hit_point = hitPoints;

            this.abilitiesChecker = new App.Scene.Battle.Combat.AbilitiesChecker(this);
            this.damageType = unitBlockInfo.damageType;

            // Only magical or physical damage sets an attack stat; other damage types, or damage
            // of 0 or less, leave both attack stats at their Stats defaults.
            if(unitBlockInfo.damage > 0)
            {
                if(unitBlockInfo.damageType == DamageType.magical)
                {
                    this.base_stats.magic_attack = unitBlockInfo.damage;
                }
                else if(unitBlockInfo.damageType == DamageType.physical)
                {
                    this.base_stats.physical_attack = unitBlockInfo.damage;
                }
            }

            // An attribute ability is added only to blocks that deal damage and have an attribute.
            if(unitBlockInfo.damage > 0 && unitBlockInfo.attributeType != AttributeType.none)
            {
                this.abilitiesChecker.AddAttributeAbility(unitBlockInfo.attributeType);
            }

            this.damageInfo = new DamageInfo();
            this.objectsDealDamage = new ObjectsDealDamage();

            this.unitType = UnitType.Block;
        }
        #region BattleUnitInterface
        public UnitType UnitType{get{return UnitType.Block;}}
        public Transform GetTransformBattleUnit()
        {
            // Blocks expose no transform, so callers get null.
            return null;
        }
        /// <summary>
        /// Recomputes both stat sets, clamps base damage to 0..99999, adds the attack-ability
        /// bonus, lets the defender's defense abilities adjust the total, and then clamps it to
        /// 1..99999. Example: base 120 plus a bonus of 30 is 150; a defense that halves it gives
        /// 75, which is both added to accumulatedDamage and returned. Even a base of 0 yields at
        /// least 1.
        /// </summary>
        public int CalculateDamage(BattleUnitInfo defender, 
                                   DamageFormulaType formulaType = DamageFormulaType.none, 
                                   AttributeType attributeType = AttributeType.none, 
                                   float damage_value = 0f, 
                                   AttackSourceType attackSourceType = AttackSourceType.normal)
        {
            float damage = 0;

            this.CalculateStats();
            defender.CalculateStats();

            damage = Mathf.Clamp(this.CalculateBaseDamage(defender, formulaType, damage_value), 0f, 99999f);
            damage += this.abilitiesChecker.CalculateAttackAbilityDamage(defender, damage);
            damage = (defender.abilitiesChecker.CalculateDefenseAbilityDamage(this, attributeType, damage));
            damage = Mathf.Clamp(damage, 1, 99999f);
            
            // numbers has to be int, sum it up
            defender.damageInfo.accumulatedDamage += Mathf.RoundToInt(damage);
            defender.lastAttackSourceType = attackSourceType;

            return Mathf.RoundToInt(Mathf.Clamp(damage, 1, 99999f));
        }
        #endregion

        #region BattleUnitInterface IBattleUnitInfo
        /// <summary>
        /// These explicit interface members only forward to the base class.
        /// </summary>
        int App.Scene.Battle.Unit.Interfaces.IBattleUnitInfo.CalculateMagicalDefense(DamageFormulaType formulaType, bool logCombat)
        {
            return base.CalculateMagicalDefense(formulaType,logCombat);
        }
        int App.Scene.Battle.Unit.Interfaces.IBattleUnitInfo.CalculatePhyscicalDenfense(DamageFormulaType formulaType, bool logCombat)
        {
            return base.CalculatePhyscicalDenfense(formulaType, logCombat);
        }

        void App.Scene.Battle.Unit.Interfaces.IBattleUnitInfo.AddCollisionBattleSkills(BattleUnitInfo defender)
        {
            base.AddCollisionBattleSkills(defender);
        }

        App.Define.Battle.DamageColor App.Scene.Battle.Unit.Interfaces.IBattleUnitInfo.DamageColor{get{ return base.DamageColor; } }

        App.Api.EnumModel.DamageType App.Scene.Battle.Unit.Interfaces.IBattleUnitInfo.damageType
        {
            get
            {
                return base.damageType;
            }
            set
            {
                base.damageType = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// Each unit appears at most once, because Add skips units already present.
    /// </summary>
    public class ObjectsDealDamage
    {
        public List<BattleUnitInfo> listObjectsDealDamage;

        public ObjectsDealDamage()
        {
            listObjectsDealDamage = new List<BattleUnitInfo>();
        }

        public void Add(BattleUnitInfo battleUnitInfo)
        {
            if(!listObjectsDealDamage.Contains(battleUnitInfo))
            {
                listObjectsDealDamage.Add(battleUnitInfo);
            }
        }

        /// <summary>
        /// Clears the damage totals of every listed unit but keeps them in the list.
        /// </summary>
        public void ResetDamage()
        {
            listObjectsDealDamage.ForEach( x=>{
                x.damageInfo.Reset();
            });
        }
    }

    /// <summary>
    /// Holds damage summed since the last Reset. isMotionPlay starts true, and Reset sets it back
    /// to true.
    /// </summary>
    public class DamageInfo
    {
        public int accumulatedDamage;
        public int overKillDamage;
        public bool isMotionPlay =true;

        public DamageInfo()
        {
        }

        public void Reset()
        {
            this.accumulatedDamage = 0;
            this.overKillDamage = 0;
            this.isMotionPlay = true;
        }
    }
}
