/*
 * Shows the job-selection list as a scrolling table with one JobSelectionView row per candidate
 * job. Setting BaseUserCharacterInfo rebuilds the whole table, copying both click callbacks into
 * each new row. Because of that, the callbacks must be assigned before the base character is set;
 * changing them later does not reach rows that already exist.
 */
using System;
using App.Api.DomainModel;
using UnityEngine;
using System.Linq;

// ReSharper disable once CheckNamespace
namespace App.View.Character.JobChange
{
	internal sealed class JobChangeJobSelectSceneView : App.View.Common.MonsumSceneViewBase
	{
		private enum Controls
		{
			[StringValue("Container/Scroll")]
			Scroll,
			[StringValue("Container/Scroll/ScrollView")]
			ScrollView,
			[StringValue("Container/Scroll/ScrollView/Table")]
			Table,
		}
		
		public override string HeaderTitle
		{
			get
			{
				return Localize.MonsumLocalization.Get(Localize.LocalizationKey.job_change_title_job_select);
			}
		}

		public Action<App.Api.DomainModel.CharacterInfo> OnClickBtnSelectAction { get; set; }

		public Action<App.Api.DomainModel.CharacterInfo> OnClickCharacterIconAction { get; set; }

		public Api.DomainModel.UserCharacterInfo BaseUserCharacterInfo
		{
			set
			{
				// Clears the rows from an earlier set so they do not pile up.
				var table = this.GetChildComponent<UITable>(Controls.Table);
				NGUITools.DestroyChildren(table.transform);
				// In stub mode, five identical rows are built, each using the base character's own
				// CharacterInfo as its target.
				if (Define.AppDefine.UseStub)
				{
                    Enumerable.Range(1, 5).ForEach(_ =>
					{
						var jobSelectionView = JobSelectionView.CreateInstance(table.gameObject, value, value.CharacterInfo);
						jobSelectionView.OnClickBtnSelectAction = OnClickBtnSelectAction;
						jobSelectionView.OnClickCharacterIconAction = OnClickCharacterIconAction;
					});
				}
				else
				{
					// Otherwise, one row is built for each JobChangeTargets entry, with its
					// CharacterInfo resolved through Family from the base character.
					value.JobInfo.JobChangeTargets.ForEach(x =>
					{
						var jobSelectionView = JobSelectionView.CreateInstance(table.gameObject, value, x.Family(value.CharacterInfo));
						jobSelectionView.OnClickBtnSelectAction = OnClickBtnSelectAction;
						jobSelectionView.OnClickCharacterIconAction = OnClickCharacterIconAction;
					});
				}
				
				// Lays out the new rows, fits the table height to them, and scrolls back to the
				// start.
				table.Reposition();
				table.ResizeHeight();
				this.GetChildComponent<UIScrollView>(Controls.ScrollView).ResetPosition();
			}
		}
	}
}
