/*
 * Runs a stationary laser that hurts what it touches over and over. The first contact with a unit
 * or destructible block records its battleId and may spawn a hit effect there. That contact also
 * starts a coroutine that repeats the hit at a fixed interval for the whole attack time. On
 * completion, stored otherHits are replayed, and after attackInfo.time the hit effects are
 * despawned and the laser returns to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using App.Define;
using App.Manager;
using System;
using App.Define.Battle;
using App.Scene.Battle.Unit;
using App.Data.Cache;
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Scene.Battle.Stage;

namespace App.Scene.Battle.Unit
{
    public class StopLaserController : NormalAttackController
    {
        protected ParticleSystem attackParticleSystem;
        protected float radiusMultiplier;
        protected float radiusMultiplierSubEffect;

        List<Transform> effectsLaser;
        public List<int> idsHit;

        /// <summary>
        /// Handles first and repeated hits alike. Enemy lasers hit players, player lasers hit
        /// enemies, and any laser hits destructible walls. Every call deals damage, and
        /// CheckPenetrationDamage runs first to register new targets.
        /// </summary>
        public override void OnTriggerEnterCall(Collider other)
        {
            if (other == null)
                return;

            if (attackInterruption)
            {
                return;
            }

            // Tagged objects are expected to carry UnitPlayer, UnitEnemy or BlockDestructible;
            // without one, GetComponent returns null and the access throws.
            if (this.battleUnitInfo.UnitType == UnitType.Enemy && other.tag == Tags.Player.StringValue())
            {
                CheckPenetrationDamage(other, other.GetComponent<UnitPlayer>().battleUnitInfo);
                DamageToPlayer(other, true);
            }
            else if (battleUnitInfo.UnitType == UnitType.Player && other.tag == Tags.Enemy.StringValue())
            {
                CheckPenetrationDamage(other, other.GetComponent<UnitEnemy>().battleUnitInfo);
                DamageToEnemy(other, true);
            }
            else if (other.tag == Tags.WallDestructible.StringValue())
            {
                CheckPenetrationDamage(other, other.GetComponent<BlockDestructible>().battleUnitInfo);
                DamageToBlock(other, false);
            }
        }

        public override void InitData<T>(T battleUnitInfo, Vector3 attacker, Vector3 target, AttackInfo attackInfo)
        {
            base.InitData(battleUnitInfo, attacker, target, attackInfo);
            SetParticleSize();

            Vector3[] path = movementUnit.pathMovement.path;
            // Needs at least two path points. The end point moves 0.35 units further along the
            // last segment, and the path array is changed in place.
            Vector3 direction = (path[path.Length - 1] - path[path.Length - 2]).normalized;
            path[path.Length - 1] += direction * (0.35f); //path overshoot

            // New lists on each InitData let a pooled laser start with no recorded hits; a contact
            // before InitData would find idsHit null.
            idsHit = new List<int>();
            effectsLaser = new List<Transform>();
        }

        protected void SetParticleSize()
        {
            radiusMultiplier = 2.6f;
            radiusMultiplierSubEffect = 1.7f;

            attackParticleSystem = this.gameObject.GetComponent<ParticleSystem>();
            attackParticleSystem.startLifetime = attackInfo.time * 1.33f;
            attackParticleSystem.startSize = attackInfo.radius * radiusMultiplier;
            // Example: speed 30 and radius 1 give startSize 2.6 and 30 / 52 ≈ 0.58, which is
            // clamped up to 5, so emission always lies between 5 and 20.
            float emissionRateBasedOnScale = Mathf.Clamp(attackSpeedInfo.speed / (attackParticleSystem.startSize * 20), 5, 20);
            attackParticleSystem.SetEmissionRate(emissionRateBasedOnScale);

            ParticleSystem[] ps = transform.GetComponentsInChildren<ParticleSystem>();
            // GetComponentsInChildren includes this object's own system, so the root's shape
            // radius is set as well.
            ps.ForEach(x => {
                var shape = x.shape;
                shape.radius = attackInfo.radius * this.radiusMultiplierSubEffect;
            });
        }

        protected override void AttackComplete()
        {
            StartCoroutine(AttackCompleteDelay());
        }

        IEnumerator AttackCompleteDelay()
        {
            // Replays stored contacts. Targets already in idsHit take one more hit but start no
            // new repeat coroutine.
            if (otherHits != null)
            {
                for (int i = 0; i < otherHits.Count; i++)
                {
                    OnTriggerEnterCall(otherHits[i]);
                }
            }

            yield return new WaitForSeconds(attackInfo.time);

            ClearData();

            EffectManager.Instance.Despawn(transform, "pool_effects");
        }

        void CheckPenetrationDamage(Collider other, BattleUnitInfo battleUnitInfo) {
			// Only a battleId's first contact gets an effect and a repeat coroutine; the caller
			// still damages later contacts.
			if(!idsHit.Contains(battleUnitInfo.battleId)) { 
				// first hit
				idsHit.Add(battleUnitInfo.battleId);
                
				// The cylinder laser type never spawns per-target effects.
				if(attackInfo.AttackType != AttackType.stop_cylinder_laser && !string.IsNullOrEmpty(this.effectType)) {
					Vector3 effectPos = other.transform.position;
					effectPos.y = transform.position.y;
					Transform trans = EffectManager.Instance.Spawn(this.effectType, effectPos, 1.0f, attackInfo.AttributeType, "pool_effects");
					effectsLaser.Add(trans);
				}

				// Invoke once
				StartCoroutine(PenetrationDamage(other, battleUnitInfo));
			}
        }
        IEnumerator PenetrationDamage(Collider other, BattleUnitInfo battleUnitInfo) {
			float penetrationTimeDamage = MonsumCache.StaticData.battle_damage_constants.time_damage_penetration;
			// Attack time 2 with an interval of 0.5 gives 4 repeats; rounding turns 1.9 / 0.5 =
			// 3.8 into 4 as well.
			int iterations = Mathf.RoundToInt((float)attackInfo.time / penetrationTimeDamage);

			for(int i = 0; i < iterations; i++) {
				yield return new WaitForSeconds(penetrationTimeDamage);
				// Hits again through the stored collider without checking that the target still
				// overlaps the laser.
				OnTriggerEnterCall(other);
			}
		}

        void ClearData()
        {
            // A laser that completes before InitData has no list, so there is nothing to despawn.
            if(effectsLaser == null)
                return;

            effectsLaser.ForEach(x => {
                EffectManager.Instance.Despawn(x, "pool_effects");
            });

            effectsLaser.Clear();
        }
    }
}
