/*
 * Base for projectile attacks that move along a path. Collision checks run against the distance
 * moved so far, and finishing the movement triggers AttackComplete, which subclasses override.
 */
using System.Collections.Generic;

using UnityEngine;
using App.Manager;
using App.Scene.Battle.Unit;
using App.Util;
using App.Api.EnumModel;
using App.Define;
using App.Define.Battle;
using App.Scene.Battle.Unit.Interfaces;

namespace App.Scene.Battle.Unit {
  public class NormalAttackController : AttackDistanceBase {
    public List<Collider> otherHits {
      get;
      set;
    }

    public NormalAttackController() {
    }

    protected override void CheckCollisions() {
      rayCastUnit.hitMovementAttackList.CheckPosibleHit(movementUnit.UpdateDistanceMoved);
    }

    protected override void OnMovementComplete() {
      AttackComplete();
    }

    /// <summary>
    /// Returns origin-to-destination distance multiplied by MonsumUtil.Tangent of the angle
    /// converted to radians.
    /// </summary>
    protected float CalculateHeight(Vector3 origin, Vector3 dest, float angle) {
      float distanceOriginTarget = Vector3.Distance(origin, dest);
      return distanceOriginTarget * MonsumUtil.Tangent(Mathf.Deg2Rad * angle);
    }
  }
}
