/*
 * Shows a single combo skill: assigning ComboSkillInfo clears the ComboSkill child, creates one
 * SkillRowView under it and passes the info to that row.
 */
using UnityEngine;
using App.Api.DomainModel;
using App.View.Character.Common;

namespace App.View.Character.Detail
{
	internal sealed class ComboUIWrapRowView : MonoBehaviour
	{
		private enum Controls
		{
			[StringValue( "ComboSkill" )] ComboSkill,
		}

		public ComboSkillInfo ComboSkillInfo
		{
			set
			{
				NGUITools.DestroyChildren( this.FindChildGO( Controls.ComboSkill ).transform );
				var comboSkill = this.GetChildComponent<UIGrid>( Controls.ComboSkill );
				var c = SkillRowView.CreateInstance( comboSkill.gameObject, false );
				c.ComboSkillInfo = value;
			}
		}
	}
}
