/*
 * Scrolls the material's vertical texture offset by -0.25 per second.
 */
using UnityEngine;

public class FireSphere : MonoBehaviour
{
    [SerializeField]
    private Material materialFire;

    private void Update()
    {
        materialFire.mainTextureOffset = new Vector2(0, Time.time * -0.25f);
    }
}
