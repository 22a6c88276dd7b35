/*
 * When a player leaves this trigger volume with no ground beneath, the player is reported as out
 * of the map through OnCharacterOutOfMap.
 */
using UnityEngine;
using App.Define;
using App.Scene.Battle.Unit;

namespace App.Scene.Battle.Stage
{
    public class StageColliderController : MonoBehaviour
    {
        private void OnTriggerExit(Collider other)
        {
            if (other.tag == Tags.Player.StringValue())
            {
                UnitPlayer player = other.GetComponent<UnitPlayer>();
                // Leaving the volume is not enough on its own: a player still standing on ground
                // stays in play.
                if (player.IsThereGround()
                    == false)
                {
                    player.OnCharacterOutOfMap();
                }
            }
        }
    }
}
