/*
 * Physics-driven map block that falls under gravity and can watch its own landing. InitData caches
 * the Rigidbody and turns gravity on, and it must run before WakeUp, which reads that cached body.
 * CheckGroundAndUpdateRayCast starts a coroutine that box-casts down from the block each frame
 * until it touches something. While the coroutine runs, IsCheckGround is true. When the block
 * lands on a Default-layer collider, the coroutine asks the active player captured at its start to
 * redo its ray cast if that player is still moving. OnDisable clears the flag, because
 * deactivation stops the coroutine before it can do so.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace App.Scene.Battle.Stage
{
    using Common = App.Common;
    public class Block : MapObject
    {
        /// <summary>
        /// Half-height of the thin box used for every ground cast, and also the amount trimmed from
        /// the cast distance.
        /// </summary>
        protected const float CHECK_GROUND_RAYCAST_SIZE_Y = .1f;
        public bool rideFlag;

        [Header("エフェクト")]
        public Api.EnumModel.EffectType moveEffectKey;
        [Header("設定")]
        public float friction = 1.0f;
        #region Private Variables
        Rigidbody rigidBodyRef;
        #endregion
        /// <summary>
        /// Hides an inherited member of the same name; it is true only while the landing coroutine
        /// is watching.
        /// </summary>
        public new bool IsCheckGround { get; private set; }

        public void InitData()
        {
            this.rigidBodyRef = GetComponent<Rigidbody>();
            this.SetGravity();
        }

        protected void SetGravity()
        {
            if (this.gameObject.GetComponent<Rigidbody>())
            {
                this.gameObject.GetComponent<Rigidbody>().useGravity = true;
            }
        }

        public void WakeUp()
        {
            // ypositionが1以上でsleeping状態の場合WakeUpする
            if (rigidBodyRef.IsSleeping())
            {
                if (this.transform.position.y >= 1f)
                {
                    rigidBodyRef.WakeUp();
                }
            }
        }

        /// <summary>
        /// Deactivating the object stops its coroutines, so the flag is cleared here; otherwise it
        /// would stay true.
        /// </summary>
        public void OnDisable()
        {
            this.IsCheckGround = false;
        }

        // プレイヤーの着地判定
        public void CheckGroundAndUpdateRayCast(Define.Battle.AttackSourceType type)
        {
            this.StartCoroutine(this.CheckGroundAndUpdateRayCastCoroutine(type));
        }

        private IEnumerator CheckGroundAndUpdateRayCastCoroutine(Define.Battle.AttackSourceType type)
        {
            // check player didn't hit with other block while the block did not destroyed with player.(walk floor).
            Unit.UnitPlayer player = Common.Singleton<MasterController>.Instance.unitsController.GetActivePlayer();
            // Player height is the capsule diameter, else the box height, else 0.6, each scaled by
            // body_size; for example, radius 0.3 with body_size 1 gives 0.6.
            float bodySize = player.userCharacterInfo.CharacterInfo.body_size;
            float playerHight;
            if (player.GetComponent<CapsuleCollider>() != null)
            {
                playerHight = player.GetComponent<CapsuleCollider>().radius * 2f * bodySize;
            }
            else if (player.GetComponent<BoxCollider>() != null)
            {
                playerHight = player.GetComponent<BoxCollider>().size.y * bodySize;
            }
            else
            {
                playerHight = 0.6f * bodySize;
            }

            // The cast footprint is 90% of the block collider. For a unit cube and the 0.6 player
            // above, the half size is 0.45 and maxDistance is 0.6 + 0.45 - 0.1 = 0.95; the box is
            // then flattened to a 0.1 half-height.
            Vector3 boxHalfSize = this.GetComponent<BoxCollider>().size * 0.5f * 0.9f;
            float maxDistance = playerHight + boxHalfSize.y - CHECK_GROUND_RAYCAST_SIZE_Y;
            boxHalfSize.y = CHECK_GROUND_RAYCAST_SIZE_Y;
            Ray ray = new Ray(this.transform.position, -this.transform.up);

            // Zero-distance hits are ignored because they overlap the block where the cast starts.
            // A positive hit on the Static layer, or on a collider tagged Ground, means the block
            // already rests on something, so no watch starts.
            RaycastHit[] hits = Physics.BoxCastAll(ray.origin, boxHalfSize, ray.direction, Quaternion.identity, maxDistance, Define.Battle.LayerConst.staticDefaultLayerMask);

            // the block hit with other block.(for example 2cube.)
            if (hits.Any(x => x.distance > 0f && (x.collider.gameObject.layer == LayerMask.NameToLayer(Define.Layers.Static.StringValue()) || x.collider.tag == Define.Tags.Ground.StringValue())))
            {
                yield break;
            }

            this.IsCheckGround = true;
            while (true)
            {
                ray = new Ray(this.transform.position, -this.transform.up);
                RaycastHit hit;
                // Any hit ends the loop. Only a Default-layer hit falls through to the player
                // update below; hits on other layers exit without it. Without a hit, the cast
                // repeats at the end of each frame.
                if (Physics.BoxCast(ray.origin, boxHalfSize, ray.direction, out hit, Quaternion.identity, maxDistance, Define.Battle.LayerConst.staticDefaultLayerMask))
                {
                    if (hit.collider.gameObject.layer == LayerMask.NameToLayer(Define.Layers.Default.StringValue()))
                    {
                        this.IsCheckGround = false;
                        break;
                    }
                    else
                    {
                        this.IsCheckGround = false;
                        yield break;
                    }
                }
                yield return new WaitForEndOfFrame();
            }
            // プレイヤーの移動が終わってなかった場合
            if (!player.movementUnit.isMovementComplete)
            {
                player.UpdateRayCast(type);
            }
        }
    }
}
