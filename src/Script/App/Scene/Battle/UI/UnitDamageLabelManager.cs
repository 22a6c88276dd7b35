/*
 * Keeps at most one damage label per unit. Awake loads the damage_label prefab. The first
 * ShowDamage instantiates it as a child, and later calls reuse that same instance through
 * UpdateData, whose last argument is true only for a newly created label.
 */
using App.Common;
using App.Define.Battle;
using UnityEngine;

namespace App.Scene.Battle.UI
{
	public class UnitDamageLabelManager : MonoBehaviour 
	{
		#region fields

		GameObject damageUIPrefab = null;
		GameObject damageGO       = null;

		#endregion fields

		#region methods

		void Awake()
		{
			damageUIPrefab               = Resources.Load( Define.Resource.PrefabDirectoryPath.BattleUI.StringValue() + "damage_label" ) as GameObject;
		}

		public void ShowDamage( int damageValue, Unit2DUIController uiController, DamageColor damageColor, bool isSpecialDamage = false )
		{
			// Reusing the existing label updates it in place rather than stacking a second one.
			if( damageGO != null ) 
			{
				damageGO.GetComponent<DamageLabelController>().UpdateData( damageValue, damageColor, isSpecialDamage, false );
			}
			else if( gameObject != null ) 
			{
				damageGO 			                       = NGUITools.AddChild( gameObject, damageUIPrefab );
				damageGO.GetComponent<DamageLabelController>().UpdateData( damageValue, damageColor, isSpecialDamage, true );
			}
		}
		#endregion methods
	}
}
