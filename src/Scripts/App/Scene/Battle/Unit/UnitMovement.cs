/*
 * Moves a unit along a precomputed path each frame while its movement data says it is moving.
 * Speed comes from an animation curve sampled at the fraction already covered, and distance grows
 * by speed times frame time. The position is read from the path at that fraction, rebased onto the
 * part after UpdatePercentageMov. Subclasses react through CheckCollisions and OnMovementComplete.
 */
using App.Api.DomainModel;
using UnityEngine;

namespace App.Scene.Battle.Unit
{
    public class UnitMovement : UnitBase
    {
        public MovementUnit movementUnit;

        // Update is called once per frame
        private void Update()
        {
            OnUpdate();
        }

        protected void OnUpdate()
        {
            if (!movementUnit.isMoving)
            {
                return;
            }

            movementUnit.currentSpeed = movementUnit.movingSpeed * movementUnit.animationCurve.Evaluate(movementUnit.percentageMov);
            movementUnit.distanceMoved += (Time.deltaTime * movementUnit.currentSpeed);
            movementUnit.UpdateDistanceMoved += (Time.deltaTime *movementUnit.currentSpeed);
            movementUnit.percentageMov = movementUnit.distanceMoved / movementUnit.distance;

            // Rebases progress onto the part of the path after the last update point. With
            // UpdatePercentageMov 0.4 and a percentage of 0.7, this gives 0.5 of the remaining
            // path. At 1 the divisor is zero.
            float pert = (movementUnit.percentageMov - movementUnit.UpdatePercentageMov) / (1f - movementUnit.UpdatePercentageMov);
            transform.position = movementUnit.pathMovement.GetPositionPath(pert);
            CheckCollisions();
            // Completion is checked after this frame's position and collision check.
            if (movementUnit.distanceMoved >= movementUnit.distance)
            {
                movementUnit.MovementCompleteNormal();
                OnMovementComplete();
            }
        }

        protected virtual void CheckCollisions()
        {
        }

        protected virtual void OnMovementComplete()
        {
        }

        public void InitDataUnitMovement(bool isPlayer = false)
        {
            // Sets the collider radius first, then the movement values with this unit's animation
            // controller.
            InitDataBase();
            movementUnit.InitValues(this.unitAnimatorController, isPlayer);
        }

    }
}
