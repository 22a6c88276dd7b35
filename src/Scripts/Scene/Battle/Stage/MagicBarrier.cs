/*
 * Damaging barrier block drawn by an attribute-specific particle effect instead of its mesh.
 * InitData loads and stretches that effect, and enemy-made barriers start inactive until
 * EnableBarrier turns them on. When a moving player enters during their action, an anti-barrier
 * ability cancels the contact with a label and a brief effect. Otherwise, a selected
 * s_break_barrier skill raises the player's hate and switches the barrier off, and the usual block
 * damage is applied either way. EnableBarrier toggles the collider and particle emission together
 * and delays deactivation so the particles can fade.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace App.Scene.Battle.Stage
{
    using Common = App.Common;
    public sealed class MagicBarrier : BlockDamage
    {
        /// <summary>
        /// currentTurn is reset to this value by InitData and by every EnableBarrier assignment.
        /// </summary>
        public int turnDuration;
        public bool isEnemyAttack;

        [HideInInspector]
        public int currentTurn;
        bool isAntiEffect;

        /// <summary>
        /// Barrier height; values above 1 stretch the collider and the effect upward.
        /// </summary>
        [Header("Barrier 設定")]
        public float height = 1f;

        public bool EnableBarrier
        {
            get
            {
                // Reports whether the object is active, not whether the collider is on; during the
                // one-second disable delay it still reads true.
                return this.gameObject.activeSelf;
            }

            set
            {
                this.currentTurn = this.turnDuration;

                this.gameObject.GetComponent<BoxCollider>().enabled = value;
                this.EnableEmision(this.transform, value);

                if (value)
                {
                    this.gameObject.SetActive(true);
                }
                else if (this.gameObject.activeInHierarchy)
                {
                    // Coroutines cannot start on an inactive object, so an already hidden barrier
                    // is left as it is. Otherwise the object stays up for one second with emission
                    // off so the particles can fade.
                    this.StartCoroutine(this.DisableDelay(1f));
                }
            }
        }

        private void Awake()
        {
            // Keeps triggers off until InitData has resized the collider.
            this.transform.GetComponent<BoxCollider>().enabled = false;
        }

        /// <summary>
        /// Hides BlockDamage.InitData: the object id is set first, then the base setup runs with 0
        /// battle HP.
        /// </summary>
        public new void InitData()
        {
            this.SetObjectId();
            base.InitData();

            this.gameObject.GetComponent<MeshRenderer>().enabled = false;
            this.LoadEffect();

            this.currentTurn = this.turnDuration;

            if (this.isEnemyAttack)
            {
                // Enemy barriers stay hidden until EnableBarrier is set; the collider is still
                // enabled below so it works once they are shown.
                this.gameObject.SetActive(false);
            }

            this.transform.GetComponent<BoxCollider>().enabled = true;
        }

        void OnTriggerEnter(Collider other)
        {
            if (this.AllowCollision(other))
            {
                var targetPlayer = other.GetComponent<Unit.UnitPlayer>();
                // The anti-barrier ability voids the contact entirely: no break and no damage.
                if (targetPlayer != null && targetPlayer.battleUnitInfo.abilitiesChecker.HasAntiMagicBarrier())
                {
                    var antiBarrierAbility = targetPlayer.battleUnitInfo.abilitiesChecker.GetAttackAbilityInfo(Api.EnumModel.SubAbilityGroupType.anti_magical_barrier);
                    if (antiBarrierAbility != null)
                    {
                        Common.Singleton<MasterController>.Instance.battleUIController.abilityLabelController.SetRow(antiBarrierAbility.name);
                    }

                    this.StartCoroutine(this.ShowAntiEffect(targetPlayer.graphicController.unitEffects.center));
                    return;
                }

                var weapons = targetPlayer.battleUnitInfo.battleSkills;
                // Only the first skill with this key counts, and only when it is selected.
                var barrier = weapons.FirstOrDefault(x => x.battleSkillInfo.battle_skill_key == "s_break_barrier");
                if (barrier != null)
                {
                    if (barrier.isSelected)
                    {
                        targetPlayer.battleUnitInfo.hateChecker.IncrementHateCount(Combat.HateTypes.BreakAbility);
                        // The barrier starts switching off, but the damage below still applies in
                        // this same contact.
                        this.EnableBarrier = false;
                    }
                }

                this.OnTriggerEnterCall(other);
            }
        }

        private void LoadEffect()
        {
            if (this.attributeType != Api.EnumModel.AttributeType.none)
            {
                // The effect path is the barrier directory plus the attribute name plus
                // "_barrier", so fire gives a path ending in fire_barrier; attribute none loads
                // nothing.
                UnityEngine.Object obj = Resources.Load(Define.Resource.PrefabDirectoryPath.EffectBarrier.StringValue() + this.attributeType.ToString() + "_barrier");
                GameObject effects = Object.Instantiate(obj, this.transform.position, ((GameObject)obj).transform.localRotation) as GameObject;
                effects.transform.parent = this.transform;
                // Keeps the prefab's local offset relative to the barrier.
                effects.transform.localPosition = ((GameObject)obj).transform.localPosition;
                if (this.height > 1f)
                {
                    var box = this.transform.GetComponent<BoxCollider>();
                    // The collider grows by height - 1 and its centre rises by half that, so the
                    // bottom stays put: height 3 on a 1-high box centred at 0 gives size 3 and
                    // centre 1, spanning -0.5 to 2.5.
                    box.size = new Vector3(box.size.x, box.size.y + (this.height - 1f), box.size.z);
                    box.center = new Vector3(box.center.x, box.center.y + ((this.height - 1f)*0.5f), box.center.z);

                    // Each attribute stretches its particles differently; attributes not listed
                    // here only get the taller collider.
                    if (this.attributeType == Api.EnumModel.AttributeType.fire)
                    {
                        foreach (var ps in this.transform.GetComponentsInChildren<ParticleSystem>())
                        {
                            ps.startSpeed += this.height - 1f;
                        }
                    }
                    else if (this.attributeType == Api.EnumModel.AttributeType.water)
                    {
                        var particleSystemRenderer = this.transform.GetComponentInChildren<ParticleSystemRenderer>();
                        particleSystemRenderer.lengthScale += (this.height - 1f) * .5f;
                    }
                    else if (this.attributeType == Api.EnumModel.AttributeType.tree)
                    {
                        var trnsfrom = ALBELORUnityEx.GetChildTransformRecursive(this.transform, "height", true);
                        // Sets the child's world y to exactly height, since y + (height - y) =
                        // height.
                        trnsfrom.position = new Vector3(trnsfrom.position.x, trnsfrom.position.y + (this.height - trnsfrom.position.y), trnsfrom.position.z);
                    }
                    else if (this.attributeType == Api.EnumModel.AttributeType.thunder)
                    {
                        Transform tf01 = ALBELORUnityEx.GetChildTransformRecursive(this.transform, "Electricity", true);
                        tf01.position = new Vector3(tf01.position.x, tf01.position.y + (this.height - tf01.position.y), tf01.position.z);
                        Transform tf02 = ALBELORUnityEx.GetChildTransformRecursive(this.transform, "lightning", true);
                        tf02.position = new Vector3(tf02.position.x, tf02.position.y + (this.height - tf02.position.y), tf02.position.z);
                        tf02.GetComponent<ParticleSystemRenderer>().lengthScale += (this.height - 1f) * .5f;
                        // Thunder raises both children to world y = height, lengthens the
                        // lightning by half the extra height and enlarges its particle start size
                        // by a quarter of it.
                        tf02.GetComponent<ParticleSystem>().startSize += (this.height - 1f) * .25f;
                    }
                    else if (this.attributeType == Api.EnumModel.AttributeType.light)
                    {
                        var psr = ALBELORUnityEx.GetChildTransformRecursive(this.transform, "light_barrier(Clone)", true);
                        // Looks up the instantiated child by its Unity "(Clone)" name; light adds
                        // twice the extra height to lengthScale, and darkness adds three times.
                        psr.GetComponent<ParticleSystemRenderer>().lengthScale += (this.height - 1f) * 2f;
                    }
                    else if (this.attributeType == Api.EnumModel.AttributeType.darkness)
                    {
                        var psr = ALBELORUnityEx.GetChildTransformRecursive(this.transform, "darkness_barrier(Clone)", true);
                        psr.GetComponent<ParticleSystemRenderer>().lengthScale += (this.height - 1f) * 3f;
                    }
                }
            }
        }

        private void EnableEmision(Transform target, bool value)
        {
            // Recurses depth-first so every particle system in the subtree follows the same
            // setting.
            for (int i = 0; i < target.childCount; ++i)
            {
                this.EnableEmision(target.GetChild(i), value);
            }

            if (target.GetComponent<ParticleSystem>() != null)
            {
                var emission = target.GetComponent<ParticleSystem>().emission;
                emission.enabled = value;
            }
        }

        private IEnumerator DisableDelay(float time)
        {
            yield return new WaitForSeconds(time);
            this.gameObject.SetActive(false);
        }

        private IEnumerator ShowAntiEffect(Transform target)
        {
            // The flag ignores repeat contacts during the 0.8 seconds the effect is shown, so only
            // one anti-barrier effect exists at a time.
            if (!this.isAntiEffect)
            {
                this.isAntiEffect = true;
                // The effect is spawned at, and attached to, the player's centre transform, then
                // returned to the pool.
                var effect = Common.Singleton<Manager.EffectManager>.Instance.Spawn("anti_barrier", target.position, target, 1f, Api.EnumModel.AttributeType.none, "pool_effects");
                yield return new WaitForSeconds(0.8f);
                Common.Singleton<Manager.EffectManager>.Instance.Despawn(effect, "pool_effects");
                this.isAntiEffect = false;
            }
        }
    }
}
