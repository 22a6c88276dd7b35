/*
 * Holds a player unit's combat state and works out its outgoing damage, battle-skill effects,
 * healing and hate. Team hit points are static, so every player instance shares them. Damage or
 * healing from any player moves one team value, and the Hit_Points_Team setter pushes that value
 * to the battle UI. The constructor copies stats and skills from the character data and builds the
 * skill and hate checkers the other methods use. CalculateDamage chains base, weakness, ability,
 * skill, defense, back-hit, swing and critical steps, while the AddCollision and AddRelease
 * methods apply skills to targets and record hate events.
 */
using System.Collections.Generic;
using System.Linq;
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Common;
using App.Data.Cache;
using App.Define;
using App.Define.Battle;
using App.Manager;
using App.Scene.Battle.Combat;
using App.Scene.Battle.SaveLoad;
using App.Scene.Battle.Unit.Interfaces;
using App.Scene.Battle.UI;
using UnityEngine;

namespace App.Scene.Battle.Unit {
  [System.Serializable]
  public class BattlePlayerInfo : BattleUnitInfo, IBattleUnitInfo {
    /// <summary>
    /// Shared by every player instance; writing this field directly skips the UI refresh, so
    /// UpdateHitPoints reassigns through Hit_Points_Team afterwards.
    /// </summary>
    private static int hit_points_team;
    public PlayerGraphicsController graphicController { get; set; }
    public MovementUnit movementUnitRef { get; set; }
    public UnitEnemy lastEnemyHit { get; set; }

    [SerializeField] private RoleInfo roleInfo;
    protected List<int> enemiesCollidedThisAttack;
    /// <summary>
    /// Upper bound for team HP clamping, the base for poison damage, and the integer divisor in the
    /// damage_up_hp_high formula, so it must be set before those run.
    /// </summary>
    public static int max_hit_points_team;
    public ComboSkillChecker comboSkillChecker;
    public SpecialSkillChecker specialSkillChecker;

    public static int Hit_Points_Team {
      get { return hit_points_team; }
      set {
        hit_points_team = value;
        MasterController.Instance.battleUIController.SetValueBarPlayer(hit_points_team);
      }
    }

    /// <summary>
    /// Priority is the first selected battle skill, then a selected special skill, then the unit's
    /// own type; each passes through ReplaceUnitDamageType, so a "unit" type resolves to physical
    /// or magical.
    /// </summary>
    public DamageType ActiveDamageType {
      get {
        var combatBattleSkillInfo = battleSkills.FirstOrDefault(x => x.isSelected);

        if (combatBattleSkillInfo != null)
          return ReplaceUnitDamageType(combatBattleSkillInfo.battleSkillInfo.DamageType);
        if (SpecialSkillSelected()) {
          return ReplaceUnitDamageType(specialSkillChecker.SpecialSkillInfo.GetDamageType);
        }

        return ReplaceUnitDamageType(damageType);
      }
    }

    public bool IsSelectBattleSkill {
      get { return battleSkills.Any(x => x.isSelected); }
    }

    /// <summary>
    /// If several skills are flagged selected, only the first in list order is returned.
    /// </summary>
    public CombatBattleSkillInfo SelectedBattleSkill {
      get { return battleSkills.FirstOrDefault(x => x.isSelected); }
    }

    public UnitType UnitType {
      get { return UnitType.Player; }
    }

    public BattlePlayerInfo() {
    }

    /// <summary>
    /// The attribute array passed to the base is empty, so player attributes come only from
    /// GetAttributeType.
    /// </summary>
    public BattlePlayerInfo(UnitPlayer unitPlayer) : base(unitPlayer.userCharacterInfo.CharacterInfo.AbilityInfos.ToArray(), new AttributeType[0], UnitType.Player) {
      var userCharacterInfo = unitPlayer.userCharacterInfo;
      graphicController = unitPlayer.graphicController;
      baseGraphicController = unitPlayer.graphicController;
      movementUnitRef = unitPlayer.movementUnit;
      battleId = unitPlayer.battleId;
      unitType = UnitType.Player;

      // Per-unit hit_point and max_hit_point are set here; the static team totals are not touched
      // by the constructor.
      base_stats = new Stats();
      base_stats.hit_point = userCharacterInfo.hit_point;
      hit_point = userCharacterInfo.hit_point;
      max_hit_point = hit_point;
      base_stats.physical_attack = userCharacterInfo.physical_attack;
      base_stats.physical_defense = userCharacterInfo.physical_defense;
      base_stats.magic_attack = userCharacterInfo.magic_attack;
      base_stats.magic_defense = userCharacterInfo.magic_defense;
      base_stats.locomotion = userCharacterInfo.Locomotion;

      // Fixed multiplier: a 200 damage critical becomes 300.
      critical_damage_mult = 1.5f;
      critical_rate = userCharacterInfo.CharacterInfo.JobInfo.critical_rate;
      damageType = userCharacterInfo.CharacterInfo.DamageType;
      roleInfo = userCharacterInfo.CharacterInfo.JobInfo.RoleInfo;

      activeBattleSkillList = new ActiveBattleSkills();
      battleSkillChecker = new BattleSkillChecker(this);
      hateChecker = new HateChecker(MonsumCache.StaticData.hate_info);
      enemiesCollidedThisAttack = new List<int>();

      battleSkills = new List<CombatBattleSkillInfo>();
      var battlesSkillInfos = userCharacterInfo.CharacterInfo.BattleSkillInfos.ToArray();
      // Each skill is paired with the use count the user data stores under its key.
      for (int i = 0; i < battlesSkillInfos.Length; i++) {
        var useTimes = unitPlayer.userCharacterInfo.GetBattleSkillUseTimes(battlesSkillInfos[i].key);
        battleSkills.Add(new CombatBattleSkillInfo(battlesSkillInfos[i], useTimes));
      }

      battleSkillChecker = new BattleSkillChecker(this);
      // The combo checker is a component added to the unit's GameObject and exists only when a
      // combo key is set; otherwise it stays null and HasComboSkill returns false.
      if (!string.IsNullOrEmpty(userCharacterInfo.CharacterInfo.combo_skill_key)) {
        comboSkillChecker = unitPlayer.gameObject.AddComponent<ComboSkillChecker>();
        comboSkillChecker.InitData(this, userCharacterInfo.CharacterInfo.ComboSkillInfo);
      }

      // Left null without a special key, which makes the Special* queries return false, except
      // IsGuideSpeciallBadPosition, which needs it.
      if (!string.IsNullOrEmpty(userCharacterInfo.CharacterInfo.special_skill_key)) {
        specialSkillChecker = new SpecialSkillChecker(this, userCharacterInfo);
      }
    }

    public Transform GetTransformBattleUnit() {
      return unitPlayerRef.transform;
    }

    public RoleType GetRole() {
      return roleInfo.RoleType;
    }

    /// <summary>
    /// Team-wide: true once the shared pool reaches zero, whatever the state of individual units.
    /// </summary>
    public static bool isDead() {
      return hit_points_team <= 0;
    }

    /// <summary>
    /// Positive amounts heal and negative ones damage the shared pool, clamped to
    /// 0..max_hit_points_team; team 80 of 100 healed by 30 gives 110, stored and shown as 100.
    /// </summary>
    public override void UpdateHitPoints(int amount) {
      hit_points_team += amount;
      Hit_Points_Team = Mathf.Clamp(hit_points_team, 0, max_hit_points_team);
    }

    /// <summary>
    /// Scales the accumulated hate by the character's hate_rise_rate and rounds it (40 × 1.5 = 60),
    /// then lets abilities adjust it before adding. Clearing the hit list afterwards lets the next
    /// attack count enemy hits again.
    /// </summary>
    public void CalculateHate() {
      int potentialHate = Mathf.RoundToInt(hateChecker.CalculatedHate *
                                           unitPlayerRef.userCharacterInfo.CharacterInfo.hate_rise_rate);
      hateChecker.Hate += abilitiesChecker.ApplyHate(potentialHate);

      enemiesCollidedThisAttack.Clear();
      hateChecker.UpdateHateUI();
    }

    /// <summary>
    /// Only the first poison skill counts, and nothing happens once its turn_duration is 1 or less.
    /// Damage is a value computed from the team's maximum HP, not from current HP.
    /// </summary>
    public bool ApplyPoisonBS() {
      ActiveBattleSkillInfo activeBattleSkillInfo =
        activeBattleSkillList.activeBattleSkillList.FirstOrDefault(x => x.battleSkillInfo.BattleSkillType == BattleSkillType.poison);
      if (activeBattleSkillInfo == null || activeBattleSkillInfo.battleSkillInfo.turn_duration <= 1)
        return false;

      int damage = activeBattleSkillInfo.battleSkillInfo.CalculateValue(max_hit_points_team);
      UpdateHitPoints(-damage);
      graphicController.uiController.ShowDamage(damage, DamageColor.Poison);
      return true;
    }

    /// <summary>
    /// Same turn rule as poison: the first recovery skill heals only while turn_duration is above
    /// 1.
    /// </summary>
    public bool ApplyRecoveryBS() {
      ActiveBattleSkillInfo activeBattleSkillInfo =
        activeBattleSkillList.activeBattleSkillList.FirstOrDefault(x => x.battleSkillInfo.IsRecovery == true);
      if (activeBattleSkillInfo == null || activeBattleSkillInfo.battleSkillInfo.turn_duration <= 1)
        return false;

      Heal(activeBattleSkillInfo.battleSkillInfo);
      return true;
    }

    /// <summary>
    /// The heal amount comes from the healer's magical attack when a healer is given, otherwise
    /// from this unit's own, and it goes into the shared team pool.
    /// </summary>
    public void Heal(BattleSkillInfo battleSkillInfo, UnitPlayer healer = null) {
      int damage = 0;
      if (healer == null)
        damage = battleSkillInfo.CalculateValue(CalculateMagicalAttack());
      else
        damage = battleSkillInfo.CalculateValue(healer.battleUnitInfo.CalculateMagicalAttack());

      UpdateHitPoints(damage);
      graphicController.baseUIController.ShowDamage(damage, DamageColor.Healing);
    }

    /// <summary>
    /// hate_suppressed takes precedence; hate_attack is looked up only when no suppression skill is
    /// active. The increase is computed from the current hate.
    /// </summary>
    public void ApplyHateBS() {
      ActiveBattleSkillInfo activeBattleSkillInfo =
        activeBattleSkillList.activeBattleSkillList.FirstOrDefault(x => x.battleSkillInfo.BattleSkillType == BattleSkillType.hate_suppressed);

      if (activeBattleSkillInfo == null) {
        activeBattleSkillInfo = activeBattleSkillList.activeBattleSkillList.FirstOrDefault(x => x.battleSkillInfo.BattleSkillType == BattleSkillType.hate_attack);
      }

      if (activeBattleSkillInfo != null) {
        hateChecker.Hate += activeBattleSkillInfo.battleSkillInfo.CalculateValue(hateChecker.Hate);
      }
    }

    /// <summary>
    /// Returns true for an enemy already hit during this attack; otherwise it records the enemy and
    /// adds one HitEnemy hate event, so each enemy counts once until CalculateHate clears the list.
    /// </summary>
    protected bool HateEnemyHit(int battleId) {
      if (enemiesCollidedThisAttack.Any(x => x == battleId))
        return true;

      enemiesCollidedThisAttack.Add(battleId);
      hateChecker.IncrementHateCount(HateTypes.HitEnemy);
      return false;
    }


    public int CalculateDamage(BattleUnitInfo defender, DamageFormulaType formulaType = DamageFormulaType.none,
                               AttributeType attributeType = AttributeType.none, float damage_value = 0,
                               AttackSourceType attackSourceType = AttackSourceType.normal) {
      float basedamage= 0;
      var finaldamage = 0f;
      int backDamage = 0;
    
      // Both sides' stats are recalculated first so that active buffs and debuffs are included in
      // the base damage.
      CalculateStats();
      defender.CalculateStats();

      // finaldamage starts at zero and is built from this clamped base: the weakness part and the
      // attacker-ability part are each derived from basedamage and added.
      basedamage = Mathf.Clamp(CalculateBaseDamage(defender, formulaType, damage_value), 0, 99999);
      attributeType = GetAttributeType(attributeType);

      finaldamage += CalculateWeakDamage(defender, attributeType, basedamage);
      finaldamage += abilitiesChecker.CalculateAttackAbilityDamage(defender, basedamage);

      // A selected battle skill may scale damage by team HP ratio before the defender's abilities
      // reduce it.
      if (IsSelectBattleSkill) {
        finaldamage = CalculateBattleSkill(finaldamage);
      }

      finaldamage = defender.abilitiesChecker.CalculateDefenseAbilityDamage(this, attributeType, finaldamage);

      // back_damage is a multiplier, and only the extra part is added: 100 damage with back_damage
      // 1.5 adds round(150 − 100) = 50, giving 150.
      if (IsBackHit) {
        backDamage = Mathf.RoundToInt(finaldamage * (MonsumCache.StaticData.battle_damage_constants.back_damage) - finaldamage);
        finaldamage += backDamage;

      }

      // The random swing is stored on the unit even when it is not applied, and it is skipped for
      // defenders whose abilities fix the damage value.
      swing_width = Random.Range(MonsumCache.StaticData.battle_damage_constants.swing_width_min, MonsumCache.StaticData.battle_damage_constants.swing_widht_max);
      if (!defender.abilitiesChecker.HasFixedValueDamage(this))
        finaldamage += swing_width;
      
      // Applied after the swing, so the swing is multiplied too: (100 + 5) × 1.5 = 157.5, rounded
      // to 158.
      if (IsCritic)
        finaldamage *= critical_damage_mult;

      // The defender's accumulated damage gets the same rounded value that this method returns.
      defender.damageInfo.accumulatedDamage += Mathf.RoundToInt(finaldamage);
      defender.lastAttackSourceType = attackSourceType;
      objectsDealDamage.Add(defender);

      // Hate for hitting is counted only for enemies still alive, and only once each per attack.
      if (defender.unitType == UnitType.Enemy && !defender.IsDead) {
        HateEnemyHit(defender.unitEnemyRef.battleId);
      }

      PlaySoundAttack(defender);

      // Combo attacks never shake the camera; a stop-guide special skill shakes harder than an
      // ordinary selected special skill.
      if (attackSourceType != AttackSourceType.combo) {
        if (IsStopGuideSpecialSkill()) {
          MasterController.Instance.cameraController.ShakeCamera(1.5f, 0.2f, 0.2f);
        } else if (SpecialSkillSelected()) {
          MasterController.Instance.cameraController.ShakeCamera(0.5f, 0.2f, 0.2f);
        }
      }

      return Mathf.RoundToInt(finaldamage);
    }

    /// <summary>
    /// Enemies pass this filter only for self_target skills, players only for collide_companion or
    /// collide_companion_and_self skills, and blocks never. After that, a chance roll decides
    /// whether the skill applies, and the method returns true only when it does.
    /// </summary>
    public bool AddCollisionBattleSkill(BattleUnitInfo defender, CombatBattleSkillInfo combatBattleSkillInfo) {
      if (defender.unitType == UnitType.Enemy && combatBattleSkillInfo.battleSkillInfo.TargetType != TargetType.self_target) {
        return false;
      }

      if ((defender.unitType == UnitType.Player && combatBattleSkillInfo.battleSkillInfo.TargetType != TargetType.collide_companion &&
           combatBattleSkillInfo.battleSkillInfo.TargetType != TargetType.collide_companion_and_self) || defender.unitType == UnitType.Block)
        return false;

      if (!ChanceApplyBattleSkill(combatBattleSkillInfo)) {
        return false;
      }

      BattleSkillInfo battleSkillInfo = combatBattleSkillInfo.battleSkillInfo;

      // Only the first matching branch runs. Both hate skill types lower the colliding player's
      // hate by a value computed from that player's own current hate.
      if (battleSkillInfo.IsClear) {
        hateChecker.IncrementHateCount(HateTypes.ClearState);
      } else if (battleSkillInfo.BattleSkillType == BattleSkillType.hate_suppressed && defender.unitType == UnitType.Player) {
        defender.hateChecker.Hate -= battleSkillInfo.CalculateValue(defender.hateChecker.Hate);
      } else if (battleSkillInfo.BattleSkillType == BattleSkillType.hate_attack && defender.unitType == UnitType.Player) {
        defender.hateChecker.Hate -= battleSkillInfo.CalculateValue(defender.hateChecker.Hate);
      } else if (battleSkillInfo.IsBuff) {
        hateChecker.IncrementHateCount(HateTypes.Buff);
      } else if (battleSkillInfo.IsDebuff) {
        hateChecker.IncrementHateCount(HateTypes.Debuff);
      } else if (battleSkillInfo.IsRecovery && defender.unitType == UnitType.Player) {
        defender.unitPlayerRef.battleUnitInfo.Heal(battleSkillInfo, unitPlayerRef);
        defender.hateChecker.IncrementHateCount(HateTypes.Hp);
      } else if (battleSkillInfo.IsDelay && defender.unitType == UnitType.Enemy) {
        defender.DelayTurn(battleSkillInfo.fixed_value);
      }


      // A skill's damage type is granted to the target unless the skill opts out or its type is
      // "unit".
      if (!combatBattleSkillInfo.notApplyDamageType && combatBattleSkillInfo.battleSkillInfo.DamageType != DamageType.unit) {
        defender.battleSkillChecker.GrantDamageType(combatBattleSkillInfo.battleSkillInfo.DamageType);
      }

      ApplyBattleSkill(combatBattleSkillInfo, defender);
      return true;
    }

    /// <summary>
    /// Every battle skill rolls its own chance; the results are ignored.
    /// </summary>
    public void AddReleaseBattleSkills() {
      battleSkills.ForEach(x => { AddReleaseBattleSkill(x); });
    }

    private bool AddReleaseBattleSkill(CombatBattleSkillInfo combatBattleSkillInfo) {
      if (!ChanceApplyBattleSkill(combatBattleSkillInfo)) {
        return false;
      }

      BattleSkillInfo battleSkillInfo = combatBattleSkillInfo.battleSkillInfo;

      // Target types not listed fall through without effect, though the recovery step below still
      // runs.
      switch (battleSkillInfo.TargetType) {
        case TargetType.all_enemy:
          AddBattleSkillAllEnemies(combatBattleSkillInfo);
          break;
        case TargetType.all_companion:
          AddBattleSkillAllCharacters(combatBattleSkillInfo);
          break;
        case TargetType.random_companion:
          AddBattleSkillRandomPlayer(combatBattleSkillInfo);
          break;
        case TargetType.random_enemy:
          AddBattleSkillRandomEnemy(combatBattleSkillInfo);
          break;
        // Self-targeted hate_attack raises this unit's hate in proportion to its current hate.
        case TargetType.self_target:
        case TargetType.collide_companion_and_self:
          if (combatBattleSkillInfo.battleSkillInfo.BattleSkillType == BattleSkillType.hate_attack) {
            hateChecker.Hate += battleSkillInfo.CalculateValue(hateChecker.Hate);
          }

          if (!combatBattleSkillInfo.notApplyDamageType && combatBattleSkillInfo.battleSkillInfo.DamageType != DamageType.unit) {
            battleSkillChecker.GrantDamageType(combatBattleSkillInfo.battleSkillInfo.DamageType);
          }


          ApplyBattleSkill(combatBattleSkillInfo, this);
          break;
        // Heals the team pool from this unit's magical attack, shows the recovery effect and
        // amount, and records an Hp hate event.
        case TargetType.player_hp:
          int damage = battleSkillInfo.CalculateValue(CalculateMagicalAttack());
          UpdateHitPoints(damage);
          Singleton<EffectManager>.Instance.Spawn("recovery_invocation", graphicController.unitEffects.center.position, 1f, AttributeType.none, "pool_effects");
          graphicController.uiController.ShowDamage(damage, DamageColor.Healing);
          hateChecker.IncrementHateCount(HateTypes.Hp);
          break;
      }

      // Recovery skills are applied to this unit after the switch, whatever their target type.
      if (battleSkillInfo.BattleSkillType == BattleSkillType.recovery) {
        ApplyBattleSkill(combatBattleSkillInfo, this);
      }

      return true;
    }

    public bool HasComboSkill() {
      return comboSkillChecker != null;
    }

    public bool HasSpecialSkill() {
      return specialSkillChecker != null;
    }

    public bool SpecialSkillSelected() {
      return specialSkillChecker != null && specialSkillChecker.SpecialSkillSelected;
    }

    public bool HasReleaseSpecialSkill() {
      return HasSpecialSkill() && specialSkillChecker.IsReleaseSpecialSkillSelected;
    }

    public bool HasContactSpecialSkill() {
      return HasSpecialSkill() && specialSkillChecker.IsContactSpecialSkillSelected;
    }

    public bool IsSpecialSkillSelected(BehaviourType behaviourType) {
      return HasSpecialSkill() && specialSkillChecker.IsSpecialSkillSelected(behaviourType);
    }

    public bool IsStopGuideSpecialSkill() {
      if (specialSkillChecker == null)
        return false;

      return specialSkillChecker.IsStopGuideSpecialSkill;
    }

    /// <summary>
    /// Requires specialSkillChecker, so callers must check HasSpecialSkill first. Returns true when
    /// the position is not collected or damage is not fully stopped.
    /// </summary>
    public bool IsGuideSpeciallBadPosition() {
      return !specialSkillChecker.IsCollectPosition || !specialSkillChecker.IsStopAllDamage;
    }

    /// <summary>
    /// Restores hate and per-skill use counts from saved runtime data; the runtime must be a
    /// PlayerRuntime or the cast throws. Saved skills whose key matches no current skill are
    /// skipped.
    /// </summary>
    public override void SynchronizeBattleInfo(UnitRuntime rumtime) {
      base.SynchronizeBattleInfo(rumtime);

      PlayerRuntime playerRuntime = (PlayerRuntime)rumtime;
      battlePlayerInfo.hateChecker.Hate = playerRuntime.hate;

      playerRuntime.battleSkills.Where(x => battlePlayerInfo.battleSkills.Any(y => y.battleSkillInfo.key == x.key)).ForEach(x => {
        CombatBattleSkillInfo combatBattleSkillInfo = battlePlayerInfo.battleSkills.First(y => y.battleSkillInfo.key == x.key);
        combatBattleSkillInfo.usedTimes = x.turns;
      });
    }

    /// <summary>
    /// Only the first selected skill has its counter updated, and the stage's BattleSkillCount
    /// rises by one per call.
    /// </summary>
    public void UpdateUseTimesBattleSkills() {
      for (int i = 0; i < battleSkills.Count; i++) {
        if (battleSkills[i].isSelected) {
          battleSkills[i].UpdateUseCounter();
          MasterController.Instance.battleData.stageResult.BattleSkillCount += 1;
          return;
        }
      }
    }

    /// <summary>
    /// An explicit attribute wins; otherwise a granted battle skill supplies one; otherwise the
    /// result is none.
    /// </summary>
    public AttributeType GetAttributeType(AttributeType attributeType = AttributeType.none) {
      if (attributeType != AttributeType.none)
        return attributeType;

      if (activeBattleSkillList.HasGrantBattleSkill) {
        return activeBattleSkillList.GetGrantAttributeType();
      }

      return AttributeType.none;
    }

    private DamageType ReplaceUnitDamageType(DamageType damageType) {
      if (damageType == DamageType.unit) {
        return IsMagicAttack == false ? DamageType.physical : DamageType.magical;
      }

      return damageType;
    }


    /// <summary>
    /// Only the two HP-scaled skill types change damage. percentage − 100 is the bonus reached at
    /// the extreme: with percentage 150 at team HP 50 of 100, hp_high gives (50 × 50 / 100) / 100 =
    /// 0.25, so ×1.25, and hp_low also gives 50 × 0.5 / 100 = 0.25. At full HP, hp_low gives ×1. A
    /// selected skill is required.
    /// </summary>
    private float CalculateBattleSkill(float damage) {
      switch (SelectedBattleSkill.battleSkillInfo.BattleSkillType) {
        case BattleSkillType.damage_up_hp_high:
          var auxvalue = ((SelectedBattleSkill.battleSkillInfo.percentage - 100) * Hit_Points_Team / max_hit_points_team) / 100f;
          damage *= (float)(1 + auxvalue);
          break;
        case BattleSkillType.damage_up_hp_low:
          var auxvalue2 = ((SelectedBattleSkill.battleSkillInfo.percentage - 100) * (1d - ((float)Hit_Points_Team / (float)max_hit_points_team))) / 100d;
          damage *= (float)(1 + auxvalue2);
          break;
      }

      return damage;
    }

    /// <summary>
    /// Explicit interface members forward to the matching base-class members.
    /// </summary>
    int IBattleUnitInfo.CalculateMagicalDefense(DamageFormulaType formulaType, bool logCombat) {
      return CalculateMagicalDefense(formulaType, logCombat);
    }

    int IBattleUnitInfo.CalculatePhyscicalDenfense(DamageFormulaType formulaType, bool logCombat) {
      return CalculatePhyscicalDenfense(formulaType, logCombat);
    }

    void IBattleUnitInfo.AddCollisionBattleSkills(BattleUnitInfo defender) {
      AddCollisionBattleSkills(defender);
    }

    Define.Battle.DamageColor IBattleUnitInfo.DamageColor {
      get { return DamageColor; }
    }

    App.Api.EnumModel.DamageType IBattleUnitInfo.damageType {
      get { return damageType; }
      set { damageType = value; }
    }
  }
}
