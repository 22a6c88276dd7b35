/*
 * Fills the boss action popup by reusing the grid's existing EnemyAttackUI children, one per
 * attack, instead of creating rows, and hides the rest.
 */
namespace App.Scene.Battle.UI.Menu
{
	using App.Scene.Battle.Unit;
	using App.View.Common;
	using UnityEngine;

	/// <summary>
	/// ワールドのBoss行動ポップアップ.
	/// </summary>
	public class EnemyAttacksMenu : MonoBehaviour
	{	
		[SerializeField]
		private Transform transform_grid;
		
		/// <summary>
		/// EnemyAttacksMenuの表示に利用する情報を与える.<br/>
		/// 指定数に合わせて、EnemyAttackUIの表示数を制御し、<br/>
		/// EnemyAttackUIの描画を行う.
		/// </summary>
		/// <param name="enemyListAttacks">EnemyAttacksMenuの描画に利用する情報</param>
		public void Init(BattleAttackEnemyList enemyListAttacks)
		{
			this.HideNonUsedElements(enemyListAttacks.listAttacks.Length);

			// The grid must already hold at least as many children as there are attacks, since
			// GetChild fails for an index past the last child.
			for (int i=0; i<enemyListAttacks.listAttacks.Length; i++)
			{
				this.transform_grid.GetChild(i).GetComponent<EnemyAttackUI>().Init(enemyListAttacks.listAttacks[i]);
			}
			this.transform_grid.GetComponent<UIGrid>().Reposition();
		}
		
		/// <summary>
		/// 利用されていないEnemyAttackUIを非表示にする
		/// </summary>
		/// <param name="num_attacks">Attacks number</param>
		private void HideNonUsedElements(int num_attacks)
		{
			// Example: with 5 children and 3 attacks, children 0 to 2 are shown and children 3 and
			// 4 are hidden.
			for (int i=0; i<this.transform_grid.childCount; i++)
			{
				if (i < num_attacks)
				{
					this.transform_grid.GetChild(i).gameObject.SetActive(true);
				}
				else
				{
					this.transform_grid.GetChild(i).gameObject.SetActive(false);
				}
			}
			
		}
	}
}
