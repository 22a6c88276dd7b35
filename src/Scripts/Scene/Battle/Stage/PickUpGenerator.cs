/*
 * Rolls a chance to place one pickup item under itself, with at most one present at a time.
 * CheckGeneratePickObject loads a prefab named after pickType from the pick-objects resource
 * folder, instantiates it, passes it the type and value and parents it here. alreadySpawn stays
 * true until the item clears it as it is destroyed.
 */
using App.Common;
using App.Define;

namespace App.Scene.Battle.Stage
{
    using App.Define.Resource;
    using UnityEngine;

    public sealed class PickUpGenerator : MonoBehaviour
    {
        [Header("設定")]
        public PickType pickType;

        [Range(0, 100)]
        public float spawnProbability;

        public int value;

        [SerializeField]
        private App.Api.EnumModel.EffectType pickEffect;

        public bool alreadySpawn { get; set; }

        private void Awake()
        {
            alreadySpawn = false;
        }

        public void CheckGeneratePickObject()
        {
            if (alreadySpawn)
            {
                return;
            }
            // Random.Range with floats includes both ends. With spawnProbability 30, a roll of
            // 29.5 spawns and 30.2 does not; 100 always spawns, and 0 spawns only on an exact 0
            // roll.
            var random = Random.Range(0f, 100f);
            if (random <= spawnProbability)
            {
                GameObject prefab = Resources.Load(PrefabDirectoryPath.PickObjects.StringValue() + pickType.ToString()) as GameObject;
                GameObject pickObj = (GameObject)Instantiate(prefab, transform.position, Quaternion.identity);
                pickObj.GetComponent<PickUp>().InitData(pickType, value);
                pickObj.transform.parent = transform;
                // Reapplies the prefab's own local offset, which now counts relative to this
                // generator.
                pickObj.transform.localPosition = prefab.transform.localPosition;
                alreadySpawn = true;
            }
        }
    }
}
