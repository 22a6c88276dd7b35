/*
 * Spins the object around its Y axis at speedRotation degrees per second, scaled by frame time so
 * the speed does not depend on frame rate.
 */
using App.Api.EnumModel;
using App.Common;
using App.Manager;
using UnityEngine;

namespace App.Scene.Battle.Stage
{
    public sealed class Rotate : MonoBehaviour
    {
        [SerializeField]
        private float speedRotation;

        private Vector3 rotation;

        private void Update()
        {
            // The angles are rebuilt from the current rotation each frame, so rotation changes
            // made elsewhere are kept.
            rotation = gameObject.transform.eulerAngles;
            rotation.y += Time.deltaTime * speedRotation;
            gameObject.transform.localRotation = Quaternion.Euler(rotation);
        }
    }
}
