/*
 * Holds one battle unit's combat state (stats, hit points, per-hit flags, abilities and battle
 * skills) and computes damage and applies battle skills from it. Damage starts in the public
 * CalculateBaseDamage: direct formulas go to CalculateDirectDamage, and the rest combine this
 * unit's attack with the defender's defense, both picked by this unit's damageType.
 * ApplyBattleSkill checks the target's immunity abilities, then removes or adds active skills and
 * spawns effects, icons and labels. Player- or enemy-specific data is found again on each access
 * by battleId through the MasterController singleton, so unitType and battleId must be set before
 * those paths run.
 */
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Common;
using App.Data.Cache;
using App.Define;
using App.Define.Battle;
using App.Manager;
using App.Scene.Battle.Combat;
using App.Scene.Battle.SaveLoad;
using App.Scene.Battle.UI;
using App.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace App.Scene.Battle.Unit
{
	[Serializable]
	public class BattleUnitInfo
	{
		/// <summary>
		/// base_stats is the unmodified stat set; CalculateStats rebuilds result_stats from it, and
		/// the attack and defense calculations read only result_stats.
		/// </summary>
		public Stats base_stats;
		public Stats result_stats;
		public float critical_rate;
		public float critical_damage_mult;
		public int swing_width;
		public int max_hit_point;
		/// <summary>
		/// Changed by UpdateHitPoints and overwritten by SynchronizeBattleInfo; IsDead treats zero
		/// as dead.
		/// </summary>
		public int hit_point;
		public float bonus_killer;
		public UnitType unitType;
		/// <summary>
		/// Key passed to the units controller to find this unit's UnitPlayer or UnitEnemy; the
		/// lookup runs again on every access of the reference properties below.
		/// </summary>
		public int battleId;
		public List<AbilityInfo> activeAbilities;
		/// <summary>
		/// This instance's own skill list; ApplyBattleSkill adds to and removes from the target's
		/// copy of this field, and the constructor leaves it unset.
		/// </summary>
		public ActiveBattleSkills activeBattleSkillList;
		/// <summary>
		/// Iterated by AddCollisionBattleSkills; the constructor does not create it, so it must be
		/// assigned before that call.
		/// </summary>
		public List<CombatBattleSkillInfo> battleSkills;
		/// <summary>
		/// Read by CalculateWeakDamage when this unit is the defender.
		/// </summary>
		public AttributeType[] weakAttributes;
		public DamageInfo damageInfo;
		public ObjectsDealDamage objectsDealDamage;
		public AbilitiesChecker abilitiesChecker;
		/// <summary>
		/// May stay null; CalculateStats applies it only when HasBattleSkillChecker is true.
		/// </summary>
		public BattleSkillChecker battleSkillChecker;
		public HateChecker hateChecker;
		public AttackSourceType lastAttackSourceType;
		/// <summary>
		/// Chooses the physical or magical branch in CalculateAttack and CalculateDefense; any
		/// other value makes both return 0.
		/// </summary>
		public DamageType damageType
		{
			get;
			set;
		}
		public UnitGraphicController baseGraphicController
		{
			get;
			set;
		}
		public bool IsMagicAttack
		{
			get
			{
				return this.damageType == DamageType.magical;
			}
		}
		public bool IsPhysicalAttack
		{
			get
			{
				return this.damageType == DamageType.physical;
			}
		}
		public bool IsDead
		{
			get
			{
				return this.hit_point <= 0;
			}
		}
		private bool isCritic;
		public bool IsCritic
		{
			get
			{
				return this.isCritic;
			}
			set
			{
				this.isCritic = value;
			}
		}
		private bool isBackHit;
		public bool IsBackHit
		{
			get
			{
				return this.isBackHit;
			}
			set
			{
				this.isBackHit = value;
			}
		}
		private bool isWeakness;
		public bool IsWeakness
		{
			get
			{
				return this.isWeakness;
			}
			set
			{
				this.isWeakness = value;
			}
		}
		/// <summary>
		/// Always Normal, whatever the critical, back-hit or weakness flags hold.
		/// </summary>
		public DamageColor DamageColor
		{
			get
			{
				return DamageColor.Normal;
			}
		}
		/// <summary>
		/// Looked up through the singleton on each access rather than cached, so it follows the
		/// units controller's current contents.
		/// </summary>
		public UnitPlayer unitPlayerRef
		{
			get
			{
				return Singleton<MasterController>.Instance.unitsController.GetBattlePlayer(this.battleId);
			}
		}
		public UnitEnemy unitEnemyRef
		{
			get
			{
				return Singleton<MasterController>.Instance.unitsController.GetBattleEnemy(this.battleId);
			}
		}
		/// <summary>
		/// Dereferences unitPlayerRef with no null check, so it is usable only when a player with
		/// this battleId exists; battleEnemyInfo has the same rule for enemies.
		/// </summary>
		public BattlePlayerInfo battlePlayerInfo
		{
			get
			{
				return this.unitPlayerRef.battleUnitInfo;
			}
		}
		public BattleEnemyInfo battleEnemyInfo
		{
			get
			{
				return this.unitEnemyRef.battleUnitInfo;
			}
		}
		public bool HasBattleSkillChecker
		{
			get
			{
				return this.battleSkillChecker != null;
			}
		}
		/// <summary>
		/// Returns the list of the unit found by battleId, not this instance's field; Block and
		/// unlisted unit types give null, which SynchronizeBattleInfo uses as its guard.
		/// </summary>
		public ActiveBattleSkills ActiveBattleSkills
		{
			get
			{
				switch (this.unitType)
				{
				case UnitType.Block:
					return null;
				case UnitType.Player:
					return this.battlePlayerInfo.activeBattleSkillList;
				case UnitType.Enemy:
					return this.battleEnemyInfo.activeBattleSkillList;
				default:
					return null;
				}
			}
		}
		/// <summary>
		/// True only when abilities are not sealed and a not_penetrate ability is present.
		/// </summary>
		public bool IsNotPenetrateEnable
		{
			get
			{
				return !this.activeBattleSkillList.IsAbilitySealed && this.abilitiesChecker.HasAbility(SubAbilityGroupType.not_penetrate);
			}
		}
		public BattleUnitInfo()
		{
		}
		/// <summary>
		/// ToList copies the ability array into a new list, so later changes to the list leave the
		/// caller's array alone. The three per-hit flags are cleared at the end.
		/// </summary>
		public BattleUnitInfo(AbilityInfo[] activeAbilities, AttributeType[] weakAttributes, UnitType unitType) : this()
		{
			this.bonus_killer = 0f;
			this.damageInfo = new DamageInfo();
			this.objectsDealDamage = new ObjectsDealDamage();
			this.activeAbilities = Enumerable.ToList<AbilityInfo>(activeAbilities);
			this.unitType = unitType;
			this.base_stats = new Stats();
			this.result_stats = new Stats();
			this.weakAttributes = weakAttributes;
			this.abilitiesChecker = new AbilitiesChecker(this);
			this.ResetSpecialDamegeStatus();
		}
		/// <summary>
		/// Adds a signed amount with no clamping in this base version; SynchronizeBattleInfo calls
		/// it with 0 so that an override's handling runs for a directly assigned value.
		/// </summary>
		public virtual void UpdateHitPoints(int amount)
		{
			this.hit_point += amount;
		}
		/// <summary>
		/// Returns the raw attack stat for this unit's damageType; formulaType, damage_value and
		/// logCombat are passed on but not used by the base versions.
		/// </summary>
		public virtual int CalculateAttack(DamageFormulaType formulaType = DamageFormulaType.none, float damage_value = 0f, bool logCombat = true)
		{
			if (this.IsPhysicalAttack)
			{
				return this.CalculatePhysicalAttack(formulaType, damage_value, logCombat);
			}
			if (this.IsMagicAttack)
			{
				return this.CalculateMagicalAttack(formulaType, damage_value, logCombat);
			}
			return 0;
		}
		public virtual int CalculateMagicalAttack(DamageFormulaType formulaType = DamageFormulaType.none, float damage_value = 0f, bool logCombat = true)
		{
			return this.result_stats.magic_attack;
		}
		public virtual int CalculatePhysicalAttack(DamageFormulaType formulaType = DamageFormulaType.none, float damage_value = 0f, bool logCombat = true)
		{
			return this.result_stats.physical_attack;
		}
		/// <summary>
		/// The defender's defense is chosen by this unit's damageType, not the defender's, so a
		/// magical attacker always meets magic_defense.
		/// </summary>
		public virtual int CalculateDefense(BattleUnitInfo defender, DamageFormulaType formulaType = DamageFormulaType.none, bool logCombat = true)
		{
			if (this.IsPhysicalAttack)
			{
				return defender.CalculatePhyscicalDenfense(formulaType, logCombat);
			}
			if (this.IsMagicAttack)
			{
				return defender.CalculateMagicalDefense(formulaType, logCombat);
			}
			return 0;
		}
		public int CalculateMagicalDefense(DamageFormulaType formulaType = DamageFormulaType.none, bool logCombat = true)
		{
			int result = 0;
			// Both ignore formulas treat defense as 0; e.g. magic_defense 40 gives 0 under
			// magnification_ignore and 40 under none. The physical version below follows the same
			// rule.
			if (formulaType == DamageFormulaType.direct_ignore || formulaType == DamageFormulaType.magnification_ignore)
			{
				result = 0;
			}
			else
			{
				result = this.result_stats.magic_defense;
			}
			return result;
		}
		public int CalculatePhyscicalDenfense(DamageFormulaType formulaType = DamageFormulaType.none, bool logCombat = true)
		{
			int result = 0;
			if (formulaType == DamageFormulaType.direct_ignore || formulaType == DamageFormulaType.magnification_ignore)
			{
				result = 0;
			}
			else
			{
				result = this.result_stats.physical_defense;
			}
			return result;
		}
		/// <summary>
		/// Only the direct formula runs the fixed value through the attack-versus-defense formula;
		/// any other type, in practice direct_ignore, returns fix_value unchanged.
		/// </summary>
		public float CalculateDirectDamage(BattleUnitInfo defender, DamageFormulaType formulaType, float fix_value)
		{
			float damage = fix_value;
			if (formulaType == DamageFormulaType.direct)
			{
				damage = this.CalculateBaseDamage(damage, this.CalculateDefense(defender, formulaType, true));
			}
			return damage;
		}
		/// <summary>
		/// For none the result is the bare formula output; for the remaining formulas it is
		/// multiplied by damage_value, e.g. a formula output of 80 with damage_value 1.5 gives 120.
		/// </summary>
		public float CalculateBaseDamage(BattleUnitInfo defender, DamageFormulaType formulaType, float damage_value)
		{
			if (formulaType == DamageFormulaType.direct || formulaType == DamageFormulaType.direct_ignore)
			{
				return this.CalculateDirectDamage(defender, formulaType, damage_value);
			}
			float damage = 0f;
			int attack = this.CalculateAttack(formulaType, 0f, true);
			int defense = this.CalculateDefense(defender, formulaType, true);
			damage = this.CalculateBaseDamage(attack, defense);
			if (formulaType != DamageFormulaType.none)
			{
				damage *= damage_value;
			}
			return damage;
		}
		private float CalculateBaseDamage(float attack, float defense)
		{
			// Attack or defense below 1 skips the logarithm and uses a square-root form instead;
			// e.g. attack 100, defense 0 gives 100 + √300 ≈ 117.3.
			if (attack < 1f || defense < 1f)
			{
				return attack + Mathf.Sqrt(attack * 3f) - Mathf.Sqrt(defense * 3f);
			}
			float damage = 0f;
			// Main path: attack 100, defense 50 gives ratio 0.667 and log base 50 of 100 ≈ 1.177,
			// so damage ≈ 100 × 0.667 × 1.177 ≈ 78.5.
			float attackRatio = attack / (attack + defense);
			float attackLog = Mathf.Log(attack, defense);
			damage = attack * attackRatio * attackLog;
			// Caps low-defense results: attack 100, defense 10 gives 100 × 0.909 × 2 ≈ 181.8,
			// which is above attack, so 100 + √300 − √30 ≈ 111.8 is used.
			if (damage > attack)
			{
				damage = attack + Mathf.Sqrt(attack * 3f) - Mathf.Sqrt(defense * 3f);
			}
			return damage;
		}
		/// <summary>
		/// Does nothing in the base class; subclasses may override it.
		/// </summary>
		public virtual void DelayTurn(int delayCount)
		{
		}
		protected bool ChanceApplyBattleSkill(CombatBattleSkillInfo combatBattleSkillInfo)
		{
			// A player's skill must also be selected; other units only need the roll, which
			// succeeds when GenerateRandomNumber(1, 101) is at most the probability, e.g. 30
			// passes on rolls up to 30.
			return (combatBattleSkillInfo.isSelected || this.unitType != UnitType.Player) && Util.MonsumUtil.GenerateRandomNumber(1, 101) <= combatBattleSkillInfo.battleSkillInfo.probability;
		}
		/// <summary>
		/// Order matters: enemies replace the copy with their mode's stats, ability bonuses are
		/// computed from base_stats and added, and the battle skill checker then sees the stats
		/// built so far.
		/// </summary>
		public void CalculateStats()
		{
			Stats stats = new Stats();
			stats.ResetData(this.base_stats);
			if (this.unitType == UnitType.Enemy)
			{
				stats = this.battleEnemyInfo.EnemyModeInfo.CalculateStats(this.base_stats);
			}
			stats += this.abilitiesChecker.CalcurateStatus(this.base_stats);
			if (this.HasBattleSkillChecker)
			{
				stats += this.battleSkillChecker.CheckBattleSkills(stats);
			}
			this.result_stats = stats;
		}
		public void AddCollisionBattleSkills(BattleUnitInfo defender)
		{
			// Each skill is handed to the player or enemy info found by battleId; Block units add
			// nothing.
			if (this.unitType == UnitType.Player)
			{
				this.battleSkills.ForEach(delegate(CombatBattleSkillInfo x)
				{
					this.battlePlayerInfo.AddCollisionBattleSkill(defender, x);
				});
			}
			else
			{
				if (this.unitType == UnitType.Enemy)
				{
					this.battleSkills.ForEach(delegate(CombatBattleSkillInfo x)
					{
						this.battleEnemyInfo.AddCollisionBattleSkill(defender, x);
					});
				}
			}
		}
		/// <summary>
		/// Picks one player with GenerateRandomNumber(0, players.Count) as the index; the enemy
		/// variant below does the same with the enemy list.
		/// </summary>
		protected void AddBattleSkillRandomPlayer(CombatBattleSkillInfo combatBattleSkillInfo)
		{
			List<UnitPlayer> players = Singleton<MasterController>.Instance.unitsController.players;
			int index = Util.MonsumUtil.GenerateRandomNumber(0, players.Count);
			this.ApplyBattleSkill(combatBattleSkillInfo, players[index].battleUnitInfo);
		}
		protected void AddBattleSkillRandomEnemy(CombatBattleSkillInfo combatBattleSkillInfo)
		{
			List<UnitEnemy> enemies = Singleton<MasterController>.Instance.unitsController.enemies;
			int index = Util.MonsumUtil.GenerateRandomNumber(0, enemies.Count);
			this.ApplyBattleSkill(combatBattleSkillInfo, enemies[index].battleUnitInfo);
		}
		protected void AddBattleSkillAllEnemies(CombatBattleSkillInfo combatBattleSkillInfo)
		{
			List<UnitEnemy> enemies = Singleton<MasterController>.Instance.unitsController.enemies;
			enemies.ForEach(delegate(UnitEnemy x)
			{
				this.ApplyBattleSkill(combatBattleSkillInfo, x.battleUnitInfo);
			});
		}
		protected void AddBattleSkillAllCharacters(CombatBattleSkillInfo combatBattleSkillInfo)
		{
			List<UnitPlayer> players = Singleton<MasterController>.Instance.unitsController.players;
			players.ForEach(delegate(UnitPlayer x)
			{
				this.ApplyBattleSkill(combatBattleSkillInfo, x.battleUnitInfo);
			});
		}
		/// <summary>
		/// Immunities are checked in order poison, paralysis, then any debuff; the first match
		/// shows that ability's name in the label row, spawns the invalid effect and returns false.
		/// Otherwise the skill is cleared or added and the method returns true.
		/// </summary>
		public bool ApplyBattleSkill(CombatBattleSkillInfo combatBattleSkillInfo, BattleUnitInfo targetBattleUnitInfo)
		{
			bool isInvalid = false;
			if (combatBattleSkillInfo.battleSkillInfo.BattleSkillType == BattleSkillType.poison && targetBattleUnitInfo.abilitiesChecker.HasInvalidAbility(SubAbilityGroupType.invalid_poison))
			{
				isInvalid = true;
				Singleton<MasterController>.Instance.battleUIController.abilityLabelController.SetRow(targetBattleUnitInfo.abilitiesChecker.GetAttackAbilityInfo(SubAbilityGroupType.invalid_poison).name);
			}
			else
			{
				if (combatBattleSkillInfo.battleSkillInfo.BattleSkillType == BattleSkillType.paralysis && targetBattleUnitInfo.abilitiesChecker.HasInvalidAbility(SubAbilityGroupType.invalid_paralysis))
				{
					isInvalid = true;
					Singleton<MasterController>.Instance.battleUIController.abilityLabelController.SetRow(targetBattleUnitInfo.abilitiesChecker.GetAttackAbilityInfo(SubAbilityGroupType.invalid_paralysis).name);
				}
				else
				{
					if (combatBattleSkillInfo.battleSkillInfo.IsDebuff && targetBattleUnitInfo.abilitiesChecker.HasInvalidAbility(SubAbilityGroupType.invalid_debuff))
					{
						isInvalid = true;
						Singleton<MasterController>.Instance.battleUIController.abilityLabelController.SetRow(targetBattleUnitInfo.abilitiesChecker.GetAttackAbilityInfo(SubAbilityGroupType.invalid_debuff).name);
					}
					else
					{
						bool applyEffectIcon = true;
						ActiveBattleSkillInfo activeBattleSkillInfo = null;
						// A clear skill removes its matching state from the target; a clear type
						// other than the four listed removes nothing but still counts as success.
						if (combatBattleSkillInfo.battleSkillInfo.IsClear)
						{
							if (combatBattleSkillInfo.battleSkillInfo.BattleSkillType == BattleSkillType.clear_poison)
							{
								targetBattleUnitInfo.activeBattleSkillList.Remove(BattleSkillType.poison, targetBattleUnitInfo);
							}
							else
							{
								if (combatBattleSkillInfo.battleSkillInfo.BattleSkillType == BattleSkillType.clear_paralysis)
								{
									targetBattleUnitInfo.activeBattleSkillList.Remove(BattleSkillType.paralysis, targetBattleUnitInfo);
								}
								else
								{
									if (combatBattleSkillInfo.battleSkillInfo.BattleSkillType == BattleSkillType.clear_ability_sealed)
									{
										targetBattleUnitInfo.activeBattleSkillList.Remove(BattleSkillType.ability_sealed, targetBattleUnitInfo);
									}
									else
									{
										if (combatBattleSkillInfo.battleSkillInfo.BattleSkillType == BattleSkillType.clear_skill_sealed)
										{
											targetBattleUnitInfo.activeBattleSkillList.Remove(BattleSkillType.skill_sealed, targetBattleUnitInfo);
										}
									}
								}
							}
						}
						else
						{
							// Add can set applyEffectIcon to false through the ref argument, which
							// skips the effect and the icon; clear skills keep it true.
							activeBattleSkillInfo = targetBattleUnitInfo.activeBattleSkillList.Add(combatBattleSkillInfo, targetBattleUnitInfo, ref applyEffectIcon);
						}
						if (applyEffectIcon)
						{
							this.ShowEffect(combatBattleSkillInfo, activeBattleSkillInfo, targetBattleUnitInfo);
							// Grant skills get the spawned effect but no status icon.
							if (!combatBattleSkillInfo.battleSkillInfo.IsGrant)
							{
								targetBattleUnitInfo.AddBattleSkillIcon(combatBattleSkillInfo.battleSkillInfo.BattleSkillType);
							}
						}
						// Any state skill landing on a player clears the stage result's
						// NoAbnomalityStateFlag.
						if (combatBattleSkillInfo.battleSkillInfo.IsState && targetBattleUnitInfo.unitType == UnitType.Player)
						{
							Singleton<MasterController>.Instance.battleData.stageResult.NoAbnomalityStateFlag = false;
						}
						return true;
					}
				}
			}
			// Reached only from an immunity branch, so isInvalid is always true here.
			if (isInvalid)
			{
				Transform top = targetBattleUnitInfo.baseGraphicController.unitEffects.top;
				Singleton<EffectManager>.Instance.Spawn(EffectType.invalid_special_state.ToString(), top.position, top, 1f, AttributeType.none, "pool_effects");
			}
			return false;
		}
		public void AddBattleSkillIcon(BattleSkillType battleSkillType)
		{
			// Block units get no icon.
			switch (this.unitType)
			{
			case UnitType.Enemy:
				this.unitEnemyRef.graphicController.uiController.AddBattleSkillIcon(battleSkillType);
				break;
			case UnitType.Player:
				this.unitPlayerRef.graphicController.uiController.AddBattleSkillIcon(battleSkillType);
				break;
			}
		}
		/// <summary>
		/// Spawns a magic circle 0.1 above the target's bottom anchor and the skill effect 0.5
		/// above the anchor from GetTransformEffect. Effects on an enemy's center are scaled by its
		/// body_size. The spawned transform is stored on the new active skill so it can be reached
		/// later through effectRef.
		/// </summary>
		private void ShowEffect(CombatBattleSkillInfo combatBattleSkillInfo, ActiveBattleSkillInfo activeBattleSkillInfo, BattleUnitInfo targetBattleUnitInfo)
		{
			UnitGraphicController baseGraphicController = targetBattleUnitInfo.baseGraphicController;
			Transform transformEffect = this.GetTransformEffect(combatBattleSkillInfo, baseGraphicController);
			Transform transform;
			Vector3 position = baseGraphicController.unitEffects.bottom.position;
			position.y += 0.1f;
			Singleton<EffectManager>.Instance.Spawn("subject_magic_circle", position, baseGraphicController.unitEffects.bottom, 1f, AttributeType.none, "pool_effects");
			position = transformEffect.position;
			position.y += 0.5f;
			if (transformEffect.name == "center" && targetBattleUnitInfo.unitType == UnitType.Enemy)
			{
				float body_size = targetBattleUnitInfo.unitEnemyRef.enemyDynamicInfo.body_size;
				transform = Singleton<EffectManager>.Instance.Spawn(combatBattleSkillInfo.battleSkillInfo.battle_skill_key, position, transformEffect, body_size, AttributeType.none, "pool_effects");
			}
			else
			{
				transform = Singleton<EffectManager>.Instance.Spawn(combatBattleSkillInfo.battleSkillInfo.battle_skill_key, position, transformEffect, 1f, AttributeType.none, "pool_effects");
			}
			if (combatBattleSkillInfo.battleSkillInfo.IsBuff || combatBattleSkillInfo.battleSkillInfo.IsDebuff)
			{
				baseGraphicController.baseUIController.UnitBuffLabelManager.Show(combatBattleSkillInfo.battleSkillInfo.battle_skill_key);
			}
			if (activeBattleSkillInfo != null)
			{
				activeBattleSkillInfo.effectRef = transform;
			}
		}
		/// <summary>
		/// Same anchor and scaling rule as ShowEffect, but spawned at the anchor itself, with no
		/// vertical offset, magic circle or buff label.
		/// </summary>
		private Transform Show3DEffect(CombatBattleSkillInfo combatBattleSkillInfo, BattleUnitInfo targetBattleUnitInfo)
		{
			Transform transformEffect = this.GetTransformEffect(combatBattleSkillInfo, targetBattleUnitInfo.baseGraphicController);
			Transform result;
			if (transformEffect.name == "center" && targetBattleUnitInfo.unitType == UnitType.Enemy)
			{
				UnitEnemy unitEnemyRef = targetBattleUnitInfo.unitEnemyRef;
				float body_size = unitEnemyRef.enemyDynamicInfo.body_size;
				result = Singleton<EffectManager>.Instance.Spawn(combatBattleSkillInfo.battleSkillInfo.battle_skill_key, transformEffect.position, transformEffect, body_size, AttributeType.none, "pool_effects");
			}
			else
			{
				result = Singleton<EffectManager>.Instance.Spawn(combatBattleSkillInfo.battleSkillInfo.battle_skill_key, transformEffect.position, transformEffect, 1f, AttributeType.none, "pool_effects");
			}
			return result;
		}
		/// <summary>
		/// Tries the player lookup first, then the enemy, and falls back to the literal "unkwown".
		/// </summary>
		private string GetNameUnit(BattleUnitInfo targetBattleUnitInfo)
		{
			if (targetBattleUnitInfo.unitPlayerRef != null)
			{
				return targetBattleUnitInfo.unitPlayerRef.name;
			}
			if (targetBattleUnitInfo.unitEnemyRef != null)
			{
				return targetBattleUnitInfo.unitEnemyRef.name;
			}
			return "unkwown";
		}
		/// <summary>
		/// Buffs, debuffs, hate_attack, poison and skill_sealed go on top; clear skills go at the
		/// bottom; everything else at the center. The first check wins, so a skill that is both a
		/// buff and a clear goes on top.
		/// </summary>
		private Transform GetTransformEffect(CombatBattleSkillInfo combatBattleSkillInfo, UnitGraphicController unitGraphicController)
		{
			if (combatBattleSkillInfo.battleSkillInfo.IsBuff || combatBattleSkillInfo.battleSkillInfo.IsDebuff || combatBattleSkillInfo.battleSkillInfo.BattleSkillType == BattleSkillType.hate_attack || combatBattleSkillInfo.battleSkillInfo.BattleSkillType == BattleSkillType.poison || combatBattleSkillInfo.battleSkillInfo.BattleSkillType == BattleSkillType.skill_sealed)
			{
				return unitGraphicController.unitEffects.top;
			}
			if (combatBattleSkillInfo.battleSkillInfo.IsClear)
			{
				return unitGraphicController.unitEffects.bottom;
			}
			return unitGraphicController.unitEffects.center;
		}
		/// <summary>
		/// Clears the per-hit flags; weakness is set again by CalculateWeakDamage.
		/// </summary>
		public void ResetSpecialDamegeStatus()
		{
			this.IsCritic = false;
			this.IsBackHit = false;
			this.IsWeakness = false;
		}
		/// <summary>
		/// Restores a unit from saved runtime data: hit points are set directly, skills already
		/// active get their remaining turns overwritten, and missing ones are looked up in static
		/// data, applied to this unit and given their saved turn count. First throws if a saved key
		/// is absent from battle_skill_infos.
		/// </summary>
		public virtual void SynchronizeBattleInfo(UnitRuntime rumtime)
		{
			this.hit_point = rumtime.hp;
			this.UpdateHitPoints(0);
			if (this.ActiveBattleSkills != null)
			{
				rumtime.activeBattleSKills.Where((SkillRunTime runtime) => this.activeBattleSkillList.activeBattleSkillList.Any((ActiveBattleSkillInfo activeSkill) => activeSkill.battleSkillInfo.key == runtime.key)).ForEach(delegate(SkillRunTime runtime)
				{
					ActiveBattleSkillInfo activeBattleSkillInfo = this.ActiveBattleSkills.activeBattleSkillList.First((ActiveBattleSkillInfo activeSkill) => activeSkill.battleSkillInfo.key == runtime.key);
					activeBattleSkillInfo.remainTurns = runtime.turns;
				});
				rumtime.activeBattleSKills.Where((SkillRunTime runtime) => !this.ActiveBattleSkills.activeBattleSkillList.Any((ActiveBattleSkillInfo activeSkill) => activeSkill.battleSkillInfo.key == runtime.key)).ForEach(delegate(SkillRunTime runtime)
				{
					BattleSkillInfo bs = MonsumCache.StaticData.battle_skill_infos.First((BattleSkillInfo info) => info.key == runtime.key);
					CombatBattleSkillInfo combatBattleSkillInfo = new CombatBattleSkillInfo(bs, false, false, false);
					this.ApplyBattleSkill(combatBattleSkillInfo, this);
					this.activeBattleSkillList.UpdateTurnLast(runtime.turns);
				});
			}
		}
		protected void PlaySoundAttack(BattleUnitInfo defender)
		{
			// Sounds play only when the defender is an enemy: the overkill sound if damageInfo
			// recorded overkill damage, otherwise the collision sound.
			if (defender.unitType == UnitType.Enemy)
			{
				if (this.damageInfo.overKillDamage > 0)
				{
					Singleton<SoundManager>.Instance.PlayBattleSe(SEType.S1002Overkill, false);
					return;
				}
				Singleton<SoundManager>.Instance.PlayBattleSe(SEType.S1000Collision, false);
			}
		}
		/// <summary>
		/// Returns only the extra damage and flags the defender's IsWeakness; e.g.
		/// weak_point_damage 1.5 on a base of 200 adds 100. Non-enemy defenders and
		/// AttributeType.none add 0.
		/// </summary>
		protected float CalculateWeakDamage(BattleUnitInfo defender, AttributeType attributeType, float baseDamage)
		{
			if (defender.unitType != UnitType.Enemy)
			{
				return 0f;
			}
			if (attributeType == AttributeType.none)
			{
				return 0f;
			}
			if (defender.weakAttributes.Contains(attributeType))
			{
				defender.IsWeakness = true;
				return baseDamage * (MonsumCache.StaticData.battle_damage_constants.weak_point_damage - 1f);
			}
			return 0f;
		}
		/// <summary>
		/// An explicit attribute wins, then the attribute of an active grant skill, otherwise none.
		/// </summary>
		protected AttributeType GetAttributrType(AttributeType attributeType)
		{
			if (attributeType != AttributeType.none)
			{
				return attributeType;
			}
			if (this.activeBattleSkillList.HasGrantBattleSkill)
			{
				return this.activeBattleSkillList.GetGrantAttributeType();
			}
			return AttributeType.none;
		}
		/// <summary>
		/// The label row is shown for players only. Players and enemies whose ability maps to an
		/// effect type also spawn that effect at their center anchor, stop the motion flag and play
		/// the overkill sound. The Vector3.one default is overwritten in both branches that can
		/// run.
		/// </summary>
		public void ShowAbilityLabel(AbilityInfo ability)
		{
			if (this.unitType == UnitType.Player)
			{
				Singleton<MasterController>.Instance.battleUIController.abilityLabelController.SetRow(ability.name);
			}
			EffectType effectType = ability.SubAbilityGroupType.GetEffectType();
			if (effectType != EffectType.none && (this.unitType == UnitType.Player || this.unitType == UnitType.Enemy))
			{
				this.damageInfo.isMotionPlay = false;
				Vector3 position = Vector3.one;
				if (this.unitType == UnitType.Player)
				{
					UnitPlayer battlePlayer = Singleton<MasterController>.Instance.unitsController.GetBattlePlayer(this.battleId);
					position = battlePlayer.graphicController.unitEffects.center.position;
				}
				else
				{
					if (this.unitType == UnitType.Enemy)
					{
						UnitEnemy battleEnemy = Singleton<MasterController>.Instance.unitsController.GetBattleEnemy(this.battleId);
						position = battleEnemy.graphicController.unitEffects.center.position;
					}
				}
				Singleton<EffectManager>.Instance.Spawn(effectType.ToString(), position, 0.6f, AttributeType.none, "pool_effects");
				Singleton<SoundManager>.Instance.PlaySe(SEType.S1002Overkill, 0);
			}
		}
		/// <summary>
		/// Returns the first active ability of that group, or null when none matches.
		/// </summary>
		public AbilityInfo GetActiveAbilityInfo(SubAbilityGroupType subAbilityGroupType)
		{
			return Enumerable.FirstOrDefault<AbilityInfo>(this.activeAbilities, (AbilityInfo ability) => ability.SubAbilityGroupType == subAbilityGroupType);
		}
	}
}
