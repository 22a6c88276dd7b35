/*
 * Turns the sky cylinder steadily around Y, at two degrees per second by default.
 */
using UnityEngine;
using App.Define.Battle;
using App.Scene.Battle.SaveLoad;

namespace App.Scene.Battle.Stage
{
    public sealed class SkyCylinder : MonoBehaviour
    {
        private Vector3 rotate;

        [SerializeField]
        private float rotateSpeed = 2f;

        private void Start()
        {
            // The angles are read once here and then advanced only in this field, so any rotation
            // set elsewhere after Start is overwritten on the next Update.
            rotate = transform.transform.eulerAngles;
        }

        private void Update()
        {
            rotate.y += rotateSpeed * Time.deltaTime;
            transform.localRotation = Quaternion.Euler(rotate);
        }
    }
}
