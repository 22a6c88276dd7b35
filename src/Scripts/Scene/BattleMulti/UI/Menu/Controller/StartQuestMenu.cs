/*
 * Copies the quest and stage names from the battle preparation response into the two labels of the
 * quest start menu, so InitData must run after that battle data is loaded.
 */
namespace App.Scene.Battle.UI.Menu
{
	using App.Api.DomainModel;
	using App.Scene.Battle.Unit;
	using App.View.Common;
	using App.Define.Resource;
	using UnityEngine;
	using App.Define;
	using App.Common;
	using App.Util;
	using App.Manager;

	public class StartQuestMenu : MonoBehaviour {

        [SerializeField]
		private MonsumGameFontLabel quest_name;

		[SerializeField]
		private MonsumGameFontLabel stage_name;

		public void InitData ( ){
			this.quest_name.text = MasterController.Instance.battleData.preparationResponse.quest_name;
			this.stage_name.text = MasterController.Instance.battleData.preparationResponse.stage_name;
		}
	}
}
