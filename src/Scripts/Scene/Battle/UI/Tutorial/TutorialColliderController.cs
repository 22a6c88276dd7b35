/*
 * Limits tutorial input to one action at a time by switching between three collider objects:
 * pulling the player, touching the battle skill, and touching the special skill. Awake prepares
 * the pull controller's data so its handlers are ready whenever its collider is turned on.
 */
using UnityEngine;

namespace App.Scene.Battle.UI.Tutorial
{
    
    public class TutorialColliderController : MonoBehaviour
    {
        [SerializeField] private GameObject playerPull;
        [SerializeField] private GameObject battleSkill;
        [SerializeField] private GameObject specialSkill;

        private void Awake()
        {
            playerPull.GetComponent<PullTouchUIController>().InitData();
        }
        
        private void DisableAllColliders()
        {
            playerPull.SetActive(false);
            battleSkill.SetActive(false);
            specialSkill.SetActive(false);
        }
        
        public void ActiveCollider(ActionSkip actionSkip)
        {
            // Everything is switched off first, so any ActionSkip value other than the three
            // handled here leaves no collider active.
            DisableAllColliders();
            switch (actionSkip)
            {
                case ActionSkip.PullPlayer :
                    playerPull.SetActive(true);
                    break;
                case ActionSkip.TouchBattleSkill :
                    battleSkill.SetActive(true);
                    break;
                case ActionSkip.TouchSpecialSkill :
                    specialSkill.SetActive(true);
                    break;
            }
        }
        
    }
}
