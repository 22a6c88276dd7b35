/*
 * Warp pad that teleports a moving player to another warp on the same map during the player's
 * action, then resumes the remaining movement from there. InitData builds a key from the first two
 * underscore-separated parts of the object name and finds the map root by name up the hierarchy.
 * It then either lists every other warp whose name contains that key (random mode) or resolves the
 * warp named destTeleport. Enemy-attack warps start inactive and are switched through EnableWarp.
 * The trigger runs as a coroutine: shrink, relocate, recompute the path, grow back, resume.
 */
using System.Collections.Generic;
using App.Define;
using App.Define.Battle;
using App.Manager;
using App.Scene.Battle.Combat;
using App.Scene.Battle.Effect;
using App.Scene.Battle.UI;
using App.Scene.Battle.Unit;
using App.Util;
using UnityEngine;
using System.Collections;
using System.Linq;
using App.Common;

namespace App.Scene.Battle.Stage
{
    public sealed class Warp : MonoBehaviour
    {
        /// <summary>
        /// Seconds for each shrink step and each grow step.
        /// </summary>
        private float timeAnimation = 0.5f;

        public bool EnableWarp
        {
            get
            {
                // Reports activeSelf, so it stays true during the one-second delay after
                // disabling.
                return gameObject.activeSelf;
            }
            set
            {
                this.currentTurn = this.turnDuration;
                gameObject.GetComponent<SphereCollider>().enabled = value;
                // Emission is switched at once even when deactivation is delayed, so particles
                // stop spawning before the object hides.
                EnableEmision(this.transform, value);
                if (value)
                {
                    gameObject.SetActive(true);
                    this.InitRandomTeleportDest();
                }
                else
                {
                    StartCoroutine(this.DisableDelay(1f));
                }
            }
        }

        [SerializeField]
        private Material areaMaterial;

        private Transform mapTransform;
        /// <summary>
        /// Filled by InitRandomTeleportDest; which of these two destination fields gets used
        /// depends on randomDestination.
        /// </summary>
        private List<Warp> possibleTeleportDest;
        private string key;
        private Transform destTeleportTransform;
        public bool randomDestination;
        public string destTeleport;
         /// <summary>
         /// currentTurn is reset to this value by InitData and by the EnableWarp setter.
         /// </summary>
         public int     turnDuration;
        public bool    isEnemyAttack;
        [HideInInspector]
        public int     currentTurn;

        private void Awake()
        {
            // The collider stays off until InitData runs.
            var collider = transform.GetComponent<SphereCollider>();
            collider.enabled = false;
        }

        public void InitData()
        {
            // The name needs at least two underscore-separated parts; for example, warp_a_1 gives
            // the key warp_a.
            var name = this.transform.name.Split('_');
            key = string.Format("{0}_{1}", name[0], name[1]);
            // Climbs the parents until one is named BattleConstants.MAP, so the warp must sit
            // under that object.
            mapTransform = this.FindTargetParent(this.transform, BattleConstants.MAP);
            this.currentTurn = this.turnDuration;

            if (this.isEnemyAttack)
            {
                gameObject.SetActive(false);
            }
            else
            {
                this.InitRandomTeleportDest();
            }

            var collider = transform.GetComponent<SphereCollider>();
            // enabled here is this component's own enabled flag.
            collider.enabled = enabled;
        }

        private IEnumerator OnTriggerEnter(Collider other)
        {
           
            UnitPlayer unitPlayer = other.GetComponent<UnitPlayer>();
          
            // Only a player that is moving during an active player action is teleported, so a unit
            // that is merely standing or placed on the pad stays where it is.
            if (other.tag == Layers.Player.StringValue() && unitPlayer.movementUnit.isMoving && Singleton<MasterController>.Instance.turnsController.StartActionPlayer)
            {

                // With anti-warp the coroutine ends after showing the ability name, and the
                // player's movement is left untouched.
                if (unitPlayer.battleUnitInfo.abilitiesChecker.HasAntiWarp())
                {
                    Singleton<MasterController>.Instance.battleUIController.
                        abilityLabelController.SetRow(unitPlayer.battleUnitInfo.abilitiesChecker.
                        GetAttackAbilityInfo(Api.EnumModel.SubAbilityGroupType.anti_warp).name);
                    yield break;
                }
                
                MovementUnit movementUnit = unitPlayer.movementUnit;
                movementUnit.StopMovement(false);
                // Shrinks to one tenth of the body size and waits for the tween before relocating.
                ScaleCharacter(unitPlayer.gameObject, Vector3.one * (unitPlayer.userCharacterInfo.CharacterInfo.body_size * 0.1f));
                yield return new WaitForSeconds(timeAnimation);
                Transform teleportTo = GetDestinationTeleport();

               // Keeps the player's own height and takes only x and z from the destination.
               unitPlayer.transform.position = new Vector3(teleportTo.position.x, unitPlayer.transform.position.y, teleportTo.position.z);


                    // Recalculates the path from the new position using the distance still
                    // remaining, then hands that path to the movement unit.
                    unitPlayer.rayCastPlayer.CalculatePath(unitPlayer.transform, movementUnit.DistanceRemain);
                    movementUnit.CompleteCalculationPath(unitPlayer.transform, unitPlayer.rayCastPlayer.CastPathToArray(), true);
            
                    // Grows back to the full body size and waits before movement resumes.
                    ScaleCharacter(unitPlayer.gameObject, Vector3.one *unitPlayer.userCharacterInfo.CharacterInfo.body_size);
                    yield return new WaitForSeconds(timeAnimation);
            
                    movementUnit.PlayMovement(true, false);
                
            }
        }
        
        private void InitRandomTeleportDest()
        {
            if (randomDestination)
            {
                // Collects every warp under the map whose name contains the key, this one
                // included, which the next line removes.
                possibleTeleportDest = mapTransform.GetComponentsInChildren<Warp>().Where(x =>
                {
                    var DOMAIN = true;
                    return x.transform.name.Contains(key) == DOMAIN;
                }).ToList();
                possibleTeleportDest.Remove(gameObject.GetComponent<Warp>());
            }
            else
            {
                // First throws if no warp under the map is named exactly destTeleport.
                destTeleportTransform = mapTransform.GetComponentsInChildren<Warp>().First(x => x.transform.name == destTeleport).transform;
            }
        }
        
        private Transform GetDestinationTeleport()
        {
            // With an empty candidate list it falls back to destTeleportTransform.
            if (randomDestination && possibleTeleportDest.Count > 0)
            {
                int index = MonsumUtil.GenerateRandomNumber(0, possibleTeleportDest.Count);
                return possibleTeleportDest[index].transform;
            }
            else
            {
                return destTeleportTransform;
            }
        }

        private void ScaleCharacter(GameObject charactorGO, Vector3 scale)
        {
            Hashtable args = new Hashtable();
            args.Add("scale", scale);
            args.Add("time", timeAnimation);
            args.Add("easetype", iTween.EaseType.easeInBounce);
            iTween.ScaleTo(charactorGO, args);
        }

        /// <summary>
        /// Recursive walk up the parents by exact name match; the starting object itself counts.
        /// </summary>
        private Transform FindTargetParent(Transform target, string name)
        {
            if (target.name == name)
            {
                return target;
            }
            return this.FindTargetParent(target.parent, name);
        }

        /// <summary>
        /// Depth-first over the target and all its descendants, toggling emission on each particle
        /// system; particles already alive live out their lifetime.
        /// </summary>
        private void EnableEmision(Transform target, bool value)
        {
            for (int i = 0; i < target.childCount; ++i)
            {
                this.EnableEmision(target.GetChild(i), value);
            }

            if (target.GetComponent<ParticleSystem>() != null)
            {
                ParticleSystem.EmissionModule em = target.GetComponent<ParticleSystem>().emission;
                em.enabled = value;
            }
        }

        private IEnumerator DisableDelay(float time)
        {
            yield return new WaitForSeconds(time);
            gameObject.SetActive(false);
        }
    }
}
