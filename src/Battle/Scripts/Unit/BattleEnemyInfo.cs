/*
 * Holds the battle-side state of one enemy unit: its base stats, its hit points, the skills acting
 * on it and the per-attack turn countdowns. The constructor copies stats from the enemy's dynamic
 * info. For a boss, it also takes on any overkill damage stored in the shared battle data.
 * Hit-point changes are clamped into the HP bar, and skill handlers route released skills to
 * player, ally or self targets. BattleAttackEnemyList ticks the countdowns down each turn and
 * restarts any that reach zero, and runtime sync or delays shift them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using App.Define.Battle;
using App.Api.EnumModel;
using App.Api.DomainModel;
using App.Common;
using App.Data.Cache;
using App.Scene.Battle.Combat;
using App.Scene.Battle.SaveLoad;
using App.Scene.Battle.Unit.Interfaces;
using App.Manager;
using App.Util;

namespace App.Scene.Battle.Unit
{
    [System.Serializable]
    public sealed class BattleAttackEnemyList
    {
        public BattleAttackEnemy[] listAttacks;

        /// <summary>
        /// Builds one countdown entry per attack key, in key order.
        /// </summary>
        public BattleAttackEnemyList(string[] enemy_attack_keys)
        {
            listAttacks = enemy_attack_keys.Select(x => new BattleAttackEnemy(x)).ToArray();
        }

        /// <summary>
        /// Decrements every countdown first and then restarts only those at zero or below, so an
        /// attack at 1 restarts in the same call.
        /// </summary>
        public void DecreaseTurn()
        {
            listAttacks.ForEach(x => x.currentCount--);
            listAttacks.Where(x => x.currentCount <= 0).ForEach(x => x.RestartCount());
        }

        /// <summary>
        /// Returns the attacks whose countdown is exactly 1.
        /// </summary>
        public BattleAttackEnemy[] GetAttacksReady()
        {
            return listAttacks.Where(x => x.currentCount == 1).ToArray();
        }

        /// <summary>
        /// Sorting descending and taking the last entry yields the smallest countdown. For counts
        /// 3, 1 and 2 the order is 3, 2, 1, so the attack at 1 is returned. Among ties, the one
        /// latest in the array wins. An empty list makes Last throw.
        /// </summary>
        public BattleAttackEnemy GetCurrentCount()
        {
            return listAttacks.OrderByDescending(x => x.currentCount).Last();
        }

        /// <summary>
        /// Adds the delay to every countdown, so each attack fires that many turns later.
        /// </summary>
        public void DelayTurn(int delayCount)
        {
            for (int index = 0; index < this.listAttacks.Length; index++)
            {
                this.listAttacks[index].currentCount += delayCount;
            }
        }
    }

    [Serializable]
    public class BattleEnemyInfo : BattleUnitInfo, IBattleUnitInfo
    {

        private App.Scene.Battle.UI.EnemyGraphicController graphicController;

        public BattleAttackEnemyList battleAttackEnemyList;

        public int turnCount;

        private App.Api.DomainModel.AttackSpeedInfo attackSpeedInfo;

        public List<CombatBattleSkillInfo> attackBattleSkills;

        public int hate_probability { get; set; }

        /// <summary>
        /// Draws a fresh random number on every read and compares it with hate_probability. With
        /// hate_probability 30, the result is true only when the draw is 30 or less.
        /// </summary>
        public bool HateTargetProbability
        {
            get
            {
                int rate = MonsumUtil.GenerateSingleRandomNumber(1, 101);

                return hate_probability >= rate;
            }
        }

        private EnemyModeInfo enemyModeInfo;

        public EnemyModeInfo EnemyModeInfo
        {
            get { return enemyModeInfo; }
        }

        public UnitType UnitType
        {
            get {
                return UnitType.Enemy;
            }
        }

        DamageColor IBattleUnitInfo.DamageColor
        {
            get
            {
                return this.DamageColor;
            }
        }

        int IBattleUnitInfo.CalculateMagicalDefense(DamageFormulaType formulaType, bool logCombat)
        {
            return this.CalculateMagicalDefense(formulaType, logCombat);
        }

        int IBattleUnitInfo.CalculatePhyscicalDenfense(DamageFormulaType formulaType, bool logCombat)
        {
            return this.CalculatePhyscicalDenfense(formulaType, logCombat);
        }
        void IBattleUnitInfo.AddCollisionBattleSkills(BattleUnitInfo defender)
        {
            AddCollisionBattleSkills(defender);
        }
        DamageType IBattleUnitInfo.damageType
        {
            get
            {
                return this.damageType;
            }
            set
            {
                this.damageType = value;
            }
        }

        /// <summary>
        /// Base stats, current HP and max HP all start from the dynamic info's hit points. Damage
        /// starts with a critical multiplier of 1.
        /// </summary>
        public BattleEnemyInfo(
			UnitEnemy unitEnemy) : base(unitEnemy.enemyDynamicInfo.EnemyInfo.AbilityInfos.ToArray(),
				unitEnemy.enemyDynamicInfo.EnemyInfo.WeakAttributes.ToArray(), UnitType.Enemy)
		{
            this.graphicController = unitEnemy.graphicController;
            this.baseGraphicController = unitEnemy.graphicController;
            this.battleId = unitEnemy.battleId;
			this.unitType = UnitType.Enemy;

			EnemyDynamicInfo info = unitEnemy.enemyDynamicInfo;
			this.base_stats = new Stats();
			this.base_stats.hit_point = info.hit_point;
			this.hit_point = info.hit_point;
			this.max_hit_point = info.hit_point;
			this.base_stats.physical_attack = info.physical_attack;
			this.base_stats.physical_defense = info.physical_defense;
			this.base_stats.magic_attack = info.magic_attack;
			this.base_stats.magic_defense = info.magic_defense;
			this.critical_damage_mult = 1f;
            this.activeBattleSkillList = new ActiveBattleSkills();
            this.battleSkills = new List<CombatBattleSkillInfo>();
            this.battleSkillChecker = new BattleSkillChecker(this);
            this.hate_probability = info.EnemyInfo.hate_probability;

            // The attack list stays null when the enemy has no attack list key. DelayTurn checks
            // for that case.
            if (!string.IsNullOrEmpty(info.enemy_attack_list_key))
            {
                this.battleAttackEnemyList = new BattleAttackEnemyList(info.EnemyAttackListInfo.enemy_attack_keys);
            }

            attackBattleSkills = new List<CombatBattleSkillInfo>();
            enemyModeInfo = new EnemyModeInfo(unitEnemy);

            // Bosses absorb overkill carried over in the shared battle data. With a stored 500 and
            // 300 HP, HP drops to -200, 200 is stored back and HP clamps to 0. With 1000 HP the
            // boss keeps 500 and the store resets to 0.
            if (unitEnemy.enemyDynamicInfo.EnemyType == EnemyType.boss)
			{
				this.hit_point -= Singleton<MasterController>.Instance.battleData.detailData.overkillDamageBoss;
				if (this.hit_point > 0)
				{
					Singleton<MasterController>.Instance.battleData.detailData.overkillDamageBoss = 0;
				}
				else
				{
					Singleton<MasterController>.Instance.battleData.detailData.overkillDamageBoss = -this.hit_point;
				}
                this.hit_point = Mathf.Clamp(this.hit_point, 0, this.max_hit_point);
            }
            // First throws if the static data has no entry keyed "battle_skill".
            attackSpeedInfo = MonsumCache.StaticData.attack_speed_infos.First(x => x.key == "battle_skill");
        }
        public Transform GetTransformBattleUnit()
        {
            return unitEnemyRef.transform;
        }

        public void UpdateHitPointsUI()
		{
			int item = Mathf.Clamp(this.hit_point, 0, this.max_hit_point);
            this.graphicController.uiController.SetHPBar(item, true);
		}

		/// <summary>
		/// A drop below zero is recorded as overkill before clamping. For example, 50 HP taking -80
		/// gives overkill 30. The bar is always drawn with HP clamped between 0 and max, so it
		/// shows 0 here.
		/// </summary>
		public override void UpdateHitPoints(int amount)
		{
			this.hit_point += amount;
			if (this.hit_point < 0)
			{
				this.damageInfo.overKillDamage = -this.hit_point;
			}
			this.hit_point = Mathf.Clamp(this.hit_point, this.hit_point, this.max_hit_point);

			int item = Mathf.Clamp(this.hit_point, 0, this.max_hit_point);
            this.graphicController.uiController.SetHPBar(item, true);
		}

        /// <summary>
        /// Uses only the first active poison skill and scales its damage from max HP. The number is
        /// shown as Critical when the hit kills. Returns false when no poison is active.
        /// </summary>
        public bool ApplyPoisonBS()
        {
            ActiveBattleSkillInfo poisonBs = activeBattleSkillList.activeBattleSkillList.FirstOrDefault(x => x.battleSkillInfo.BattleSkillType == BattleSkillType.poison);

            if (poisonBs == null) return false;

            int thisDamage = poisonBs.battleSkillInfo.CalculateValue(this.max_hit_point);

            UpdateHitPoints(-thisDamage);

            unitEnemyRef.unitAnimatorController.Play(MotionName.Damage);

            bool isDead = unitEnemyRef.CheckDead() == EnemyDeadState.Dead;

            graphicController.uiController.ShowDamage(thisDamage, isDead ? DamageColor.Critical : DamageColor.Light);
    
            return true;
        }

        /// <summary>
        /// Applies only the first active recovery skill and reports whether one existed.
        /// </summary>
        public bool ApplyRecoveryBS()
        {
            ActiveBattleSkillInfo recoveryBs = activeBattleSkillList.activeBattleSkillList.FirstOrDefault(x => x.battleSkillInfo.IsRecovery == true);

            if (recoveryBs == null) return false;

            Heal(recoveryBs.battleSkillInfo);

            return true;
        }

        /// <summary>
        /// The heal amount comes from the skill's value applied to this unit's magical attack. It
        /// is added as a positive HP change.
        /// </summary>
        public void Heal(BattleSkillInfo battleSkillInfo)
        {

            int healPoint = battleSkillInfo.CalculateValue(this.CalculateMagicalAttack());
            UpdateHitPoints(healPoint);
            graphicController.baseUIController.ShowDamage(healPoint, DamageColor.Healing);
        }

		/// <summary>
		/// Applies a skill on contact only to defenders that are neither enemies nor blocks. The
		/// skill must also have the default target type and pass its chance roll.
		/// </summary>
		public bool AddCollisionBattleSkill(BattleUnitInfo defender, CombatBattleSkillInfo combatBattleSkillInfo)
		{
			if (defender.unitType == UnitType.Enemy || defender.unitType == UnitType.Block)
			{
				return false;
			}
			if (combatBattleSkillInfo.battleSkillInfo.TargetType != default(TargetType))
			{
				return false;
			}
			if (!this.ChanceApplyBattleSkill(combatBattleSkillInfo))
			{
				return false;
			}
			this.ApplyBattleSkill(combatBattleSkillInfo, defender);
			return true;
		}

		/// <summary>
		/// Runs each of this unit's battle skills through its own chance roll and target dispatch.
		/// </summary>
		public void AddReleaseBattleSkills()
		{
			this.battleSkills.ForEach(delegate(CombatBattleSkillInfo x)
			{
				this.AddReleaseBattleSkill(x);
			});
		}

		/// <summary>
		/// Returns true once the chance roll passes, even when the target type matches no case
		/// below.
		/// </summary>
		private bool AddReleaseBattleSkill(CombatBattleSkillInfo combatBattleSkillInfo)
		{
			if (!this.ChanceApplyBattleSkill(combatBattleSkillInfo))
			{
				return false;
			}
            if(this.attackSpeedInfo != null && this.attackSpeedInfo.start_sound_key != string.Empty)
            {
                Singleton<SoundManager>.Instance.PlayBattleSe(this.attackSpeedInfo.start_sound_key);
            }
			BattleSkillInfo battleSkillInfo = combatBattleSkillInfo.battleSkillInfo;
			// Target names are relative to the enemy side. all_enemy hits the player characters,
			// while all_companion and random_companion act on other enemies.
			switch (battleSkillInfo.TargetType)
			{
			case TargetType.all_enemy:

				this.AddBattleSkillAllCharacters(combatBattleSkillInfo);
				break;
			case TargetType.all_companion:
				this.AddBattleSkillAllEnemies(combatBattleSkillInfo);
				break;
			case TargetType.random_companion:

				// Revive only considers dead normal enemies, not bosses.
				if (battleSkillInfo.BattleSkillType == BattleSkillType.revive)
				{
					List<UnitEnemy> list = Singleton<MasterController>.Instance.unitsController.deathEnemies.Where(x => x.enemyDynamicInfo.EnemyType == EnemyType.normal).ToList();
					System.Random random;
					// Inside a network room the generator is seeded from the battle seed, so the
					// picks are reproducible from that seed. Otherwise they are unseeded.
					if (PhotonNetwork.inRoom)
					{
						random = new System.Random(Singleton<MasterController>.Instance.battleData.seed);
					}
					else
					{
						random = new System.Random();
					}
					// Revives at most fixed_value enemies and never more than are dead. For
					// example, fixed_value 3 with two dead revives both.
					int reviveCount = Mathf.Min(battleSkillInfo.fixed_value, list.Count);
					for (int i = 0; i < reviveCount; i++)
					{
						int index = random.Next(0, list.Count);
						UnitEnemy unitEnemy = list[index];
						unitEnemy.Resurrect(0, -1);
                        Singleton<EffectManager>.Instance.Spawn("revive", this.graphicController.unitEffects.center.position);
                        Singleton<EffectManager>.Instance.Spawn("revive_target", unitEnemy.graphicController.unitEffects.center.position);
                        Vector3 position = unitEnemy.graphicController.unitEffects.bottom.position;
						// Lifts the magic circle slightly above the unit's bottom point.
						position.y += 0.1f;
                        Singleton<EffectManager>.Instance.Spawn("subject_magic_circle", position);
						// Removing the revived unit keeps later picks from choosing it again.
						list.Remove(unitEnemy);
					}
				}
				else
				{
					// Recovery skills show a cast effect on this enemy before the random ally is
					// chosen.
					if (battleSkillInfo.IsRecovery)
					{
						Singleton<EffectManager>.Instance.Spawn("recovery_invocation", this.graphicController.unitEffects.center.position);
					}
					this.AddBattleSkillRandomEnemy(combatBattleSkillInfo);
				}
				break;
			case TargetType.random_enemy:
				this.AddBattleSkillRandomPlayer(combatBattleSkillInfo);
				break;
			case TargetType.self_target:
				this.ApplyBattleSkill(combatBattleSkillInfo, this);
				break;
			}
			return true;
		}

		/// <summary>
		/// Refreshes both units' stats before computing. Base damage is clamped to 0–99999, then
		/// weakness and attack-ability bonuses are added. Next, the defender's defense abilities
		/// reshape the total. The final clamp to 1–99999 guarantees every hit deals at least 1.
		/// </summary>
		public int CalculateDamage(BattleUnitInfo defender, DamageFormulaType formulaType = DamageFormulaType.none, AttributeType attributeType = AttributeType.none, float damage_value = 0f, AttackSourceType attackSourceType = AttackSourceType.normal)
		{
			float damage = 0f;
			float baseDamage = 0f;
			this.CalculateStats();
			defender.CalculateStats();
            baseDamage = Mathf.Clamp(CalculateBaseDamage(defender, formulaType, damage_value), 0f, 99999f);
			attributeType = this.GetAttributrType(attributeType);
			damage += CalculateWeakDamage(defender, attributeType, baseDamage);
			damage += this.abilitiesChecker.CalculateAttackAbilityDamage(defender, baseDamage);
			damage = defender.abilitiesChecker.CalculateDefenseAbilityDamage(this, attributeType, damage);
			damage = Mathf.Clamp(damage, 1f, 99999f);
			PlaySoundAttack(defender);
			// The rounded damage is added to the defender's accumulated total and the defender is
			// remembered as damaged by this unit. The hit's source type is stored on the defender
			// for later use.
			defender.damageInfo.accumulatedDamage += Mathf.RoundToInt(damage);
			defender.lastAttackSourceType = attackSourceType;
			base.objectsDealDamage.Add(defender);
			return Mathf.RoundToInt(damage);
		}

		/// <summary>
		/// After the base sync, each attack whose key appears in the saved runtime gets that
		/// entry's turn count. Attacks without a saved entry keep their current countdown.
		/// </summary>
		public override void SynchronizeBattleInfo(UnitRuntime rumtime)
		{
			base.SynchronizeBattleInfo(rumtime);
            var enemyRuntime = (App.Scene.Battle.SaveLoad.EnemyRuntime)rumtime;

            this.battleEnemyInfo.battleAttackEnemyList.listAttacks.Where(attack => enemyRuntime.attacks.Any(a => a.key == attack.enemyAttackInfo.key)).ForEach(attack =>
            {
                attack.currentCount = enemyRuntime.attacks.First(skill => skill.key == attack.enemyAttackInfo.key).turns;
            });
		}

		/// <summary>
		/// Only the attack countdowns are shifted. Enemies without an attack list ignore the delay.
		/// </summary>
		public override void DelayTurn(int delayCount)
		{
			if (this.battleAttackEnemyList != null)
			{
				this.battleAttackEnemyList.DelayTurn(delayCount);
			}
		}
	}
}
