/*
 * Treasure chest built on MapObject. It sets the chest material from its reward colour and can fly
 * a reward effect to the battle UI. InitData handles a chest that appears during play: it stores
 * the info, picks the material, spawns a show effect, plays the show-and-take animation and a
 * ready sound. GoToUITreasure converts the chest's world position into UI-local space through the
 * battle and UI cameras, then starts a TreasureEffect there with the reward colour.
 */
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Common;
using App.Manager;
using App.Define;
using App.Scene.Battle.SaveLoad;
using UnityEngine;

namespace App.Scene.Battle.Stage
{
    using App.Scene.Battle.Effect;

    public class TreasureBox : MapObject
    {
        [SerializeField]
        protected Animator treasureAnimator;

        [SerializeField]
        private GameObject effect;

        [SerializeField]
        private Material[] materialsTreasureBox;

        protected StageObjectBoxColor treasureInfo;

        public void InitData(StageObjectBoxColor treasureInfo)
        {
            this.treasureInfo = treasureInfo;
            SelectMaterial();
            Singleton<EffectManager>.Instance.Spawn("treasure_show_effect", transform.position, 1);
            this.treasureAnimator.Play("showAndTake");
            Singleton<SoundManager>.Instance.PlayBattleSe(SEType.S1017SbReady, false);
        }

        protected void SelectMaterial()
        {
            // The reward colour's enum value is the index into materialsTreasureBox, so the array
            // must list materials in enum order and cover every colour used; only the first
            // MeshRenderer found is changed.
            gameObject.GetComponentInChildren<MeshRenderer>().material = materialsTreasureBox[(int)treasureInfo.RewardBoxColor];
        }

        protected void GoToUITreasure()
        {
            GameObject effectObject = NGUITools.AddChild(Singleton<MasterController>.Instance.battleUIController.gameObject, effect);
            Vector3 pos = NGUIMath.WorldToLocalPoint(this.transform.position, Singleton<MasterController>.Instance.battleCamera, Singleton<MasterController>.Instance.UICamera, Singleton<MasterController>.Instance.battleUIController.transform);
            // z is zeroed so the effect sits on the UI plane.
            pos.z = 0;
            effectObject.transform.localPosition = pos;
            effectObject.GetComponent<TreasureEffect>().InitData(treasureInfo.RewardBoxColor);
        }

        /// <summary>
        /// Hides the chest and resets the child named model to unit scale, so a later reactivation
        /// starts at normal size.
        /// </summary>
        private void DestroyObject()
        {
            gameObject.SetActive(false);
            this.transform.FindChild("model").localScale = Vector3.one;
        }
    }
}
