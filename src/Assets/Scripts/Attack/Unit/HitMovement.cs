/*
 * Carries the data for one movement collision: the kind of object hit, its collider, the
 * instant-hit distance and an optional direction, which defaults to the zero vector.
 */
using UnityEngine;
using App.Define;
using App.Scene.Battle.Combat;
using App.Scene.Battle.UI;
using App.Scene.Battle.SaveLoad;
using App.Scene.Battle.Unit.Interfaces;

namespace App.Scene.Battle.Unit {
  public class HitMovement {
    public Collider other;
    public CollideObjectType colliderObject;
    public float distanceInstantHit;
    public Vector3 direction;

    public HitMovement(CollideObjectType colliderObject, float distanceInstantHit, Collider other,
      Vector3 direction = default(Vector3)) {
      this.colliderObject = colliderObject;
      this.distanceInstantHit = distanceInstantHit;
      this.other = other;
      this.direction = direction;
    }
  }
}
