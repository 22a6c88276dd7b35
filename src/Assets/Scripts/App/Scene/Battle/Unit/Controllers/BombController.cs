/*
 * Throws a bomb along a curved three-point iTween path from its spawn point to a landing point,
 * then explodes it through ExplosionController. InitData builds the path and sets enableUpdate,
 * and Update then advances a 0–1 path fraction until arrival. Hitting any wall type ends the
 * flight early. AttackComplete stops the movement before the base explosion damages, spawns its
 * effect and despawns the bomb.
 */
using App.Api.DomainModel;
using App.Data.Cache;
using App.Define;
using App.Define.Battle;
using App.Manager;
using System.Linq;
using UnityEngine;

namespace App.Scene.Battle.Unit {
  using Common = App.Common;
  public class BombController : ExplosionController {
    Vector3[] pathBomb;
    float percentage;
    bool enableUpdate;

    public BombController() {
    }

    void Awake() {
      // Keeps Update idle until InitData has built the path and looked up the speed.
      this.enableUpdate = false;
    }

    void Update() {
      if (!this.enableUpdate) {
        return;
      }
      // percentage runs from 0 at launch to 1 at landing. With speed 2 the whole flight takes
      // about half a second, whatever the path length.
      this.percentage += Time.deltaTime * attackSpeedInfo.speed;
      iTween.PutOnPath(this.gameObject, this.pathBomb, this.percentage);
      if (this.percentage >= 1) {
        // Stop inside AttackComplete clears enableUpdate, so Update triggers completion only once.
        AttackComplete();
      }
    }

    void OnTriggerEnter(Collider other) {
      if (other.tag == Tags.Wall.StringValue() || other.tag == Tags.WallDestructible.StringValue() || other.tag == Tags.EndWall.StringValue()) {
        AttackComplete();
      }
    }

    public override void InitData<T>(T battleUnitInfo, Vector3 attacker, Vector3 target, App.Api.DomainModel.AttackInfo attackInfo) {
      this.attackInfo = attackInfo;
      this.InitBattleUnitInfo(battleUnitInfo, attackInfo);
      // First throws if no attack_speed_info matches this AttackType, so every bomb attack type
      // needs an entry.
      this.attackSpeedInfo = MonsumCache.StaticData.attack_speed_infos.First(x => x.AttackType == attackInfo.AttackType);
      this.percentage = 0;
      this.pathBomb = new Vector3[3];
      this.pathBomb[0] = this.transform.position;
      // The landing point is computed before the middle point, because the middle point's position
      // depends on it.
      this.pathBomb[2] = CalculateDest(attacker, target, attackInfo.distance);
      // The control point sits halfway between start and landing in x and z. Its y is the
      // CalculateHeight result used as an absolute height, not an offset from either end.
      this.pathBomb[1] = new Vector3((this.transform.position.x + this.pathBomb[2].x) * 0.5f, CalculateHeight(this.pathBomb[0], this.pathBomb[2], attackInfo.angle), (this.transform.position.z + this.pathBomb[2].z) * 0.5f);
      this.enableUpdate = true;
    }

    Vector3 CalculateDest(Vector3 origin, Vector3 target, float maxDistance) {
      // A target within range is used as it is. Otherwise the landing point lies maxDistance along
      // the straight line toward the target. Example: origin (0,0,0), target (10,0,0), maxDistance
      // 4 gives (4,0,0).
      if (Vector3.Distance(origin, target) <= maxDistance) {
        return target;
      }
      Vector3 newDest = origin + (target - origin).normalized * maxDistance;
      return newDest;
    }

    void Stop() {
      this.enableUpdate = false;
    }

    protected override void AttackComplete() {
      // Stopping first keeps Update from calling AttackComplete again. The sound plays only when a
      // collision sound key is set.
      this.Stop();
      base.AttackComplete();
      if (attackSpeedInfo.block_collision_sound_key != string.Empty) {
        Common.Singleton<SoundManager>.Instance.PlayBattleSe(attackSpeedInfo.block_collision_sound_key, false);
      }
    }
  }
}
