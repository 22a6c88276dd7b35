using UnityEngine;

using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Define;
using App.Define.Battle;
using App.Manager;
using App.Scene.Battle.Unit.Interfaces;

namespace App.Scene.Battle.Unit {
  using Common = App.Common;
  /// <summary>
  /// Deals area damage around its current position. InitData explodes it immediately.
  /// </summary>
  public class ExplosionController : NormalAttackController {
    public ExplosionController() {
    }

    void Update() {
    }
    
    public override void InitData<T>(T battleUnitInfo, Vector3 attacker, Vector3 target, App.Api.DomainModel.AttackInfo attackInfo) {
      this.attackInfo = attackInfo;
      this.InitBattleUnitInfo(battleUnitInfo, this.attackInfo);
      this.AttackComplete();
    }

    protected override void AttackComplete() {
      // Damage is applied before the effect spawns and the object despawns.
      DamageExplosion();
      Transform effect = Common.Singleton<EffectManager>.Instance.Spawn(this.effectType, this.gameObject.transform.position, 1, attackInfo.AttributeType, "pool_effects");
      // Particle sizes are scaled by the diameter.
      this.SetParticSystemSize(attackInfo.radius * 2, effect);
      effectType = "explosion";

      Common.Singleton<EffectManager>.Instance.Despawn(transform, "pool_effects");
    }

    /// <summary>
    /// Recurses through the children first. It multiplies startSize rather than setting it.
    /// </summary>
    void SetParticSystemSize(float size, Transform target) {
      for (var i = 0; i < target.childCount; i++) {
        this.SetParticSystemSize(size, target.GetChild(i));
      }
      if (target.GetComponent<ParticleSystem>() != null) {
        target.GetComponent<ParticleSystem>().startSize *= size;
      }
    }

    protected void DamageExplosion() {
      Collider[] colliders = Physics.OverlapSphere(transform.position, attackInfo.radius, LayerConst.enemyStaticPlayerMask);
      colliders.ForEach(x => {
        ApplyDamageExplosion(x);
      });
    }
    
    /// <summary>
    /// Enemy blasts hit players and player blasts hit enemies. Destructible walls take damage from
    /// either. A wall in between blocks unit damage, and isThrowWall lifts that block only for
    /// player blasts on enemies.
    /// </summary>
    protected void ApplyDamageExplosion(Collider other, bool isThrowWall = false) {
      if (this.battleUnitInfo.UnitType == UnitType.Enemy && other.tag == Tags.Player.StringValue()) {
        if (!this.IsBehingWall(other)) {
          this.DamageToPlayer(other);
        }
      }
      else if(this.battleUnitInfo.UnitType == UnitType.Player && other.tag == Tags.Enemy.StringValue()) {
        if (!this.IsBehingWall(other) || isThrowWall) {
          this.DamageToEnemy(other);
        }
      }
      else if (other.tag == Tags.WallDestructible.StringValue()) {
        this.DamageToBlock(other);
      }
    }
    
    protected bool IsBehingWall(Collider targetCollider) {
      // The ray runs from the target toward the blast centre and stops there, so walls beyond the
      // centre are ignored.
      Ray ray = new Ray(targetCollider.transform.position, transform.position - targetCollider.transform.position);
      RaycastHit hit;
      float distance = Vector3.Distance(targetCollider.transform.position, transform.position);
      return (Physics.Raycast(ray, out hit, distance, LayerConst.wallLayerMask));
    }
  }
}
