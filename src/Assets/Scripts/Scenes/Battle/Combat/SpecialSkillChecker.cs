/*
 * Tracks one player unit's special skill: the turn countdown, whether the skill is selected, the
 * aiming guide and the coroutines that fire its attacks. WaitTurn is copied to the battle UI
 * whenever it is assigned, so the UI counter follows ResetWaitTurn and DecreaseWaitTurn. For
 * behaviours named stop_, CheckShowGuideSpecialSkill builds and sizes Guide, and it must run
 * before ApplyReleaseSpecialSkill, which fires attacks at Guide's position and passes on the hits
 * Guide's detector collected. Contact skills go through ApplyContactSpecialSkill when the unit
 * touches something, and it throttles rapid repeats for some behaviours. Every attack is created
 * through AttackManager with the SpecialSkillShot or SpecialSkillContact data for the behaviour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Common;
using App.Define;
using App.Define.Battle;
using App.Manager;
using App.Scene.Battle.Combat;
using App.Scene.Battle.Unit;
using App.Util;

namespace App.Scene.Battle.Combat
{
	[Serializable]
	public class SpecialSkillChecker
	{
		public Transform Guide {get; set;}
		[NonSerialized]
		private BattlePlayerInfo battlePlayerInfo;

		/// <summary>
		/// Extra forward offset added to the guide's local z so it sits slightly ahead of the unit.
		/// </summary>
		private float marginGuide = 0.25f;
		/// <summary>
		/// Refreshed from CheckPositionGuide each time a stop_ guide is shown, and read by
		/// IsCollectPosition.
		/// </summary>
		private bool isCorrectPosition = false;
		/// <summary>
		/// Set only by SetColorGuideStopAll, when radiusToApply is above 0.75.
		/// </summary>
		private bool damageStopAll = false;
		public int NumCollisionsEnemy {get{ return numCollisionsEnemy; }set{ numCollisionsEnemy = value; }}
		public int NumCollisionsWall {get{ return numCollisionsWall; }set{ numCollisionsWall = value; }}
		private int numCollisionsEnemy;
		private int numCollisionsWall;
		/// <summary>
		/// Pause between repeated hits, chosen in the constructor: 0.1 s for multistage_hit, 0 for
		/// radiation_bullet and 0.05 s for all other behaviours.
		/// </summary>
		private float timeDelay = 0;
		/// <summary>
		/// Created only while in a Photon room, seeded from the shared battle seed, and then read
		/// by the stop_bullet angle roll.
		/// </summary>
		private System.Random rmd;
		/// <summary>
		/// Temporary pivot for radiation_bullet, created and destroyed within a single
		/// ApplyContactSpecialSkill run.
		/// </summary>
		private GameObject tempPlayer;
		private Transform bodyEffect;

		private int _waitTurn;

		/// <summary>
		/// The setter pushes each new value to this player's SpecialTurns in the battle UI, so
		/// battlePlayerInfo must already be set. The constructor writes _waitTurn directly and does
		/// not update the UI.
		/// </summary>
		public int WaitTurn {
			get {
				return _waitTurn;
			}
			set {
				_waitTurn = value;

				int playerID = battlePlayerInfo.unitPlayerRef.battleId;
				MasterController.Instance.battleUIController.GetPlayer(playerID).SpecialTurns = _waitTurn;
			}
		}

		public SpecialSkillInfo SpecialSkillInfo;


		/// <summary>
		/// For the four aimed stop behaviours this is true only if the guide touched something when
		/// last shown. Every other behaviour counts as correctly placed.
		/// </summary>
		public bool IsCollectPosition {
			get {
				switch (SpecialSkillInfo.BehaviourType) {
				case BehaviourType.stop_straight_laser:
				case BehaviourType.stop_bullet:
				case BehaviourType.stop_cylinder_laser:
				case BehaviourType.stop_meteo:
					return isCorrectPosition;
				}
				return true;
			}
		}


		/// <summary>
		/// Only stop_overall depends on the guide radius. Every other behaviour reports true.
		/// </summary>
		public bool IsStopAllDamage {
			get {
				return SpecialSkillInfo.BehaviourType != BehaviourType.stop_overall ? true : damageStopAll;
			}
		}


		public bool SpecialSkillSelected { get; set; }

		public bool IsReleaseSpecialSkillSelected {
			get { return !string.IsNullOrEmpty(SpecialSkillInfo.special_skill_release_key) && SpecialSkillSelected; }
		}
		public bool IsContactSpecialSkillSelected {
			get { return !string.IsNullOrEmpty(SpecialSkillInfo.special_skill_contact_key) && SpecialSkillSelected; }
		}

		/// <summary>
		/// The check is on the enum name, so stop_overall counts as well as the four aimed stop
		/// behaviours.
		/// </summary>
		public bool IsStopGuideSpecialSkill {
			get { return SpecialSkillSelected && SpecialSkillInfo.BehaviourType.ToString ().Contains ("stop_"); }
		}


		public bool IsSpecialSkillSelected(App.Api.EnumModel.BehaviourType behaviourType) 
		{ 
			return SpecialSkillInfo.BehaviourType == behaviourType && SpecialSkillSelected; 
		}

		private bool isApplySpecialSkill;
		/// <summary>
		/// Time.time of the last accepted radiation_bullet or straight_laser contact, used to
		/// throttle repeat contacts.
		/// </summary>
		private float directAtackTime = 0;
		private float directAtackIntervalTime;

		/// <summary>
		/// The counters, the selection flag and the attack interval are set before the null check,
		/// so they hold values even for a character with no special skill. In that case the wait
		/// turn and timeDelay stay 0.
		/// </summary>
		public SpecialSkillChecker(BattlePlayerInfo battlePlayerInfo, App.Api.DomainModel.UserCharacterInfo userCharacterInfo) 
		{
			var specialSkillInfo = userCharacterInfo.CharacterInfo.SpecialSkillInfo;

			NumCollisionsEnemy = 0;
			NumCollisionsWall = 0;
			SpecialSkillSelected = false;

			this.battlePlayerInfo = battlePlayerInfo;
			SpecialSkillInfo = specialSkillInfo;
			directAtackTime = 0;
			directAtackIntervalTime = MasterController.Instance.battleGameConfig.directAttackInterval;

			if (specialSkillInfo == null)
				return;

			// In the stage creator with special skill testing on, the skill is usable from the
			// first turn.
			if (MasterController.Instance.IsStageCreatorScene() && MasterController.Instance.configStageTool.testSpecialSkills)
				_waitTurn = 0;
			else
				_waitTurn = userCharacterInfo.GetSpecialSkillWaitTurn;

			switch (specialSkillInfo.BehaviourType)
			{
			case BehaviourType.multistage_hit:
				timeDelay = 0.1f;
				break;
			case BehaviourType.radiation_bullet:
				timeDelay = 0.0f;
				break;
			default:
				timeDelay = 0.05f;
				break;
			}
		}

		public void ResetWaitTurn() {
			WaitTurn = battlePlayerInfo.unitPlayerRef.userCharacterInfo.GetSpecialSkillWaitTurn;
		}

		/// <summary>
		/// Stops at zero. Each decrement goes through the WaitTurn setter and so also refreshes the
		/// UI.
		/// </summary>
		public void DecreaseWaitTurn() {
			if (WaitTurn > 0) {
				WaitTurn -= 1;
			}
		}

		/// <summary>
		/// Sizes and places the guide for the current behaviour. radiusToApply scales the meteor's
		/// forward offset and the overall guide's size, and sets its tint. For example, 0.5 gives
		/// stop_overall a scale of 2.5 by 2.5 and leaves damageStopAll false.
		/// </summary>
		public void CheckShowGuideSpecialSkill(float radiusToApply)
		{
			if (!SpecialSkillInfo.HasSpecialSkillShot)
				return;

			var distance = SpecialSkillInfo.SpecialSkillShot.distance;
			var radius = SpecialSkillInfo.SpecialSkillShot.radius;
			var angle = SpecialSkillInfo.SpecialSkillShot.angle;

			switch (SpecialSkillInfo.BehaviourType)
			{
			case BehaviourType.stop_straight_laser:
				Guide = battlePlayerInfo.unitPlayerRef.graphicController.ShowSpecialSkillGuide(SpecialSkillInfo.BehaviourType);
				Guide.transform.localScale = new Vector3(radius * 2f, distance, 0);

				// The z offset is half the scaled length times the child's base y scale plus the
				// margin. With distance 4 and child y 1 that gives 4 × 0.5 × 1 + 0.25 = 2.25, so
				// the guide starts in front of the unit.
				float baseGuideY =  Guide.GetChild(0).localScale.y;
				Guide.transform.localPosition = new Vector3(0
					, Guide.transform.localPosition.y
					, Guide.transform.localScale.y * 0.5f * baseGuideY + this.marginGuide);
				isCorrectPosition = CheckPositionGuide ();
				break;

			case BehaviourType.stop_cylinder_laser:
				Guide = battlePlayerInfo.unitPlayerRef.graphicController.ShowSpecialSkillGuide(SpecialSkillInfo.BehaviourType);

				Guide.transform.localScale = new Vector3(radius*2f, Guide.transform.localScale.y, radius*2f);
				Guide.transform.localPosition = new Vector3(0
					, Guide.transform.localPosition.y
					, distance + this.marginGuide);
				isCorrectPosition = CheckPositionGuide ();
				break;

			case BehaviourType.stop_bullet:
				Guide = battlePlayerInfo.unitPlayerRef.graphicController.ShowSpecialSkillGuide(SpecialSkillInfo.BehaviourType);
				// The cone width is distance times tan(angle). For example, distance 5 at 45°
				// gives a width of 5.
				var scaleX = distance * MonsumUtil.Tangent (angle * Mathf.Deg2Rad);
				Guide.transform.localScale = new Vector3(scaleX, Guide.transform.localScale.y, distance);
				isCorrectPosition = CheckPositionGuide ();
				break;

			case BehaviourType.stop_meteo:
				Guide = battlePlayerInfo.unitPlayerRef.graphicController.ShowSpecialSkillGuide(SpecialSkillInfo.BehaviourType);
				Guide.transform.localScale = Vector3.one * radius * 2f;
				Guide.transform.localPosition = new Vector3(0
					, Guide.transform.localPosition.y
					, radiusToApply * distance + this.marginGuide);
				isCorrectPosition = CheckPositionGuide ();
				break;
			
			case BehaviourType.stop_overall:
				Guide = battlePlayerInfo.unitPlayerRef.graphicController.ShowSpecialSkillGuide(SpecialSkillInfo.BehaviourType);
				Guide.transform.localScale = new Vector3(1f + radiusToApply * 3f
					, 1f + radiusToApply * 3f
					, 1f);
				SetColorGuideStopAll(radiusToApply);
				break;
			}
		}

		/// <summary>
		/// Spawns a body effect only for stop_bullet and stop_straight_laser and stores it in
		/// bodyEffect, so that ApplyReleaseSpecialSkill can despawn it when it finishes.
		/// </summary>
		void ShowBodyEffect()
		{
			var effectPosition = Vector3.zero;
			switch (SpecialSkillInfo.BehaviourType) {
			case BehaviourType.stop_bullet:
				effectPosition = battlePlayerInfo.graphicController.unitEffects.bottom.position;
				bodyEffect = EffectManager.Instance.Spawn ("bullet_body_effect", effectPosition, 1f, SpecialSkillInfo.SpecialSkillShot.AttributeType);
				break;
			case BehaviourType.stop_straight_laser:
				effectPosition = battlePlayerInfo.unitPlayerRef.transform.position;
				effectPosition += battlePlayerInfo.unitPlayerRef.PlayerForward * 0.5f;
				bodyEffect = EffectManager.Instance.Spawn (BehaviourType.stop_straight_laser.ToString(), effectPosition, 1f, SpecialSkillInfo.SpecialSkillShot.AttributeType);
				var newTargetPosition = battlePlayerInfo.unitPlayerRef.PlayerForward * 2f;
				newTargetPosition.y = bodyEffect.position.y;
				bodyEffect.LookAt (newTargetPosition);
				break;
			}
		}

		/// <summary>
		/// Counts the use and then runs the release attack attack_count_release times. When there
		/// is more than one, it waits timeDelay after each attack, including the last. The unit is
		/// marked ready only after all attacks. A count of zero fires nothing but still marks the
		/// unit ready.
		/// </summary>
		public IEnumerator ApplyReleaseSpecialSkill(UnitPlayer unitPlayer = null)
		{
			MasterController.Instance.battleData.stageResult.SpecialSkillCount++;

			ShowBodyEffect ();

			// Seeding from the shared battle seed lets every client in the room roll the same
			// stop_bullet angles.
			if (PhotonNetwork.inRoom)
				this.rmd = new System.Random (MasterController.Instance.battleData.seed);

			for(int i = 0; i < SpecialSkillInfo.attack_count_release; i++)
			{
				yield return ApplyReleaseSpecialSkillCall ();
				if (SpecialSkillInfo.attack_count_release > 1)
					yield return new WaitForSeconds (timeDelay);
			}
			if (unitPlayer != null)
			{
				unitPlayer.IsReady = true;
			}

			if (bodyEffect != null) {
				EffectManager.Instance.Despawn (bodyEffect);
			}

		}

		/// <summary>
		/// A throttled contact exits before the use count is incremented, so it leaves no trace.
		/// </summary>
		public IEnumerator ApplyContactSpecialSkill(Collider other)
		{
			//for bullet or laser limit the interval time
			if(SpecialSkillInfo.BehaviourType == BehaviourType.radiation_bullet
				|| SpecialSkillInfo.BehaviourType == BehaviourType.straight_laser)
			{
				if(Time.time - directAtackTime < directAtackIntervalTime)
				{
					yield break;
				}

				directAtackTime = Time.time;
			}

			MasterController.Instance.battleData.stageResult.SpecialSkillCount++;

			if (SpecialSkillInfo.BehaviourType == BehaviourType.multistage_hit)
			{
				// The unit steps back, faces the enemy and stops moving before the hits.
				// MovementCompleteNormal after the loop resumes movement.
				battlePlayerInfo.unitPlayerRef.transform.position = battlePlayerInfo.unitPlayerRef.movementUnit.StepBack (1);
				battlePlayerInfo.unitPlayerRef.LookAt (other.transform.position,1);
				battlePlayerInfo.unitPlayerRef.movementUnit.StopMovement(true);
				EffectManager.Instance.Spawn("slash_white",other.transform.position, 1f, SpecialSkillInfo.SpecialSkillContact.AttributeType);
			}

			// step back
			if (SpecialSkillInfo.BehaviourType == BehaviourType.radiation_bullet)
			{
				//new GameObject
				tempPlayer = new GameObject();
				// Places the pivot two units behind the unit, facing the unit's forward direction.
				tempPlayer.transform.forward = battlePlayerInfo.unitPlayerRef.PlayerForward;
				tempPlayer.transform.position = battlePlayerInfo.unitPlayerRef.transform.position - tempPlayer.transform.forward*2;
			}

			for (int i = 0; i < SpecialSkillInfo.attack_count_contact; i++) 
			{
				// Remaining hits are dropped once the enemy's collider is reported disabled. This
				// reads UnitEnemy from other, so the collider must carry one.
				if (SpecialSkillInfo.BehaviourType == BehaviourType.multistage_hit 
					&& !(other.GetComponent<UnitEnemy>().IsColliderEnable()))
				{
					break;
				}

				if (SpecialSkillInfo.BehaviourType == BehaviourType.radiation_bullet)
				{
					// Spreads the shots evenly around the circle. With 4 contacts the angles are
					// 0°, 90°, 180° and 270°.
					var body_angle = (360f/SpecialSkillInfo.attack_count_contact) * i;
					ApplyContactSpecialSkillCall (other, body_angle);
				} else {
					ApplyContactSpecialSkillCall (other);
				}

				// radiation_bullet has a timeDelay of 0, so all its shots fire in the same frame.
				if (SpecialSkillInfo.attack_count_contact > 1 && this.timeDelay > 0) {
					yield return new WaitForSeconds (this.timeDelay);
				}
			}

			//for multistage
			if (SpecialSkillInfo.BehaviourType == BehaviourType.multistage_hit)
			{
				battlePlayerInfo.unitPlayerRef.movementUnit.MovementCompleteNormal ();
			}

			if (SpecialSkillInfo.BehaviourType == BehaviourType.radiation_bullet)
			{
				UnityEngine.Object.Destroy(tempPlayer);
			}

			yield return null;
		}

		/// <summary>
		/// Fires one release attack for the current behaviour. Only stop_straight_laser yields,
		/// waiting for the shot's duration, which spaces out repeated laser releases. The cylinder,
		/// meteor and straight laser cases need Guide to have been created.
		/// </summary>
		IEnumerator ApplyReleaseSpecialSkillCall()
		{
			switch (SpecialSkillInfo.BehaviourType) 
			{
			case BehaviourType.stop_cylinder_laser:
				var attackFrom = new GameObject();
				attackFrom.transform.position = Guide.TransformPoint(Vector3.down*10f);
				var guidePos = Guide.position;
				// Flattens the guide to ground height before its position is used as the attack
				// target.
				guidePos.y = 0f;
				Guide.position = guidePos;
				var attack = AttackManager.Instance.InstantiateAttack(battlePlayerInfo
					, Guide
					, Guide.position
					, SpecialSkillInfo.SpecialSkillShot
					, MasterController.Instance.attacksPlayer);
				// Passes on the hits collected by the guide detector, so the attack knows what the
				// guide covered.
				attack.GetComponent<CylinderLaserController>().otherHits = Guide.GetComponent<GuideColliderDetector>().othersHit;

				break;

			case BehaviourType.stop_meteo:
				var attackFromMeteor = new GameObject();
				var cameraTransform = MasterController.Instance.cameraController.transform;
				// The meteor starts at two thirds of the camera's x and z and 1.2 times its
				// height. For example, a camera at (3, 10, -6) gives (2, 12, -4).
				attackFromMeteor.transform.position = new Vector3(cameraTransform.position.x/3f*2f, cameraTransform.position.y*1.2f, cameraTransform.position.z/3f*2f);
				var attackExplosion = AttackManager.Instance.InstantiateAttack(battlePlayerInfo
					, attackFromMeteor.transform
					, Guide.position
					, SpecialSkillInfo.SpecialSkillShot
					, MasterController.Instance.attacksPlayer);
				attackExplosion.GetComponent<AttackMeteorController>().otherHits = Guide.GetComponent<GuideColliderDetector>().othersHit;
				break;

			case BehaviourType.stop_overall:
				// Sends a direct attack to each enemy in the list. This call does not read
				// damageStopAll.
				MasterController.Instance.unitsController.enemies.ForEach(x => 
					{
						AttackManager.Instance.InstantiateDirectAttack(battlePlayerInfo
							, x.transform
							, x.transform
							, SpecialSkillInfo.SpecialSkillShot
							, MasterController.Instance.attacksPlayer);
					});
				break;

			case BehaviourType.stop_bullet:
				//random angle range SpecialSkillInfo.SpecialSkillShot.angle
				var angle_base = SpecialSkillInfo.SpecialSkillShot.angle * .5f;
				// In a room the angle is an integer from rmd.Next, whose upper bound is exclusive,
				// so an angle of 30 gives −15 to 14. Offline it is a float from Random.Range.
				var angle = PhotonNetwork.inRoom
					? rmd.Next(Mathf.RoundToInt(-angle_base), Mathf.RoundToInt(angle_base))
					: UnityEngine.Random.Range (-angle_base, angle_base);
				var endGuide = battlePlayerInfo.unitPlayerRef.transform.position + battlePlayerInfo.unitPlayerRef.PlayerForward * SpecialSkillInfo.SpecialSkillShot.distance;
				var target = RotateTargetPoint (battlePlayerInfo.unitPlayerRef.transform.position, endGuide, angle);
				attack = AttackManager.Instance.InstantiateAttack(battlePlayerInfo
					, battlePlayerInfo.unitPlayerRef.transform
					, target
					, SpecialSkillInfo.SpecialSkillShot
					, MasterController.Instance.attacksPlayer);
				break;

			case BehaviourType.stop_straight_laser:
				attack = AttackManager.Instance.InstantiateAttack(battlePlayerInfo
					, battlePlayerInfo.unitPlayerRef.transform
					, Guide.position
					, SpecialSkillInfo.SpecialSkillShot
					, MasterController.Instance.attacksPlayer);
				attack.GetComponent<StopLaserController>().otherHits = Guide.GetComponent<GuideColliderDetector>().othersHit;
				yield return new WaitForSeconds (SpecialSkillInfo.SpecialSkillShot.time);
				break;
			
			case BehaviourType.powerup:
				EffectManager.Instance.Spawn("power_up_special_skill", battlePlayerInfo.graphicController.unitEffects.center.position, 1f, AttributeType.none);
				// A shot key of "none" means the power-up effect is shown without spawning an
				// attack.
				if (SpecialSkillInfo.SpecialSkillShot.key != "none")
					AttackManager.Instance.InstantiateAttack(battlePlayerInfo
					                                         , battlePlayerInfo.unitPlayerRef.transform
					                                         , Vector3.zero
					                                         , SpecialSkillInfo.SpecialSkillShot, MasterController.Instance.attacksPlayer);
				break;

			case BehaviourType.general:
			case BehaviourType.explosion:
			case BehaviourType.ally_recovery:
			case BehaviourType.slash_wave:
			{
				if (SpecialSkillInfo.SpecialSkillShot.key != "none")
					AttackManager.Instance.InstantiateAttack(battlePlayerInfo
						, battlePlayerInfo.unitPlayerRef.transform
						, Vector3.zero
						, SpecialSkillInfo.SpecialSkillShot, MasterController.Instance.attacksPlayer);break;			
			}
			case BehaviourType.division:
				break;
			}
		}

		/// <summary>
		/// Fires one contact attack for the current behaviour. The wall_bound, enemy_bound and
		/// division behaviours create nothing here.
		/// </summary>
		void ApplyContactSpecialSkillCall(Collider other, float angle = 0)
		{
			switch (SpecialSkillInfo.BehaviourType)
			{
			case BehaviourType.multistage_hit:
			{
				// Only colliders tagged as enemies receive the direct hit.
				if (other.tag == Tags.Enemy.StringValue ()) 
				{
					var unitEnemy = other.GetComponent<UnitEnemy> ();
					AttackManager.Instance.InstantiateDirectAttack(battlePlayerInfo
						, battlePlayerInfo.unitPlayerRef.transform
						, unitEnemy.transform
						, SpecialSkillInfo.SpecialSkillContact
						, MasterController.Instance.attacksPlayer);
				}
				break;
			}
			case BehaviourType.general:
			case BehaviourType.powerup:
			case BehaviourType.explosion:
			case BehaviourType.ally_recovery:
			{
				if (SpecialSkillInfo.SpecialSkillContact.key != "none")
				{
					Vector3 position = other.gameObject.transform.position;
					AttackManager.Instance.InstantiateAttack(battlePlayerInfo
						, battlePlayerInfo.unitPlayerRef.transform
						, position
						, SpecialSkillInfo.SpecialSkillContact, MasterController.Instance.attacksPlayer);break;
				}
				break;
			}
			case BehaviourType.radiation_bullet:
			{
				// The target is one unit ahead of the pivot, turned by the shot's angle.
				var position = tempPlayer.transform.position + tempPlayer.transform.forward; 
				var rotatedTarget = RotateTargetPoint(tempPlayer.transform.position, position, angle);
				AttackManager.Instance.InstantiateAttack(battlePlayerInfo
					, battlePlayerInfo.unitPlayerRef.transform
					, rotatedTarget
					, SpecialSkillInfo.SpecialSkillContact
					, MasterController.Instance.attacksPlayer);
				break;
			}
			case BehaviourType.slash_wave:
			case BehaviourType.straight_laser:
			{
				// The attack is aimed at the contact point shifted by twice the direction from
				// GetDirectionStepBefore(2).
				var position = other.transform.position + battlePlayerInfo.unitPlayerRef.GetDirectionStepBefore(2) * 2f;
				AttackManager.Instance.InstantiateAttack(battlePlayerInfo
					, battlePlayerInfo.unitPlayerRef.transform
					, position
					, SpecialSkillInfo.SpecialSkillContact
					, MasterController.Instance.attacksPlayer);
				break;
			}
			case BehaviourType.wall_bound:
			case BehaviourType.enemy_bound:
			case BehaviourType.division:
				break;
			}
		}

		/// <summary>
		/// Returns false when the guide has no GuideColliderDetector, and otherwise true if the
		/// detector recorded any hit.
		/// </summary>
		bool CheckPositionGuide()
		{
			var guideDetector = Guide.GetComponent<GuideColliderDetector>();
			if (guideDetector == null)
				return false;
			
			return guideDetector.othersHit.Count > 0;
		}

		void SetColorGuideStopAll(float radius)
		{
			// A radius above 0.75 tints the guide blue and enables damage. At 0.75 or below it is
			// tinted yellow and damage stays off.
			if (radius > 0.75f) {
				Guide.GetComponent<Renderer> ().material.SetColor ("_TintColor", new Color(90f/255f, 90f/255f, 1f, 0.5f));
				damageStopAll = true;
			} else {
				Guide.GetComponent<Renderer> ().material.SetColor ("_TintColor", new Color(100f/255f, 100f/255f, 0f, 0.5f));
				damageStopAll = false;
			}
		}

		/// <summary>
		/// Rotates target − pivot about the world Y axis and adds the result to the unit's
		/// position, not to the pivot. For example, a direction of (0,0,1) rotated by 90° becomes
		/// (1,0,0).
		/// </summary>
		Vector3 RotateTargetPoint (Vector3 pivot, Vector3 target, float angle)
		{
			Vector3 dir = target - pivot;
			dir = Quaternion.AngleAxis (angle, Vector3.up) * dir;
			var rotatedTarget = battlePlayerInfo.unitPlayerRef.transform.position + dir;
			return rotatedTarget;
		}
	}
}
