/*
 * Base component for battle units that reads, switches and adds the unit's collider. InitDataBase
 * derives a radius from a capsule or mesh collider scaled by the object's x scale. EnableCollider
 * and IsColliderEnable look at capsule, mesh and box colliders. SetMeshCollider adds a trigger
 * capsule or box, or a convex mesh loaded from Resources. Damage and Dead are empty virtual hooks
 * for subclasses to override.
 */
using App.Api.DomainModel;
using App.Common;
using App.Define.Battle;
using UnityEngine;

namespace App.Scene.Battle.Unit
{
    /// <summary>
    /// Unit base.
    /// </summary>
    public abstract class UnitBase : MonoBehaviour
    {
        public UnitAnimationController unitAnimatorController;

        public float colliderRadius { get; set; }

        public int battleId { get; set; }

        public void InitDataBase()
        {
            if (transform.GetComponent<CapsuleCollider>() != null)
            {
                // For example, capsule radius 0.3 at x scale 2 gives 0.6. A mesh collider gives
                // half the x scale. With neither, the radius keeps its previous value.
                colliderRadius = transform.GetComponent<CapsuleCollider>().radius * transform.localScale.x;
            }
            else if(transform.GetComponent<MeshCollider>() != null)
            {
                colliderRadius = transform.localScale.x *0.5f;
            }
        }

        public virtual void Damage(int damage, DamageColor damageColor)
        {
            
        }

        public virtual void Dead()
        {
        }

        /// <summary>
        /// Only the first collider type found is switched, checked as capsule, then mesh, then box.
        /// An object with none is left unchanged.
        /// </summary>
        protected void EnableCollider(bool value)
        {
            if (this.gameObject.GetComponent<CapsuleCollider>() != null)
            {
                this.gameObject.GetComponent<CapsuleCollider>().enabled = value;
            }
            else if (this.gameObject.GetComponent<MeshCollider>() != null)
            {
                this.gameObject.GetComponent<MeshCollider>().enabled = value;
            }
            else if (this.gameObject.GetComponent<BoxCollider>() != null)
            {
                this.gameObject.GetComponent<BoxCollider>().enabled = value;
            }
        }

        public bool IsColliderEnable()
        {
            // True if any of the three collider types is present and enabled.
            return this.gameObject.GetComponent<CapsuleCollider>() != null && this.gameObject.GetComponent<CapsuleCollider>().enabled
                   || this.gameObject.GetComponent<MeshCollider>() != null && this.gameObject.GetComponent<MeshCollider>().enabled
                   || this.gameObject.GetComponent<BoxCollider>() != null && this.gameObject.GetComponent<BoxCollider>().enabled;
        }


        protected void SetMeshCollider(ColliderType colliderType)
        {
            // Adds a new collider on each call without removing existing ones.
            switch (colliderType)
            {
                case ColliderType.capsule:
                    CapsuleCollider capsuleCollider = gameObject.AddComponent<CapsuleCollider>();
                    capsuleCollider.radius = 0.3f;
                    capsuleCollider.height = 0.7f;
                    capsuleCollider.isTrigger = true;
                    break;

                case ColliderType.cube:
                    var boxCollider = gameObject.AddComponent<BoxCollider>();
                    boxCollider.size = new Vector3(0.5f, 0.7f, 0.5f);
                    boxCollider.isTrigger = true;
                    break;

                default:
                    // Any other type names a prefab under Model/ in Resources. That prefab must
                    // exist and have a MeshFilter, and its mesh becomes a convex collider that is
                    // not set as a trigger.
                    string objPath = string.Format("Model/{0}", colliderType);
                    GameObject modelObj = Resources.Load(objPath) as GameObject;

                    MeshCollider meshCollider = gameObject.AddComponent<MeshCollider>();
                    meshCollider.convex = true;
                    meshCollider.sharedMesh = modelObj.GetComponent<MeshFilter>().sharedMesh;
                    break;
            }
        }
    }
}
