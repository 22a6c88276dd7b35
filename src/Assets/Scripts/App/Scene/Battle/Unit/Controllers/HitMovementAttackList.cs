/*
 * Replays precomputed attack hits in order as an attack travels, sending each reached collider to
 * the attack's own controller component, chosen by attack type, instead of to a player unit. It
 * reuses the base list with its Add and Clear. It calls the parameterless base constructor, so the
 * base unit reference stays unset and only this override dispatches.
 */
using UnityEngine;

using System.Collections.Generic;
using App.Define.Battle;
using App.Api.EnumModel;
using App.Scene.Battle.Unit;




namespace App.Scene.Battle.Unit
{
    public class HitMovementAttackList : HitMovementList
    {
        Transform attackTransform;
        App.Api.EnumModel.AttackType attackType;

        /// <summary>
        /// The parameterless base constructor runs first and creates nothing, so the list is built
        /// here. The transform must carry the controller that matches attackType, because the
        /// component is looked up on it each time a hit is dispatched.
        /// </summary>
        public HitMovementAttackList(App.Api.EnumModel.AttackType attackType, Transform attackTransform)
        {
            indexMovement = 0;
            this.attackType = attackType;

            hitMovementList = new List<HitMovement>();
            this.attackTransform = attackTransform;
        }

        public override void CheckPosibleHit(float distance)
        {
            // This uses <= where the base uses <, so a hit exactly at the travelled distance fires
            // now: an entry at 2.0 dispatches on a call with 2.0. An attack type that matches no
            // branch still advances the index, so its hit is consumed without any call.
            while (indexMovement < hitMovementList.Count && hitMovementList[indexMovement].distanceInstantHit <= distance &&
                  hitMovementList[indexMovement].other != null && hitMovementList [indexMovement].other.gameObject != null)
            {
                if (attackType == AttackType.straight_laser || attackType == AttackType.cone_laser)
                {
                    attackTransform.GetComponent<LaserAttackController>().OnTriggerEnterCall(hitMovementList[indexMovement].other);
                }
                else if (attackType == AttackType.slash_wave)
                {
                    attackTransform.GetComponent<SlashWaveController>().OnTriggerEnterCall(hitMovementList[indexMovement].other);
                }
                else if(attackType == AttackType.normal || attackType == AttackType.stop_bullet || attackType == AttackType.radiation_bullet || attackType == AttackType.multiple_target)
                {
                    attackTransform.GetComponent<NormalAttackController>().OnTriggerEnterCall(hitMovementList[indexMovement].other);
                }

                indexMovement++;
            }
        }
    }
}
