/*
 * Pickup item that scales in with an elastic pop when it starts, and that acts when a player
 * touches its trigger. PickUpGenerator instantiates it and calls InitData to set its kind and
 * amount. For hp, value goes to UpdateHitPoints; mp and skill_recover change no stats here. The
 * pick effect spawns on every player touch, whatever the kind.
 */
namespace App.Scene.Battle.Stage
{
    using System.Collections;
    using App.Common;
    using App.Define;
    using App.Manager;
    using App.Scene.Battle.Unit;
    using UnityEngine;
    using App.Scene.Battle;
    using App.Api.EnumModel;

    public class PickUp : MonoBehaviour
    {
        public PickType pickType;

        public int value;

        private void Start()
        {
            SpawnEffect();
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.tag == Tags.Player.StringValue())
            {
                UnitPlayer player = other.GetComponent<UnitPlayer>();
                switch (pickType)
                {
                    case PickType.hp:
                        player.battleUnitInfo.UpdateHitPoints(value);
                        break;

                    case PickType.mp:
                        break;

                    case PickType.skill_recover:
                        break;
                }

                Singleton<EffectManager>.Instance.Spawn(EffectType.general_pick_item.ToString(), this.transform.position, 1);
            }
        }

        public void InitData(PickType pickType, int value)
        {
            this.pickType = pickType;
            this.value = value;
        }

        private void DestroyPickObject()
        {
            // Clears the generator's flag so CheckGeneratePickObject may roll again, then destroys
            // the item; this needs the item to sit under a PickUpGenerator.
            this.transform.GetComponentInParent<PickUpGenerator>().alreadySpawn = false;
            Destroy(this.gameObject);
        }

        private void SpawnEffect()
        {
            Hashtable args = new Hashtable();
            args.Add("time", 1.0f);
            // ScaleFrom animates from one tenth of the current scale back up to the current scale
            // over one second.
            args.Add("scale", Vector3.one * 0.1f);
            args.Add("easetype", iTween.EaseType.easeOutElastic);
            iTween.ScaleFrom(gameObject, args);
        }
    }
}
