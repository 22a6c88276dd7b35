/*
 * Turns an AttackInfo into live attack objects. InstantiateAttack and InstantiateDirectAttack
 * switch on the attack type and spawn a pooled effect by name. They hand the matching controller
 * the attacker's data and the positions. Some types instead run a coroutine that fires projectiles
 * over time, grant skills or attributes to the attacker, or switch on map gimmicks. After
 * dispatch, InstantiateAttack tags the controller with its source type and, when the attack
 * carries a skill list key, copies those skills onto the attacking unit.
 */
namespace App.Scene.Battle.Unit {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using App;
    using App.Api;
    using App.Api.DomainModel;
    using App.Api.EnumModel;
    using App.Common;
    using static App.Data.Cache.MonsumCache;
    using App.Define.Battle;
    using App.Manager;
    using App.Scene.Battle.Combat;
    using App.Scene.Battle.Stage;
    using App.Scene.Battle.Unit.Interfaces;

    /// <summary>
    /// Holds one piece of state, the flag that keeps invocation effects from overlapping.
    /// Everything else is read from MasterController, EffectManager and StaticData on each call.
    /// </summary>
    public class AttackManager : Singleton<AttackManager>
    {
        /// <summary>
        /// Attack used by the C and V key presses in Update.
        /// </summary>
        public AttackInfo attackInfoTest;

        /// <summary>
        /// Set while ShowAbilityEfect is showing its invocation effect, so a call that arrives
        /// meanwhile spawns no second effect.
        /// </summary>
        private bool isShowAtackEffect = false;

        /// <summary>
        /// C fires attackInfoTest from the active player at the enemy returned by
        /// GetBattleEnemy(1000), into the player attack parent. V fires it the other way, into the
        /// enemy attack parent. Neither passes a target transform, so no ability effect is shown.
        /// </summary>
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.C))
            {
                var player = MasterController.Instance.unitsController.GetActivePlayer();
                var enemy = MasterController.Instance.unitsController.GetBattleEnemy(1000);
                this.InstantiateAttack<BattlePlayerInfo>(player.battleUnitInfo, player.transform, enemy.transform.position, this.attackInfoTest, MasterController.Instance.attacksPlayer, null, AttackSourceType.normal);
            }
            else if (Input.GetKeyDown(KeyCode.V))
            {
                var player = MasterController.Instance.unitsController.GetActivePlayer();
                var enemy = MasterController.Instance.unitsController.GetBattleEnemy(1000);
                this.InstantiateAttack<BattleEnemyInfo>(enemy.battleUnitInfo, enemy.transform, player.transform.position, this.attackInfoTest, MasterController.Instance.attacksEnemy, null, AttackSourceType.normal);
            }
        }

        /// <summary>
        /// Spawns a punch effect for attacks that hit without travelling. multistage_hit places it
        /// on the target and stop_overall on the attacker, and both set it up through
        /// InitDataDirectDamage. Unlike InstantiateAttack, the ability effect here needs only a
        /// skill list, not a target.
        /// </summary>
        public Transform InstantiateDirectAttack<T>(T battleUnitInfo, Transform attacker, Transform target, AttackInfo attackInfo, Transform parentAttack)
            where T : IBattleUnitInfo
        {
            Transform attack = attacker;
            if (attackInfo.BattleSkillListInfo != null)
            {
                StartCoroutine(ShowAbilityEfect(attacker, battleUnitInfo));
            }

            switch (attackInfo.AttackType)
            {
                case AttackType.multistage_hit:
                    attack = EffectManager.Instance.Spawn("punch", target.position, parentAttack, 1.0f, AttributeType.none, "pool_effects");
                    attack.GetComponent<AttackBaseController>().InitDataDirectDamage<T>(battleUnitInfo, attacker, target, attackInfo);
                    break;
                case AttackType.stop_overall:
                    attack = EffectManager.Instance.Spawn("punch", attacker.position, parentAttack, 1.0f, AttributeType.none, "pool_effects");
                    attack.GetComponent<AttackBaseController>().InitDataDirectDamage<T>(battleUnitInfo, attacker, target, attackInfo);
                    break;
            }

            // For types other than the two above, attack is still the attacker, so the attacker's
            // own transform takes the type name.
            attack.name = attackInfo.AttackType.ToString();

            return attack;
        }

        /// <summary>
        /// Spawns the attack for any AttackType and returns the spawned transform. When the type
        /// spawns nothing directly it returns the attacker's transform: coroutine normal attacks,
        /// multiple_target, powerup, ally_recovery, giant, division, show_magic_gimmick and
        /// unlisted types. The target transform only decides whether the ability effect is shown;
        /// projectiles aim at target_pos.
        /// </summary>
        public Transform InstantiateAttack<T>(T battleUnitInfo, Transform attacker, Vector3 target_pos, AttackInfo attackInfo, Transform parentAttack,
            Transform target = null, AttackSourceType attackSourceType = AttackSourceType.normal)
            where T : IBattleUnitInfo
        {
            Transform attack = attacker;
            // Non-null only when the attacker is an enemy unit; the normal branch uses it to pick
            // the projectile kind.
            var enemyAttack = attacker.GetComponent<UnitEnemy>();
            if (attackInfo.BattleSkillListInfo != null && target != null)
            {
                StartCoroutine(ShowAbilityEfect(attacker, battleUnitInfo));
            }

            switch (attackInfo.AttackType)
            {
                case AttackType.normal:
                    // Players always fire normal_attack projectiles; enemies do so only for
                    // magical damage and otherwise fire physical ones. Both run as coroutines, so
                    // attack stays the attacker.
                    if (enemyAttack == null || attackInfo.DamageType == DamageType.magical)
                    {
                        StartCoroutine(this.NormalAttack<T>(battleUnitInfo, attacker, target_pos, attackInfo, parentAttack));
                    }
                    else
                    {
                        StartCoroutine(this.PhysicalNormalAttack<T>(battleUnitInfo, attacker, target_pos, attackInfo, parentAttack));
                    }
                    break;
                case AttackType.stop_straight_laser:
                    Vector3 init_laser_pos = attacker.position;

                    float disx = init_laser_pos.x - target_pos.x;
                    float disz = init_laser_pos.z - target_pos.z;
                    var head_angle = Mathf.Atan2(disz, disx);

                    // Moves the laser start 1.5 units from the attacker toward the target in the
                    // XZ plane. head_angle points from the target to the attacker, so subtracting
                    // its cosine and sine steps the other way. Attacker (0,0,0) and target (4,0,0)
                    // give disx -4, angle π and a start of (1.5,0,0).
                    init_laser_pos.x = init_laser_pos.x - (3.0f / 2f) * Mathf.Cos(head_angle);
                    init_laser_pos.z = init_laser_pos.z - (3.0f / 2f) * Mathf.Sin(head_angle);

                    attack = EffectManager.Instance.Spawn("laser_stop", init_laser_pos, parentAttack, 1.0f, attackInfo.AttributeType, "pool_effects");
                    attack.GetComponent<StopLaserController>().InitData<T>(battleUnitInfo, init_laser_pos, target_pos, attackInfo);
                    break;
                case AttackType.straight_laser:
                    attack = EffectManager.Instance.Spawn("laser", attacker.position, parentAttack, 1.0f, attackInfo.AttributeType, "pool_effects");

                    attack.GetComponent<LaserAttackController>().InitData<T>(battleUnitInfo, attacker.position, target_pos, attackInfo);
                    break;
                case AttackType.bomb:
                    // Bombs start half a unit above the attacker and spawn with no attribute.
                    attack = EffectManager.Instance.Spawn("bomb", CalculateInitPos(attacker), parentAttack, 1.0f, AttributeType.none, "pool_effects");
                    attack.GetComponent<BombController>().InitData<T>(battleUnitInfo, attacker.position, target_pos, attackInfo);
                    break;
                case AttackType.multiple_target:
                    // Spawns its own projectiles and returns nothing, so attack stays the
                    // attacker.
                    MultipleAttack<T>(battleUnitInfo, attacker, attackInfo, parentAttack);
                    break;
                case AttackType.cone_laser:
                    attack = EffectManager.Instance.Spawn("cone_laser", attacker.position, parentAttack, 1.0f, attackInfo.AttributeType, "pool_effects");
                    attack.GetComponent<LaserConeAttackController>().InitData<T>(battleUnitInfo, attacker.position, target_pos, attackInfo);
                    break;
                case AttackType.slash_turn:
                    attack = EffectManager.Instance.Spawn("slash_turn", attacker.position, parentAttack, 1.0f, attackInfo.AttributeType, "pool_effects");
                    attack.GetComponent<SlashTurnController>().InitData<T>(battleUnitInfo, attacker.position, target_pos, attackInfo);
                    break;
                case AttackType.explosion:
                    attack = EffectManager.Instance.Spawn("explosion_attack", attacker.position, parentAttack, 1.0f, AttributeType.none, "pool_effects");
                    attack.GetComponent<ExplosionController>().InitData<T>(battleUnitInfo, attacker.position, target_pos, attackInfo);
                    break;
                case AttackType.lightning:
                    // The only spawn in this method placed at target_pos; the others start at or
                    // near the attacker.
                    attack = EffectManager.Instance.Spawn("random_lightning_attack", target_pos, parentAttack, 1.0f, attackInfo.AttributeType, "pool_effects");
                    attack.GetComponent<LightningAttackController>().InitData<T>(battleUnitInfo, attacker.position, target_pos, attackInfo);
                    break;
                case AttackType.tornado:
                    attack = EffectManager.Instance.Spawn("tornado_attack", attacker.position, parentAttack, 1.0f, AttributeType.none, "pool_effects");
                    attack.GetComponent<AttackTornadoController>().InitData<T>(battleUnitInfo, attacker.position, target_pos, attackInfo);
                    break;
                case AttackType.slash_wave:
                    attack = EffectManager.Instance.Spawn("slash_wave", attacker.position, parentAttack, 1.0f, attackInfo.AttributeType, "pool_effects");
                    attack.GetComponent<SlashWaveController>().InitData<T>(battleUnitInfo, attacker.position, target_pos, attackInfo);
                    break;
                case AttackType.stop_cylinder_laser:
                    attack = EffectManager.Instance.Spawn("stop_cylinder_laser", attacker.position, parentAttack, 1.0f, attackInfo.AttributeType, "pool_effects");
                    attack.GetComponent<CylinderLaserController>().InitData<T>(battleUnitInfo, attacker.position, target_pos, attackInfo);
                    break;
                case AttackType.stop_meteo:
                    attack = EffectManager.Instance.Spawn("meteor", attacker.position, parentAttack, 1.0f, attackInfo.AttributeType, "pool_effects");
                    // The meteor spawns at the attacker, and its controller then moves it down
                    // onto the ground below target_pos.
                    attack.GetComponent<AttackMeteorController>().InitData<T>(battleUnitInfo, attacker.position, target_pos, attackInfo);
                    break;
                case AttackType.radiation_bullet:
                    // Physical damage uses the physical bullet effect with
                    // PhysicalAttackController; any other damage type uses radiation_bullet with
                    // NormalAttackController.
                    if(attackInfo.DamageType == DamageType.physical)
                    {
                        attack = EffectManager.Instance.Spawn("physical_radiation_bullet", attacker.position, parentAttack, 1.0f, attackInfo.AttributeType, "pool_effects");
                        attack.GetComponent<PhysicalAttackController>().InitData<T>(battleUnitInfo, attacker.position, target_pos, attackInfo);
                    }
                    else
                    {
                        attack = EffectManager.Instance.Spawn("radiation_bullet", attacker.position, parentAttack, 1.0f, attackInfo.AttributeType, "pool_effects");
                        attack.GetComponent<NormalAttackController>().InitData<T>(battleUnitInfo, attacker.position, target_pos, attackInfo);
                    }
                    break;
                case AttackType.stop_bullet:
                    // Physical stop bullets share the radiation bullet's physical effect; other
                    // damage types use the plain bullet effect.
                    if (attackInfo.DamageType == DamageType.physical)
                    {
                        attack = EffectManager.Instance.Spawn("physical_radiation_bullet", attacker.position, parentAttack, 1.0f, attackInfo.AttributeType, "pool_effects");
                        attack.GetComponent<PhysicalAttackController>().InitData<T>(battleUnitInfo, attacker.position, target_pos, attackInfo);
                    }
                    else
                    {
                        attack = EffectManager.Instance.Spawn("bullet", attacker.position, parentAttack, 1.0f, attackInfo.AttributeType, "pool_effects");
                        attack.GetComponent<NormalAttackController>().InitData<T>(battleUnitInfo, attacker.position, target_pos, attackInfo);
                    }
                    break;
                case AttackType.powerup:
                case AttackType.ally_recovery:
                    // 能力付与
                    if (battleUnitInfo.UnitType == UnitType.Player && attackInfo.AttributeType != AttributeType.none)
                    {
                        AddAttributes(attacker, attackInfo);
                    }
                    break;
                // giant and division spawn nothing here and return the attacker transform.
                case AttackType.giant:
                    break;
                case AttackType.division:
                    break;
                case AttackType.show_magic_gimmick:
                    AddMagicGimmickAttack(attackInfo);
                    break;
                default:
                    break;
            }

            // When attack is still the attacker, this looks for an AttackBaseController on the
            // attacker itself and skips the step if there is none.
            if (attack.GetComponent<AttackBaseController>() != null)
            {
                attack.GetComponent<AttackBaseController>().attackSourceType = attackSourceType;
            }

            // Runs for every attack type after the spawn. AddBattleSkills reads
            // BattleSkillListInfo, so a non-empty key needs that list to be present.
            if (!string.IsNullOrEmpty(attackInfo.battle_skill_list_key))
                this.AddBattleSkills<T>(battleUnitInfo, attacker, attackInfo);

            return attack;
        }

        /// <summary>
        /// Used only for bombs.
        /// </summary>
        private Vector3 CalculateInitPos(Transform attacker)
        {
            return attacker.position + Vector3.up * 0.5f;
        }

        /// <summary>
        /// 相手がいる地点に全体攻撃
        /// </summary>
        /// <param name="attacker">Attacker.</param>
        /// <param name="attackInfo">Attack info.</param>
        private void MultipleAttack<T>(T battleUnitInfo, Transform attacker, AttackInfo attackInfo, Transform parentAttack)
            where T : IBattleUnitInfo
        {
            UnitBase[] enemys;
            // Targets the opposite side: enemy attackers choose among players, all others among
            // enemies, sorted nearest first.
            if (battleUnitInfo.UnitType == UnitType.Enemy)
                enemys = MasterController.Instance.unitsController.players.OrderBy(x => Vector3.Distance(attacker.position, x.transform.position)).ToArray();
            else
                enemys = MasterController.Instance.unitsController.enemies.OrderBy(x => Vector3.Distance(attacker.position, x.transform.position)).ToArray();

            // Fires at the num_targets nearest opponents, or fewer if there are not enough. For
            // example, num_targets 3 with two enemies spawns two attacks, and no opponents spawns
            // none. All shots leave at once, unlike NormalAttack.
            for (int i = 0; i < attackInfo.num_targets && i < enemys.Length; i++)
            {
                attackInfo.distance = 100f;
                var _attack = EffectManager.Instance.Spawn("normal_attack", attacker.position, parentAttack, 1.0f, AttributeType.none, "pool_effects");
                _attack.GetComponent<NormalAttackController>().InitData<T>(battleUnitInfo, attacker.position, enemys[i].transform.position, attackInfo);
                // Names run multiple_target_0, multiple_target_1 and so on, in distance order.
                _attack.name = string.Format("{0}_{1}", AttackType.multiple_target.ToString(), i);
            }
        }

        /// <summary>
        /// Grants the player attacker a one-turn skill keyed s_grant_{attribute}_1turn. First
        /// throws if no battle skill has that key, so each attribute used by powerup or
        /// ally_recovery attacks needs a matching entry.
        /// </summary>
        private void AddAttributes(Transform attacker, AttackInfo attackInfo)
        {
            bool isConstantAppliedBattleSkill = true;

            var playerBattleUnitInfo = attacker.GetComponent<UnitPlayer>().battleUnitInfo;

            var name_attribue_bs = string.Format("s_grant_{0}_1turn", attackInfo.AttributeType.ToString());
            var attr_battle_skill = StaticData.battle_skill_infos.First(x => x.key == name_attribue_bs);

            playerBattleUnitInfo.activeBattleSkillList.Add(new CombatBattleSkillInfo(attr_battle_skill, true, true, true), playerBattleUnitInfo, ref isConstantAppliedBattleSkill);
        }

        /// <summary>
        /// Copies the attack's skill list onto the attacking unit's battleSkills, using the unit
        /// component that matches its UnitType. Other unit types get nothing.
        /// </summary>
        private void AddBattleSkills<T>(T battleUnitInfo, Transform attacker, AttackInfo attackInfo)
            where T : IBattleUnitInfo
        {
            switch (battleUnitInfo.UnitType)
            {
                case UnitType.Player:
                    var playerBattleUnitInfo = attacker.GetComponent<UnitPlayer>().battleUnitInfo;

                    attackInfo.BattleSkillListInfo.BattleSkillInfos.ToArray().ForEach(x =>
                    {
                        // This check does not depend on the skill being copied, so either every
                        // skill in the list is added or none is. Each added skill also grants the
                        // attack's damage type.
                        if (attackInfo.IsAppliedToTheUnit())
                        {
                            playerBattleUnitInfo.battleSkills.Add(new CombatBattleSkillInfo(x, true, true, true));
                            playerBattleUnitInfo.battleSkillChecker.GrantDamageType(attackInfo.DamageType);
                        }
                    });
                    break;
                case UnitType.Enemy:
                    var enemyBattleUnitInfo = attacker.GetComponent<UnitEnemy>().battleUnitInfo;

                    attackInfo.BattleSkillListInfo.BattleSkillInfos.ToArray().ForEach(x =>
                    {
                        // Enemy copies use different constructor flags and grant no damage type,
                        // unlike the player branch.
                        enemyBattleUnitInfo.battleSkills.Add(new CombatBattleSkillInfo(x, true, false, false));
                    });
                    break;
            }
        }

        /// <summary>
        /// Switches on map gimmicks named by the attack key under the map root's
        /// BattleConstants.MAP child, then plays the show_magic_gimmick start sound. The searches
        /// include inactive objects, so gimmicks that start disabled are found.
        /// </summary>
        private void AddMagicGimmickAttack(AttackInfo attackInfo)
        {
            var mapTransform = MasterController.Instance.mapManager.CurrentMapRoot;
            var magicGimmickRootTransform = mapTransform.GetChildTransformRecursive(BattleConstants.MAP, true);
            // Order matters: any key containing magic_barrier also contains barrier, so that test
            // must come first or MagicBarrier objects would never be enabled. Only objects whose
            // names contain the whole key are switched on.
            if (attackInfo.key.Contains("warp"))
            {
                var warps = magicGimmickRootTransform.GetComponentsInChildren<Warp>(true);
                warps.Where(x => x.transform.name.Contains(attackInfo.key)).ForEach(y => y.EnableWarp = true);
            }
            else if (attackInfo.key.Contains("magic_barrier"))
            {
                var magicBarriers = magicGimmickRootTransform.GetComponentsInChildren<MagicBarrier>(true);
                magicBarriers.Where(x => x.transform.name.Contains(attackInfo.key)).ForEach(y => y.EnableBarrier = true);
            }
            else if (attackInfo.key.Contains("barrier"))
            {
                var barriers = magicGimmickRootTransform.GetComponentsInChildren<Barrier>(true);
                barriers.Where(x => x.transform.name.Contains(attackInfo.key)).ForEach(y => y.EnableBarrier = true);
            }
            else if (attackInfo.key.Contains("trigger"))
            {
                // Every TriggerObject is passed the attack, with no name filter.
                magicGimmickRootTransform.GetComponentsInChildren<TriggerObject>(true).ForEach(x => { x.CheckEnemyKey(attackInfo); });
            }

            // Runs for every key, including ones that matched no gimmick branch.
            var attrackSpeedInfo = StaticData.attack_speed_infos.First(x => x.key == "show_magic_gimmick");
            if (attrackSpeedInfo != null && attrackSpeedInfo.start_sound_key != string.Empty)
            {
                Singleton<SoundManager>.Instance.PlayBattleSe(attrackSpeedInfo.start_sound_key, false);
            }
        }

        /// <summary>
        /// Fires num_targets normal_attack projectiles at the same target_pos, one every 0.15
        /// seconds, so num_targets 3 launches its last shot after 0.3 s. The attacker's position is
        /// read at each spawn, so a moving attacker fires from where it is now.
        /// </summary>
        private IEnumerator NormalAttack<T>(T battleUnitInfo, Transform attacker, Vector3 target_pos, AttackInfo attackInfo, Transform parentAttack)
            where T : IBattleUnitInfo
        {
            for (int i = 0; i < attackInfo.num_targets; i++)
            {
                var attack = EffectManager.Instance.Spawn("normal_attack", attacker.position, parentAttack, 1.0f, attackInfo.AttributeType, "pool_effects");
                attack.GetComponent<NormalAttackController>().InitData<T>(battleUnitInfo, attacker.position, target_pos, attackInfo);

                yield return new WaitForSeconds(0.15f);
            }
        }

        /// <summary>
        /// Shows the warp_invocation effect at the centre of the attacker's unit effects for two
        /// seconds, then returns it to the pool. BattleEnemyInfo reads the UnitEnemy component; any
        /// other info type reads UnitPlayer.
        /// </summary>
        private IEnumerator ShowAbilityEfect<T>(Transform attacker, T battleUnitInfo)
        {
            
            if (!isShowAtackEffect)
            {
                isShowAtackEffect = true;

                //バトルスキル時攻撃者エフェクト
                Vector3 attackerPos;

                if (battleUnitInfo is BattleEnemyInfo)
                {
                    attackerPos = attacker.GetComponent<UnitEnemy>().graphicController.unitEffects.center.position;
                }
                else
                {
                    attackerPos = attacker.GetComponent<UnitPlayer>().graphicController.unitEffects.center.position;
                }

                var attackerEffect = EffectManager.Instance.Spawn("warp_invocation", attackerPos, 1.0f, AttributeType.none, "pool_effects");
                yield return new WaitForSeconds(2f);
                EffectManager.Instance.Despawn(attackerEffect, "pool_effects");
            }

            // Cleared at the end of every call, including calls that skipped the effect.
            isShowAtackEffect = false;

        }

        /// <summary>
        /// Same timing as NormalAttack, but spawns physical_normal_attack with no attribute and a
        /// PhysicalAttackController. Only enemy attackers with non-magical normal attacks reach it.
        /// </summary>
        private IEnumerator PhysicalNormalAttack<T>(T battleUnitInfo, Transform attacker, Vector3 target_pos, AttackInfo attackInfo, Transform parentAttack)
            where T : IBattleUnitInfo
        {
            for (int i = 0; i < attackInfo.num_targets; i++)
            {
                var attack = EffectManager.Instance.Spawn("physical_normal_attack", attacker.position, parentAttack, 1.0f, AttributeType.none, "pool_effects");
                attack.GetComponent<PhysicalAttackController>().InitData<T>(battleUnitInfo, attacker.position, target_pos, attackInfo);

                yield return new WaitForSeconds(0.15f);
            }
        }
    }
}
