/*
 * Tracks enemies and destructible walls inside a guide trigger volume. An enemy that enters is
 * moved to the effects layer and shows its target marker; when it exits, its layer and marker are
 * restored. Disabling hides every enemy's marker and puts each tracked collider back on its enemy
 * or static layer. Enabling clears the list, so tracking restarts each time the guide appears.
 */
using System.Collections.Generic;
using UnityEngine;
using App.Define;
using App.Scene.Battle.Unit;
using App.Scene.Battle.Stage;


public class GuideColliderDetector : MonoBehaviour {
  public List<Collider> othersHit { get; set; }

  void Awake() {
    othersHit = new List<Collider>();
  }

  void OnEnable() {
    othersHit.Clear();
  }

  void OnDisable() {
    MasterController.Instance.unitsController.enemies.ForEach(x => { x.graphicController.uiController.ShowTargetSp(false); });

    othersHit.ForEach(x => {
      UnitEnemy unitEnemy = x.GetComponent<UnitEnemy>();
      if (unitEnemy != null) {
        unitEnemy.SetLayer(Layers.Enemy.StringValue());
      }

      MapObject mapObject = x.GetComponent<MapObject>();
      if (mapObject != null) {
        mapObject.SetLayer(Layers.Static.StringValue());
      }
    });
  }

  void OnTriggerEnter(Collider other) {
    if (other.tag == Tags.Enemy.StringValue()) {
      UnitEnemy unitEnemy = other.GetComponent<UnitEnemy>();
      unitEnemy.SetLayer(Layers.Effects.StringValue());
      unitEnemy.graphicController.uiController.ShowTargetSp(true);
      othersHit.Add(other);
    } else if (other.tag == Tags.WallDestructible.StringValue()) {
      othersHit.Add(other);
    }
  }

  void OnTriggerExit(Collider other) {
    if (other.tag == Tags.Enemy.StringValue()) {
      UnitEnemy unitEnemy = other.GetComponent<UnitEnemy>();
      unitEnemy.SetLayer(Layers.Enemy.StringValue());
      unitEnemy.graphicController.uiController.ShowTargetSp(false);
      othersHit.Remove(other);
    } else if (other.tag == Tags.WallDestructible.StringValue()) {
      othersHit.Remove(other);
    }
  }
}
