/*
 * Holds the movement state of a battle unit following a path: total and moved distance, progress
 * fraction, speeds and the moving and complete flags. CompleteCalculationPath builds the
 * PathMovement that turns progress into positions. InitMovement clears the complete flag,
 * PlayMovement starts or resumes, StopMovement pauses, and MovementCompleteNormal resets
 * everything and returns to the Wait animation. StepBack asks the path for a point slightly behind
 * the current progress.
 */
using UnityEngine;
using App.Define.Battle;

namespace App.Scene.Battle.Unit{
	[System.Serializable]
	public sealed class MovementUnit{
		public PathMovement pathMovement{ get; set;}
		public float percentageMov { get; set;}
		public float UpdatePercentageMov { get; set;}
		public float distance { get; set;}
		public float distanceMoved { get; set;}
		public float UpdateDistanceMoved { get; set;}
		public float movingSpeed { get; set;}
		public float currentSpeed{ get; set;}
		public bool isMoving { get; set;}
		public bool isMovingProcess { get; set;}
		public bool isMovementComplete { get; set;}
		public float previousDistanceRemain { get; set;}
		public float DistanceRemain{
			get{ return distance - distanceMoved; }
		}
		public bool isMovementEnded { get; set;}
		public AnimationCurve animationCurve;
		public float speed;
		public float currentFriction;
		private const float MIN_DISTANCE = 1.0f;

		private UnitAnimationController unitAnimationController;

		public void InitValues(UnitAnimationController unitAnimationController, bool isPlayer = false){
			// Starts in the completed state, so PlayMovement does nothing until InitMovement has
			// been called.
			MovementComplete ();
			this.unitAnimationController = unitAnimationController;
		}

		public void InitMovement(){
			isMovingProcess = true;
			isMovementComplete = false;
		}

		public void PlayMovement(bool playMoveAnimation=true, bool isUpdate = false){
			
			if(isMovementComplete) { return; }

			// With isUpdate true, movement resumes from the current distanceMoved and
			// percentageMov and keeps currentSpeed instead of restarting from zero.
			if(!isUpdate){
				distanceMoved = 0;
				percentageMov = 0;
				currentSpeed = movingSpeed;
			}

			UpdatePercentageMov = percentageMov;
			UpdateDistanceMoved = 0;

			isMoving = true;
			// Paths of 1 unit or shorter move without switching to the Move animation.
			if(playMoveAnimation && unitAnimationController != null && distance > MIN_DISTANCE){
				unitAnimationController.Play(MotionName.Move);
			}					
		}

		public void StopMovement(bool playWaitAnimation=false){
			isMoving = false;
			if(playWaitAnimation && unitAnimationController != null ){
				unitAnimationController.Play(MotionName.Wait);
			}					
		}

		private void MovementComplete(){
			isMoving = false;
			isMovingProcess = false;
			isMovementComplete = true;
			// After this, a fresh PlayMovement copies a currentSpeed of 0 unless movingSpeed is
			// set again first.
			movingSpeed = 0;
			previousDistanceRemain = 0;
			currentFriction = 1f;
		}

		public void MovementCompleteNormal(){
			MovementComplete();
			if(unitAnimationController != null){
				unitAnimationController.Play(MotionName.Wait);
			}					
		}

		public void CompleteCalculationPath(Transform target, Vector3[] path, bool lookAtPath = true){

			for(int i=0 ; i < path.Length ; i++){
				// Overwrites the caller's array in place, putting every point's height at half the
				// target's Y scale.
				path[i] = new Vector3(path[i].x , target.localScale.y * 0.5f , path[i].z);
			}
			
			pathMovement = new PathMovement(target, path, lookAtPath);
		}

		public Vector3 StepBack(int numSteps = 1){					
			// Uses UpdateDistanceMoved, not distanceMoved; e.g. 10 - 0.02 * 5 * 2 = 9.8, then
			// divided by distance to get the fraction GetPositionPath expects.
			float distanceMovedWithDelta = UpdateDistanceMoved - Time.deltaTime * currentSpeed * numSteps;
			return pathMovement.GetPositionPath(distanceMovedWithDelta / distance);
		}
	}
}
