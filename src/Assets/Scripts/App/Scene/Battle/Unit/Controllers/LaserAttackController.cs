/*
 * Drives a laser that travels along the movement path set up by NormalAttackController and damages
 * what it passes through, over time. On first contact with a unit or a destructible block it
 * records that battleId, spawns a hit effect, and starts a coroutine that repeats the damage every
 * time_damage_penetration seconds for attackInfo.time. OnTriggerEnterCall both starts these ticks
 * and is what each tick calls again. On completion the laser waits attackInfo.time, despawns the
 * hit effects, then despawns itself.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Data.Cache;
using App.Define;
using App.Define.Battle;
using App.Manager;
using App.Scene.Battle.Stage;
using App.Scene.Battle.Unit.Interfaces;
using System.Linq;

namespace App.Scene.Battle.Unit {
  using Common = App.Common;
  public class LaserAttackController : NormalAttackController {
    protected ParticleSystem attackParticleSystem;
    protected float radiusMultiplier;
    protected float radiusMultiplierSubEffect;
    List<Transform> effectsLaser;
    /// <summary>
    /// Holds the battleIds already under penetration damage during this attack, so a target never
    /// gets two tick coroutines.
    /// </summary>
    public List<int> idsHit;

    public LaserAttackController() {
    }

    /// <summary>
    /// When set, SetParticleSize leaves the particle system as it is, for subclasses that size
    /// their own effects.
    /// </summary>
    public bool NotSetParticleFlg {
      get;
      set;
    }

    public override void OnTriggerEnterCall(Collider other) {
      // A collider destroyed between ticks compares equal to null in Unity, so later ticks on it
      // end here.
      if (other == null) {
        return;
      }
      if (this.battleUnitInfo.UnitType == UnitType.Enemy && other.tag == Tags.Player.StringValue()) {
        // Each call both ensures ticks are running for the target and deals one direct hit, so
        // first contact and every tick damage the target.
        CheckPenetrationDamage(other, other.GetComponent<UnitPlayer>().battleUnitInfo);
        DamageToPlayer(other, true);
      }
      else if(this.battleUnitInfo.UnitType == UnitType.Player && other.tag == Tags.Enemy.StringValue()) {
        CheckPenetrationDamage(other, other.GetComponent<UnitEnemy>().battleUnitInfo);
        DamageToEnemy(other, true);
      }
      else if (other.tag == Tags.WallDestructible.StringValue()) {
        CheckPenetrationDamage(other, other.GetComponent<BlockDestructible>().battleUnitInfo);
        DamageToBlock(other);
      }
    }

    public override void InitData<T>(T battleUnitInfo, Vector3 attacker, Vector3 target, App.Api.DomainModel.AttackInfo attackInfo) {
      base.InitData(battleUnitInfo, attacker, target, attackInfo);

      SetParticleSize();

      // Cambiamos la posicion para que atraviese los muros de los limites
      Vector3[] path = this.movementUnit.pathMovement.path;
      // The path needs at least two points. The last point is moved 0.35 units further along the
      // final segment, for example an end at (5,0,0) coming from (0,0,0) becomes (5.35,0,0).
      Vector3 dir = (path[path.Length - 1] - path[path.Length - 2]).normalized;
      path[path.Length - 1] += dir * 0.35f;
      // These lists are reset only after the base InitData, once per attack.
      this.idsHit = new List<int>();
      this.effectsLaser = new List<Transform>();
    }

    protected void SetParticleSize() {
      if (this.NotSetParticleFlg) {
        return;
      }
      radiusMultiplier = 2.6f;
      radiusMultiplierSubEffect = 1.7f;
      attackParticleSystem = gameObject.GetComponent<ParticleSystem>();
      // Particle lifetime grows with travel distance: 25 units gives 1 second.
      attackParticleSystem.startLifetime = movementUnit.distance * 0.04f;
      attackParticleSystem.startSize = attackInfo.radius * radiusMultiplier;
      // Emission is speed / (size × 20), kept between 5 and 20. Example: speed 10 and radius 1
      // give size 2.6 and 10 / 52 ≈ 0.19, so the rate is raised to 5.
      float emissionSpeed = Mathf.Clamp(attackSpeedInfo.speed / (attackParticleSystem.startSize * 20), 5, 20);
      attackParticleSystem.SetEmissionRate(emissionSpeed);
      ParticleSystem[] subEffects = transform.GetComponentsInChildren<ParticleSystem>();
      subEffects.ForEach(x => {
        var shape = x.shape;
        shape.radius = attackInfo.radius * radiusMultiplierSubEffect;
      });
    }
    
    protected override void AttackComplete() {
      StartCoroutine(this.AttackCompleteDelay());
    }
    
    IEnumerator AttackCompleteDelay() {
      yield return new WaitForSeconds(attackInfo.time);
      ClearData();
      Common.Singleton<EffectManager>.Instance.Despawn(transform, "pool_effects");
    }

    void CheckPenetrationDamage(Collider other, BattleUnitInfo battleUnitInfo) {
      if (!idsHit.Contains(battleUnitInfo.battleId)) {
        idsHit.Add(battleUnitInfo.battleId);
        // The stop_cylinder_laser type and an empty effectType spawn no per-target hit effect.
        if (this.attackInfo.AttackType != AttackType.stop_cylinder_laser && !string.IsNullOrEmpty(this.effectType)) {
          Vector3 posEffect = other.transform.position;
          // The hit effect appears at the target's position but at the laser's height.
          posEffect.y = transform.position.y;
          Transform effect = Common.Singleton<EffectManager>.Instance.Spawn(this.effectType, posEffect, 1, this.attackInfo.AttributeType, "pool_effects");
          this.effectsLaser.Add(effect);
        }
        StartCoroutine(PenetrationDamage(other, battleUnitInfo));
      }
    }

    IEnumerator PenetrationDamage(Collider other, BattleUnitInfo battleUnitInfo) {
      float penetrationTimeDamage = MonsumCache.StaticData.battle_damage_constants.time_damage_penetration;
      // The tick count is rounded. Example: time 2 with ticks of 0.3 gives 6.67, so 7 ticks, which
      // can run slightly past attackInfo.time.
      int iterations = Mathf.RoundToInt(attackInfo.time / penetrationTimeDamage);

      for (int i = 0; i < iterations; i++) {
        yield return new WaitForSeconds(penetrationTimeDamage);
        // The target is already in idsHit, so this call deals damage without starting another
        // coroutine.
        OnTriggerEnterCall(other);
      }
    }

    protected virtual void ClearData() {
      // effectsLaser is null until InitData has run.
      if (this.effectsLaser == null) {
        return;
      }
      this.effectsLaser.ForEach(x => {
        Common.Singleton<EffectManager>.Instance.Despawn(x, "pool_effects");
      });
      effectsLaser.Clear();
    }
  }
}
