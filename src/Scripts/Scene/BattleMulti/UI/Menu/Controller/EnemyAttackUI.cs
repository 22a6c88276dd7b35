/*
 * Fills one row of the boss action popup with an icon chosen from the kind of attack, the attack
 * name, and the attack's current and max counts.
 */
namespace App.Scene.Battle.UI.Menu
{
	using App.Scene.Battle.Unit;
	using App.Api.EnumModel;
	using UnityEngine;
	using App.View.Common;
	
	/// <summary>
	/// ワールドのBoss行動ポップアップのUI.
	/// </summary>
	public class EnemyAttackUI : MonoBehaviour
	{
		[SerializeField]
		private UISprite icon;
		
		[SerializeField]
		private MonsumGameFontLabel attack_name;
		
		[SerializeField]
		private MonsumGameFontLabel current_turn;
		
		[SerializeField]
		private MonsumGameFontLabel attack_turn;
		
		/// <summary>
		/// EnemyAttackUIの表示に利用する情報を与えて、描画を行う.
		/// </summary>
		/// <param name="battleAttackEnemy">描画を行うのに必要な情報</param>
		public void Init(BattleAttackEnemy battleAttackEnemy)
		{
			string spriteName = "ico_enemy_physical_atack";
			// A skill list takes precedence, so an attack with one gets the skill icon even if its
			// damage type is magical. Otherwise magical damage gets the magical icon and
			// everything else gets the physical one.
			if (battleAttackEnemy.enemyAttackInfo.AttackInfo.BattleSkillListInfo != null)
			{
				spriteName = "ico_enemy_skill";
			}
			else if (battleAttackEnemy.enemyAttackInfo.AttackInfo.DamageType == DamageType.magical)
			{
				spriteName = "ico_enemy_magical_atack";
			}
			icon.spriteName = spriteName;
			
			attack_name.text= battleAttackEnemy.enemyAttackInfo.name;
			current_turn.text = battleAttackEnemy.currentCount.ToString();
			attack_turn.text = battleAttackEnemy.maxCount.ToString();
		}
	}
}
