/*
 * Builds an attack-only copy of a player's combat values, so a spawned attack can compute damage
 * as if it were that player. The constructor copies the attack stats and critical values and takes
 * the player's abilities, skills and checkers. CalculateDamage then works in a fixed order:
 * recompute stats on both sides, base damage, weakness and ability damage, back hit, critical hit,
 * the defender's defense abilities, and a final clamp. Hate is charged to the owning player, and
 * the camera shake also depends on that player's state; the transform returned is the attack's
 * own.
 */
using UnityEngine;

using App.Api.EnumModel;

namespace App.Scene.Battle.Unit {
  using Common = App.Common;
  public class BattleAttackController : BattleUnitInfo, App.Scene.Battle.Unit.Interfaces.IBattleUnitInfo {
    private BattlePlayerInfo battleUnitInfo;
    private Transform attackTransformRef;

    public BattleAttackController() {
    }
    public BattleAttackController(Transform attackTransformRef, BattlePlayerInfo battleUnitInfo, App.Api.DomainModel.AttackInfo attackInfo) {
      this.attackTransformRef = attackTransformRef;
      this.battleUnitInfo = battleUnitInfo;
      // An attack whose DamageType is `unit` has no damage type of its own, so it falls back to
      // the player's damage type. Any other value from attackInfo overrides the player's.
      this.damageType = attackInfo.DamageType != DamageType.unit ? attackInfo.DamageType : battleUnitInfo.damageType;
      // Only the two attack stats are set on this new Stats object. Every other stat stays at its
      // default, so defense-side values read from this controller are not the player's.
      this.base_stats = new Stats();
      this.base_stats.magic_attack = battleUnitInfo.base_stats.magic_attack;
      this.base_stats.physical_attack = battleUnitInfo.base_stats.physical_attack;
      this.critical_rate = battleUnitInfo.critical_rate;
      this.critical_damage_mult = battleUnitInfo.critical_damage_mult;
      this.activeAbilities = battleUnitInfo.activeAbilities;
      this.abilitiesChecker = battleUnitInfo.abilitiesChecker;
      this.battleSkills = battleUnitInfo.battleSkills;
      this.activeBattleSkillList = battleUnitInfo.activeBattleSkillList;
      // The skill checker is bound to this controller rather than to the player, so skill checks
      // read this attack's damage type and stats.
      this.battleSkillChecker = new App.Scene.Battle.Combat.BattleSkillChecker(this);
      this.objectsDealDamage = new ObjectsDealDamage();
    }

    #region Implementar Interfaz IBattleUnitInfo

      public Define.Battle.UnitType UnitType {
        get { return Define.Battle.UnitType.Player; }
      }

      public Transform GetTransformBattleUnit() {
        return attackTransformRef;
      }

      /// <summary>
      /// Returns the rounded final damage. It also adds that same rounded amount to the defender's
      /// accumulated damage, so the caller must not apply it a second time.
      /// </summary>
      public int CalculateDamage(BattleUnitInfo defender, DamageFormulaType formulaType = DamageFormulaType.none, AttributeType attributeType = AttributeType.none, float damage_value = 0, Define.Battle.AttackSourceType  attackSourceType = Define.Battle.AttackSourceType.normal) {
        float finalDamage = 0;
        float baseDamage = 0;
        float percentageDamageCriticitalBackHit = 0;
        int increasedDamageBackHit = 0;

        this.CalculateStats();
        defender.CalculateStats();

        // A negative base result is raised to 0 here. The clamp further down still guarantees at
        // least 1 damage.
        baseDamage = Mathf.Clamp(this.CalculateBaseDamage(defender, formulaType, damage_value), 0, 99999);

        attributeType = this.GetAttributrType(attributeType);
        // finalDamage starts at 0 and is built only from the weakness part and the attack-ability
        // part. Base damage enters only through these two calls.
        finalDamage += this.CalculateWeakDamage(defender, attributeType, baseDamage);
        finalDamage += this.abilitiesChecker.CalculateAttackAbilityDamage(defender, baseDamage);
        if (this.IsBackHit) {
          // Adds finalDamage × (back_damage − 1), rounded to an int. Example: 100 damage with
          // back_damage 1.5 gives 150 − 100 = 50 extra, for 150 in total.
          increasedDamageBackHit = Mathf.RoundToInt(finalDamage * App.Data.Cache.MonsumCache.StaticData.battle_damage_constants.back_damage - finalDamage);
          finalDamage += increasedDamageBackHit;
        }
        if (this.IsCritic) {
          // The critical multiplier is applied after the back-hit bonus, so the two compound.
          // Example: 150 × 2.0 = 300.
          finalDamage *= this.critical_damage_mult;
        }
        // The defender's abilities see the damage after the back-hit and critical steps, and they
        // return a replacement value rather than a delta.
        finalDamage = defender.abilitiesChecker.CalculateDefenseAbilityDamage(this, attributeType, finalDamage);
        // Every hit deals at least 1 and at most 99999, however low the defense abilities push it.
        finalDamage = Mathf.Clamp(finalDamage, 1, 99999);
        // Rounding here matches the RoundToInt in the return statement, so the accumulated damage
        // and the returned damage agree.
        defender.damageInfo.accumulatedDamage += (int)Mathf.Round(finalDamage);
        defender.objectsDealDamage.Add(defender);
        defender.lastAttackSourceType = attackSourceType;

        // Calc Hate enemy has target player
        if (Common.Singleton<MasterController>.Instance.unitsController.GetActivePlayer().battleId == this.battleUnitInfo.battleId && defender.unitType == Define.Battle.UnitType.Enemy && !defender.IsDead) {
          // Hate grows only when the owning player is the active player and the target is a living
          // enemy. Attacks from other players add no hate.
          this.battleUnitInfo.hateChecker.IncrementHateCount(Combat.HateTypes.Collision);
          this.battleUnitInfo.hateChecker.DamageHate += Mathf.RoundToInt(finalDamage);
        }

        // Muestra el efecto camara cuando mandas habilidad especial
        if (attackSourceType != Define.Battle.AttackSourceType.combo) {
          // Combo hits never shake the camera. A stopped special-skill guide gets the strong shake
          // (1.5), a merely selected special skill gets the weak one (0.5), and the strong case
          // takes priority.
          if (battleUnitInfo.IsStopGuideSpecialSkill()) {
            Common.Singleton<MasterController>.Instance.cameraController.ShakeCamera(1.5f, 0.2f, 0.2f);
          }
          else if (battleUnitInfo.SpecialSkillSelected()) {
            Common.Singleton<MasterController>.Instance.cameraController.ShakeCamera(0.5f, 0.2f, 0.2f);
          }
        }

        return Mathf.RoundToInt(finalDamage);
      }

      /// <summary>
      /// These explicit interface members forward to the inherited BattleUnitInfo implementations,
      /// so calls through the interface behave like direct calls.
      /// </summary>
      int App.Scene.Battle.Unit.Interfaces.IBattleUnitInfo.CalculateMagicalDefense(DamageFormulaType formulaType, bool logCombat) {
        return this.CalculateMagicalDefense(formulaType, logCombat);
      }

      int App.Scene.Battle.Unit.Interfaces.IBattleUnitInfo.CalculatePhyscicalDenfense(DamageFormulaType formulaType, bool logCombat){
        return this.CalculatePhyscicalDenfense(formulaType, logCombat);
      }

      void App.Scene.Battle.Unit.Interfaces.IBattleUnitInfo.AddCollisionBattleSkills(BattleUnitInfo defender){
        this.AddCollisionBattleSkills(defender);
      }

      Define.Battle.DamageColor App.Scene.Battle.Unit.Interfaces.IBattleUnitInfo.DamageColor {
        get {
          return this.DamageColor;
        }
      }

      /// <summary>
      /// Reads and writes the damageType field that the constructor resolved from attackInfo or the
      /// player.
      /// </summary>
      DamageType App.Scene.Battle.Unit.Interfaces.IBattleUnitInfo.damageType { 
        get { return this.damageType; }
        set { this.damageType = value; }
      }

    #endregion
  }
}
