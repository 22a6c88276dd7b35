/*
 * Runs attack objects that, once initialized with the attacker's info and an AttackInfo, damage
 * players, enemies or destructible blocks on trigger contact or at once, play battle sounds and
 * return themselves to the effects pool. AttackBaseController holds the shared damage and sound
 * logic, and AttackDistanceBase adds travel. It places the object just behind the attacker,
 * ray-casts a path over the attack distance and hands that path to the movement inherited from
 * UnitMovement. An init method must run before OnTriggerEnterCall, which reads battleUnitInfo and
 * attackInfo. UpdateRayCast re-plans the rest of the path from the current position two frames
 * later.
 */
using UnityEngine;
using App.Api.DomainModel;
using App.Scene.Battle.Unit.RayCast;
using System.Collections;
using App.Util;
using System.Linq;

namespace App.Scene.Battle.Unit {
	public class AttackBaseController : UnitMovement {
		protected Interfaces.IBattleUnitInfo battleUnitInfo;
		protected AttackInfo attackInfo;
		protected AttackSpeedInfo attackSpeedInfo;
		/// <summary>
		/// When not empty, names the effect spawned at this object's position in AttackComplete.
		/// </summary>
		public string effectType = "";
		/// <summary>
		/// When true, skips the start sound in InitBattleUnitInfo and the collision sound in
		/// InitDataDirectDamage.
		/// </summary>
		public bool ignoreStartSound = false;
		/// <summary>
		/// Takes the battleSkillOnce value after each player or enemy hit; while true, hits skip
		/// AddCollisionBattleSkills.
		/// </summary>
		bool ignoreBattleSkill = false;
		/// <summary>
		/// Once set, OnTriggerEnterCall ignores every later contact; both init paths clear it.
		/// </summary>
		protected bool attackInterruption = false;
		public Define.Battle.AttackSourceType attackSourceType;
		
		/// <summary>
		/// attacker and target are not used here; the AttackDistanceBase override uses them to
		/// place and aim the object.
		/// </summary>
		public virtual void InitData<T> (T battleUnitInfo, Vector3 attacker, Vector3 target, AttackInfo attackInfo) where T : Interfaces.IBattleUnitInfo {
			this.attackInfo = attackInfo;
			InitBattleUnitInfo (battleUnitInfo, attackInfo);
		}

		protected void InitBattleUnitInfo<T> (T battleUnitInfo, AttackInfo attackInfo) where T : Interfaces.IBattleUnitInfo {
			attackInterruption = false;
			// A player attacker is not stored as passed: the UnitPlayer's own info is wrapped in a
			// BattleAttackController bound to this transform and attackInfo, and all later damage
			// goes through that wrapper.
			if (battleUnitInfo.UnitType == Define.Battle.UnitType.Player) {
				this.battleUnitInfo = new BattleAttackController (transform, battleUnitInfo.GetTransformBattleUnit ().GetComponent<UnitPlayer> ().battleUnitInfo, attackInfo);
			} else {
				this.battleUnitInfo = battleUnitInfo;
			}
			
			if (!ignoreStartSound) {
				// attackSpeedInfo is loaded here only if null, so it can still hold the entry from
				// an earlier initialization of this object.
				PlayStartSound ();
			}
		}

		/// <summary>
		/// Damages the target at once with no movement or trigger. For player attacks the attacker
		/// transform must carry UnitPlayer, and AttackComplete despawns this object right after.
		/// </summary>
		public void InitDataDirectDamage<T> (T battleUnitInfo, Transform attacker, Transform target, AttackInfo attackInfo) where T : Interfaces.IBattleUnitInfo {
			this.attackInfo = attackInfo;
			attackInterruption = false;
			if (battleUnitInfo.UnitType == Define.Battle.UnitType.Player) {
				this.battleUnitInfo =
					new BattleAttackController (transform, attacker.GetComponent<UnitPlayer> ().battleUnitInfo, attackInfo);
			} else {
				this.battleUnitInfo = battleUnitInfo;
			}
			// For unit types other than Enemy and Player nothing is damaged and the object is not
			// despawned.
			DirectDamage (target);
			if (!ignoreStartSound) {
				PlayUnitCollisionSound ();
			}
		}
		
		/// <summary>
		/// Enemy attacks hit Player-tagged colliders and player attacks hit Enemy-tagged ones.
		/// Either side hits destructible walls, and any other contact, including one with the own
		/// side, is ignored.
		/// </summary>
		public virtual void OnTriggerEnterCall (Collider other) {
			if (attackInterruption)
				return;
			if (battleUnitInfo.UnitType == Define.Battle.UnitType.Enemy &&
			    other.tag == Define.Tags.Player.StringValue ()) {
				DamageToPlayer (other);
			} else if (battleUnitInfo.UnitType == Define.Battle.UnitType.Player && 
				           other.tag == Define.Tags.Enemy.StringValue ()) {
				DamageToEnemy (other);
			} else if (other.tag == Define.Tags.WallDestructible.StringValue ()) {
				DamageToBlock (other);
			}
		}

		protected void DamageToPlayer (Collider other, bool battleSkillOnce = false) {
			var unitPlayer = other.GetComponent<UnitPlayer> ();
			if (!ignoreBattleSkill) {
				battleUnitInfo.AddCollisionBattleSkills (unitPlayer.battleUnitInfo);
			}
			// With battleSkillOnce true, later hits from this object add no collision battle
			// skills.
			ignoreBattleSkill = battleSkillOnce;
			if (attackSpeedInfo != null && !string.IsNullOrEmpty (attackSpeedInfo.unit_collision_sound_key)) {
				Manager.SoundManager.Instance.PlayBattleSe (attackSpeedInfo.unit_collision_sound_key);
			}
			DamageToPlayer (unitPlayer);
			// A penetrating attack stops at a player who has the not_penetrate ability unless
			// abilities are sealed. It flags the interruption, shows the ability label and
			// despawns; enemy targets have no such check.
			if (unitPlayer.battleUnitInfo.activeBattleSkillList.IsAbilitySealed == false &&
				unitPlayer.battleUnitInfo.abilitiesChecker.HasAbility (Api.EnumModel.SubAbilityGroupType.not_penetrate) &&
				attackInfo.CollisionTypeChara == Api.EnumModel.CollisionType.penetration) {
				attackInterruption = true;
				unitPlayer.battleUnitInfo.ShowAbilityLabel (unitPlayer.battleUnitInfo.abilitiesChecker.GetAbility (Api.EnumModel.SubAbilityGroupType.not_penetrate));
				AttackComplete ();
			}
		}
		
		protected void DamageToEnemy (Collider other, bool battleSkillOnce = false) {
			var unitEnemy = other.GetComponent<UnitEnemy> ();
			if (!ignoreBattleSkill) {
				battleUnitInfo.AddCollisionBattleSkills (unitEnemy.battleUnitInfo);
			}
			ignoreBattleSkill = battleSkillOnce;
			if (attackSpeedInfo != null && !string.IsNullOrEmpty (attackSpeedInfo.unit_collision_sound_key)) {
				Manager.SoundManager.Instance.PlayBattleSe (attackSpeedInfo.unit_collision_sound_key);
			}
			DamageToEnemy (unitEnemy);
		}
		
		protected void DamageToBlock (Collider other, bool battleSkillOnce = false) {
			var unitBlock = other.GetComponent<Stage.BlockDestructible> ();
			if (attackSpeedInfo != null && !string.IsNullOrEmpty (attackSpeedInfo.block_collision_sound_key)) {
				Manager.SoundManager.Instance.PlayBattleSe (attackSpeedInfo.block_collision_sound_key);
			}
			DamageToBlock (unitBlock);
		}
		
		void DamageToPlayer (UnitPlayer unitPlayer) {
			int damage = 0;
			// An enemy attacker's damage type is replaced by the attack's own type unless that
			// type is unit.
			if (battleUnitInfo.UnitType == Define.Battle.UnitType.Enemy && attackInfo.DamageType != Api.EnumModel.DamageType.unit)
				battleUnitInfo.damageType = attackInfo.DamageType;
			// A percentage attack uses DamageFormula rounded to an int, a none attack passes a
			// value of 0, and every other formula passes damage_value to CalculateDamage.
			if (attackInfo.DamageFormulaType == Api.EnumModel.DamageFormulaType.percentage) {
				damage = Mathf.RoundToInt (DamageFormula (unitPlayer.battleUnitInfo));
			} else if (attackInfo.DamageFormulaType == Api.EnumModel.DamageFormulaType.none) {
				damage = battleUnitInfo.CalculateDamage (unitPlayer.battleUnitInfo, Api.EnumModel.DamageFormulaType.none, attackInfo.AttributeType, 0f, attackSourceType);
			} else {
				damage = battleUnitInfo.CalculateDamage (unitPlayer.battleUnitInfo, attackInfo.DamageFormulaType, attackInfo.AttributeType, attackInfo.damage_value, attackSourceType);
			}

			unitPlayer.Damage (damage, battleUnitInfo.DamageColor);
		}
		
		void DamageToEnemy (UnitEnemy unitEnemy) {
			int damage = 0;

			if (attackInfo.DamageFormulaType == Api.EnumModel.DamageFormulaType.percentage) {
				damage = Mathf.RoundToInt (DamageFormula (unitEnemy.battleUnitInfo));
			} else if (attackInfo.DamageFormulaType == Api.EnumModel.DamageFormulaType.none) {
				damage = battleUnitInfo.CalculateDamage (unitEnemy.battleUnitInfo, Api.EnumModel.DamageFormulaType.none, attackInfo.AttributeType, 0f, attackSourceType);
			} else {
				damage = battleUnitInfo.CalculateDamage (unitEnemy.battleUnitInfo, attackInfo.DamageFormulaType, attackInfo.AttributeType, attackInfo.damage_value, attackSourceType);
			}

			unitEnemy.Damage (damage, battleUnitInfo.DamageColor);
		}
		
		void DamageToBlock (Stage.BlockDestructible unitBlock) {
			// A destructible-tagged collider without BlockDestructible takes no damage.
			if (unitBlock == null)
				return;
			int damage = 0;
			if (attackInfo.DamageFormulaType == Api.EnumModel.DamageFormulaType.percentage) {
				damage = Mathf.RoundToInt (DamageFormula (unitBlock.battleUnitInfo));
			} else if (attackInfo.DamageFormulaType == Api.EnumModel.DamageFormulaType.none) {
				damage = battleUnitInfo.CalculateDamage (unitBlock.battleUnitInfo, Api.EnumModel.DamageFormulaType.none, attackInfo.AttributeType, 0f, attackSourceType);
			} else {
				damage = battleUnitInfo.CalculateDamage (unitBlock.battleUnitInfo, attackInfo.DamageFormulaType, attackInfo.AttributeType, attackInfo.damage_value, attackSourceType);
			}
			unitBlock.Damage ((BattleUnitInfo)battleUnitInfo, damage);
		}
		
		/// <summary>
		/// For percentage attacks the damage is the defender's hit_point times damage_value: 2000
		/// hit points at 0.25 gives 500. The accumulated total adds that amount rounded and clamped
		/// to 1..99999. The returned value is unclamped, so 0.2 adds 1 to the total but is rounded
		/// to 0 by the caller.
		/// </summary>
		float DamageFormula (BattleUnitInfo defender) {
			float damage = 0;
			if (attackInfo.DamageFormulaType == Api.EnumModel.DamageFormulaType.percentage) {
				damage = defender.hit_point * attackInfo.damage_value;
			}
			defender.damageInfo.accumulatedDamage += Mathf.Clamp (Mathf.RoundToInt (damage), 1, 99999);
			return damage;
		}
		
		void DirectDamage (Transform target) {
			switch (battleUnitInfo.UnitType) {
			case Define.Battle.UnitType.Enemy:
				DamageToPlayer (target.GetComponent<UnitPlayer> ());
				AttackComplete ();
				break;
			case Define.Battle.UnitType.Player:
				DamageToEnemy (target.GetComponent<UnitEnemy> ());
				AttackComplete ();			
				break;
			}
		}

		/// <summary>
		/// Spawns the optional hit effect, then despawns this transform into the same pool.
		/// </summary>
		protected virtual void AttackComplete () {
			if (!string.IsNullOrEmpty (effectType))
				Manager.EffectManager.Instance.Spawn (effectType, gameObject.transform.position, 1.0f, attackInfo.AttributeType, "pool_effects");
			Manager.EffectManager.Instance.Despawn (transform, "pool_effects");
		}
		
		public void PlayStartSound () {
			if (attackSpeedInfo == null) {
				// First throws if no entry matches the attack type.
				attackSpeedInfo = App.Data.Cache.MonsumCache.StaticData.attack_speed_infos.First (x => x.AttackType == attackInfo.AttackType);
			}
			if (!string.IsNullOrEmpty (attackSpeedInfo.start_sound_key)) {
				Manager.SoundManager.Instance.PlayBattleSe (attackSpeedInfo.start_sound_key);
			}
		}
		
		public void PlayUnitCollisionSound () {
			if (attackSpeedInfo == null) {
				attackSpeedInfo = App.Data.Cache.MonsumCache.StaticData.attack_speed_infos.First (x => x.AttackType == attackInfo.AttackType);
			}
			if (!string.IsNullOrEmpty (attackSpeedInfo.unit_collision_sound_key)) {
				Manager.SoundManager.Instance.PlayBattleSe (attackSpeedInfo.unit_collision_sound_key);
			}
		}
	}
	
	public class AttackDistanceBase : AttackBaseController {
		protected RayCastUnit rayCastUnit;
		/// <summary>
		/// Part of the attack distance that the ray-cast path did not cover.
		/// </summary>
		protected float remainDistance;
		protected float originalDistance;
		protected bool lookAtPath = true;		

		public override void InitData<T> (T battleUnitInfo, Vector3 attacker, Vector3 target, AttackInfo attackInfo) {
			InitDataUnitMovement (false);
			base.InitData (battleUnitInfo, attacker, target, attackInfo);
			remainDistance = 0;
			rayCastUnit = new RayCastUnit (this.battleUnitInfo.UnitType, attackInfo.CollisionTypeChara, attackInfo.CollisionTypeObject, attackInfo.AttackType, transform);
			movementUnit.distance = attackInfo.distance;
			originalDistance = attackInfo.distance;
			// Replaces whatever base.InitData loaded, so the speed below always matches this
			// attack type.
			attackSpeedInfo = App.Data.Cache.MonsumCache.StaticData.attack_speed_infos.First (x => x.AttackType == attackInfo.AttackType);
			
			// Both ends sit at the same height, so forward stays horizontal.
			Vector3 attackerPos = new Vector3 (attacker.x, 0.725f, attacker.z);
			target = new Vector3 (target.x, 0.725f, target.z);

			Vector3 forward = (target - attackerPos).normalized;
			// Steps back along forward by speed × 0.005 × StartPosValue: speed 10 with
			// StartPosValue 2 starts 0.1 units behind the attacker.
			var startPos = attackerPos - forward * (attackSpeedInfo.speed * 0.005f * attackInfo.StartPosValue);
			transform.position = startPos;

			// When the path leaves a remainder, travel shrinks by it: distance 10 with 3 remaining
			// moves 7. A remainder equal to the full distance keeps all 10.
			remainDistance = rayCastUnit.CalculatePath (transform.position, movementUnit.distance, forward, attackInfo, target);
			if (remainDistance != movementUnit.distance) {
				movementUnit.distance = movementUnit.distance - remainDistance;
			}
			movementUnit.CompleteCalculationPath (transform, rayCastUnit.CastPathToArray (), lookAtPath);
			movementUnit.movingSpeed = attackSpeedInfo.speed;
			movementUnit.speed = attackSpeedInfo.speed;
			movementUnit.InitMovement ();
			// The movement starts at once after the path and speed are set.
			movementUnit.PlayMovement (true, false);
		}
		
		/// <summary>
		/// Runs as a coroutine, so the GameObject must be active.
		/// </summary>
		public void UpdateRayCast () {
			StartCoroutine (DelayRayCast ());
		}
		
		IEnumerator DelayRayCast () {
			// After two frames it stops, keeps the current speed and remaining distance, and
			// re-casts from the current position along the current facing with no target. It then
			// always faces along the new path and resumes.
			yield return StartCoroutine (WaitFor.Frames (2));			
			movementUnit.StopMovement (false);
			movementUnit.movingSpeed = movementUnit.currentSpeed;
			movementUnit.distance = movementUnit.DistanceRemain;
			rayCastUnit.CalculatePath (transform.position, movementUnit.distance, transform.forward, attackInfo, Vector3.zero);
			movementUnit.CompleteCalculationPath (transform, rayCastUnit.CastPathToArray(), true);				
			movementUnit.PlayMovement (true, false);
		}
	}
}
