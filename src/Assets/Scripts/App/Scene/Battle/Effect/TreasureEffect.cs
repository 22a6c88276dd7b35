/*
 * Flies a treasure particle effect along a curved path to the treasure counter, tinted by reward
 * color. InitData starts everything. When the iTween move finishes, OnCompleteMoveTo spawns an end
 * effect, adds one to that reward's treasure amount and destroys this object.
 */
using UnityEngine;
using App.Common;
using App.Util;
using App.Define;
using App.Scene.Battle.Controller;
using App.Api.EnumModel;

namespace App.Scene.Battle.Effect
{
    /// <summary>
    /// Treasure effect.
    /// </summary>
    public class TreasureEffect : MonoBehaviour
    {
        [SerializeField]
        private Color[] colors;

        [SerializeField]
        private GameObject endEffect;

        private Vector3[] pathTween;
        private RewardBoxColor rewardType;

        public void InitData(RewardBoxColor rewardType)
        {
            this.rewardType = rewardType;
            var posEnd = Singleton<MasterController>.Instance.battleUIController.treasureController.GetWorldPosition(rewardType);

            // The path is the start point, three arc points relative to it, then the counter. From
            // (10,20) it goes through (-65,95), (10,170) and (100,110). The midpoints use z 0.
            pathTween = new Vector3[5];
            pathTween[0] = transform.localPosition;
            pathTween[1] = new Vector3(transform.localPosition.x - 75, transform.localPosition.y + 75, 0f);
            pathTween[2] = new Vector3(transform.localPosition.x, transform.localPosition.y + 150, 0f);
            pathTween[3] = new Vector3(transform.localPosition.x + 90, transform.localPosition.y + 90, 0f);

            pathTween[4] = posEnd;

            SetColorEffect(this.transform);

            PlayAnimation();
        }

        private void PlayAnimation()
        {
            var args = new System.Collections.Hashtable();
            // One second in total, linear, across all five points.
            args.Add("time", 1.0f);
            args.Add("path", pathTween);
            args.Add("movetopath", false);
            args.Add("islocal", true);
            args.Add("easetype", iTween.EaseType.linear);
            // iTween calls OnCompleteMoveTo by this name on this object, so renaming that method
            // stops the completion step.
            args.Add("oncomplete", "OnCompleteMoveTo");

            iTween.MoveTo(gameObject, args);
        }

        private void OnCompleteMoveTo()
        {
            var endGO = NGUITools.AddChild(Singleton<MasterController>.Instance.battleUIController.gameObject, endEffect);
            endGO.transform.localPosition = this.transform.localPosition;

            Singleton<MasterController>.Instance.battleUIController.treasureController.IncreaseTreasureAmount(rewardType, 1);
            Destroy(gameObject, 0.1f);
        }

        private void SetColorEffect(Transform target)
        {
            for (int i = 0; i < target.childCount; i++)
            {
                SetColorEffect(target.GetChild(i));
            }
            if (target.GetComponent<ParticleSystem>() != null)
            {
                // The reward enum value indexes colors, so the array needs an entry for each
                // reward color that is used.
                target.GetComponent<ParticleSystem>().startColor = colors[(int)rewardType];
            }
        }
    }
}
