/*
 * Runs one player's combo skill as a coroutine. InitData binds the player and the combo definition
 * and clears the triggered flag. CheckComboSkill then starts ApplyComboSkill, which plays the
 * attack motion and picks one attack pattern by ComboSkillType. Each pattern spawns attacks
 * through the AttackManager singleton, using the counts, spacing and AttackInfo from
 * comboSkillInfo, and reads enemies and battle data from MasterController. When the player is in a
 * Photon room, random angles and targets come from a System.Random seeded with the battle seed;
 * otherwise they come from UnityEngine.Random. After the pattern ends, ComboSkillFinished becomes
 * true, and the checker cannot fire again until InitData clears the triggered flag.
 */
using System.Collections;
using System.Linq;
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Common;
using App.Define;
using App.Define.Battle;
using App.Scene.Battle.Unit;
using UnityEngine;

namespace App.Scene.Battle.Combat
{
    [System.Serializable]
    public class ComboSkillChecker : MonoBehaviour
    {
        /// <summary>
        /// Runtime-only reference, excluded from Unity serialization; it must be set by InitData
        /// before any attack method runs.
        /// </summary>
        [System.NonSerialized]
        private BattlePlayerInfo battlePlayerInfo;

        /// <summary>
        /// Facing supplied by CheckComboSkill; only the cross laser and cross bomb patterns rotate
        /// it.
        /// </summary>
        private Vector3 otherForward;
        private bool comboSkillFinished;
        public ComboSkillInfo comboSkillInfo;

        public bool comboSkillTriggered { get; set; }

        public bool ComboSkillFinished
        {
            // Reads as finished whenever no combo has been triggered, so an idle checker never
            // blocks a caller waiting for completion.
            get { return !this.comboSkillTriggered || this.comboSkillFinished; }

            private set { this.comboSkillFinished = value; }
        }

        public void InitData(BattlePlayerInfo battlePlayerInfo, ComboSkillInfo comboSkillInfo)
        {
            this.battlePlayerInfo = battlePlayerInfo;
            this.comboSkillInfo = comboSkillInfo;

            // Re-arms the checker; CheckComboSkill ignores calls until this flag is false again.
            this.comboSkillTriggered = false;
            this.ComboSkillFinished = true;
        }

        public void CheckComboSkill(Vector3 otherForward)
        {
            // At most one combo runs per InitData; repeat calls while triggered do nothing.
            if (this.comboSkillTriggered) return;

            this.ComboSkillFinished = false;

            this.otherForward = otherForward;
            // StartCoroutine runs ApplyComboSkill up to its first yield, which sets
            // comboSkillTriggered at once, before this method returns.
            StartCoroutine(this.ApplyComboSkill());
            // The stage result counts each combo that actually starts, not each call.
            Singleton<MasterController>.Instance.battleData.stageResult.ComboSkillCount++;
        }

        private IEnumerator ApplyComboSkill()
        {
            this.comboSkillTriggered = true;
            // The attack animation is skipped while the unit is moving, so it does not override
            // the movement motion.
            if (!this.battlePlayerInfo.unitPlayerRef.movementUnit.isMoving)
            {
                this.battlePlayerInfo.unitPlayerRef.unitAnimatorController.Play(MotionName.Attack);
            }

            // The cross patterns spawn everything in one frame and are not awaited. Types not
            // listed here spawn nothing, but the combo is still marked finished below.
            switch (comboSkillInfo.ComboSkillType)
            {
                case ComboSkillType.slashing:
                    yield return StartCoroutine(this.AttackNormalTurn());
                    break;
                case ComboSkillType.cross_laser:
                    this.AttackCrossLaser();
                    break;
                case ComboSkillType.cross_bomb:
                    this.AttackCrossBomb();
                    break;
                case ComboSkillType.random:
                    yield return StartCoroutine(this.AttackRandom());
                    break;
                case ComboSkillType.bullet_360:
                    yield return StartCoroutine(this.AttackBullet360());
                    break;
                case ComboSkillType.bullet:
                    yield return StartCoroutine(this.AttackBullet());
                    break;
                case ComboSkillType.laser:
                case ComboSkillType.explosion:
                case ComboSkillType.tornado:
                case ComboSkillType.slash_wave:
                    yield return StartCoroutine(this.ComboSkillGeneral());
                    break;
            }

            // Waits one more frame end before reporting finished, so the last spawned attacks have
            // gone through a frame first.
            yield return new WaitForEndOfFrame();
            this.ComboSkillFinished = true;
        }

        private IEnumerator AttackNormalTurn()
        {
            // A single attack at the player's own transform, with that transform passed where the
            // other patterns pass attacksPlayer. SlashTurnController repeats the hits itself.
            var comboAttack = Singleton<AttackManager>.Instance.InstantiateAttack(
                this.battlePlayerInfo,
                this.battlePlayerInfo.unitPlayerRef.transform,
                Vector3.zero,
                this.comboSkillInfo.AttackInfo,
                this.battlePlayerInfo.unitPlayerRef.transform,
                null,
                AttackSourceType.combo
            );
            comboAttack.gameObject.layer = LayerMask.NameToLayer(Layers.Effects.StringValue());
            comboAttack.GetComponent<SlashTurnController>()
                .InitComboData(this.comboSkillInfo.attack_count, this.comboSkillInfo.time_next_attack);

            // Waits for the whole slash sequence. For example, 5 hits with 0.2 s spacing gives a 1
            // s wait.
            yield return new WaitForSeconds(comboSkillInfo.time_next_attack * (float) comboSkillInfo.attack_count);
        }

        private void AttackCrossLaser()
        {
            // Direction i is otherForward turned 90·i degrees about Y, so counts 1 to 4 give up to
            // four perpendicular beams. Counts above 4 repeat the same directions.
            for (var i = 0; i < comboSkillInfo.attack_count; i++)
            {
                Vector3 localPointOfAttackFront;
                Vector3 targetPoint;
                localPointOfAttackFront = (Quaternion.AngleAxis(90 * i, Vector3.up) * otherForward).normalized;
                // The unit-length direction is treated as a local point, so the target sits one
                // local unit from the player and is then flattened to the player's height.
                targetPoint = this.battlePlayerInfo.unitPlayerRef.transform.TransformPoint(localPointOfAttackFront);
                targetPoint = new Vector3(targetPoint.x, this.battlePlayerInfo.unitPlayerRef.transform.position.y,
                    targetPoint.z);
                Singleton<AttackManager>.Instance.InstantiateAttack(
                    this.battlePlayerInfo,
                    this.battlePlayerInfo.unitPlayerRef.transform,
                    targetPoint,
                    this.comboSkillInfo.AttackInfo,
                    Singleton<MasterController>.Instance.attacksPlayer,
                    null,
                    AttackSourceType.combo);
            }
        }

        private void AttackCrossBomb()
        {
            for (int i = 0; i < comboSkillInfo.attack_count; i++)
            {
                // Same 90-degree steps as the cross laser, but the spawn point is pushed out by
                // AttackInfo.distance. For example, distance 3 puts each bomb 3 local units away.
                var localPointOfBombSpawn = (Quaternion.AngleAxis(90 * i, Vector3.up) * otherForward).normalized;
                var targetBomb = this.battlePlayerInfo.unitPlayerRef.transform.TransformPoint(localPointOfBombSpawn *
                    comboSkillInfo.AttackInfo.distance);
                var bomb = Singleton<AttackManager>.Instance.InstantiateAttack(
                    this.battlePlayerInfo,
                    this.battlePlayerInfo.unitPlayerRef.transform,
                    targetBomb,
                    this.comboSkillInfo.AttackInfo,
                    Singleton<MasterController>.Instance.attacksPlayer,
                    null,
                    AttackSourceType.combo);
                // The bomb receives the combo type's enum name as its effect type.
                bomb.GetComponent<BombController>().effectType = this.comboSkillInfo.ComboSkillType.ToString();
            }
        }

        private IEnumerator AttackRandom()
        {
            // With the shared battle seed, every client in a room draws the same sequence of
            // indices.
            var rmd = PhotonNetwork.inRoom
                ? new System.Random(Singleton<MasterController>.Instance.battleData.seed)
                : new System.Random();

            for (int i = 0; i < comboSkillInfo.attack_count; i++)
            {
                // Enemy count is read again on every shot, since enemies can die between shots;
                // the loop stops early once none are left.
                int enemyCnt = Singleton<MasterController>.Instance.unitsController.GetNumEnemies();
                if (enemyCnt == 0) break;

                // Both generators return an index from 0 to enemyCnt − 1. With 3 enemies, the
                // index is 0, 1 or 2.
                int targetNum = PhotonNetwork.inRoom ? rmd.Next(0, enemyCnt) : Random.Range(0, enemyCnt);
                var target = Singleton<MasterController>.Instance.unitsController.enemies[targetNum].transform
                    .position;
                // Grounds the target at y = 0 no matter how high the enemy is.
                target.y = 0;
                Singleton<AttackManager>.Instance.InstantiateAttack(
                    this.battlePlayerInfo,
                    this.battlePlayerInfo.unitPlayerRef.transform,
                    target,
                    this.comboSkillInfo.AttackInfo,
                    Singleton<MasterController>.Instance.attacksPlayer,
                    null,
                    AttackSourceType.combo);
                yield return new WaitForSeconds(comboSkillInfo.time_next_attack);
            }
        }

        private IEnumerator AttackBullet360()
        {
            var rmd = PhotonNetwork.inRoom
                ? new System.Random(Singleton<MasterController>.Instance.battleData.seed)
                : new System.Random();

            Transform attack = null;
            for (var i = 0; i < comboSkillInfo.attack_count; i++)
            {
                // Each volley fires attack_count_per_time bullets, each at its own random
                // whole-number angle from 0 to 359 degrees around PlayerForward.
                for (var j = 0; j < comboSkillInfo.attack_count_per_time; j++)
                {
                    var angle = PhotonNetwork.inRoom ? rmd.Next(0, 360) : Random.Range(0, 360);
                    var direction = (Quaternion.AngleAxis(angle, Vector3.up) * battlePlayerInfo.unitPlayerRef.PlayerForward).normalized;
                    var target = battlePlayerInfo.unitPlayerRef.transform.TransformPoint(direction);
                    attack= Singleton<AttackManager>.Instance.InstantiateAttack(
                        this.battlePlayerInfo,
                        battlePlayerInfo.unitPlayerRef.transform,
                        target,
                        this.comboSkillInfo.AttackInfo,
                        Singleton<MasterController>.Instance.attacksPlayer,
                        null,
                        AttackSourceType.combo);
                    // Per-bullet start sounds are muted; after the volley, only the last bullet
                    // spawned plays its sound, giving one sound per volley.
                    attack.GetComponent<AttackBaseController>().ignoreStartSound = true;
                }

                attack.GetComponent<AttackBaseController>().PlayStartSound();
                yield return new WaitForSeconds(comboSkillInfo.time_next_attack);
            }
        }

        private IEnumerator ComboSkillGeneral()
        {
            // Without lock-on, or with no enemies, every attack is aimed at Vector3.zero.
            Vector3 target = Vector3.zero;

            if (comboSkillInfo.LockOnType != LockOnType.none &&
                Singleton<MasterController>.Instance.unitsController.enemies.Count > 0)
            {
                // The target is chosen once, before the loop, so all attack_count attacks hit the
                // same point even if that enemy moves.
                target = SelectTarget();
            }

            for (int i = 0; i < comboSkillInfo.attack_count; i++)
            {
                Singleton<AttackManager>.Instance.InstantiateAttack(
                    this.battlePlayerInfo,
                    this.battlePlayerInfo.unitPlayerRef.transform,
                    target,
                    this.comboSkillInfo.AttackInfo,
                    Singleton<MasterController>.Instance.attacksPlayer,
                    null,
                    AttackSourceType.combo);
                yield return new WaitForSeconds(comboSkillInfo.time_next_attack);
            }
        }

        private Vector3 SelectTarget()
        {
            var target = Vector3.zero;
            // First_attack lock-on follows the active player's last enemy hit. If that is null, or
            // the lock-on is any other type, it falls back to the nearest enemy.
            if (comboSkillInfo.LockOnType == LockOnType.first_attack &&
                Singleton<MasterController>.Instance.unitsController.GetActivePlayer().battleUnitInfo.lastEnemyHit !=
                null)
            {
                target = Singleton<MasterController>.Instance.unitsController.GetActivePlayer().battleUnitInfo
                    .lastEnemyHit.transform.position;
            }
            else
            {
                var player = this.battlePlayerInfo.unitPlayerRef;
                // Nearest enemy by straight-line distance from this player. First() needs a
                // non-empty list, which both callers check before calling.
                var enemy = Singleton<MasterController>.Instance.unitsController.enemies.OrderBy(x =>
                    Vector3.Distance(player.transform.position, x.transform.position)).First();
                target = enemy.transform.position;
            }

            // Turns the player to face the chosen point as a side effect of selecting it.
            this.battlePlayerInfo.unitPlayerRef.LookAt(target, 1);
            return target;
        }

        private IEnumerator AttackBullet()
        {
            var rmd = PhotonNetwork.inRoom
                ? new System.Random(Singleton<MasterController>.Instance.battleData.seed)
                : new System.Random();

            // Stays at Vector3.zero without lock-on or enemies, so the aim direction then points
            // toward the world origin.
            var targetEnemy = Vector3.zero;
            if (comboSkillInfo.LockOnType != LockOnType.none &&
                Singleton<MasterController>.Instance.unitsController.enemies.Count > 0)
            {
                targetEnemy = SelectTarget();
            }

            Transform attack = null;
            for (var i = 0; i < comboSkillInfo.attack_count; i++)
            {
                for (var j = 0; j < comboSkillInfo.attack_count_per_time; j++)
                {
                    // The spread is centred on the aim line. With AttackInfo.angle 30, it is ±15:
                    // offline any float from −15 to 15, in a room a whole number from −15 to 14,
                    // since Next excludes its upper bound.
                    var angleValue = comboSkillInfo.AttackInfo.angle * 0.5f;
                    float angle = PhotonNetwork.inRoom
                        ? rmd.Next(Mathf.RoundToInt(-angleValue), Mathf.RoundToInt(angleValue))
                        : Random.Range(-angleValue, angleValue);

                    // Aim point lies AttackInfo.distance from the player, along the line toward
                    // the target.
                    var aimPoint = battlePlayerInfo.unitPlayerRef.transform.position +
                                   (targetEnemy - battlePlayerInfo.unitPlayerRef.transform.position).normalized *
                                   comboSkillInfo.AttackInfo.distance;
                    var target = this.RotateTargetPoint(
                        battlePlayerInfo.unitPlayerRef.transform.position,
                        aimPoint,
                        angle);
                    attack = Singleton<AttackManager>.Instance.InstantiateAttack(
                        this.battlePlayerInfo,
                        battlePlayerInfo.unitPlayerRef.transform,
                        target,
                        this.comboSkillInfo.AttackInfo,
                        Singleton<MasterController>.Instance.attacksPlayer,
                        null,
                        AttackSourceType.combo);

                    attack.GetComponent<AttackBaseController>().ignoreStartSound = true;
                }

                // As in the 360 pattern, only one start sound plays per volley.
                attack.GetComponent<AttackBaseController>().PlayStartSound();
                yield return new WaitForSeconds(comboSkillInfo.time_next_attack);
            }
        }

        private Vector3 RotateTargetPoint(Vector3 pivot, Vector3 target, float angle)
        {
            // Rotates the pivot-to-target offset about the vertical axis. For example, an offset
            // of (0,0,5) turned 90° becomes (5,0,0).
            var dir = target - pivot;
            dir = Quaternion.AngleAxis(angle, Vector3.up) * dir;
            // The rotated offset is added back to the player's position; callers pass that same
            // position as the pivot.
            return battlePlayerInfo.unitPlayerRef.transform.position + dir;
        }
    }
}
