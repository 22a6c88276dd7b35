/*
 * Decorates a stage spot with a plant. On Start it rolls probabilityShow, and if nothing but
 * ground overlaps the spot it instantiates the plant prefab as a child with a random scale.
 */
using UnityEngine;
using App.Util;
using App.Common;
using App.Define;

public class RandomPlan : MonoBehaviour
{
    [SerializeField]
    private GameObject prefabPlant;

    [Range(0, 100)]
    [SerializeField]
    private int probabilityShow;

    [Range(0.25f, 1.0f)]
    [SerializeField]
    private float minSize;

    private void Start()
    {
        // && short-circuits, so the overlap test runs only when the roll succeeds.
        if (RandomUtil.GenerateRandomBool(probabilityShow) && !IsThereOtherObject())
        {
            GameObject plant = (GameObject)Instantiate(prefabPlant, transform.position, Quaternion.identity);
            plant.transform.parent = transform;
            // Multiplies the prefab's scale by a factor between minSize and 1; for example,
            // minSize 0.5 gives between half and full size.
            plant.transform.localScale *= UnityEngine.Random.Range(minSize, 1f);
        }
    }

    private bool IsThereOtherObject()
    {
        // The box is a one-unit cube (half extents 0.5) centred here, and any collider in it not
        // tagged Ground counts as blocking.
        Collider[] cols = Physics.OverlapBox(transform.position, Vector3.one * 0.5f);
        for (int i = 0; i < cols.Length; i++)
        {
            if (cols[i].tag != Tags.Ground.StringValue())
            {
                return true;
            }
        }
        return false;
    }
}
