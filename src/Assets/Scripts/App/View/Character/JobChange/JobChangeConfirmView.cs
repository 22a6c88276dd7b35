/*
 * Builds the content of the final-answer popup for a job change. CreateInstance loads and
 * instantiates the prefab, then fills its grid with one icon for each material the target's job
 * change needs. Each icon shows how much of that material is used, not how much is owned. The
 * returned component's gameObject is placed in the popup by
 * JobChangeConfirmSceneView.ShowFinalAnswerWindow.
 */
using UnityEngine;
using App.Api.DomainModelDecorator;

// ReSharper disable once CheckNamespace
namespace App.View.Character.JobChange
{
	internal sealed class JobChangeConfirmView : MonoBehaviour
	{
		private enum Controls
		{
			[StringValue("Material/Grid")]
			Grid,
		}
		
		private const float ItemIconScale = 0.8F;
		
		/// <summary>
		/// The prefab path is the job-change prefab directory followed by this class's name.
		/// </summary>
		private static readonly string PrefabPath = Define.Resource.PrefabDirectoryPath.ViewCharacterJobChange.StringValue() + typeof(JobChangeConfirmView).Name;

		public static JobChangeConfirmView CreateInstance(Api.DomainModel.CharacterInfo characterInfo)
		{
			var refGO = (GameObject)Resources.Load(PrefabPath);
			// Instantiated with no parent; the caller hands its gameObject to
			// PopupManager.ShowContents.
			var viewGO = (GameObject)Object.Instantiate(refGO);
			viewGO.name = typeof(JobChangeConfirmView).Name;

			var grid = viewGO.GetChildComponent<UIGrid>(Controls.Grid);

			var materialInfo = characterInfo.JobChangeMaterialInfo;
			// The grid is not cleared first, because this is a new instance. Icons are added only
			// for materials whose item info is non-null, in the order proof, crystal, jewel, book.
			if (materialInfo.ProofItemInfo != null)
			{
				var icon = Item.ItemIconView.CreateInstance(grid.gameObject, materialInfo.ProofItemInfo, ItemIconScale);
				icon.AmountLabel= materialInfo.Decorate().ProofUseAmount;
			}
			if (materialInfo.CrystalItemInfo != null)
			{
				var icon = Item.ItemIconView.CreateInstance(grid.gameObject, materialInfo.CrystalItemInfo, ItemIconScale);
				icon.AmountLabel= materialInfo.Decorate().CrystalUseAmount;
			}
			if (materialInfo.JewelItemInfo != null)
			{
				var icon = Item.ItemIconView.CreateInstance(grid.gameObject, materialInfo.JewelItemInfo, ItemIconScale);
				icon.AmountLabel= materialInfo.Decorate().JewelUseAmount;
			}
			if (materialInfo.BookItemInfo != null)
			{
				var icon = Item.ItemIconView.CreateInstance(grid.gameObject, materialInfo.BookItemInfo, ItemIconScale);
				icon.AmountLabel= materialInfo.Decorate().BookUseAmount;
			}
			
			return viewGO.GetComponent<JobChangeConfirmView>();
		}
	}
}
