/*
 * Traces an attack's path as a sphere cast that bounces off or passes through what it hits. The
 * choice depends on the unit's side and on two collision types, one for units and one for walls.
 * CalculatePath loops casting from the current ray, and RaycastNatural turns the ray and subtracts
 * the hit distance from the remaining length. Each collider is recorded with its running distance,
 * and the loop stops early when a hit makes the attack vanish. The length left over is returned.
 */
using App.Api.DomainModel;
using App.Define.Battle;
using UnityEngine;
using App.Scene.Battle.Stage;
using App.Api.EnumModel;
using App.Common;

namespace App.Scene.Battle.Unit.RayCast
{
    /// <summary>
    /// Raycast, using for atack
    /// </summary>
    public class RayCastUnit : RayCastBase
    {
        UnitType unitType;
        CollisionType collisionUnit;
        CollisionType collisionObject;

        public RayCastUnit(UnitType unitType, CollisionType collisionUnit, CollisionType collisionObject, AttackType attackType, Transform attackTransform)
        {
            this.collisionUnit = collisionUnit;
            this.collisionObject = collisionObject;
            this.unitType = unitType;
            InitLayerMask(unitType);
            hitMovementAttackList = new HitMovementAttackList(attackType, attackTransform);
        }

        /// <summary>
        /// Hit movement list.
        /// </summary>
        /// <value>The hit movement list.</value>
        public HitMovementAttackList hitMovementAttackList { get; set; }

        /// <summary>
        /// A player's attack casts against the enemy mask and an enemy's against the player mask.
        /// Any other unit type leaves layerMask at zero, so the cast in CalculatePath hits nothing.
        /// </summary>
        void InitLayerMask(UnitType unitType)
        {
            switch (unitType)
            {
            case UnitType.Player:
                this.layerMask = LayerConst.enemyStaticEndWallLayerMask;
                break;
            case UnitType.Enemy:
                this.layerMask = LayerConst.playerStaticEndWallLayerMask;
                break;
            }
        }

        /// <summary>
        /// 自然なレイを発射する
        /// </summary>
        void RaycastNatural(ref float lenght)
        {
            //貫通する必要がある場合とじゃない場合
            if (unitType == UnitType.Player
                && hit.transform.tag == BattleConstants.ENEMY_TAG
                && collisionUnit == CollisionType.penetration
                && !IsColliderNotPenetrateAbility(collisionUnit)
                || (unitType == UnitType.Enemy
               && hit.transform.tag == BattleConstants.PLAYER_TAG
               && collisionUnit == CollisionType.penetration
               && !IsColliderNotPenetrateAbility(collisionUnit))
                || ((hit.transform.tag == BattleConstants.WALL_DESTRUCTIBLE_TAG && collisionObject == CollisionType.penetration)
               || (hit.transform.tag == BattleConstants.END_WALL_TAG && collisionObject == CollisionType.penetration)
               || (hit.transform.tag == BattleConstants.WALL_TAG && collisionObject == CollisionType.penetration)))
            {
                // The ray passes straight through an opposing unit when units penetrate and that
                // unit does not block penetration. It also passes through a wall, breakable wall
                // or end wall when objects penetrate. The origin is nudged 0.01 beyond the hit
                // distance.
                naturalReflection = ray.direction;
                newOrigin = ray.origin + ray.direction.normalized * (hit.distance + 0.01f);
            }
            else
            {
                // Otherwise the ray mirrors about the surface normal and is kept flat.
                naturalReflection = Vector3.Reflect(ray.direction, hit.normal);
                naturalReflection.y = 0;
                newOrigin = ray.origin + ray.direction.normalized * hit.distance;

                //マイナス角にならないように設定
                if (IsOppositeDirection(ray.direction, naturalReflection))
                {
                    // Vector3 equality in Unity allows only a tiny tolerance, so this catches a
                    // bounce that reverses the ray almost exactly.
                    naturalReflection = ReflectionDirection(ray.direction, Vector3.forward);
                }
            }

            //弾道のリストに追加
            lenght -= Mathf.Clamp(hit.distance, 0.1f, 99);
            pathPositionsList.Add(newOrigin);

            //RayCastを設定
            ray.origin = newOrigin;
            ray.direction = naturalReflection;
        }

        /// <summary>
        /// パスを計算
        /// </summary>
        public float CalculatePath(Vector3 rayPos,
                                   float lenght,
                                   Vector3 direction,
                                   AttackInfo attackInfo,
                                   Vector3 target)
        {
            // Resets the distance, the hit list and the path, then starts the ray at rayPos facing
            // direction. The sphere radius comes from attackInfo.
            lenghtMoved = 0;
            hitMovementAttackList.Clear();
            InitData();
            var pos = rayPos;
            ray.origin = pos;
            ray.direction = direction;
            pathPositionsList.Add(rayPos);
            // A miss ends the loop, and the leftover length becomes the final straight segment.
            while (lenght > 0
                && Physics.SphereCast(ray, attackInfo.radius, out hit, lenght, layerMask))
            {
                // Besides turning the ray, this takes at least 0.1 from the remaining length for
                // each hit, so a zero-distance hit still counts down.
                RaycastNatural(ref lenght);

                // Adds the unclamped distance, so each recorded entry is the distance from the
                // start to that hit along the path.
                lenghtMoved += hit.distance;

                hitMovementAttackList.Add(lenghtMoved,
                                          hit.collider,
                                          new Vector3());

                // The attack ends at this hit in four cases: an opposing unit is hit and units
                // vanish; a unit of either tag blocks penetration; a wall or breakable wall is hit
                // and objects vanish; or an end wall is hit and objects do not penetrate.
                // LastRayCast is skipped, so no leftover segment is added.
                if (unitType == UnitType.Player && collisionUnit == CollisionType.dissapear && hit.transform.tag == BattleConstants.ENEMY_TAG
                    || unitType == UnitType.Enemy && collisionUnit == CollisionType.dissapear && hit.transform.tag == BattleConstants.PLAYER_TAG
                    || (IsColliderNotPenetrateAbility(collisionUnit))
                    || (collisionObject == CollisionType.dissapear && ((hit.transform.tag == BattleConstants.WALL_TAG) || (hit.transform.tag == BattleConstants.WALL_DESTRUCTIBLE_TAG)))
                    || (collisionObject != CollisionType.penetration && hit.transform.tag == BattleConstants.END_WALL_TAG))
                {
                    //移動先を返す
                    return lenght;
                }
            }
            LastRayCast(lenght);

            return lenght;
        }

        /// <summary>
        /// True only when units are set to penetrate and the hit object, tagged enemy or player,
        /// reports IsNotPenetrateEnable from the unit component on its collider. Any other tag
        /// gives false.
        /// </summary>
        bool IsColliderNotPenetrateAbility(CollisionType collisionUnit)
        {
            //ColliderPenetrateが設定されていない場合Falseのを返す
            if (collisionUnit != CollisionType.penetration)
            {
                return false;
            }

            if (hit.transform.tag == BattleConstants.ENEMY_TAG)
            {
                UnitEnemy unitEnemy = hit.collider.GetComponent<UnitEnemy>();
                return unitEnemy.battleUnitInfo.IsNotPenetrateEnable;

            }
            else if (hit.transform.tag == BattleConstants.PLAYER_TAG)
            {
                UnitPlayer unitPlayer = hit.collider.GetComponent<UnitPlayer>();
                return unitPlayer.battleUnitInfo.IsNotPenetrateEnable;
            }

            return false;
        }

        bool IsOppositeDirection(Vector3 dir1, Vector3 dir2)
        {
            return dir1 == -dir2;
        }

        /// <summary>
        /// Turns direction by an angle worked out from its signed angle to normal. With normal
        /// forward, the result is the direction with its z part negated. For example, (0.6,0,0.8)
        /// gives a signed angle of about 36.87, a rotation of about 106.26, and (0.6,0,-0.8).
        /// (1,0,0) comes back unchanged.
        /// </summary>
        Vector3 ReflectionDirection(Vector3 direction, Vector3 normal)
        {
            float tempAngle = CalculateAngle(normal, direction);

            float angle = 0;

            if (tempAngle > 0)
            {
                angle = tempAngle - (180 - tempAngle);
            }
            else
            {
                angle = tempAngle + (180 + tempAngle);
            }

            return Quaternion.AngleAxis(-angle, Vector3.up) * direction;
        }

        /// <summary>
        /// Signed angle in degrees, from -180 to 180, from fromDirection to toDirection around
        /// world up. Forward to right gives 90.
        /// </summary>
        float CalculateAngle(Vector3 fromDirection, Vector3 toDirection)
        {
            return Mathf.Atan2(Vector3.Dot(Vector3.up, Vector3.Cross(fromDirection, toDirection)), Vector3.Dot(fromDirection, toDirection)) * Mathf.Rad2Deg;
        }

    }
}
