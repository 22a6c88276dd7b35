/*
 * Drives the special-skill button for whichever player unit is active. UpdateButton reads that
 * unit's special skill checker, fills the name and three sprites from its skill info, and greys
 * the art when the skill cannot be used. The Selected setter is the other entry point; it keeps
 * the selection effect, the checker's SpecialSkillSelected flag, the player's SP active effect and
 * a provisional attribute icon in step. UpdateButton must run before selecting, because the select
 * path reads the cached checker and unit player directly.
 */
using UnityEngine;
using App.Scene.Battle.Combat;
using App.Scene.Battle.Unit;
using App.Common;
using App.Define;
using App.Api.EnumModel;

namespace App.Scene.Battle.UI.Button
{
    public class SpecialSkillButton : SkillButton
    {
        [SerializeField]
        private UISprite sp_border;
        [SerializeField]
        private UISprite sp_background;
        [SerializeField]
        private UISprite sp_icon;
        [SerializeField]
        private GameObject effect_selected;
        [SerializeField]
        private UIButton sp_button;
        [SerializeField]
        private App.View.Common.MonsumGameFontLabel bs_name;
        /// <summary>
        /// Cached from the active unit in UpdateButton and null until a unit with a special skill
        /// has been bound, which is why DeleteProvAttributeBattleSkillIcon tests it.
        /// </summary>
        private SpecialSkillChecker specialSkillChecker;
        GameObject effectSelected;
        UnitPlayer unitPlayer;
        /// <summary>
        /// Set by UpdateButton from the active unit; UpdateUIAfterPull does nothing while it is
        /// false.
        /// </summary>
        public bool hasSpecialSkill{ get; set; }
        protected override string GetDescription()
        {
            return specialSkillChecker.SpecialSkillInfo.description;
        }
        protected override bool CanUseSkill
        {
            get
            {		
                // Usable only when the wait turn has counted down to exactly zero and the unit has
                // no active skill_sealed battle skill; UpdateButton uses this to choose a white or
                // grey tint.
                return specialSkillChecker.WaitTurn == 0
                && !unitPlayer.battleUnitInfo.battleSkillChecker.HasActiveBattleSkill (BattleSkillType.skill_sealed);           
            }
        }
        public override bool Selected {
            get {
                return selected;
            }
            // Setting false removes the provisional attribute icon, and that removal returns early
            // while no checker is bound, so selection can be cleared before any skill is loaded.
            set {
                selected = value;
                effect_selected.SetActive (value);
                if (specialSkillChecker != null) {
                    specialSkillChecker.SpecialSkillSelected = value;
                }

                var activePlayer = Singleton<MasterController>.Instance.unitsController.GetActivePlayer ();
                activePlayer.SetActiveSPActiveEffect (value);
                if (value) {
                    SetProvAtrributeBattleSkillIcon ();
                } else {
                    DeleteProvAttributeBattleSkillIcon ();
                }
            }
        }
        /// <summary>
        /// Hides only the selection effect; the Selected flag, the checker and the player's SP
        /// effect are left as they are.
        /// </summary>
        public void UpdateUIAfterPull()
        {
            if (!hasSpecialSkill) {
                return;
            }     
            effect_selected.SetActive (false);
        }

        public void UpdateButton()
        {
            unitPlayer = Singleton<MasterController>.Instance.unitsController.GetActivePlayer ();
            hasSpecialSkill = unitPlayer.battleUnitInfo.HasSpecialSkill ();
            if (hasSpecialSkill)
            {
                // The checker is bound before Selected is cleared, so the icon removal in the
                // setter acts on this unit's skill.
                this.specialSkillChecker = unitPlayer.battleUnitInfo.specialSkillChecker;
                this.bs_name.text = specialSkillChecker.SpecialSkillInfo.name;
                Selected = false;
                ResetDescriptionData();
                sp_icon.spriteName = specialSkillChecker.SpecialSkillInfo.IconName;
                sp_border.spriteName = specialSkillChecker.SpecialSkillInfo.AttributeCircleIconName;
                sp_background.spriteName = specialSkillChecker.SpecialSkillInfo.DamageTypeIconName;
                ShowSpecialSkillUI(true);
                // For example, a wait turn of 2 makes CanUseSkill false and tints all three
                // sprites grey.
                SetEnableUI(CanUseSkill);
            }
            else
            {
                ShowSpecialSkillUI(false);
            }
        }
        public void ShowSpecialSkillUI(bool state)
        {
            sp_border.enabled = state;
            sp_icon.enabled = state;
            sp_background.enabled = state;
            sp_button.isEnabled = state;
            // The collider is switched together with the UIButton, so a hidden button takes no
            // hits either.
            gameObject.GetComponent<BoxCollider2D>().enabled = state;
            if (!state)
            {
                bs_name.text = string.Empty;
            }

        }
        void SetEnableUI(bool value)
        {
            if (!value)
            {
                sp_border.color = Color.gray;
                sp_icon.color = Color.gray;
                sp_background.color = Color.gray;
            }
            else
            {
                sp_border.color = Color.white;
                sp_icon.color = Color.white;
                sp_background.color = Color.white;
            }
        }
        void SetProvAtrributeBattleSkillIcon()
        {
            var attributeType = specialSkillChecker.SpecialSkillInfo.GetAttribute;
            // Attributes none and unit get no provisional icon; any other attribute is mapped
            // through EnumModelEx.GetGrantType, and its nullable result is unwrapped with Value.
            if (attributeType == AttributeType.none || attributeType == AttributeType.unit) {
                return;
            }
            unitPlayer.battleUnitInfo.graphicController.uiController.SetProvAttributeBattleSkillIcon ( EnumModelEx.GetGrantType (attributeType).Value);
        }

        void DeleteProvAttributeBattleSkillIcon()
        {
            if (specialSkillChecker == null || specialSkillChecker.SpecialSkillInfo == null) {
                return;
            }
            var attributeType = specialSkillChecker.SpecialSkillInfo.GetAttribute;
            if (attributeType == AttributeType.none || attributeType == AttributeType.unit) {
                return;
            }
            unitPlayer.battleUnitInfo.graphicController.uiController.DeleteProvAttributeBattleSkillIcon();
        }
    }
}
