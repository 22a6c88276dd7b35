/*
 * Stage trap that either sets off on a player or is cleared by a player with a clear-trap ability.
 * Awake turns the box collider off so nothing triggers before InitData, which runs the base init,
 * registers the trap with the map manager, caches the animator and child particle system and then
 * turns the collider on. A clearing player makes Dead hide the trap and show the ability name.
 * Otherwise the trap plays its effect and show animation and passes the contact to
 * OnTriggerEnterCall. Restore reactivates a cleared trap.
 */
using App.Common;
using App.Define;
using App.Define.Battle;
using UnityEngine;
using App.Manager;
using App.Api.EnumModel;
using App.Api.DomainModel;
using App.Scene.Battle.Unit;

namespace App.Scene.Battle.Stage
{
    public sealed class Trap : BlockDamage
    {
        private Animator animator;
        private ParticleSystem effect;
        /// <summary>
        /// The last player that passed the collision check; Dead uses it to look up the ability
        /// that cleared the trap.
        /// </summary>
        private UnitPlayer lastPlayerContact;

        private void Awake()
        {
            var collider = transform.GetComponent<BoxCollider>();
            collider.enabled = false;
        }

        public void InitData()
        {
            base.InitData();
            this.SetObjectId();

            animator = gameObject.GetComponent<Animator>();
            effect = transform.GetComponentInChildren<ParticleSystem>();

            var collider = transform.GetComponent<BoxCollider>();
            collider.enabled = true;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (AllowCollision(other))
            {
                lastPlayerContact = other.GetComponent<UnitPlayer>();

                if (lastPlayerContact.battleUnitInfo.abilitiesChecker.HasClearTrap())
                {
                    this.Dead();
                }
                else
                {
                    ShowEffect();

                    // A trap without an Animator only plays its particle effect.
                    if (animator != null)
                        ShowTrap();

                    OnTriggerEnterCall(other);
                }
            }
        }

        public override void Dead(UnitType unitType = UnitType.Player)
        {
            base.Dead(unitType);

            // With no contact recorded, no ability label is shown, but the destroy effect still
            // spawns.
            if (lastPlayerContact != null)
            {
                AbilityInfo attackAbility = lastPlayerContact.battleUnitInfo.abilitiesChecker.GetAttackAbilityInfo(SubAbilityGroupType.clear_trap);
                if (attackAbility != null)
                {
                    MasterController.Instance.battleUIController.abilityLabelController.SetRow(attackAbility.name);
                }
            }
            Singleton<EffectManager>.Instance.Spawn(EffectType.general_destroy.ToString(), this.transform.position, 1);
            // Deactivating stops further triggers until Restore turns the object back on.
            this.gameObject.SetActive(false);
        }

        public override void Restore()
        {
            base.Restore();
            this.gameObject.SetActive(true);
        }

        private void ShowEffect()
        {
            // Passing true also plays child particle systems.
            effect.Play(true);
        }

        private void ShowTrap()
        {
            animator.SetTrigger("show");
        }
    }
}
