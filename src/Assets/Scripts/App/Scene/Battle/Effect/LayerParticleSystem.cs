/*
 * On Start, puts every particle system in this hierarchy on one sorting layer and sorting order.
 * It also moves those objects to the regular layer of the same name.
 */
using UnityEngine;

namespace App.Scene.Battle.Effect
{
    /// <summary>
    /// Layer particle sys.
    /// </summary>
    public sealed class LayerParticleSystem : MonoBehaviour
    {
        [SerializeField]
        private string layerName;

        [SerializeField]
        private int depth;
        private void Start()
        {
            SetLayerRecursevely(gameObject);
        }

        public void SetLayerRecursevely(GameObject objectToApply)
        {
            for (int i = 0; i < objectToApply.transform.childCount; i++)
            {
                SetLayerRecursevely(objectToApply.transform.GetChild(i).gameObject);
            }
            if (objectToApply.GetComponent<ParticleSystem>() != null)
            {
                objectToApply.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = layerName;
                objectToApply.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = depth;
                // layerName must name both a sorting layer and a regular layer. Objects without a
                // ParticleSystem keep their layer.
                objectToApply.layer = LayerMask.NameToLayer(layerName);
            }
        }
    }
}
