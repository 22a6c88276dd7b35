/*
 * Unbreakable block that only reacts to trigger contact, with an optional collision effect and, if
 * enabled, a short shake. The collider stays off from Awake until InitData finds the pos_effects
 * child, so no trigger fires before the effect point exists.
 */
using System.Collections;
using UnityEngine;

namespace App.Scene.Battle.Stage
{
    public sealed class BlockIndestructible : MonoBehaviour
    {
        [SerializeField]
        Api.EnumModel.EffectType collisionEffectKey;
        [SerializeField]
        private bool shake;
        Transform posEffects;

        private void Awake()
        {
            this.transform.GetComponent<BoxCollider>().enabled = false;
        }

        public void InitData()
        {
            this.posEffects = ALBELORUnityEx.GetChildTransformRecursive(this.transform, "pos_effects", true);
            this.transform.GetComponent<BoxCollider>().enabled = true;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (this.collisionEffectKey != 0)
            {
                MapUtils.ShowCollisionEffect(this.posEffects, this.collisionEffectKey.ToString());

                // Shaking also requires a collision effect key.
                if (this.shake)
                {
                    this.Shake();
                }
            }
        }

        private void Shake()
        {
            Hashtable param = new Hashtable();
            // Shakes by 0.1 on x and z for 0.2 seconds through iTween.
            param.Add("amount", new Vector3(0.1f, 0f, 0.1f));
            param.Add("time", 0.2f);
            iTween.ShakePosition(this.gameObject, param);
        }
    }
}
