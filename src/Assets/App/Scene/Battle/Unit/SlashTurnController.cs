/*
 * Runs a spinning slash. InitData stretches the trigger box forward to attackInfo.radius.
 * InitComboData then sets up and enables the tinted trail and starts an iTween spin. When the spin
 * ends, the object waits one more attack interval, hides the trail and returns to "pool_effects".
 * InitData must come first because InitComboData reads the attackInfo it stores.
 */
using System.Collections;
using UnityEngine;
using App.Api.DomainModel;
using App.Common;
using App.Manager;
using App.Define;
using App.Scene.Battle.Combat;
using App.Scene.Battle.Unit.Interfaces;
using App.Scene.Battle.Effect;
using App.Util;

namespace App.Scene.Battle.Unit
{
    public class SlashTurnController : AttackBaseController
    {
        [SerializeField]
        BoxCollider boxCollider;

        [SerializeField]
        GameObject trailGO;

        float timeAttack;

        /// <summary>
        /// Contacts go to the shared handler in the base class.
        /// </summary>
        void OnTriggerEnter(Collider other)
        {
            OnTriggerEnterCall(other);
        }

        public override void InitData<T>(T battleUnitInfo, Vector3 attacker, Vector3 target, AttackInfo attackInfo)
        {
            this.attackInfo = attackInfo;
            base.InitBattleUnitInfo<T>(battleUnitInfo, attackInfo);
            // The box spans from the pivot to radius along local z: radius 4 gives size z 4 with
            // center z 2, covering 0 to 4.
            boxCollider.size = new Vector3(boxCollider.size.x, boxCollider.size.y, attackInfo.radius);
            boxCollider.center = new Vector3(boxCollider.center.x, boxCollider.center.y, attackInfo.radius * 0.5f);
        }

        public void InitComboData(int numAttacks, float timeAttack)
        {
            this.timeAttack = timeAttack;
            // The trail sits at the middle of the box, and its width equals the radius.
            trailGO.transform.localPosition = new Vector3(0f, 0f, attackInfo.radius * 0.5f);
            var trailRenderer = trailGO.GetComponent<TrailRenderer>();
            trailRenderer.time = timeAttack * 0.5f;
            trailRenderer.startWidth = attackInfo.radius * 1f;
            trailRenderer.endWidth = attackInfo.radius * 1f;
            trailRenderer.material.SetColor("_TintColor", App.Util.ColorUtil.GetAttributeEffect(attackInfo.AttributeType));

            trailGO.SetActive(true);
            trailGO.GetComponent<TrailRendererHelper>().InitTrailRender();
            RotateTo(numAttacks, timeAttack);
        }

        private void RotateTo(int numAttacks, float timeAttack)
        {
            // Rotation is reset so the target angle below counts from zero on a pooled instance.
            transform.rotation = Quaternion.identity;

            var hastable = new Hashtable();
            // One more full turn than attacks: 3 attacks at 0.5 s each give y 1440 (four turns)
            // over 1.5 s at linear speed.
            hastable.Add("rotation", new Vector3(0f, (numAttacks + 1) * 360, 0f));
            hastable.Add("time", numAttacks * timeAttack);
            // iTween calls this callback by name, so renaming OnCompleteAttack silently breaks the
            // despawn.
            hastable.Add("oncomplete", "OnCompleteAttack");
            hastable.Add("easetype", iTween.EaseType.linear);

            iTween.RotateTo(gameObject, hastable);
        }

        private void OnCompleteAttack()
        {
            StartCoroutine(OnCompleteRotate());
        }

        IEnumerator OnCompleteRotate()
        {
            yield return new WaitForSeconds(timeAttack);
            trailGO.SetActive(false);
            EffectManager.Instance.Despawn(transform, "pool_effects");
        }
    }
}
