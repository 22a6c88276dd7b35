/*
 * Lightning strike that damages through delayed trigger contacts. InitData sets the attack data
 * and schedules a despawn after 3 seconds. Each contact starts a coroutine that waits 0.5 seconds,
 * damages an opposing unit, then despawns after a further second.
 */
using UnityEngine;
using System.Collections;

using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Define;
using App.Define.Battle;
using App.Manager;

namespace App.Scene.Battle.Unit {
  using Common = App.Common;
  public class LightningAttackController : AttackDistanceBase {
    public LightningAttackController() {
    }

    public override void InitData<T>(T battleUnitInfo, Vector3 attacker, Vector3 target, App.Api.DomainModel.AttackInfo attackInfo) {
      this.attackInfo = attackInfo;
      this.InitBattleUnitInfo(battleUnitInfo, this.attackInfo);
      StartCoroutine(DelayDespawn());
    }

    void OnTriggerEnter(Collider other) {
      // Contacts that happen before InitData has set battleUnitInfo are ignored.
      if (battleUnitInfo == null) {
        return;
      }
      if (battleUnitInfo.UnitType == UnitType.Enemy || battleUnitInfo.UnitType == UnitType.Player) {
        StartCoroutine(DelayDamage(other));
      }
    }

    IEnumerator DelayDamage(Collider other) {
      yield return new WaitForSeconds(0.5f);
      // Enemy strikes hit players and player strikes hit enemies. Destructible blocks take no
      // damage from lightning.
      if (this.battleUnitInfo.UnitType == UnitType.Enemy && other.tag == Tags.Player.StringValue()) {
        DamageToPlayer(other);
      }
      else if(this.battleUnitInfo.UnitType == UnitType.Player && other.tag == Tags.Enemy.StringValue()) {
        DamageToEnemy(other);
      }
      yield return new WaitForSeconds(1);
      Common.Singleton<EffectManager>.Instance.Despawn(transform, "pool_effects");
    }

    IEnumerator DelayDespawn() {
      yield return new WaitForSeconds(3);
      Common.Singleton<EffectManager>.Instance.Despawn(transform, "pool_effects");
    }
  }
}
