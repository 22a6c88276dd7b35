/*
 * Spins the object about y at rotateSpeed degrees per second, starting from its rotation at Start
 * and writing the local rotation each frame.
 */
using UnityEngine;

namespace App.Scene.Battle.Stage
{
    public sealed class CloudRound : MonoBehaviour
    {
        private Vector3 rotate;

        [SerializeField]
        float rotateSpeed = 2.0f;
        void Start()
        {
            this.rotate = this.transform.transform.eulerAngles;
        }

        void Update()
        {
            this.rotate.y += this.rotateSpeed * Time.deltaTime;
            this.transform.localRotation = Quaternion.Euler(this.rotate);
        }
    }
}
