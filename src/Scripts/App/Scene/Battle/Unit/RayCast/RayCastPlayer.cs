/*
 * Predicts the path a player unit slides along. Starting from its position and facing, it casts a
 * sphere or box of the unit's collider size, bounces off what it hits, and records each corner
 * point and each struck collider with the distance travelled so far. CalculatePath loops until the
 * length runs out or nothing is hit. CastRayCast picks the cast shape from the battle config, and
 * RaycastNatural turns each hit into a new ray. Against enemies, IsGetOriginalPosAngle and
 * GetOriginalReflectDirection can replace the mirror bounce with a fixed direction controlled by
 * config angles.
 */
using App.Api.DomainModel;
using App.Define.Battle;
using UnityEngine;
using System.Collections.Generic;
using App.Common;
using System.Linq;
using App.Scene.Battle.Controller;
using App.Scene.Battle.Stage;
using App.Define.Resource;

namespace App.Scene.Battle.Unit.RayCast
{
    /// <summary>
    /// Raycast, using for player movement
    /// </summary>
    public sealed class RayCastPlayer : RayCastBase
    {
        /// <summary>
        /// These config angles are read in the constructor. angleArea sets the sideways offset of
        /// the fixed enemy bounce, and a negative value turns that bounce off. angleEnable is the
        /// width of the wedge on an enemy where it applies. angleDisable is the bounce-back angle
        /// at or below which it never applies.
        /// </summary>
        float angleArea;
        float angleEnable;
        float angleDisable;

        /// <summary>
        /// Only one of radiusCollider and boxHalfSize is set, depending on the collider found, and
        /// the other stays zero. CastRayCast picks its shape from the config, not from which of
        /// these was set.
        /// </summary>
        float radiusCollider;
        float bodySize;
        Vector3 boxHalfSize;

        UnitPlayer unitPlayer;

        MasterController masterController;

        /// <summary>
        /// Reads body size and collider dimensions from the player object once. The player must
        /// carry a UnitPlayer component, because its character info is read here.
        /// </summary>
        public RayCastPlayer(bool goThroughEnemies, Transform player)
        {
            unitPlayer = player.GetComponent<UnitPlayer>();

            specialForward = Vector3.zero;
            GoThroughEnemies = goThroughEnemies;

            ray = new Ray();
            naturalReflection = Vector3.zero;
            pathPositionsList = new List<Vector3>();
            // Starts with the mask that leaves out end walls. CalculatePath casts against end
            // walls in a separate pass.
            layerMask = LayerConst.allBattleLayerMaskWithoutEndWall;

            bodySize = unitPlayer.userCharacterInfo.CharacterInfo.body_size;
            hitMovementList = new HitMovementList(player);

            masterController = Singleton<MasterController>.Instance;

            //半円角度
            angleArea = masterController.battleGameConfig.inductionRaycastDirection;
            //半分の底面積内の反射できる位置
            angleEnable = masterController.battleGameConfig.inductionRaycastEnableAngle;
            //半分の底面積内の反射できない位置
            angleDisable = masterController.battleGameConfig.inductionRaycastDisableAngle;

            // A capsule radius is stored unscaled and multiplied by bodySize at cast time, while a
            // box half size is scaled here. With neither collider, a radius of 0.3 is assumed. For
            // example, box size (0.5,0.7,0.5) with body size 2 gives a half size of (0.5,0.7,0.5).
            if (player.GetComponent<CapsuleCollider>() != null)
            {
                radiusCollider = player.GetComponent<CapsuleCollider>().radius;
            }
            else if (player.GetComponent<BoxCollider>() != null)
            {
                boxHalfSize = this.unitPlayer.GetComponent<BoxCollider>().size * 0.5f * bodySize;
            }
            else
            {
                radiusCollider = 0.3f;
            }
        }

        /// <summary>
        /// Hit movement list.
        /// </summary>
        /// <value>The hit movement list.</value>
        public HitMovementList hitMovementList { get; set; }

        /// <summary>
        /// SpecialForward
        /// </summary>
        /// <value>The special forward.</value>
        public Vector3 specialForward { get; set; }

        /// <summary>
        /// Values the collider not penetrate ability.
        /// </summary>
        /// <value><c>true</c> if value collider not penetrate ability; otherwise, <c>false</c>.</value>
        public bool GoThroughEnemies { get; set; }

        /// <summary>
        /// パスを計算
        /// </summary>
        /// <param name="transform">Transform.</param>
        /// <param name="lenght">Lenght.</param>
        public void CalculatePath(Transform transform, float lenght)
        {
            // Each call starts over: the distance travelled, the hit list and the path points are
            // all cleared.
            lenghtMoved = 0;
            hitMovementList.Clear();
            InitData();

            // Direction is chosen in this order: a non-zero specialForward, then the transform's
            // own forward for an object with ArrowMovement, then the unit's PlayerForward. If none
            // applies, the ray keeps the direction left by the previous call.
            ray.origin = transform.position;
            if (specialForward != Vector3.zero)
            {
                ray.direction = specialForward;
            }
            else if (transform.GetComponent<ArrowMovement>() != null)
            {
                ray.direction = transform.forward;
            }
            else if (this.unitPlayer != null)
            {
                ray.direction = unitPlayer.PlayerForward;
            }
            // The start position is always the first path point.
            pathPositionsList.Add(transform.position);

            // Each pass casts from the current ray, takes the nearest hit and bounces there. The
            // loop ends when the length is used up or nothing is hit.
            while (lenght > 0)
            {
                RaycastHit objectHit, endWallHit;

                List<RaycastHit> listHit = new List<RaycastHit>();
                // End walls are cast in their own pass, separate from everything else, and the two
                // hits are then compared by distance.
                if (CastRayCast(out objectHit, lenght, LayerConst.allBattleLayerMaskWithoutEndWall))
                {
                    listHit.Add(objectHit);
                }
                if (CastRayCast(out endWallHit, lenght, LayerConst.endWallLayerMask))
                {
                    listHit.Add(endWallHit);
                }

                if (listHit.Count() == 0)
                {
                    break;
                }

                // Keeps only the nearest hit. If both hits are at exactly the same distance, both
                // stay, and each one below bounces the ray in turn.
                if (listHit.Count() > 1)
                {
                    var min = listHit.Min(x => x.distance);
                    listHit = listHit.Where(x => x.distance <= min).ToList();
                }

                RaycastHit hitResult = listHit.First();

                // lenghtMoved adds up the raw hit distances and is stored with each hit as how far
                // along the path it happened.
                lenghtMoved += hitResult.distance;

                // At least 0.01 is taken from the remaining length on each pass, so a hit at
                // distance zero still counts down and the loop ends. For example, length 5 with a
                // hit at 0 leaves 4.99.
                lenght -= Mathf.Clamp(hitResult.distance, 0.01f, 99);

                //当たったオブジェクトのリストを作る
                listHit.ForEach(x =>
                        {
                            hit = x;
                            RaycastNatural();
                            // Stores, with each hit, the offset from the contact point to the
                            // struck collider's centre, flattened onto the ground plane.
                            Vector3 tempPos = x.collider.transform.position- x.point;
                            tempPos.y = 0;
                            hitMovementList.Add (lenghtMoved, x.collider, tempPos);
                        });
            }
            // Whatever length is left after the last bounce becomes the final straight segment.
            LastRayCast(lenght);
        }

        /// <summary>
        /// Casts the player's collider shape along the current ray. When the config chooses cube,
        /// it casts a box, rotated with the player only if colliderRotates is set. Otherwise it
        /// casts a sphere whose radius is the collider radius times body size. The out parameter
        /// hides the hit field, so the caller decides which result to keep.
        /// </summary>
        private bool CastRayCast(out RaycastHit hit, float lenght, int layerMask)
        {
            bool isHit;
            if (this.masterController.battleGameConfig.collidertypePlayer == ColliderType.cube)
            {
                isHit = Physics.BoxCast(ray.origin,
                    this.boxHalfSize,
                    ray.direction,
                    out hit,
                    masterController.battleGameConfig.colliderRotates ? unitPlayer.PlayerTransformRotation.rotation : Quaternion.identity,
                    lenght,
                    layerMask);
            }
            else
            {
                isHit = Physics.SphereCast(ray, radiusCollider * bodySize, out hit, lenght, layerMask);
            }
            return isHit;
        }

        /// <summary>
        /// 自然なレイを発射する
        /// </summary>
        private void RaycastNatural()
        {
            //貫通する必要がある場合
            if (hit.transform.tag == BattleConstants.PLAYER_TAG
                || (hit.transform.tag == BattleConstants.ENEMY_TAG
                    && GoThroughEnemies))
            {
                // Other players, and enemies when GoThroughEnemies is set, do not bend the path.
                // The ray keeps its direction and restarts at the hit distance.
                naturalReflection = ray.direction;
                newOrigin = ray.origin + ray.direction.normalized * hit.distance;
            }
            else
            {
                // An enemy hit inside the wedge tested by IsGetOriginalPosAngle, with angleArea
                // not negative, takes the fixed direction from GetOriginalReflectDirection. Every
                // other hit mirrors about the surface normal.
                if (hit.transform.tag == BattleConstants.ENEMY_TAG
                    && angleArea >= 0
                    && IsGetOriginalPosAngle())
                {
                    naturalReflection = GetOriginalReflectDirection();
                }
                else
                {
                    naturalReflection = Vector3.Reflect(ray.direction, hit.normal);
                }
                // The vertical part is dropped so the path stays flat, and the result is not
                // normalised again.
                naturalReflection.y = 0;
                // The new origin is where the cast shape's centre was at contact, not the contact
                // point itself.
                newOrigin = ray.origin + ray.direction.normalized * hit.distance;
            }

            //弾道のリストに追加
            pathPositionsList.Add(newOrigin);

            //RayCastを設定
            ray.origin = newOrigin;
            ray.direction = naturalReflection;
        }

        /// <summary>
        /// Decides whether an enemy hit uses the fixed bounce. It first rejects bounces that send
        /// the ray back too close to where it came from. It then checks that the hit point lies in
        /// the wedge, around the enemy's centre, that faces the side the normal points to.
        /// </summary>
        private bool IsGetOriginalPosAngle()
        {
            var enemyPos = hit.collider.transform.position;

            var rayDirection = ray.origin - enemyPos;
            float angle = Vector3.Angle(Vector3.forward, rayDirection);

            // This is the angle between the reversed incoming direction and the mirror bounce. A
            // head-on hit gives 0, so it is rejected for any angleDisable of 0 or more.
            float angleInverse = Vector3.Angle(-ray.direction, Vector3.Reflect(ray.direction, hit.normal));
            if (angleInverse <= angleDisable)//反射できない角度
            {
                return false;
            }

            float slope, intercept, slopeOpposite, interceptOpposite;
            // A normal leaning more to z than to x means a front or back face. Each boundary is a
            // line z = slope*x + intercept through the enemy's centre. With angleEnable 90 the
            // slope is tan 45 = 1, so for a +z normal the hit must satisfy z - cz >= |x - cx|, a
            // 90-degree wedge.
            if (Mathf.Abs(hit.normal.x) < Mathf.Abs(hit.normal.z))
            {
                slope = Mathf.Tan((90 - angleEnable / 2f) * Mathf.Deg2Rad);

                intercept = enemyPos.z - slope * enemyPos.x;
                slopeOpposite = -slope;
                interceptOpposite = enemyPos.z - slopeOpposite * enemyPos.x;

                if (hit.normal.z > 0)
                {
                    if (hit.point.z >= slope * hit.point.x + intercept && hit.point.z >= slopeOpposite * hit.point.x + interceptOpposite)
                    {
                        return true;
                    }
                }
                else
                {
                    if (hit.point.z <= slope * hit.point.x + intercept && hit.point.z <= slopeOpposite * hit.point.x + interceptOpposite)
                    {
                        return true;
                    }
                }
            }
            else
            {
                // For left and right faces the lines sit angleEnable/2 from the x axis. With
                // angleEnable 60, a +x normal needs |z - cz| <= about 0.577 * (x - cx).
                slope = Mathf.Tan(angleEnable / 2f * Mathf.Deg2Rad);

                intercept = enemyPos.z - slope * enemyPos.x;
                slopeOpposite = -slope;
                interceptOpposite = enemyPos.z - slopeOpposite * enemyPos.x;

                if (hit.normal.x > 0)
                {
                    if (hit.point.z <= slope * hit.point.x + intercept && hit.point.z >= slopeOpposite * hit.point.x + interceptOpposite)
                    {
                        return true;
                    }
                }
                else
                {
                    if (hit.point.z >= slope * hit.point.x + intercept && hit.point.z <= slopeOpposite * hit.point.x + interceptOpposite)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Builds the fixed bounce from the axis the normal leans toward most, plus a sideways part
        /// of angleArea/100 in the direction the ray was already crossing that axis. A sideways
        /// component of exactly zero counts as negative. For example, normal (0,0,-1), a ray moving
        /// toward +x and angleArea 50 give (0.5,0,-1), which is not normalised.
        /// </summary>
        private Vector3 GetOriginalReflectDirection()
        {
            Vector3 direction = Vector3.zero;
            float devide = 100f;

            if (Mathf.Abs(hit.normal.x) < Mathf.Abs(hit.normal.z))
            {
                direction = hit.normal.z > 0 ? Vector3.forward : Vector3.back;
                if (ray.direction.x > 0)
                {
                    direction.x += angleArea / devide;
                }
                else
                {
                    direction.x -= angleArea / devide;
                }
            }
            else
            {
                direction = hit.normal.x > 0 ? Vector3.right : Vector3.left;
                if (ray.direction.z > 0)
                {
                    direction.z += angleArea / devide;
                }
                else
                {
                    direction.z -= angleArea / devide;
                }
            }

            return direction;
        }
    }
}
