/// <summary>
/// バトルスキル専用ボタン処理<br/>
/// Button Process for Battle Skill
/// </summary>

using UnityEngine;
using System;
using App.Common;
using App.Define;
using App.Manager;
using App.Scene.Battle.Unit;
using App.Scene.Battle.Combat;
using App.Api.EnumModel;
using App.View.Common;
using App.Define.Battle;

namespace App.Scene.Battle.UI.Button
{
    /// <summary>
    /// Drives one slot of the active player's battle skill list. The slot index is the number after
    /// the last underscore in this GameObject's name, and UpdateButton must run before Selected,
    /// CanUseSkill or GetDescription because they read battleSkill and unitPlayer.
    /// </summary>
    public class BattleSkillButton : SkillButton
	{
		[SerializeField]
		private UISprite icon;
		[SerializeField]
		private UISprite bs_attribute;
		[SerializeField]
		private UISprite num_uses_bg;
		[SerializeField]
		private MonsumGameFontLabel num_uses_label;
		[SerializeField]
		private UISprite bs_bg;
		[SerializeField]
		private MonsumGameFontLabel bs_name;

		private CombatBattleSkillInfo battleSkill;
		private Transform effectSelected;
		private UnitPlayer unitPlayer;


		/// <summary>
		/// Copy of battleSkill.RemainUseTime, refreshed by UpdateButton and UpdateUIAfterPull.
		/// </summary>
		private int remainUseTime = 0;

		private int _id = -1;

		public bool hasBattleSkill{ get; set; }

		public int RemainUseTime
		{
			get
			{
				return remainUseTime;
			}
			set
			{
				remainUseTime = value;
				num_uses_label.text = remainUseTime.ToString();
				// Reaching zero greys the slot, but a non-zero value leaves the tint as it is.
				// UpdateButton restores white afterwards through SetEnableUI(CanUseSkill).
				if(remainUseTime == 0)
				{
					SetEnableUI(false);
				}
			}
		}

		public int Id
		{
			get
			{
				// -1 marks "not read yet", so the name is parsed once and cached.
				if(_id < 0)
				{
					_id = GetId();
				}
				return _id;
			}
		}

		/**
		 * スキルの説明文を取得
		 */
		protected override string GetDescription()
		{
			return battleSkill.battleSkillInfo.description;
		}

		protected override bool CanUseSkill
		{
			get{
				// 使用回数が残っている事が発動条件
				return remainUseTime != 0 &&
				// はてな：スキル封殺状態の場合は発動しない
				!unitPlayer.battleUnitInfo.battleSkillChecker.HasActiveBattleSkill(BattleSkillType.skill_sealed);
			}
		}

		public override bool Selected
		{
			get
			{
				return selected;
			}
			set
			{
				// Keeps the shared skill data's isSelected in step with the button, so other code
				// reading battleSkill sees the same choice.
				selected = value;

				battleSkill.isSelected = value;

				// 選択状態を更新
				if(value)
				{
					// The selection effect is parented to this button so it follows it; the
					// deselect branch returns it to the "pool_effects_UI" pool.
					effectSelected = Singleton<EffectManager>.Instance.SpawnUI("skl_ico_effect", Vector3.zero, transform);
					SetProvAtrributeBattleSkillIcon();
				}
				else
				{
					Singleton<EffectManager>.Instance.Despawn(effectSelected, "pool_effects_UI");
					DeleteProvAttributeBattleSkillIcon();
				}
			}
		}

		/**
		 * オブジェクトのTransform.name末尾のインデックス番号を取得
		 */
		private int GetId()
		{
			// A name ending in "_2" gives 2. A name without an underscore is parsed whole, and a
			// non-numeric tail makes int.Parse throw FormatException.
			string[] spriteNames = transform.name.Split('_');
			return int.Parse(spriteNames[spriteNames.Length - 1]);
		}

		public void ShowBattleSkillUI(bool state)
		{
			bs_bg.gameObject.SetActive(state);
			hasBattleSkill = state;
			icon.gameObject.SetActive(state);
			bs_attribute.gameObject.SetActive(state);
			num_uses_bg.gameObject.SetActive(state);
			// Disabling the collider stops an empty slot from receiving presses at all.
			gameObject.GetComponent<BoxCollider2D>().enabled = state;
			if(!state)
			{
				bs_name.text = "";
			}
		}

		public void ShowEffects(bool state)
		{
			if(Singleton<EffectManager>.Instance.IsSpawn(effectSelected, "pool_effects_UI"))
			{
				effectSelected.gameObject.SetActive(state);
			}
		}

		/**
		 * バトルスキル割り当てボタンの更新
		 */
		public void UpdateButton()
		{
			unitPlayer = Singleton<MasterController>.Instance.unitsController.GetActivePlayer();
			var battlePlayerInfo = unitPlayer.battleUnitInfo as BattlePlayerInfo;
			// Shows the slot only if the index exists. With two skills, Id 0 and 1 are filled and
			// Id 2 is hidden.
			if(battlePlayerInfo.battleSkills.Count >= Id + 1)
			{
				ShowBattleSkillUI(true);
				battleSkill = battlePlayerInfo.battleSkills[Id];

				// 選択状態の初期化
				Selected = false;
				
				// 残回数
				RemainUseTime = battleSkill.RemainUseTime;
				// 説明文等のリセット
				ResetDescriptionData();
				// バトルスキル名
				bs_name.text = battleSkill.battleSkillInfo.name;

				// スプライト差し替え
				icon.spriteName = battleSkill.battleSkillInfo.IconName;
				SetDamageType(battleSkill.battleSkillInfo.DamageType);
				SetAttribute(battleSkill.battleSkillInfo.AttributeType);
				// Runs last so the final tint accounts for both remaining uses and the
				// skill_sealed state.
				SetEnableUI(CanUseSkill);
			}
			else
			{
				ShowBattleSkillUI(false);
			}
		}

		/**
		 * 抜け出し後にボタンの配置を更新した際のUI更新
		 */
		public void UpdateUIAfterPull()
		{
			// Empty slots have nothing to refresh.
			if(!hasBattleSkill) return;

			// Despawns directly rather than through Selected, so battleSkill.isSelected and the
			// provisional icon stay untouched.
			Singleton<EffectManager>.Instance.Despawn(effectSelected, "pool_effects_UI");

			RemainUseTime = battleSkill.RemainUseTime;
		}

		private void SetDamageType(DamageType damageType)
		{
			// 使用するUnitキャラの必殺技の物理防御、魔法防御が等しい場合に使用
			if(damageType == DamageType.unit)
			{
				var id = Singleton<MasterController>.Instance.unitsController.GetActivePlayer().battleUnitInfo.damageType;
				SetDamageType(id);
				return;
			}
			bs_bg.spriteName = BattleConstants.BS_DAMAGE + damageType.ToString();
		}

		private void SetAttribute(AttributeType attributeType)
		{
			// ユニットの属性を付与しない場合は、NoneとしてUI表示する
			if(attributeType == AttributeType.unit)
			{
				attributeType = AttributeType.none;
			}
			bs_attribute.spriteName = BattleConstants.BS_ATTRIBUTE + attributeType.ToString();
		}

		private void SetEnableUI(bool value)
		{
			 // Only the background, attribute and icon are tinted; the name and use-count labels
			 // keep their colour.
			 if(!value)
			 {
			 	bs_bg.color = Color.gray;
			 	bs_attribute.color = Color.gray;
			 	icon.color = Color.gray;
			 }
			 else
			 {
			 	bs_bg.color = Color.white;
			 	bs_attribute.color = Color.white;
			 	icon.color = Color.white;
			 }
		}

		// プロヴ属性バトルスキルアイコンの付与
		private void SetProvAtrributeBattleSkillIcon()
		{
			var attribute = battleSkill.battleSkillInfo.AttributeType;
			// none and unit carry no provisional attribute icon. The delete method uses the same
			// guard, so set and delete calls stay paired.
			if(attribute == AttributeType.none || attribute == AttributeType.unit)
			{
				return;
			}

			unitPlayer.battleUnitInfo.graphicController.uiController.SetProvAttributeBattleSkillIcon(attribute.GetGrantType().Value);
		}

		// プロヴ属性バトルスキルアイコンの削除
		private void DeleteProvAttributeBattleSkillIcon()
		{
			var attribute = battleSkill.battleSkillInfo.AttributeType;
			if(attribute == AttributeType.none || attribute == AttributeType.unit)
			{
				return;
			}

			unitPlayer.battleUnitInfo.graphicController.uiController.DeleteProvAttributeBattleSkillIcon();
		}
    }
}
