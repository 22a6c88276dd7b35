/*
 * Fills the status popup for one player unit: portrait, level, collision and damage type, rarity,
 * job, name, its two battle skills, special and combo skill, ability names, and icons for the
 * skill effects currently active on it. Init reads everything from the unit's battle info and
 * character data in one pass and subscribes a click that hides the popup. CreateBuffIcons runs as
 * a coroutine to rebuild the buff grid. Update hides the popup as soon as no finger touches the
 * screen, so it stays visible only while a touch is held.
 */
namespace App.Scene.Battle.UI.Menu
{
	using App.Api.DomainModel;
	using App.Scene.Battle.Unit;
	using App.View.Character.Common;
	using App.View.Common;
	using App.Define.Resource;
	using UnityEngine;
	using App.Define;
	using App.Common;
	using App.Define.Battle;
	using App.Manager;
	using System.Collections;
	using App.Util;
	using UniRx;

	public class CharacterStatusMenu : MonoBehaviour {

        [SerializeField]
        [Header("Prefabs")]
        private GameObject buff_prefab;

		[SerializeField]
		[Header("Character")]
		private UIGrid buff_grid;
		
		[SerializeField]
		private UITexture character_potrait;
		
		[SerializeField]
		private MonsumGameFontLabel CharacterLevelLabel;
		
		[SerializeField]
		private UISprite CharacterLevelSprite;

		[SerializeField]
		private UISprite portrait_border;
		
		[SerializeField]
		private UISprite IconCollisionType;
		
		[SerializeField]
		private UISprite IconDamageType;
		
		[SerializeField]
		private MonsumGameFontLabel RarityCount;
		
		[SerializeField]
		private UISprite JobSprite;
		
		[SerializeField]
		private MonsumGameFontLabel job_lavel;

		[SerializeField]
		private MonsumGameFontLabel name_character;
		
		[SerializeField]
		private StatusMenuBattleSkill battle_skill_1;
		
		[SerializeField]
		private StatusMenuBattleSkill battle_skill_2;
		
		[SerializeField]
		private StatusMenuBattleSkill combo_skill;
		
		[SerializeField]
		private StatusMenuBattleSkill special_skill;
		
		[Header("Abilities")]
		[SerializeField]
		private MonsumGameFontLabel[] ability_labels;
		
		/// <summary>
		/// Deactivating here also ends the click subscription made in Init, because that
		/// subscription is bound with TakeUntilDisable.
		/// </summary>
		private void Update() {
			if (Input.touchCount == 0) {
				gameObject.SetActive(false);
			}
		}
		
		public void Init(UnitPlayer unitPlayer ) {

            var playerInfo   = unitPlayer.battleUnitInfo;

			// Started first, yet the grid is filled over later frames while the rest of Init runs
			// synchronously.
			StartCoroutine(this.CreateBuffIcons(playerInfo));

			// All four skill rows are cleared before filling, so a slot this unit has no skill for
			// stays disabled instead of keeping data from an earlier Init.
			battle_skill_1.ClearData();

			battle_skill_2.ClearData();
			
			combo_skill.ClearData();
			
			special_skill.ClearData();
			
			character_potrait.mainTexture = Singleton<UnitReferencesManager>.Instance.GetUnit(unitPlayer.userCharacterInfo.character_key).cardTexture;
			portrait_border.spriteName    = unitPlayer.userCharacterInfo.CharacterInfo.RoleFrameSpriteName;
			
			// Both level displays are hidden first, and exactly one of them is re-enabled by the
			// branch below, with perfection taking precedence over max level.
			CharacterLevelLabel.gameObject.SetActive(false);
			CharacterLevelSprite.gameObject.SetActive(false);
			if (unitPlayer.userCharacterInfo.IsPerfection)
			{
				CharacterLevelSprite.spriteName = "lv_max_s";
				CharacterLevelSprite.gameObject.SetActive(true);
			}
			else if (unitPlayer.userCharacterInfo.IsMaxLevel)
			{
				CharacterLevelSprite.spriteName = "lv_max";
				CharacterLevelSprite.gameObject.SetActive(true);
			}
			else
			{
				CharacterLevelLabel.text = string.Format("Lv:{0}", unitPlayer.userCharacterInfo.level);
				CharacterLevelLabel.gameObject.SetActive(true);
			}

			IconCollisionType.gameObject.SetActive(true);
			switch (unitPlayer.userCharacterInfo.CharacterInfo.CollisionType)
			{
			case Api.EnumModel.CollisionType.penetration:
				{
					IconCollisionType.spriteName = "ico_pierce";
				}
				break;
			case Api.EnumModel.CollisionType.reflection:
				{
					IconCollisionType.spriteName = "ico_reflect";
				}
				break;
			// Collision types other than penetration and reflection show no icon.
			default:
				{
					IconCollisionType.gameObject.SetActive(false);
				}
				break;
			}

			IconDamageType.spriteName = unitPlayer.userCharacterInfo.CharacterInfo.DamageTypeSpriteName;
			
			RarityCount.text = string.Format("x{0}",
				unitPlayer.userCharacterInfo.CharacterInfo.OfficialRarityInfo.star_level);
			
			JobSprite.spriteName = unitPlayer.userCharacterInfo.CharacterInfo.OfficialRarityInfo.JobWinSpriteName;
			
			job_lavel.text = unitPlayer.userCharacterInfo.CharacterInfo.JobInfo.short_name;

			name_character.text = unitPlayer.userCharacterInfo.CharacterInfo.name;

			if (playerInfo.battleSkills.Count > 0)
			{
				BattleSkillInfo battleSkillInfo1 = playerInfo.battleSkills[0].battleSkillInfo;
				// Uses shown = base use_times plus the character's count-up bonus, e.g. 3 + 1 = 4.
				battle_skill_1.InitData(battleSkillInfo1, 
				                        battleSkillInfo1.use_times + unitPlayer.userCharacterInfo.battle_skill_count_up);
			}

			// Skills beyond the second have no row here; with fewer than two skills, the unused
			// row stays cleared.
			if (playerInfo.battleSkills.Count > 1)
			{
				BattleSkillInfo battleSkillInfo2 = playerInfo.battleSkills[1].battleSkillInfo;
				battle_skill_2.InitData(battleSkillInfo2, 
				                        		battleSkillInfo2.use_times +  unitPlayer.userCharacterInfo.battle_skill_count_up);
			}

			if (playerInfo.HasSpecialSkill())
			{
				SpecialSkillInfo specialSkillInfo = unitPlayer.userCharacterInfo.CharacterInfo.SpecialSkillInfo;
				// Wait turns shown = base wait_turn minus the character's turn-down, e.g. 10 - 2 =
				// 8.
				special_skill.InitData(specialSkillInfo, specialSkillInfo.wait_turn - unitPlayer.userCharacterInfo.special_skill_turn_down);
			}

			if (playerInfo.HasComboSkill())
			{
				ComboSkillInfo comboSkillInfo = unitPlayer.userCharacterInfo.CharacterInfo.ComboSkillInfo;
				combo_skill.InitData(comboSkillInfo);
			}

			for (int i = 0; 
				i < this.ability_labels.Length; 
				i++)
			{
				// Labels beyond the number of active abilities are blanked, e.g. with 3 labels and
				// 2 abilities the third label is empty.
				if (playerInfo.activeAbilities.Count > i) {
					this.ability_labels[i].text = playerInfo.activeAbilities[i].name;
				} else {
					this.ability_labels[i].text = string.Empty;
				}
			}

			UIWidget uiWidget = this.GetComponent<UIWidget>();

			// A new subscription is made on each Init. TakeUntilDisable ends it when the popup is
			// hidden, so handlers don't pile up across show and hide cycles.
			uiWidget.OnClickAsObservable()
				.TakeUntilDisable(this)
				.Subscribe(_ => {
				this.gameObject.SetActive(false);
			}).AddTo(this);
		}

        /// <summary>
        /// Clears and rebuilds the buff grid in a fixed category order: physical, then magical,
        /// then other states, then grants. A skill matching more than one category gets one icon
        /// per matching pass.
        /// </summary>
        private IEnumerator CreateBuffIcons(BattlePlayerInfo battlePlayerInfo) {
            for (int i = buff_grid.transform.childCount - 1; i >= 0; i--) {
                Destroy(buff_grid.GetChild(i).gameObject);
            }

            // Destroy takes effect at the end of the frame, so the grid is repositioned only after
            // the old icons are really gone.
            yield return new WaitForEndOfFrame();

            // リポジション
            this.buff_grid.Reposition();

            var activeBattleSkills = battlePlayerInfo.activeBattleSkillList.activeBattleSkillList;
            // 物理攻撃関連が先
            for (int i = 0; i < activeBattleSkills.Count; i++) {
                if (activeBattleSkills[i].battleSkillInfo.IsPhysical) {
                    GameObject buff = NGUITools.AddChild(buff_grid.gameObject, buff_prefab);
					// The sprite name is the small-icon prefix joined with the skill type's enum
					// name.
					buff.GetComponent<UISprite>().spriteName = BattleConstants.BS_SMALL_ICON + activeBattleSkills[i].battleSkillInfo.BattleSkillType.ToString();
                }
            }
            // 魔法攻撃関連が次
            for (int i = 0; i < activeBattleSkills.Count; i++) {
                if (activeBattleSkills[i].battleSkillInfo.IsMagical) {
                    GameObject buff = NGUITools.AddChild(buff_grid.gameObject, buff_prefab);
					buff.GetComponent<UISprite>().spriteName = BattleConstants.BS_SMALL_ICON + activeBattleSkills[i].battleSkillInfo.BattleSkillType.ToString();
				}
			}
            // その他の状態が次
            for (int i = 0; i < activeBattleSkills.Count; i++) {
                if (BattleSkillInfo.IsStateBattleSkilll(activeBattleSkills[i].battleSkillInfo.BattleSkillType)) {
                    GameObject buff = NGUITools.AddChild(buff_grid.gameObject, buff_prefab);
					buff.GetComponent<UISprite>().spriteName = BattleConstants.BS_SMALL_ICON + activeBattleSkills[i].battleSkillInfo.BattleSkillType.ToString();
				}
			}
            // 付与が最後
            for (int i = 0; i < activeBattleSkills.Count; i++) {
                if (activeBattleSkills[i].battleSkillInfo.IsGrant) {
                    GameObject buff = NGUITools.AddChild(buff_grid.gameObject, buff_prefab);
					buff.GetComponent<UISprite>().spriteName = BattleConstants.BS_SMALL_ICON + activeBattleSkills[i].battleSkillInfo.BattleSkillType.ToString();
				}
			}
			// The grid is laid out once after all four passes, at the end of the frame.
			yield return new WaitForEndOfFrame();
			buff_grid.Reposition();
		}
	}
}
