/*
 * Drops a laser column from the sky onto a ground point. DelayAttack marks the target and sets up
 * the attack, and Update lowers the column toward y = 0 at the attack speed. On arrival it spawns
 * a hit effect sized to the radius, replays the colliders stored in otherHits, and despawns after
 * attackInfo.time + 1 seconds. Hit tracking through idsHit and penetration damage comes from
 * LaserAttackController.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using App.Manager;
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Scene.Battle.Unit.Interfaces;
using System.Linq;
using App.Data.Cache;
using App.Define;
using App.Define.Battle;

namespace App.Scene.Battle.Unit {
  using Common = App.Common;
  public class CylinderLaserController : LaserAttackController {
    Transform parentEffect;
    Vector3 toPos;
    bool enableUpdate;
    Transform hitEffect;

    public CylinderLaserController() {
    }

    void Start() {
      // The sky mark and the hit effect spawned by this controller are parented under the master
      // controller's player-attack container.
      this.parentEffect = Common.Singleton<MasterController>.Instance.attacksPlayer;
    }

    protected void Update() {
      if (!this.enableUpdate) {
        return;
      }
      // MoveTowards never passes toPos, so the arrival check below is reached exactly at ground
      // height.
      var distanceMove = Time.deltaTime * this.attackSpeedInfo.speed;
      var position = Vector3.MoveTowards(gameObject.transform.position, toPos, distanceMove);
      gameObject.transform.position = position;

      // Only height decides arrival, and enableUpdate is cleared so that the hit effect and the
      // completion coroutine start once.
      if (this.transform.position.y <= this.toPos.y) {
        this.enableUpdate = false;
        if (!string.IsNullOrEmpty(this.effectType)) {
          // The hit effect is placed radius − 0.5 below the column. Example: at y 0 with radius 2
          // it spawns at y −1.5.
          this.hitEffect = Common.Singleton<EffectManager>.Instance.Spawn(this.effectType, new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y - this.attackInfo.radius + 0.5f, this.gameObject.transform.position.z), this.parentEffect, 1, AttributeType.none, "pool_effects");
          Common.Singleton<EffectManager>.Instance.SetSizeEffect(this.hitEffect, this.attackInfo.radius * 1.5f);
        }
        StartCoroutine(this.AttackCompleteDelay());
      }
    }

    public override void InitData<T>(T battleUnitInfo, Vector3 attacker, Vector3 target, AttackInfo attackInfo) {
      this.enableUpdate = false;
      this.hitEffect = null;
      // idsHit is a fresh list for each attack, so units hit by an earlier use of this pooled
      // object can be hit again.
      this.idsHit = new List<int>();
      // DelayAttack runs synchronously up to its first yield, so the attack info and speed are set
      // before InitData returns.
      this.StartCoroutine(this.DelayAttack(battleUnitInfo, target, attackInfo));
    }

    protected void SetParticleSizeCylinder() {
      // With a multiplier of 0 the main particles start at size 0. The sub-effect shape radius
      // becomes 0.1 × radius, for example 0.3 when the radius is 3.
      radiusMultiplier = 0;
      radiusMultiplierSubEffect = 0.1f;
      attackParticleSystem = gameObject.GetComponent<ParticleSystem>();
      attackParticleSystem.startLifetime = attackInfo.time * 1.33f;
      attackParticleSystem.startSize = attackInfo.radius * radiusMultiplier;
      float emissionSpeed = Mathf.Clamp(attackSpeedInfo.speed / (attackParticleSystem.startSize * 20), 5, 20);
      attackParticleSystem.SetEmissionRate(emissionSpeed);
      ParticleSystem[] subEffects = transform.GetComponentsInChildren<ParticleSystem>();
      subEffects.ForEach(x => {
        var shape = x.shape;
        shape.radius = attackInfo.radius * radiusMultiplierSubEffect;
      });
    }
    
    System.Collections.IEnumerator DelayAttack<T>(T battleUnitInfo, Vector3 target, AttackInfo attackInfo)  where T : IBattleUnitInfo {
      // The sky mark sits 0.4 below the target point.
      Vector3 posEffect = new Vector3(target.x, target.y - 0.4f, target.z);
      Transform laserSkyMark = Common.Singleton<EffectManager>.Instance.Spawn("laser_sky_mark", posEffect, parentEffect, 1, AttributeType.none, "pool_effects");

      target = new Vector3(target.x, target.y - 0.5f, target.z);
      this.attackInfo = attackInfo;
      this.InitBattleUnitInfo(battleUnitInfo, attackInfo);
      // The column always ends at ground level y = 0, whatever the target's height.
      target.y = 0;
      toPos = target;
      attackSpeedInfo = MonsumCache.StaticData.attack_speed_infos.First(x => x.AttackType == attackInfo.AttackType);
      this.enableUpdate = true;

      // The sky mark and the hit effect last attackInfo.time seconds from launch.
      yield return new WaitForSeconds(attackInfo.time);

      Common.Singleton<EffectManager>.Instance.Despawn(laserSkyMark, "pool_effects");
      Common.Singleton<EffectManager>.Instance.Despawn(this.hitEffect, "pool_effects");
      this.hitEffect = null;
    }

    System.Collections.IEnumerator AttackCompleteDelay() {
      // Each stored collider is handed to OnTriggerEnterCall. A unit with a new battleId takes
      // immediate damage and starts its own penetration damage ticks.
      for (int i = 0; i < this.otherHits.Count; i++) {
        this.OnTriggerEnterCall(this.otherHits[i]);
      }
      // Stays alive one second past attackInfo.time, which is about how long those penetration
      // ticks run.
      yield return new WaitForSeconds(this.attackInfo.time + 1);
      Common.Singleton<EffectManager>.Instance.Despawn(this.transform, "pool_effects");
    }
  }
}
