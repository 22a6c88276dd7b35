/*
 * Stores an effect's scale factor; InitSize returns its reciprocal.
 */
using UnityEngine;

public class EffectSize : MonoBehaviour
{
    public float currentSize = 1f;
    public float InitSize
    {
        get { return 1f / currentSize; }
    }
}
