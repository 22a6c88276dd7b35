/*
 * Drives a falling meteor attack. InitData sizes the object from the attack radius and fixes a
 * ground-level goal under the target, then turns on movement. Update moves the meteor toward that
 * goal each frame. AttackComplete fires once it is near the ground: it deals area damage, spawns
 * the impact effect and returns the object to the effect pool.
 */
namespace App.Scene.Battle.Unit {
    using System.Linq;
    using UnityEngine;
    using App.Api;
    using App.Api.DomainModel;
    using App.Api.EnumModel;
    using App.Common;
    using App.Data;
    using static App.Data.Cache.MonsumCache;
    using App.Define.Battle;
    using App.Manager;
    using App.Scene.Battle.Unit.Interfaces;

    public class AttackMeteorController : ExplosionController
    {
        private Vector3 toPos;
        private bool enableUpdate;

        public override void InitData<T>(T battleUnitInfo, Vector3 attacker, Vector3 target, AttackInfo attackInfo)
        {
            // Movement stays off until every field below is set, so Update never runs on a
            // half-initialised meteor.
            this.enableUpdate = false;
            this.attackInfo = attackInfo;
            this.InitBattleUnitInfo<T>(battleUnitInfo, attackInfo);
            // The goal is flattened to y = 0, so the meteor drops onto the ground beneath the
            // target, not to the target's own height.
            this.toPos = new Vector3(target.x, 0, target.z);
            this.attackSpeedInfo = StaticData.attack_speed_infos.First(x => x.AttackType == attackInfo.AttackType);

            // Size follows the attack radius: a radius of 2 gives a uniform scale of 2.4.
            this.transform.localScale = Vector3.one * this.attackInfo.radius * 1.2f;

            this.enableUpdate = true;
        }

        private void Update()
        {
            if (!this.enableUpdate)
                return;

            var _param = Time.deltaTime * this.attackSpeedInfo.speed * 1.5f;

            this.transform.position = Vector3.MoveTowards(this.gameObject.transform.position, this.toPos, _param);

            // Impact triggers at 0.25 rather than 0, so it happens just before MoveTowards reaches
            // the goal. A meteor that starts at or below that height completes on its first frame.
            if (this.transform.position.y <= 0.25f)
            {
                this.AttackComplete();
            }
        }

        protected override void AttackComplete()
        {
            // Cleared first so that later frames of Update cannot run AttackComplete a second
            // time.
            this.enableUpdate = false;

            this.otherHits.ForEach(x => { this.ApplyDamageExplosion(x, true); });

            Vector3 _v;

            var _v2 = this.gameObject.transform.position;
            // The impact effect is placed at half the meteor's current height, above its X and Z.
            _v = new Vector3(_v2.x, this.gameObject.transform.position.y * 0.5f, _v2.z);

            EffectManager.Instance.Spawn(this.effectType, _v, 1.0f, attackInfo.AttributeType, "pool_effects");
            EffectManager.Instance.Despawn(this.transform, "pool_effects");

            if (this.attackSpeedInfo.block_collision_sound_key != string.Empty)
            {
                Singleton<SoundManager>.Instance.PlayBattleSe(this.attackSpeedInfo.block_collision_sound_key, false);
            }
        }
    }
}
