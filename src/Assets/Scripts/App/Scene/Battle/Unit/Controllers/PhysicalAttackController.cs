/*
 * Plain projectile attack. InitData only forwards to the NormalAttackController setup.
 */
using UnityEngine;

namespace App.Scene.Battle.Unit {
  public class PhysicalAttackController : NormalAttackController {
    public PhysicalAttackController() {
    }

    public override void InitData<T>(T battleUnitInfo, Vector3 attacker, Vector3 target, App.Api.DomainModel.AttackInfo attackInfo) {
      base.InitData(battleUnitInfo, attacker, target, attackInfo);
    }
  }
}
