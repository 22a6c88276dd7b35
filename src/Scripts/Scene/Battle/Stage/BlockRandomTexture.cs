/*
 * Gives each block a random look: optionally a random quarter-turn about y in Awake, and a random
 * material in Start.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class BlockRandomTexture : MonoBehaviour
{
    [SerializeField]
    private Material[] blocMaterials;
    [SerializeField]
    private bool randomRotation;
    Renderer rendererGO;

    private void Awake()
    {
        if (randomRotation)
        {
            this.gameObject.transform.rotation = Quaternion.Euler(0f, 90 * Random.Range(0, 4), 0f);
        }

        this.rendererGO = this.gameObject.GetComponent<Renderer>();
    }

    private void Start()
    {
        // With fewer than two materials, the renderer keeps its own material.
        if (blocMaterials.Length >= 2)
        {
            int randam = Random.Range(0, blocMaterials.Length);
            rendererGO.material = blocMaterials[randam];
        }
    }
}
