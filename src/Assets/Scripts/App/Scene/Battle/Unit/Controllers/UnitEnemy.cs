/*
 * Drives one enemy unit in battle: setup from its dynamic info, taking damage, death,
 * resurrection, attacks, and the death and escape animations. Damage lowers hit points, then
 * CheckDead runs DeadConfirm once. DeadConfirm records kills and schedules Dead or DeadBossCall
 * after a delay based on the active player's movement. In a Photon room, the client that owns the
 * active player drops treasure and sends a CheckDead RPC, while other clients go through the
 * two-step CheckDeadSyncActivePlayer. isReady goes false when death handling starts and back to
 * true when its animation or sync ends, and several coroutines slow Time.timeScale and then reset
 * it to 1.
 */
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Common;
using App.Define;
using App.Define.Battle;
using App.Define.Resource;
using App.Manager;
using App.Scene.Battle.Stage;
using App.Scene.Battle.UI;
using App.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace App.Scene.Battle.Unit
{
	public class UnitEnemy : UnitBase
	{
		/// <summary>
		/// Duration of each of the two squash tweens in DeadMotionNormal: 0.25 seconds.
		/// </summary>
		private const float DeadMotionNomalFirstTime = 0.5f * 0.5f;

		private const float EscapeMotionBossFirstTime = 0.25f;

		private const float EscapeMotionBossSecondTime = 0.2f * 0.5f;

		private const float EscapeMotionBossThardTime = 0.4f;

		/// <summary>
		/// Used as a loop count, not a time: each explosion burst in DeadMotionBoss spawns 10
		/// effects.
		/// </summary>
		private const float DeadMotionBossExplosionTime = 10f;

		/// <summary>
		/// 0.8 seconds, used as the break and death shake duration and as the shake amount of the
		/// escape tween.
		/// </summary>
		private const float DeadMotionBossFirstTime = 0.4f * 2f;

		private const float DeadMotionBossSecondTime = 3f;

		private const float DeadMotionBossThardTime = 2.5f;

		private const float EscapeSlowTimeScale = 0.4f;

		private const float DamageAnimIntervalTime = 0.2f;

		private const int DeadMotionBossMaxIn = 30;

		private const int DeadMotionBossMaxOut = 50;

		/// <summary>
		/// Assigned outside this class; InitData hands it to the animator and InitGraphicsUI, so it
		/// must be set before InitData runs.
		/// </summary>
		public EnemyGraphicController graphicController;

		public BattleEnemyInfo battleUnitInfo;

		public EnemyDynamicInfo enemyDynamicInfo;

		private Transform attacksEnemyTransform;

		/// <summary>
		/// Set once in DeadConfirm so CheckDead confirms a death only once; cleared again by
		/// Resurrect, ResetDeadBoss and InitData.
		/// </summary>
		private bool isDead;

		private MasterController masterController;

		private UnitPlayer targetPlayer;

		/// <summary>
		/// Set when DeadBoss starts, so WaitCompleteTurnToActivePlayer leaves isReady to DeadBoss's
		/// own finish.
		/// </summary>
		private bool isDeadBoss;

		/// <summary>
		/// Time.time of the last damage motion; IsIntervalDamageAction compares against it to
		/// throttle the Damage animation.
		/// </summary>
		private float lastDamageAnimTime;

		public bool isReady
		{
			get;
			set;
		}

		public GameObject model
		{
			get;
			set;
		}

		/// <summary>
		/// The getter fills the target lazily from UpdateTargetPlayer (highest hate) whenever it is
		/// null, so Attack always has a target once players exist.
		/// </summary>
		public UnitPlayer TargetPlayer
		{
			get
			{
				if (targetPlayer == null)
				{
					UpdateTargetPlayer();
				}
				return targetPlayer;
			}
			set
			{
				targetPlayer = value;
			}
		}

		public Vector3 EnemyForward
		{
			get
			{
				return model.transform.forward;
			}
		}

		/// <summary>
		/// Handshake flag for CheckDeadSyncActivePlayer: the first call only sets it, and the next
		/// call performs the death follow-up.
		/// </summary>
		public bool IsCheckDeadToActivePlayer
		{
			get;
			set;
		}

		public bool IsCollisionPlayerThisTurn
		{
			get;
			set;
		}

		public bool IsResurrectTurn
		{
			get;
			set;
		}

		/// <summary>
		/// Stops any running scale tween and restores unit scale, so a death squash cut short does
		/// not stay on the model when it is enabled again. It also marks the unit ready so a
		/// disabled enemy does not report that it is still busy.
		/// </summary>
		private void OnDisable()
		{
			if (model != null)
			{
				iTween.Stop(model, "scale");
				model.transform.localScale = new Vector3(1f, 1f, 1f);
			}
			isReady = true;
		}

		/// <summary>
		/// Order matters here: masterController is needed by later steps, model must be found
		/// before scaling, and battleUnitInfo must exist before InitGraphicsUI reads its attack
		/// list.
		/// </summary>
		public void InitData(EnemyDynamicInfo enemyDynamicInfo, int battleId)
		{
			masterController = Singleton<MasterController>.Instance;
			this.enemyDynamicInfo = enemyDynamicInfo;
			this.battleId = battleId;
			model = base.gameObject.GetChildTransformRecursive("model", true).gameObject;
			ModelUtil.InitCharacterModelStage(base.gameObject, enemyDynamicInfo.EnemyInfo.GetCleanKey(), Vector3.one);
			base.transform.localScale = Vector3.one * enemyDynamicInfo.body_size;
			// Lifts larger bodies so they sit on the floor; for example, body_size 2 raises the
			// unit by (2 - 1) × 0.45 = 0.45 units, and body_size 1 leaves it unchanged.
			base.transform.position += Vector3.up * (enemyDynamicInfo.body_size - 1f) * 0.45f;
			unitAnimatorController = base.transform.GetComponentInChildren<UnitAnimationController>();
			unitAnimatorController.InitData(graphicController, GenderType.unknown);
			battleUnitInfo = new BattleEnemyInfo(this);
			attacksEnemyTransform = masterController.attacksEnemy;
			SetMeshCollider(masterController.battleGameConfig.colliderTypeEnemy);
			InitGraphicsUI();
			isDead = false;
			IsResurrectTurn = false;
		}

		/// <summary>
		/// Passes the current attack countdown to the graphics, or null when the enemy has no
		/// attack list.
		/// </summary>
		protected virtual void InitGraphicsUI()
		{
			if (battleUnitInfo.battleAttackEnemyList == null)
			{
				graphicController.InitData(this, null, enemyDynamicInfo.EnemyType);
			}
			else
			{
				graphicController.InitData(this, battleUnitInfo.battleAttackEnemyList.GetCurrentCount(), enemyDynamicInfo.EnemyType);
			}
		}

		/// <summary>
		/// True when more than 0.2 seconds of game time have passed since the last damage motion,
		/// so rapid hits play the Damage animation at most once per interval.
		/// </summary>
		public bool IsIntervalDamageAction()
		{
			return Time.time - lastDamageAnimTime > 0.2f;
		}

		/// <summary>
		/// Hit points change in every case except a boss at 0 or fewer hit points on a map that is
		/// not the last. That boss cannot be pushed below zero until the final map. The death
		/// check, the hit label refresh and the special status reset still run in every case.
		/// </summary>
		public override void Damage(int damage, DamageColor damageColor)
		{
			if (battleUnitInfo.hit_point > 0 || enemyDynamicInfo.EnemyType != EnemyType.boss || masterController.mapManager.IsLastMap)
			{
				battleUnitInfo.UpdateHitPoints(-damage);
				if (IsIntervalDamageAction())
				{
					lastDamageAnimTime = Time.time;
					if (battleUnitInfo.damageInfo.isMotionPlay)
					{
						unitAnimatorController.Play(MotionName.Damage);
					}
				}
				ShowDamageLabel(damageColor);
			}
			UnitPlayer activePlayer = masterController.unitsController.GetActivePlayer();
			// The active player is passed so DeadConfirm can scale the death delay by that
			// player's movement progress.
			if (CheckDead(activePlayer) == EnemyDeadState.Live)
			{
				CheckModeChange();
			}
			masterController.battleUIController.hitLabelController.UpdateData();
			// Runs after ShowDamageLabel has read the weakness, back-hit and critical flags, so
			// those flags apply to this hit only.
			battleUnitInfo.ResetSpecialDamegeStatus();
		}

		public void CheckModeChange()
		{
			if (battleUnitInfo.EnemyModeInfo.HasMutableMode)
			{
				ModeChange();
			}
		}

		/// <summary>
		/// If the break bar is shown and its break points are over the limit, the bar is filled
		/// before the enemy switches modes, and then the break camera sequence plays.
		/// </summary>
		private void ModeChange()
		{
			BreakBar breakBar = masterController.battleUIController.breakBar;
			if (breakBar.gameObject.activeSelf && breakBar.Break.IsOverPoint)
			{
				masterController.battleUIController.breakBar.FillValue();
			}
			battleUnitInfo.EnemyModeInfo.ChangeModes(this);
			StartCoroutine(BreakMotion());
		}

		/// <summary>
		/// Two-phase sync: without isForce, the first call only arms the flag, and the second call
		/// drops treasure or, for a boss, starts DeadBoss. Whichever of the two paths arrives
		/// second triggers the follow-up.
		/// </summary>
		public void CheckDeadSyncActivePlayer(bool isForce = false)
		{
			if (IsCheckDeadToActivePlayer || isForce)
			{
				if (enemyDynamicInfo.EnemyType == EnemyType.boss)
				{
					StartCoroutine(DeadBoss());
				}
				else
				{
					CheckDropTreasure();
				}
			}
			else
			{
				IsCheckDeadToActivePlayer = true;
			}
		}

		/// <summary>
		/// Polls every 0.2 scaled seconds until the turn has been handed to the active player.
		/// After that it sets isReady, unless a boss death has taken over that flag.
		/// </summary>
		private IEnumerator WaitCompleteTurnToActivePlayer()
		{
			while (!masterController.turnsController.IsCompleteTurnToActivePlayer)
			{
				yield return new WaitForSeconds(DamageAnimIntervalTime);
			}
			if (!isDeadBoss)
			{
				isReady = true;
			}
			yield break;
		}

		/// <summary>
		/// Idempotent: once isDead is set, it returns Dead without calling DeadConfirm again, so
		/// kills are not counted twice.
		/// </summary>
		public EnemyDeadState CheckDead(UnitPlayer player = null)
		{
			if (isDead)
			{
				return EnemyDeadState.Dead;
			}
			if (battleUnitInfo.IsDead)
			{
				DeadConfirm(player);
			}
			return isDead ? EnemyDeadState.Dead : EnemyDeadState.Live;
		}

		public void DeadConfirm(UnitPlayer player = null)
		{
			isDead = true;
			isReady = false;
			float deadDelay = 0f;
			if (player != null)
			{
				// The delay is 2 × movement progress, clamped to 1–2 seconds: 0.3 gives 1, 0.75
				// gives 1.5, and 1.0 gives 2. Without a player, the delay is 0.
				deadDelay = Mathf.Clamp(2f * player.movementUnit.percentageMov, 1f, 2f);
			}
			masterController.battleData.detailData.AddKillEnemy(enemyDynamicInfo.EnemyInfo.key, 1);
			if (battleUnitInfo.damageInfo.overKillDamage > 0)
			{
				// Integer division counts extra kills for overkill: 250 overkill damage against
				// 100 max hit points adds 2 more kills, and 90 adds none.
				int count = battleUnitInfo.damageInfo.overKillDamage / battleUnitInfo.battleEnemyInfo.max_hit_point;
				masterController.battleData.detailData.AddKillEnemy(enemyDynamicInfo.EnemyInfo.key, count);
			}
			masterController.battleData.detailData.break_object_keys.Add(base.gameObject.name);
			if (enemyDynamicInfo.EnemyType == EnemyType.boss)
			{
				// Invoke looks the method up by its name string, so renaming DeadBossCall or Dead
				// breaks these calls silently.
				Invoke("DeadBossCall", deadDelay);
			}
			else
			{
				Invoke("Dead", deadDelay);
			}
		}

		public override void Dead()
		{
			isReady = false;
			Singleton<SoundManager>.Instance.PlayBattleSe(SEType.S1007MonsterDead, false);
			Singleton<EffectManager>.Instance.Spawn("enemy_dead", graphicController.unitEffects.bottom.position, enemyDynamicInfo.body_size, AttributeType.none, "pool_effects");
			EnableCollider(false);
			// If the player is still moving, its raycast is refreshed, because this enemy's
			// collider has just been disabled.
			if (!masterController.unitsController.GetActivePlayer().movementUnit.isMovementComplete)
			{
				masterController.unitsController.GetActivePlayer().UpdateRayCast(battleUnitInfo.lastAttackSourceType);
			}
			if (PhotonNetwork.inRoom)
			{
				if (Singleton<MasterController>.Instance.unitsController.GetActivePlayer().IsMine)
				{
					CheckDropTreasure();
					masterController.Photon.photonView.RPC("CheckDead", PhotonTargets.Others, new object[]
					{
						battleUnitInfo.battleId
					});
				}
				else
				{
					// Inside a room !PhotonNetwork.inRoom is false, so this is the arming call of
					// the two-phase sync, not a forced one.
					CheckDeadSyncActivePlayer(!PhotonNetwork.inRoom);
				}
			}
			else
			{
				CheckDropTreasure();
			}
			if (graphicController != null && graphicController.uiController != null)
			{
				graphicController.uiController.SetVisible(false);
			}
			// An inactive object cannot run coroutines, so in that case the death is registered
			// with the units controller right away.
			if (base.gameObject.activeSelf)
			{
				StartCoroutine(DeadMotionNormal());
			}
			else
			{
				masterController.unitsController.DeathEnemy(base.gameObject.GetComponent<UnitEnemy>(), -1);
				isReady = true;
			}
		}

		/// <summary>
		/// Applies a death reported from elsewhere: a boss runs DeadBoss, and other enemies are
		/// removed and hidden at once. An index of 0 or more also forces the death follow-up
		/// through CheckDeadSyncActivePlayer.
		/// </summary>
		public void SyncDead(int index = -1)
		{
			battleUnitInfo.hit_point = 0;
			if (enemyDynamicInfo.EnemyType == EnemyType.boss)
			{
				StartCoroutine(DeadBoss());
			}
			else
			{
				masterController.unitsController.DeathEnemy(this, index);
				EnableCollider(false);
				if (index >= 0)
				{
					CheckDeadSyncActivePlayer(true);
				}
				graphicController.uiController.SetVisible(false);
				isReady = true;
				base.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Squashes the model to 0.3 height, then stretches it thin and tall, for about 0.6 seconds
		/// in all. It then restores scale and tells the units controller the enemy is dead.
		/// </summary>
		private IEnumerator DeadMotionNormal()
		{
			iTween.ScaleTo(model, iTween.Hash(new object[]
			{
				"y",
				0.3f,
				"easeType",
				iTween.EaseType.easeInOutQuad,
				"time",
				DeadMotionNomalFirstTime
			}));
			yield return new WaitForSeconds(DeadMotionNomalFirstTime);
			iTween.ScaleTo(model, iTween.Hash(new object[]
			{
				"x",
				0f,
				"y",
				1.5f,
				"z",
				1f,
				"easeType",
				iTween.EaseType.easeInOutQuad,
				"time",
				DeadMotionNomalFirstTime
			}));
			yield return new WaitForSeconds(DeadMotionNomalFirstTime + 0.1f);
			model.transform.localScale = new Vector3(1f, 1f, 1f);
			// Hit points are checked again, so an enemy resurrected while this animation ran stays
			// active.
			if (battleUnitInfo.hit_point <= 0)
			{
				base.gameObject.SetActive(false);
			}
			masterController.unitsController.DeathEnemy(base.gameObject.GetComponent<UnitEnemy>(), -1);
			isReady = true;
			yield break;
		}

		/// <summary>
		/// Treasure drops only for enemies whose object name matches an entry in the preparation
		/// response's box colors. The box is placed at ground height y = 0 under the enemy and
		/// turned 180 degrees.
		/// </summary>
		private void CheckDropTreasure()
		{
			StageObjectBoxColor stageObjectBoxColor = masterController.battleData.preparationResponse.object_box_colors.FirstOrDefault((StageObjectBoxColor x) => x.object_name == base.gameObject.name);
			if (stageObjectBoxColor != null)
			{
				GameObject original = Resources.Load(PrefabStageObject.TreasureDrop.StringValue()) as GameObject;
				Vector3 position = base.transform.position;
				position.y = 0f;
				GameObject gameObject = UnityEngine.Object.Instantiate(original, position, Quaternion.Euler(0f, 180f, 0f)) as GameObject;
				gameObject.GetComponent<TreasureBox>().InitData(stageObjectBoxColor);
			}
		}

		/// <summary>
		/// With amount 0, stats and damage info are reset and the enemy comes back at max hit
		/// points. Otherwise it returns with exactly amount hit points, because hit_point is zeroed
		/// before UpdateHitPoints adds the amount. isWaitBattleSkill sets IsResurrectTurn, which
		/// skips attacks and turn countdowns.
		/// </summary>
		public void Resurrect(int amount = 0, int index = -1, bool isWaitBattleSkill = true)
		{
			masterController.unitsController.ResurrectEnemy(base.gameObject.GetComponent<UnitEnemy>(), index);
			EnableCollider(true);
			base.gameObject.SetActive(true);
			model.transform.localScale = new Vector3(1f, 1f, 1f);
			graphicController.uiController.SetVisible(true);
			isDead = false;
			IsCheckDeadToActivePlayer = false;
			if (isWaitBattleSkill)
			{
				IsResurrectTurn = true;
			}
			if (amount == 0)
			{
				battleUnitInfo.result_stats.ResetData(battleUnitInfo.base_stats);
				battleUnitInfo.damageInfo.Reset();
			}
			battleUnitInfo.hit_point = 0;
			battleUnitInfo.UpdateHitPoints((amount != 0) ? amount : battleUnitInfo.max_hit_point);
		}

		public void ResetDeadBoss()
		{
			isDead = false;
			IsCheckDeadToActivePlayer = false;
		}

		public void Attack(BattleAttackEnemy battleAttackEnemy)
		{
			// A paralyzed enemy only shakes sideways for half a second; it plays no attack and
			// releases no skills.
			if (battleUnitInfo.activeBattleSkillList.HasParalisys())
			{
				iTween.ShakePosition(base.gameObject, new Vector3(0.1f, 0f, 0f), 0.5f);
			}
			else
			{
				MotionName motionName = SelectAnimationAttackEnemy(battleAttackEnemy.enemyAttackInfo);
				unitAnimatorController.Play(motionName);
				Singleton<MasterController>.Instance.battleUIController.enemySkillLabelController.setSkill(battleAttackEnemy.enemyAttackInfo);
				if (battleAttackEnemy.enemyAttackInfo.AttackInfo.IsDirectAttack())
				{
					// Direct attacks are aimed at the target's transform, and other attacks at its
					// current position.
					Singleton<AttackManager>.Instance.InstantiateDirectAttack<BattleEnemyInfo>(battleUnitInfo, base.transform, TargetPlayer.transform, battleAttackEnemy.enemyAttackInfo.AttackInfo, attacksEnemyTransform);
				}
				else
				{
					Singleton<AttackManager>.Instance.InstantiateAttack<BattleEnemyInfo>(battleUnitInfo, base.transform, TargetPlayer.transform.position, battleAttackEnemy.enemyAttackInfo.AttackInfo, attacksEnemyTransform, TargetPlayer.transform, AttackSourceType.normal);
				}
				battleUnitInfo.AddReleaseBattleSkills();
			}
		}

		/// <summary>
		/// Only yaw is kept (x and z are zeroed), so the model turns on the ground plane toward the
		/// target. The tween rotates the model child, not the root.
		/// </summary>
		public void LookTo(Transform target, float timeAnimation, bool rotationFollowsFlag = false)
		{
			Vector3 from = target.position - base.transform.position;
			Vector3 eulerAngles = Quaternion.LookRotation(from).eulerAngles;
			eulerAngles.x = 0f;
			eulerAngles.z = 0f;
			Hashtable hashtable = new Hashtable();
			hashtable.Add("time", timeAnimation);
			hashtable.Add("rotation", eulerAngles);
			iTween.RotateTo(model, hashtable);
		}

		public UnitPlayer GetClosestPlayer()
		{
			List<UnitPlayer> players = masterController.unitsController.players;
			// Sorting by descending distance and taking Last yields the nearest player. The list
			// must not be empty, because Last throws on an empty sequence.
			return players.OrderByDescending((UnitPlayer x) => Vector3.Distance(x.transform.position, base.transform.position)).Last();
		}

		public UnitPlayer GetClosestPlayer(List<UnitPlayer> players)
		{
			return players.OrderByDescending((UnitPlayer x) => Vector3.Distance(x.transform.position, base.transform.position)).Last();
		}

		/// <summary>
		/// Counts down attack timers and refreshes the countdown UI, except during a resurrect turn
		/// or when there is no attack list.
		/// </summary>
		public void DecreaseTurn()
		{
			if (!IsResurrectTurn)
			{
				if (battleUnitInfo.battleAttackEnemyList != null)
				{
					battleUnitInfo.battleAttackEnemyList.DecreaseTurn();
					graphicController.uiController.SetAttackEnemyInfo(battleUnitInfo.battleAttackEnemyList.GetCurrentCount());
				}
			}
		}

		public BattleAttackEnemy[] GetAttacksReady()
		{
			// Returns an empty array during a resurrect turn; otherwise the attack list must
			// exist.
			return (!IsResurrectTurn) ? battleUnitInfo.battleAttackEnemyList.GetAttacksReady() : new List<BattleAttackEnemy>().ToArray();
		}

		/// <summary>
		/// Boss counterpart of Dead, reached through Invoke. The owner of the active player
		/// broadcasts the death and plays it, and other clients wait for the turn handoff and arm
		/// the two-phase sync.
		/// </summary>
		private void DeadBossCall()
		{
			if (PhotonNetwork.inRoom)
			{
				if (Singleton<MasterController>.Instance.unitsController.GetActivePlayer().IsMine)
				{
					masterController.Photon.photonView.RPC("CheckDead", PhotonTargets.Others, new object[]
					{
						battleUnitInfo.battleId
					});
					StartCoroutine(DeadBoss());
				}
				else
				{
					StartCoroutine(WaitCompleteTurnToActivePlayer());
					CheckDeadSyncActivePlayer(false);
				}
			}
			else
			{
				StartCoroutine(DeadBoss());
			}
		}

		private bool IsBossLastMap()
		{
			return enemyDynamicInfo.EnemyType == EnemyType.boss && masterController.mapManager.IsLastMap;
		}

		/// <summary>
		/// Mode-change cutscene: it shakes the model, places the camera about 15 units out along
		/// the model's facing turned by 20 degrees, and hides nearby static objects. It then slows
		/// time to 0.3 and restores everything.
		/// </summary>
		private IEnumerator BreakMotion()
		{
			GameObject go = model.gameObject;
			iTween.Stop(masterController.cameraController.gameObject, "Shake");
			iTween.ShakePosition(go, iTween.Hash(new object[]
			{
				"x",
				0.5f,
				"easeType",
				iTween.EaseType.easeInOutBounce,
				"time",
				DeadMotionBossFirstTime
			}));
			yield return new WaitForSeconds(0.5f);
			// Converts degrees to radians; for example, yaw 180 gives 160 degrees, so dir ≈ (0.34,
			// −0.1, −0.94), which puts the camera about (5.1, −1.5, −14.1) from the boss.
			float rad = (base.transform.FindChild("model").eulerAngles.y - 20f) * 0.0174532924f;
			Vector3 dir = new Vector3(Mathf.Sin(rad), -0.1f, Mathf.Cos(rad));
			Vector3 pos = base.transform.position + dir * 15f;
			masterController.cameraController.ZoomUpToTargetImmediate(base.transform, pos);
			List<GameObject> objs = masterController.mapManager.GetStaticObjects(base.transform.position);
			objs.ForEach(delegate(GameObject x)
			{
				Renderer renderer = x.GetComponent<Renderer>();
				if (renderer == null)
				{
					renderer = x.GetComponentInChildren<Renderer>();
				}
				renderer.enabled = false;
			});
			masterController.battleUIController.breakEffect.SetActive(true);
			Singleton<SoundManager>.Instance.PlayBattleSe(SEType.S1010BossBreak, false);
			Time.timeScale = 0.3f;
			// WaitForSeconds runs on scaled time, so 0.7 seconds at timeScale 0.3 lasts about 2.3
			// real seconds.
			yield return new WaitForSeconds(0.7f);
			Time.timeScale = 1f;
			// Objects destroyed during the pause are filtered out before their renderers are
			// turned back on.
			objs.Where((GameObject x) => x != null).ForEach(delegate(GameObject x)
			{
				Renderer renderer = x.GetComponent<Renderer>();
				if (renderer == null)
				{
					renderer = x.GetComponentInChildren<Renderer>();
				}
				renderer.enabled = true;
			});
			masterController.cameraController.StopZoomUpToTarget();
			Singleton<SoundManager>.Instance.PlayBattleSe(SEType.S1007MonsterDead, false);
			masterController.battleUIController.breakEffect.SetActive(false);
			yield break;
		}

		/// <summary>
		/// Shared boss death: effects, treasure, overkill record and hiding the boss bar. On the
		/// last map it plays the full death; elsewhere the boss escapes. isReady returns to true
		/// only after the chosen animation ends and the death is registered.
		/// </summary>
		public IEnumerator DeadBoss()
		{
			isReady = false;
			isDeadBoss = true;
			Singleton<SoundManager>.Instance.PlayBattleSe(SEType.S1007MonsterDead, false);
			Singleton<EffectManager>.Instance.Spawn("enemy_dead", graphicController.unitEffects.bottom.position, enemyDynamicInfo.body_size, AttributeType.none, "pool_effects");
			EnableCollider(false);
			if (!masterController.unitsController.GetActivePlayer().movementUnit.isMovementComplete)
			{
				masterController.unitsController.GetActivePlayer().UpdateRayCast(battleUnitInfo.lastAttackSourceType);
			}
			CheckDropTreasure();
			if (battleUnitInfo.damageInfo.overKillDamage > 0)
			{
				masterController.battleData.detailData.overkillDamageBoss = battleUnitInfo.damageInfo.overKillDamage;
			}
			masterController.battleUIController.ShowBossBar(false);
			// Waits one frame before the SP effects are switched off on all players.
			yield return new WaitForEndOfFrame();
			masterController.unitsController.players.ForEach(delegate(UnitPlayer x)
			{
				x.SetActiveSPActiveEffect(false);
			});
			// isStopShake stays on for the whole sequence and is cleared only after DeathEnemy.
			masterController.cameraController.isStopShake = true;
			if (iTween.Count("shake") > 0)
			{
				iTween.Stop(masterController.cameraController.gameObject, "shake");
			}
			if (masterController.mapManager.IsLastMap)
			{
				masterController.battleUIController.ShowCameraAndSkillButtons(false);
				// Flags the final boss death and removes the menu and camera or skill buttons, so
				// the player cannot interact during the ending.
				masterController.unitsController.IsLastDeadBoss = true;
				masterController.battleUIController.CloseBattleMenu();
				GameObject menuObj = GameObject.Find("menu_button");
				if (menuObj != null)
				{
					menuObj.SetActive(false);
				}
				Singleton<SoundManager>.Instance.PlayBattleSe(SEType.S1008BossFalter, false);
				unitAnimatorController.Play(MotionName.Dead);
				yield return StartCoroutine(DeadMotionBoss());
			}
			else
			{
				graphicController.baseAura.SetActive(false);
				Singleton<SoundManager>.Instance.PlayBattleSe(SEType.S1019BossEscape, false);
				yield return StartCoroutine(EscapeMotionBoss());
			}
			masterController.unitsController.DeathEnemy(base.gameObject.GetComponent<UnitEnemy>(), -1);
			masterController.cameraController.isStopShake = false;
			isReady = true;
			yield break;
		}

		/// <summary>
		/// Boss escape: hides nearby static objects and zooms in at timeScale 0.4. It squashes and
		/// stretches the model while raising it to y 13, makes its first materials fully
		/// transparent, then restores the scene and hides the graphics object.
		/// </summary>
		private IEnumerator EscapeMotionBoss()
		{
			List<GameObject> objs = masterController.mapManager.GetStaticObjects(base.transform.position);
			objs.ForEach(delegate(GameObject x)
			{
				Renderer renderer = x.GetComponent<Renderer>();
				if (renderer == null)
				{
					renderer = x.GetComponentInChildren<Renderer>();
				}
				renderer.enabled = false;
			});
			Vector3 pos = base.transform.position;
			pos.y += 15f;
			pos.z -= 25f;
			masterController.cameraController.StartZoomUpToTarget(base.transform, pos, 0.3f);
			Time.timeScale = 0.4f;
			GameObject go = model.gameObject;
			iTween.ShakePosition(go, iTween.Hash(new object[]
			{
				"x",
				DeadMotionBossFirstTime,
				"y",
				DeadMotionBossFirstTime,
				"z",
				DeadMotionBossFirstTime,
				"easeType",
				iTween.EaseType.easeInOutBounce,
				"time",
				0.5f * 0.5f
			}));
			// At timeScale 0.4, each 0.1875-second wait lasts about 0.47 real seconds.
			yield return new WaitForSeconds(0.1875f);
			pos.y -= 5f;
			pos.z += 10f;
			masterController.cameraController.StartZoomUpToTarget(base.transform, pos, 0.03f);
			yield return new WaitForSeconds(0.1875f);
			Singleton<EffectManager>.Instance.Spawn("boss_teletransport", graphicController.unitEffects.bottom.position, enemyDynamicInfo.body_size, AttributeType.none, "pool_effects");
			iTween.ScaleTo(go, iTween.Hash(new object[]
			{
				"y",
				0.5f,
				"easeType",
				iTween.EaseType.easeInOutQuad,
				"time",
				EscapeMotionBossSecondTime
			}));
			masterController.battleUIController.battleUIForeGroundController.ShowBossEscapeView(true);
			yield return new WaitForSeconds(0.125f);
			Time.timeScale = 1f;
			iTween.ScaleTo(go, iTween.Hash(new object[]
			{
				"x",
				0f,
				"y",
				2f,
				"z",
				1f,
				"easeType",
				iTween.EaseType.easeInOutQuad,
				"time",
				0.4f
			}));
			iTween.MoveTo(go, iTween.Hash(new object[]
			{
				"y",
				13f,
				"delay",
				0.05f,
				"easeType",
				iTween.EaseType.easeInOutQuad,
				"time",
				0.4f
			}));
			iTween.ScaleTo(go, iTween.Hash(new object[]
			{
				"x",
				0f,
				"y",
				0f,
				"z",
				1f,
				"delay",
				0.4f,
				"easeType",
				iTween.EaseType.easeInOutQuad,
				"time",
				EscapeMotionBossSecondTime
			}));
			// Blocks the zoom from updating while the camera is rotated. It is released after the
			// static objects come back.
			masterController.cameraController.IsStopZoomUpTarget = true;
			iTween.RotateTo(masterController.cameraController.gameObject, iTween.Hash(new object[]
			{
				"rotation",
				new Vector3(1f, 0f, 0f),
				"delay",
				0.08f,
				"easeType",
				iTween.EaseType.easeInOutQuad,
				"time",
				0.2f
			}));
			yield return new WaitForSeconds(0.4f);
			base.GetComponentsInChildren<SkinnedMeshRenderer>().ForEach(delegate(SkinnedMeshRenderer x)
			{
				Color color = x.materials[0].color;
				color.a = 0f;
				x.materials[0].color = color;
			});
			yield return new WaitForSeconds(1f);
			objs.Where((GameObject x) => x != null).ForEach(delegate(GameObject x)
			{
				Renderer renderer = x.GetComponent<Renderer>();
				if (renderer == null)
				{
					renderer = x.GetComponentInChildren<Renderer>();
				}
				renderer.enabled = true;
			});
			masterController.cameraController.IsStopZoomUpTarget = false;
			masterController.cameraController.StopZoomUpToTarget();
			yield return new WaitForSeconds(0.3f);
			masterController.battleUIController.battleUIForeGroundController.ShowBossEscapeView(false);
			graphicController.gameObject.SetActive(false);
			yield break;
		}

		/// <summary>
		/// Final boss death in three bursts of 10 random explosions within ±2 units of the body
		/// center in x and y, with z fixed. The first burst runs at timeScale 0.3, and the whole
		/// object shrinks to zero during the last burst.
		/// </summary>
		private IEnumerator DeadMotionBoss()
		{
			GameObject go = model.gameObject;
			Vector3 explosionCenterPos = graphicController.unitEffects.center.position;
			Vector3 explosionPos = explosionCenterPos;
			List<GameObject> objs = masterController.mapManager.GetStaticObjects(base.transform.position);
			objs.Select((GameObject x) => x.GetSelfOrChildComponent<Renderer>()).Where((Renderer x) => x != null).ForEach(delegate(Renderer x)
			{
				x.enabled = false;
			});
			iTween.Stop(masterController.cameraController.gameObject, "Shake");
			iTween.ShakePosition(go, iTween.Hash(new object[]
			{
				"x",
				0.5f,
				"easeType",
				iTween.EaseType.easeInOutBounce,
				"time",
				DeadMotionBossFirstTime
			}));
			yield return new WaitForSeconds(0.5f);
			Vector3 target = base.transform.position;
			// The zoom target is placed 15 units along z toward the side the camera is on.
			if (!masterController.cameraController.bottomSide)
			{
				target.z += 15f;
			}
			else
			{
				target.z -= 15f;
			}
			masterController.cameraController.StartZoomUpToTarget(base.transform, target, 0.3f);
			GameObject around = masterController.mapManager.GetArroundGameObject();
			if (around != null)
			{
				around.SetActive(false);
			}
			Time.timeScale = 0.3f;
			// Ten waits of 0.12 scaled seconds at timeScale 0.3 last about 4 real seconds; the
			// sound plays only on even passes, so 5 times.
			for (int i = 0; i < DeadMotionBossExplosionTime; i++)
			{
				explosionPos.x = UnityEngine.Random.Range(explosionCenterPos.x - 2f, explosionCenterPos.x + 2f);
				explosionPos.y = UnityEngine.Random.Range(explosionCenterPos.y - 2f, explosionCenterPos.y + 2f);
				Singleton<EffectManager>.Instance.Spawn("boss_explosion", explosionPos, 1f, AttributeType.none, "pool_effects");
				if (i % 2 == 0)
				{
					Singleton<SoundManager>.Instance.PlayBattleSe(SEType.S7005ExplosionSmall, false);
				}
				yield return new WaitForSeconds(0.12f);
			}
			Time.timeScale = 1f;
			objs.Where((GameObject x) => x != null).Select((GameObject x) => x.GetSelfOrChildComponent<Renderer>()).Where((Renderer x) => x != null).ForEach(delegate(Renderer x)
			{
				x.enabled = true;
			});
			if (around != null)
			{
				around.SetActive(true);
			}
			masterController.cameraController.StopZoomUpToTarget();
			yield return new WaitForSeconds(0.5f);
			iTween.ShakePosition(go, iTween.Hash(new object[]
			{
				"x",
				0.5f,
				"easeType",
				iTween.EaseType.easeInOutBounce,
				"time",
				DeadMotionBossSecondTime
			}));
			for (int j = 0; j < DeadMotionBossExplosionTime; j++)
			{
				explosionPos.x = UnityEngine.Random.Range(explosionCenterPos.x - 2f, explosionCenterPos.x + 2f);
				explosionPos.y = UnityEngine.Random.Range(explosionCenterPos.y - 2f, explosionCenterPos.y + 2f);
				Singleton<EffectManager>.Instance.Spawn("boss_explosion", explosionPos, 1f, AttributeType.none, "pool_effects");
				Singleton<SoundManager>.Instance.PlayBattleSe(SEType.S7005ExplosionSmall, false);
				yield return new WaitForSeconds(0.125f);
			}
			Singleton<EffectManager>.Instance.Spawn("boss_dead", graphicController.unitEffects.center.position, 1f, AttributeType.none, "pool_effects");
			// Scales the whole unit, not only the model, over 2.5 seconds, which outlasts the
			// 1.25-second final burst.
			iTween.ScaleTo(base.gameObject, iTween.Hash(new object[]
			{
				"x",
				0f,
				"y",
				0f,
				"z",
				0f,
				"easeType",
				iTween.EaseType.easeInOutQuad,
				"time",
				DeadMotionBossThardTime
			}));
			for (int k = 0; k < DeadMotionBossExplosionTime; k++)
			{
				explosionPos.x = UnityEngine.Random.Range(explosionCenterPos.x - 2f, explosionCenterPos.x + 2f);
				explosionPos.y = UnityEngine.Random.Range(explosionCenterPos.y - 2f, explosionCenterPos.y + 2f);
				Singleton<EffectManager>.Instance.Spawn("boss_explosion", explosionPos, 1f, AttributeType.none, "pool_effects");
				Singleton<SoundManager>.Instance.PlayBattleSe(SEType.S7005ExplosionSmall, false);
				yield return new WaitForSeconds(0.125f);
			}
			yield return new WaitForSeconds(0.7f);
			Singleton<SoundManager>.Instance.PlayBattleSe(SEType.S1007MonsterDead, false);
			yield break;
		}

		/// <summary>
		/// The first matching substring wins: a key containing both skill01 and skill02 plays
		/// Skill01, and a key with neither plays Attack.
		/// </summary>
		private MotionName SelectAnimationAttackEnemy(EnemyAttackInfo enemyAttackInfo)
		{
			string key = enemyAttackInfo.key;
			if (key.Contains("skill01"))
			{
				return MotionName.Skill01;
			}
			if (key.Contains("skill02"))
			{
				return MotionName.Skill02;
			}
			if (key.Contains("skill03"))
			{
				return MotionName.Skill03;
			}
			return MotionName.Attack;
		}

		/// <summary>
		/// Each active special flag shows its own popup. A killing hit always uses the OverKill
		/// color, and the number shown is the accumulated damage.
		/// </summary>
		private void ShowDamageLabel(DamageColor damageColor)
		{
			bool isSpecial = false;
			if (battleUnitInfo.IsWeakness)
			{
				graphicController.uiController.ShowSpecialDamage(SpecialDamageType.Weakness);
				isSpecial = true;
			}
			if (battleUnitInfo.IsBackHit)
			{
				graphicController.uiController.ShowSpecialDamage(SpecialDamageType.BackAttack);
				isSpecial = true;
			}
			if (battleUnitInfo.IsCritic)
			{
				graphicController.uiController.ShowSpecialDamage(SpecialDamageType.Critical);
				isSpecial = true;
			}
			if (battleUnitInfo.IsDead)
			{
				damageColor = DamageColor.OverKill;
			}
			graphicController.uiController.ShowDamage(battleUnitInfo.damageInfo.accumulatedDamage, damageColor, isSpecial);
		}

		public void UpdateTargetPlayer()
		{
			targetPlayer = masterController.unitsController.GetPlayerHighestHate(this);
		}

		public void SetLayer(string layerName)
		{
			int layer = LayerMask.NameToLayer(layerName);
			// NameToLayer returns −1 for an unknown name, and Unity has only layers 0–31, so
			// failures are logged and nothing is changed.
			if (layer < 0 || layer > 31)
			{
				UnityEngine.Debug.Log(string.Concat(new object[]
				{
					"SetLayer Failure  layer = ",
					layer,
					", layerName = ",
					layerName
				}));
			}
			else
			{
				// The true argument includes inactive children, so hidden parts also get the new
				// layer.
				Transform[] componentsInChildren = GetComponentsInChildren<Transform>(true);
				componentsInChildren.ForEach(delegate(Transform x)
				{
					x.gameObject.layer = layer;
				});
			}
		}

		public void ResetToPlayerTurnEnd()
		{
			IsCollisionPlayerThisTurn = false;
		}
	}
}
