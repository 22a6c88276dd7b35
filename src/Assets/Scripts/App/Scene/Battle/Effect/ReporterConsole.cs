/*
 * A MonoBehaviour that exposes a reporterPrefab field to the Inspector.
 */
using UnityEngine;

public class ReporterConsole : MonoBehaviour
{
    [SerializeField]
    private GameObject reporterPrefab;

    void Start()
    {
    }
}
