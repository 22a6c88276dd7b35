/*
 * Records the colliders a moving unit will meet along its path, each with the distance at which
 * contact happens, then replays them as the unit's travelled distance grows. Add sorts each
 * collider into a contact kind by its tag. CheckPosibleHit moves a cursor forward through the list
 * and passes each reached entry to the matching handler on the UnitPlayer found at construction.
 * The list and cursor are shared state: Clear resets both before a new path is recorded, and
 * NeedToUpdateRayCastPath looks only at entries the cursor has not yet passed.
 */
using UnityEngine;

using System.Collections.Generic;
using App.Define.Battle;
using App.Api.EnumModel;
using App.Scene.Battle.Unit;




namespace App.Scene.Battle.Unit
{
    public class HitMovementList
    {
        UnitPlayer unitPlayer;

        /// <summary>
        /// Entries are read strictly in list order, so a later entry is not reached until every
        /// earlier one qualifies. Adding them in ascending distance lets each hit fire when it is
        /// reached.
        /// </summary>
        protected List<HitMovement> hitMovementList;

        /// <summary>
        /// Index of the first entry not yet dispatched; every entry before it has already been
        /// handled.
        /// </summary>
        protected int indexMovement;

        /// <summary>
        /// Leaves the list, cursor target and unit unset, so a subclass using this constructor must
        /// create the list itself.
        /// </summary>
        public HitMovementList()
        {
        }

        public HitMovementList(Transform source)
        {
            indexMovement = 0;
            unitPlayer = source.GetComponent<UnitPlayer>();

            hitMovementList = new List<HitMovement>();
        }

        public void Clear()
        {
            indexMovement = 0;
            hitMovementList.Clear();
        }

        /// <summary>
        /// A collider whose tag matches none of the five constants is not recorded at all. Only
        /// player contacts keep the given direction; every other kind stores the zero vector.
        /// </summary>
        public void Add(float distance, Collider other, Vector3 direction = default(Vector3))
        {
            if (other.tag == App.Define.Battle.BattleConstants.ENEMY_TAG)
            {
                hitMovementList.Add(new HitMovement(CollideObjectType.enemy, distance, other, default(Vector3)));
            }
            else if (other.tag == App.Define.Battle.BattleConstants.WALL_DESTRUCTIBLE_TAG)
            {
                hitMovementList.Add(new HitMovement(CollideObjectType.destructible_block, distance, other, default(Vector3)));
            }
            else if (other.tag == App.Define.Battle.BattleConstants.PLAYER_TAG)
            {
                hitMovementList.Add(new HitMovement(CollideObjectType.player, distance, other, direction));
            }
            else if (other.tag == App.Define.Battle.BattleConstants.END_WALL_TAG)
            {
                hitMovementList.Add(new HitMovement(CollideObjectType.endWall, distance, other, default(Vector3)));
            }
            else if (other.tag == App.Define.Battle.BattleConstants.WALL_TAG)
            {
                hitMovementList.Add(new HitMovement(CollideObjectType.wall, distance, other, default(Vector3)));
            }
        }
        public List<HitMovement> GetHitMovements()
        {
            return hitMovementList;
        }

        public virtual void CheckPosibleHit(float distance)
        {

            // Strict <: an entry at exactly the given distance waits for a later call with a
            // larger value. The loop also halts at an entry whose collider or game object is gone
            // by Unity's null check, so that entry and all after it stay pending.
            while (indexMovement < hitMovementList.Count && hitMovementList[indexMovement].distanceInstantHit < distance &&
            hitMovementList[indexMovement].other != null && hitMovementList[indexMovement].other.gameObject != null)
            {
                if (hitMovementList[indexMovement].colliderObject == CollideObjectType.destructible_block)
                {
                    unitPlayer.ColliderDestrutibleBlock(hitMovementList[indexMovement].other);
                }
                else if (hitMovementList[indexMovement].colliderObject == CollideObjectType.enemy)
                {
                    unitPlayer.CollideEnemy(hitMovementList[indexMovement].other);
                }
                else if (hitMovementList[indexMovement].colliderObject == CollideObjectType.player)
                {
                    unitPlayer.ColliderPlayer(hitMovementList[indexMovement].other, hitMovementList[indexMovement].direction);
                }
				else if (hitMovementList[indexMovement].colliderObject == CollideObjectType.endWall)
				{
					unitPlayer.CollideEndWall(hitMovementList[indexMovement].other);
				}
				else if (hitMovementList[indexMovement].colliderObject == CollideObjectType.wall)
				{
					unitPlayer.CollideStaticBlock(hitMovementList[indexMovement].other);
				}
                indexMovement++;
            }
        }

        protected bool NeedToUpdateRayCastPath()
        {
            // Starts at the cursor, so entries already dispatched, whose colliders may have been
            // destroyed since, do not count. Any upcoming collider that is destroyed or disabled
            // means the recorded path no longer matches the scene.
            for (int i = indexMovement; i < hitMovementList.Count; i++)
            {
                if (hitMovementList[i].other == null || !hitMovementList[i].other.enabled)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
