/*
 * Groups the footer's battle skill buttons and its one special skill button, and passes each
 * refresh, pull update, effect and deselect call on to them. Both button references are found
 * lazily among this object's child transforms and then cached. The Animator on this object plays
 * the show and hide animations for the whole group.
 */
namespace App.Scene.Battle.UI.Footer
{
	using App.Scene.Battle.UI.Button;
	using App.Common;
	using UnityEngine;
	using System.Linq;
	using App.Scene.Battle.Unit;
	using App.Define;
	
	public class SkillsController : MonoBehaviour {
		
		private BattleSkillButton[] _battleSkillButtons;
		
		public BattleSkillButton[] BattleSkillButtons
		{
			get {
				// Built once on first access; children added later are not picked up, because the
				// cached array is reused from then on.
				if (_battleSkillButtons == null) {
					var children = this.transform.GetChilds().Where(x => x.GetComponent<BattleSkillButton>() != null).ToArray();

					_battleSkillButtons = new BattleSkillButton[children.Length];
					
					children.ForEachWithIndex((x, i) => {
						_battleSkillButtons[i] = x.GetComponent<BattleSkillButton>();
					});
				}
				
				return _battleSkillButtons;
			}
		}
		
		private SpecialSkillButton _specialSkillButtons;
		
		public SpecialSkillButton SpecialSkillButton {
			get {
				if (_specialSkillButtons == null) {
					// First() throws if no child carries a SpecialSkillButton, so the prefab must
					// contain one.
					_specialSkillButtons = this.transform.GetChilds().Where(x => x.GetComponent<SpecialSkillButton>() != null).First().GetComponent<SpecialSkillButton>();
				}
				
				return _specialSkillButtons;
			}
		}
		
		#region 非公開メンバ変数
		private Animator animator;
		/// <summary>
		/// Starts true, so a first Show(true) does nothing and a first Show(false) plays the hide
		/// animation.
		/// </summary>
		private bool isShow = true;
		#endregion
		
		private void Awake() {
			this.animator = GetComponent<Animator>();
		}
		
		public void InitSkills() {
			this.BattleSkillButtons.ForEach(x => x.ShowBattleSkillUI(false));
			this.SpecialSkillButton.ShowSpecialSkillUI(false);
		}
		
		/// <summary>
		/// 選択状態を全解除
		/// </summary>
		public void DeselectAll() {
			this.BattleSkillButtons.Where(x => x.hasBattleSkill).ForEach(x => x.Selected = false);
			
			// 特殊スキルボタンは、
			// 特殊スキル所持ユニットが未設定のため、ここで解除.
			if (this.SpecialSkillButton.Selected) {
				UnitPlayer player = MasterController.Instance.unitsController.GetActivePlayer();
				// Mask and layer are restored only if the special skill was selected while its
				// wait turn is 0; the button itself is deselected in every case below.
				if (player.battleUnitInfo.specialSkillChecker.WaitTurn == 0) {
					MasterController.Instance.battleBackUIController.ShowSlingMask(false);
					player.SetLayer(Layers.Player.StringValue());
				}
			}
			
			this.SpecialSkillButton.Selected = false;
		}
		
		/// <summary>
		/// スキルボタンの更新に伴うUI関連の更新.
		/// visibleフラグ.
		/// </summary>
		public void UpdateSkills() {
			BattleSkillButtons.ForEach(x => x.UpdateButton());
			SpecialSkillButton.UpdateButton();
		}
		
		public void UpdateUIAfterPull()
		{
			BattleSkillButtons.ForEach(x => x.UpdateUIAfterPull());
			SpecialSkillButton.UpdateUIAfterPull();
		}
		
		/// <summary>
		/// マルチのためActivePlayerのバトルスキルボタンでエフェクトを発鋲出来ない時は<br/>
		/// 同じTypeのバトルスキルボタンで呼び出す役目
		/// </summary>
		public void ShowEffects(bool state) {
			BattleSkillButtons.ForEach(x => x.ShowEffects(state));
		}
		
		public void Show(bool isShow) {
			// Repeated calls with the current state return early, so the animation is not
			// restarted.
			if (this.isShow == isShow) {
				return;
			}
			this.isShow = isShow;
			
			if (!animator.enabled) {
				animator.enabled = true;
			}
			
			if (isShow) {
				animator.Play("skills_show");
			}
			else {
				animator.Play("skills_hide");
			}
		}
	}
}
