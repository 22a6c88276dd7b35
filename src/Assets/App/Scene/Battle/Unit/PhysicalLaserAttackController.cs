/*
 * Drives a laser attack that travels along the movement path set up by its LaserAttackController
 * base, while keeping an animated child model's speed in step with that movement. InitData sets up
 * the child animator from the attacker's player or enemy graphics and keeps the unit info for
 * spawned children. It then runs the base setup and sizes the particle system from the attacker's
 * scale and the travel distance. The spawn coroutines emit clones or pooled effects every 0.02 s
 * for up to 150 rounds and stop once AttackComplete sets attackCmpFlg. AttackComplete then waits
 * attackInfo.time, clears the data and returns this object to the "pool_effects" pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using App.Api.DomainModel;
using App.Common;
using App.Api;
using App.Api.EnumModel;
using App.Manager;
using App.Data.Cache;
using App.Define;
using App.Define.Battle;
using App.Scene.Battle.Effect;
using App.Scene.Battle.Unit.Interfaces;
using App.Scene.Battle.Combat;
using App.Util;

namespace App.Scene.Battle.Unit
{
    public class PhysicalLaserAttackController : LaserAttackController
    {
        /// <summary>
        /// Wait between spawns in every spawn loop; with MAX_LOOP at 150, a loop spends at most
        /// about 3 s waiting (150 × 0.02).
        /// </summary>
        const float CREATE_CHILD_TIME = 0.02f;
        const int MAX_LOOP = 150;
        const float MOVE_INIT_POSITION_TIME = 0.4f;

        [SerializeField]
        Transform child_transform;

        public Transform ChildTransform { get; set; }

        public GameObject AttackerObj { get; set; }

        public string AttackerWeaponKey { get; set; }

        /// <summary>
        /// Set by AttackComplete and checked at the top of each spawn-loop round. InitData resets
        /// it so a pooled instance can spawn again.
        /// </summary>
        protected bool attackCmpFlg = false;

        IBattleUnitInfo battleUnitInfolaser;

        void Update()
        {
            OnUpdate();

            if (this.unitAnimatorController != null)
            {
                // Speed is pushed to the animator only while moving and only on every fourth frame
                // (frames 4, 8, 12, ...), which keeps SetSpeed calls down.
                if(this.movementUnit.isMoving && Time.frameCount % 4 == 0)
                {
                    this.unitAnimatorController.SetSpeed(this.movementUnit.currentSpeed);
                }
            }
        }

        public override void InitData<T>(T battleUnitInfo, Vector3 attacker, Vector3 target, AttackInfo attackInfo)
        {
            this.NotSetParticleFlg = true;
            this.attackCmpFlg = false;

            this.unitAnimatorController = this.GetComponentInChildren<UnitAnimationController>();

            if(this.unitAnimatorController != null)
            {
                // An attacker without UnitPlayer is taken to carry UnitEnemy, whose gender is
                // passed as unknown; AttackerObj must be assigned before InitData is called.
                UnitPlayer unitPlayer = AttackerObj.GetComponent<UnitPlayer>();
                if (unitPlayer == null)
                {
                    UnitEnemy unitEnemy = AttackerObj.GetComponent<UnitEnemy>();
                    this.unitAnimatorController.InitData(unitEnemy.graphicController, GenderType.unknown);
                }
                else
                {
                    this.unitAnimatorController.InitData(unitPlayer.graphicController, unitPlayer.characterInfo.GenderType);
                }

                this.movementUnit.InitValues(this.unitAnimatorController, unitPlayer != null);
            }
            
            // The cast throws if T does not implement IBattleUnitInfo; the stored value is handed
            // to every child spawned by CreateChildObjectCross.
            this.battleUnitInfolaser = (IBattleUnitInfo)battleUnitInfo;

            base.InitData<T>(battleUnitInfo, attacker, target, attackInfo);
            // SetParticle reads AttackerObj and movementUnit.distance, and it runs after the base
            // setup.
            SetParticle();
        }
        
        protected override void AttackComplete()
        {
            // The flag is raised first so the spawn loops quit at their next check while the
            // delayed cleanup waits.
            attackCmpFlg = true;
            StartCoroutine(AttackCompleteDelay());
        }

        IEnumerator AttackCompleteDelay()
        {
            yield return new WaitForSeconds(attackInfo.time);

            ClearData();

            EffectManager.Instance.Despawn(transform, "pool_effects");
        }

        /// <summary>
        /// Moves back to the attacker in two 0.2 s tweens. The first goes to a point 1.5 units
        /// above the horizontal midpoint (attacker at x 0, laser at x 10 gives x 5). The second
        /// goes to the attacker itself, and the whole coroutine lasts attackInfo.time in total.
        /// </summary>
        IEnumerator MoveInitPosition()
        {
            // Only player attackers pass their rotation on to the laser.
            if (AttackerObj.GetComponent<UnitPlayer>() != null)
                transform.localRotation = AttackerObj.transform.localRotation;

            var targetPos = AttackerObj.transform.position;
            targetPos.y += 1.5f;
            targetPos.x = (targetPos.x + transform.position.x) / 2;
            targetPos.z = (targetPos.z + transform.position.z) / 2;

            iTween.MoveTo(gameObject, iTween.Hash("position", targetPos, "easeType", iTween.EaseType.easeInOutQuad, "time", 0.2f));
            yield return new WaitForSeconds(0.2f);
            iTween.MoveTo(gameObject, iTween.Hash("position", AttackerObj.transform.position, "easeType", iTween.EaseType.easeInOutQuad, "time", 0.2f));
            yield return new WaitForSeconds(attackInfo.time - 0.2f);
        }

        /// <summary>
        /// Sets only the alpha of the first material on each skinned mesh of the attacker, to 0 to
        /// hide it or to 1 to show it, and keeps the RGB values.
        /// </summary>
        void FadeObject(bool fadeOutFlg)
        {
            Color color;
            
            AttackerObj.GetComponentsInChildren<SkinnedMeshRenderer>().ForEach(x =>
            {
                color = x.materials[0].color;

                if (fadeOutFlg)
                    color.a = 0;
                else
                    color.a = 1;

                x.materials[0].color = color;
            });

        }

        /// <summary>
        /// Clones ChildTransform at the current pose after each wait and gives the clone
        /// AutoDestroyObject and a translucent tint (alpha 0.3). The flag is checked before the
        /// wait, so one more clone can appear after completion.
        /// </summary>
        IEnumerator CreateChildObject()
        {
            for (int i = 0; i < MAX_LOOP; i++)
            {
                if (attackCmpFlg)
                    yield break;

                yield return new WaitForSeconds(CREATE_CHILD_TIME);
                GameObject obj = (GameObject)Instantiate(ChildTransform.gameObject, transform.position, transform.rotation);
                obj.AddComponent<AutoDestroyObject>();

                obj.GetComponentsInChildren<SkinnedMeshRenderer>().ForEach(x =>
                {
                    x.materials[0].color = new Color(MOVE_INIT_POSITION_TIME, 0.8f, 0.9f, 0.3f);
                });
            }
        }

        IEnumerator CreateChildObjectStone()
        {
            for (int i = 0; i < MAX_LOOP; i++)
            {
                if (attackCmpFlg)
                    yield break;

                yield return new WaitForSeconds(CREATE_CHILD_TIME);
                // startDelay comes from SetParticle, so these sparks begin 0.25 s before the main
                // particle lifetime ends.
                Transform tr = EffectManager.Instance.Spawn("physical_laser_sparks", transform.position, 1f, AttributeType.none, "pool_effects");
                tr.GetComponent<ParticleSystem>().startDelay = startDelay;
            }
        }

        /// <summary>
        /// Spawns first and waits afterwards, unlike the other loops. A null weapon key picks the
        /// enemy effect, and a weapon key whose spawn throws falls back to the default effect.
        /// </summary>
        IEnumerator CreateChildObjectCross(Vector3 attacker, Vector3 target, AttackInfo attackInfo)
        {
            for (int i = 0; i < MAX_LOOP; i++)
            {
                if (attackCmpFlg)
                    yield break;
                
                Transform tr;
                if (AttackerWeaponKey == null)
                {
                    tr = EffectManager.Instance.Spawn("physical_laser_child_enemy", transform.position, 1f, AttributeType.none, "pool_effects");
                }
                else
                {
                    try
                    {
                        tr = EffectManager.Instance.Spawn("physical_laser_child_" + AttackerWeaponKey, transform.position, 1f, AttributeType.none, "pool_effects");
                    }
                    catch(Exception)
                    {
                        tr = EffectManager.Instance.Spawn("physical_laser_child_default", transform.position, 1f, AttributeType.none, "pool_effects");
                    }
                }
                var placc = tr.GetComponent<PhysicalLaserAttackChildController>();
                // Each child gets the same unit info, endpoints and attack data as this laser.
                placc.InitData(battleUnitInfolaser, attacker, target, attackInfo);
                yield return new WaitForSeconds(CREATE_CHILD_TIME);
            }
        }

        float startDelay;

        void SetParticle()
        {
            transform.localScale = AttackerObj.transform.localScale;
            var part = GetComponent<ParticleSystem>();
            // Example: attacker scale x 10 gives startSize 1; a distance of 20 gives lifetime 20 ×
            // 0.07 + 5 = 6.4 s, so startDelay is 6.15 s.
            part.startSize = AttackerObj.transform.localScale.x * 0.1f;
            part.startLifetime = movementUnit.distance * 0.07f + 5f;

            startDelay = part.startLifetime - 0.25f;
        }

        protected override void ClearData()
        {
            base.ClearData();

            // Without a child transform, only the base cleanup runs.
            if (ChildTransform == null)
                return;

            Destroy(ChildTransform.gameObject);
        }
    }
}
