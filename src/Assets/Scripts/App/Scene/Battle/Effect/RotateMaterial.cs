/*
 * Sets the target material's vertical texture offset to game time times speed_rotation. With the
 * default 0.2, y reaches 1.0 after 5 s.
 */
using UnityEngine;

namespace App.Scene.Battle.Effect
{
    /// <summary>
    /// Rotate material.
    /// </summary>
    public sealed class RotateMaterial : MonoBehaviour
    {
        [SerializeField]
        private Material target_material;

        [SerializeField]
        private float speed_rotation = 0.2f;
        
        private void Update()
        {
            target_material.mainTextureOffset = new Vector2(0, Time.time * speed_rotation);
        }
    }
}
